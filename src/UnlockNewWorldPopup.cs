using UnityEngine;
using UnityHelpers;

/// <summary>
/// Popup shown on unlocking a new world; its children are toggled directly instead of animated, so
/// intro and outro finish at once.
/// </summary>
public class UnlockNewWorldPopup : AbstractSingletonPopup<UnlockNewWorldPopup>
{
    /// <summary>
    /// Confirm button game object, in popup itself.
    /// </summary>
    public GameObject confirmButtonGO;
    public SwitchSceneMapButton switchSceneButtonOnSummary;
    
    public override void Init()
    {
        base.Init();

        confirmButtonGO.SafeComponent<UIButtonDelegate>().onClickHandler = () => Hide();
    }

    /// <summary>
    /// Shows the popup.
    /// </summary>
    public virtual void Show()
    {
        // Stop here when the base refuses to show, for example when the popup goes into the queue;
        // it is shown later through ShowDequeuedPopup.
        if (!base.Show(true, new object[0]))
        {
            return;
        }

        for (var childIx = 0; childIx < transform.childCount; childIx++)
        {
            transform.GetChild(childIx).gameObject.SetActive(true);
        }
        // No intro animation runs, so the intro is reported finished straight away.
        OnIntroFinish();
    }

    /// <summary>
    /// Hides the popup.
    /// </summary>
    public override void Hide()
    {
        for (var childIx = 0; childIx < transform.childCount; childIx++)
        {
            transform.GetChild(childIx).gameObject.SetActive(false);
        }

        // Children are already hidden, so the outro is reported finished straight away.
        OnOutroFinish();
    }

    /// <summary>
    /// Shows popup that is included in queue
    /// </summary>
    protected override void ShowDequeuedPopup(object[] showParams)
    {
        Show();
    }
}
