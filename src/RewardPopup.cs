/*
 * Shows a reward popup with a title, a reason text and a currency amount, fading its panel in and
 * out over 0.25 seconds. The singleton is set in Awake or found by name; Show activates the object
 * and fills the view, and both buttons call Hide, which deactivates the object after the fade.
 * Disabling also switches off the optional toDisable object.
 */
using UnityEngine;
using UnityHelpers;

public class RewardPopup : MonoBehaviour
{
    #region Singletone

    private static RewardPopup instance = null;

    public static RewardPopup Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }

            // GameObject.Find only returns active objects, so this fallback works only while the
            // popup object is active; otherwise an error is logged and null returned.
            var RewardPopupObject = GameObject.Find("Popup - Reward");
            if (RewardPopupObject != null)
            {
                instance = RewardPopupObject.GetComponent<RewardPopup>();

                return instance;
            }

            DDebug.LogError("No reward popup on the scene!", LogTags.UI);

            return null;
        }
    }

    #endregion

    public GameObject okButton;
    public GameObject exitButton;
    public CurrencyIcon[] currencyIcons;
    public UIText labelNeededCurency;
    public GameObject rewardTextLabel;
    public GameObject rewardTitleLabel;
    public GameObject toDisable;

    private UIPanel panel;
    EvtDelegate _onSuccess;
    int rewardResources;
    bool _currencyIsSoft = true;

    void Awake()
    {
        instance = this;

        // Hidden at start with every direct child switched on, so a later Show only has to
        // activate the root.
        gameObject.SetActive(false);
        foreach (Transform child in this.gameObject.transform)
        {
            child.gameObject.SetActive(true);
        }

        panel = GetComponent<UIPanel>();
    }

    /// <summary>
    /// toDisable is switched off whenever this popup is disabled, including at the end of Hide's
    /// fade.
    /// </summary>
    void OnDisable()
    {
        if (toDisable != null)
        {
            toDisable.SetActive(false);
        }
    }

    /// <summary>
    /// coinsCount is shown as the amount; the object is activated before UpdateView and switched
    /// off again if that returns false.
    /// </summary>
    public void Show(string title, string rewardFor, int coinsCount)
    {
        rewardResources = coinsCount;
        gameObject.SetActive(true);
        if (!UpdateView())
        {
            gameObject.SetActive(false);
            return;
        }

        if (panel)
        {
            // Alpha starts at 0 so the fade goes from invisible to fully shown.
            panel.alpha = 0;
            var fadeIn = new FadeUIPanelTo(1f, 0.25f);
            fadeIn.Start(this.gameObject);
        }

        rewardTextLabel.GetComponent<UIText>().text = rewardFor;
        rewardTitleLabel.GetComponent<UIText>().text = title;  
    }

    /// <summary>
    /// With a panel, the object is deactivated only after a 0.25 second fade to alpha 0; otherwise
    /// at once.
    /// </summary>
    public void Hide()
    {
        if (panel)
        {
            panel.alpha = 1;
            var fadeOut = new FadeUIPanelTo(0f, 0.25f);
            var callback = new Call(delegate
            {
                this.gameObject.SetActive(false);
            });
            new Sequence(fadeOut, callback).Start(this.gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Wires both buttons to close the popup, sets every assigned currency icon to the soft or hard
    /// look from _currencyIsSoft, and writes the amount.
    /// </summary>
    private bool UpdateView()
    {
		GameObjectExtensions.SafeComponent<UIButtonDelegate>(okButton).onClickHandler = OnClickExit;
        GameObjectExtensions.SafeComponent<UIButtonDelegate>(exitButton).onClickHandler = OnClickExit;

        foreach (CurrencyIcon icon in currencyIcons)
        {
            if (icon != null)
            {
                icon.SetSoft(_currencyIsSoft);
            }
        }

		labelNeededCurency.text = rewardResources.ToString();

		rewardTextLabel.SetActive(true);

        return true;
    }

    void OnClickExit()
    {
        Hide();
    }

    void Clean()
    {
        _onSuccess = null;
        
        rewardResources = 0;
        _currencyIsSoft = true;
    }
}
