/*
 * Shows the not-enough-energy popup by switching its direct children on and off while the popup
 * object itself stays active. Show turns the children on only when the base Show succeeds. Hide
 * turns them off before the base Hide runs.
 */
using UnityEngine;

public class MissionNotEnoughEnergyPopup : NotEnoughEnergyPopup
{
    public MissionTopBarController topBarController;
    private bool topBarOldState;

    public override bool Show(int energy)
    {
        if (!base.Show(energy)) return false;
        gameObject.SetActive(true);
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
        return true;
    }

    /// <summary>
    /// Replaces the base Awake without calling it: it registers itself as the instance, hides every
    /// child and writes the refill price into requiredEagles.
    /// </summary>
    protected override void Awake()
    {
        instance = this;
        this.gameObject.SetActive(true);
    
        panel = GetComponent<UIPanel>();

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        requiredEagles.text = DailyChallengeController.refillPrice.ToString();
    }

    public override void Hide()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        base.Hide();
    }
}
