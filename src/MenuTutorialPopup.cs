/*
 * Shows a modal tutorial popup in two forms: free text with an optional cancel button and target
 * view, or one of the MenuTutorialPopupType layouts built from localization keys. Both Show
 * overloads return early when base.Show returns false, and ShowDequeuedPopup later replays a
 * stored call by unpacking eight or two parameters into the matching overload. Displaying plays
 * the intro clip and then reports the title to analytics. Hide plays the same clip with its final
 * flag false, then calls the hide callback, dispatches POPUP_HIDDEN, reports the close and lets
 * the next queued popup appear. Button handlers are set again on each display, and most predefined
 * types act only after a UISpriteBlink on the pressed button finishes.
 */
using Galnovia.AnimEngine;
using UnityEngine;
using UnityHelpers;
using System;

public class MenuTutorialPopup : AbstractSingletonPopup<MenuTutorialPopup>
{
    /// <summary>
    /// Event names sent through Evt after the intro animation ends and after the popup has been
    /// hidden.
    /// </summary>
    public struct Event
    {
        public const string POPUP_SHOWED = "MenuTutorialPopup.POPUP_SHOWED";
        public const string POPUP_HIDDEN = "MenuTutorialPopup.POPUP_CLOSED";
    }

	UIPanel panel;
	public UIText title;
    public UIText description;
    public GameObject okButton;
    public UIText okButtonLabel;
    public GameObject cancelButton;
    public UIText cancelButtonLabel;
    public GameObject eaglesIcon;
    public GameObject blocker;
    public AnimationClip animationClip;

	/// <summary>
	/// Plain title text, without the color tag, used in analytics reports; it keeps this
	/// placeholder until a title is displayed.
	/// </summary>
	string _currTitle = "MenuTutorialPopupNoTitle";

	public struct PopupContent {
		public string title;
		public string description;
		public string buttonDesc;
	}

	/// <summary>
	/// Only some of these types have a layout in the type-based Show, and NO_POPUP means nothing is
	/// shown.
	/// </summary>
	public enum MenuTutorialPopupType
	{	
		firstEntryPopup = 0,
		goToArsenal,
		firstSoloMission,
		secondTutorialMission,
		secondTutorialMissionFromMenu,
		firstSurvivalMission,
		buyingBoosts,
		map,
		upgradeFirstEnter,
		upgrade,
		firstSpecOps,
		firstBoss,
		NO_POPUP,
		waitForSpecOps,
		waitForBoss,
		switchWeapons,
		metroUnlocked,
		weaponForNewWorld,
        useBoostHint
	}

	public delegate void OnConfirm();

	public delegate void OnHide();

    /// <summary>
    /// Starts hidden with every direct child active, so the children are ready as soon as the root
    /// is turned on.
    /// </summary>
    public override void Init()
    {
        base.Init();
        gameObject.SetActive(false);
        foreach(Transform child in gameObject.transform)
            child.gameObject.SetActive(true);

		panel = GetComponent<UIPanel>();
    }

    /// <summary>
    /// confirHideDelay is passed to Hide after the confirm action, so the popup stays up for that
    /// many unscaled seconds.
    /// </summary>
    public void Show(string title, string content, string confirmBtnLabel = "OK", string viewToShowOnConfirm = "", string cancelBtnLabel = "", OnHide pOnHideDel = null, OnConfirm onConfirm = null, float confirHideDelay = 0f)
    {
        // When base.Show returns false nothing is drawn; the arguments after the flag are in the
        // order ShowDequeuedPopup unpacks them.
        if (!base.Show(true, title, content, confirmBtnLabel, viewToShowOnConfirm, cancelBtnLabel, pOnHideDel, onConfirm, confirHideDelay))
            return;

        // The title and button labels are upper-cased; the description is shown as given.
        DisplayTitle(title.ToUpper());
        description.text = content;
        SetOKButton(confirmBtnLabel.ToUpper());
        
        // An empty or null cancel label hides the cancel button; otherwise that button just hides
        // the popup, with no blink.
        if (string.IsNullOrEmpty(cancelBtnLabel))
        {
            SetCancelButton(false);
        }
        else
        {
            SetCancelButton(cancelBtnLabel.ToUpper());
            this.cancelButton.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
            {
                Hide();
            };
        }

        this.okButton.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
        {
            // A target view opens only if the UIMap has that node: outside the MainMenu scene the
            // main menu is loaded with it, and inside MainMenu it is shown directly. onConfirm
            // runs after that, and the popup hides last, after the optional delay.
            if (!string.IsNullOrEmpty(viewToShowOnConfirm) && UIMap.NodeExists(viewToShowOnConfirm))
            {
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "MainMenu")
                {
                    SceneLoader.Instance.LoadMainMenu(viewToShowOnConfirm);
                }
                else
                {
                    UIMap.Show(viewToShowOnConfirm);
                }
            }

            if (onConfirm != null)
                onConfirm();

            Hide(confirHideDelay);
        };
		
		// The eagles icon is hidden on every display, in both overloads.
		if (eaglesIcon != null)
		{
			eaglesIcon.SetActive(false);
		}
		
        // The hide callback is stored just before Show so it belongs to this display; a null value
        // clears one left from an earlier call.
        onHideDel = pOnHideDel;
        Show();
    }

	public void Show(MenuTutorialPopupType type, OnHide pOnHideDel = null)
	{
        UnityEngine.Debug.Log("Show.......");
		
		// NO_POPUP returns before base.Show, so it is neither displayed nor kept for later.
		if(type == MenuTutorialPopupType.NO_POPUP)
			return;
        
        if (!base.Show(true, type, pOnHideDel))
            return;
		

		if (eaglesIcon != null)
		{
			eaglesIcon.SetActive(false);
		}
		
		// The cancel button is hidden by default, and the types that need it turn it back on with
		// a label. Types with no case below keep the title, text and handlers left by an earlier
		// display.
		SetCancelButton(false);
		
		
		switch (type)
		{
		// Both buttons blink before acting, and OK loads the main menu at the "upgradeBackToMap"
		// node instead of hiding the popup.
		case MenuTutorialPopupType.upgrade :
			{
            	DisplayTitle(Localization.Get("SuggestionPopupUpgradeHeader"), PredefinedColor.GetColor(PredefinedColor.COLOR.ORANGE));
				description.text = Localization.Get("SuggestionPopupUpgradeDsc");
				
				SetOKButton(Localization.Get("overviewUpgrade"), PredefinedColor.GetColor(PredefinedColor.COLOR.GREEN));
				
				SetCancelButton(Localization.Get("SuggestionPopupCloseButton"));

                this.cancelButton.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
                {
                    UISpriteBlink spriteBlink = this.cancelButton.SafeComponent<UISpriteBlink>();

                    spriteBlink.OnFinished = () =>
                                             {
                                                 Hide();
                                             };

                    spriteBlink.Play();
                };

                this.okButton.SafeComponent<UIButtonDelegate>().onClickHandler= () =>
                {
                    UISpriteBlink spriteBlink = this.okButton.SafeComponent<UISpriteBlink>();

                    spriteBlink.OnFinished = () =>
                                             {
                                                 SceneLoader.Instance.LoadMainMenu("upgradeBackToMap");
                                             };

                    spriteBlink.Play();
                };
			}
		break;
		
		
		
		case MenuTutorialPopupType.useBoostHint :
			{
            	DisplayTitle(Localization.Get("SuggestionPopupBoostHeader"), PredefinedColor.GetColor(PredefinedColor.COLOR.ORANGE));
				description.text = Localization.Get("SuggestionPopupBoostDsc");
				
				SetOKButton(Localization.Get("SuggestionPopupRetryButton"), PredefinedColor.GetColor(PredefinedColor.COLOR.GREEN));
				
				SetCancelButton(Localization.Get("SuggestionPopupCloseButton"));

                this.cancelButton.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
                {
                    UISpriteBlink spriteBlink = this.cancelButton.SafeComponent<UISpriteBlink>();

                    spriteBlink.OnFinished = () =>
                                             {
                                                 Hide();
                                             };

                    spriteBlink.Play();
                };

                // OK replays the current mission and set from ChallengeBalance without a blink and
                // without hiding the popup.
                this.okButton.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
                {
                    ChallengeMissionSlot.PlayMission(ChallengeBalance.instance.currentMission, ChallengeBalance.instance.currentSet);
                };
			}
		break;
		
		// This and the next five one-button types follow the same pattern: OK blinks, then the
		// popup hides. They differ only in localization keys.
		case MenuTutorialPopupType.switchWeapons :
			{
            	DisplayTitle(Localization.Get("SuggestionPopupWeaponSwitchHeader"));
				description.text = Localization.Get("SuggestionPopupWeaponSwitchHeaderDsc");
				SetOKButton(Localization.Get("okButton"));
                this.okButton.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
                {
                    UISpriteBlink spriteBlink = this.okButton.SafeComponent<UISpriteBlink>();

                    spriteBlink.OnFinished = () =>
                                             {
                                                 Hide();
                                             };

                    spriteBlink.Play();
                };
			}
		break;
		
		case MenuTutorialPopupType.firstSpecOps :
			{
            	DisplayTitle(Localization.Get("SuggestionPopupSpecOpsHeader"));
				description.text = Localization.Get("SuggestionPopupSpecOpsDsc");
				SetOKButton(Localization.Get("okButton"));
                this.okButton.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
                {
                    UISpriteBlink spriteBlink = this.okButton.SafeComponent<UISpriteBlink>();

                    spriteBlink.OnFinished = () =>
                                             {
                                                 Hide();
                                             };

                    spriteBlink.Play();
                };
			}
		break;

		case MenuTutorialPopupType.firstBoss :
			{
            	DisplayTitle(Localization.Get("SuggestionPopupBossHeader"));
				description.text = Localization.Get("SuggestionPopupBossDsc");
				SetOKButton(Localization.Get("okButton"));
                this.okButton.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
                {
                    UISpriteBlink spriteBlink = this.okButton.SafeComponent<UISpriteBlink>();

                    spriteBlink.OnFinished = () =>
                                             {
                                                 Hide();
                                             };

                    spriteBlink.Play();
                };
			}
		break;
		
		case MenuTutorialPopupType.waitForSpecOps :
			{
            	DisplayTitle(Localization.Get("SuggestionPopupSpecOpsHeader"));
				description.text = Localization.Get("SuggestionPopupSpecOpsUnlockDsc");
				SetOKButton(Localization.Get("okButton"));
                this.okButton.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
                {
                    UISpriteBlink spriteBlink = this.okButton.SafeComponent<UISpriteBlink>();

                    spriteBlink.OnFinished = () =>
                                             {
                                                 Hide();
                                             };

                    spriteBlink.Play();
                };
			}
		break;

		case MenuTutorialPopupType.waitForBoss :
			{
            	DisplayTitle(Localization.Get("SuggestionPopupBossHeader"));
				description.text = Localization.Get("SuggestionPopupBossUnlockDsc");
				SetOKButton(Localization.Get("okButton"));
                this.okButton.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
                {
                    UISpriteBlink spriteBlink = this.okButton.SafeComponent<UISpriteBlink>();

                    spriteBlink.OnFinished = () =>
                                             {
                                                 Hide();
                                             };

                    spriteBlink.Play();
                };
			}
		break;
		
		case MenuTutorialPopupType.metroUnlocked :
			{
            	DisplayTitle(Localization.Get("mapMetro"));
				description.text = Localization.Get("SuggestionPopupMetroUnlockDsc");
				SetOKButton(Localization.Get("okButton"));
                this.okButton.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
                {
                    UISpriteBlink spriteBlink = this.okButton.SafeComponent<UISpriteBlink>();

                    spriteBlink.OnFinished = () =>
                                             {
                                                 Hide();
                                             };

                    spriteBlink.Play();
                };
			}
		break;
		
		case MenuTutorialPopupType.weaponForNewWorld :
			{
            	// Uses the same two-button layout as upgrade, with an orange title and a green
            	// arsenal button.
            	DisplayTitle(Localization.Get("SuggestionPopupNewWeaponHeader"), PredefinedColor.GetColor(PredefinedColor.COLOR.ORANGE));
				description.text = Localization.Get("SuggestionPopupNewWeaponDsc");
				
				SetOKButton(Localization.Get("overviewArsenal"), PredefinedColor.GetColor(PredefinedColor.COLOR.GREEN));
				
				SetCancelButton(Localization.Get("SuggestionPopupCloseButton"));

                this.cancelButton.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
                {
                    UISpriteBlink spriteBlink = this.cancelButton.SafeComponent<UISpriteBlink>();

                    spriteBlink.OnFinished = () =>
                                             {
                                                 Hide();
                                             };

                    spriteBlink.Play();
                };

                this.okButton.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
                {
                };
			}
		break;
		}
		
		onHideDel = pOnHideDel;
        Show();
    }

	/// <summary>
	/// The title color defaults to green.
	/// </summary>
	void DisplayTitle(string text)
    {
        this.DisplayTitle(text, PredefinedColor.GetColor(PredefinedColor.COLOR.GREEN));
    }

    void DisplayTitle(string text, Color color)
    {
        // The color goes in front of the text as a bracketed tag built from it, and the untagged
        // text is kept for analytics.
        this.title.text = "[" + color.ToHexString() + "]" + text;

        this._currTitle = text;
    }
	
	
	/// <summary>
	/// The OK button defaults to green.
	/// </summary>
	void SetOKButton(string label)
    {
        this.SetOKButton(label, PredefinedColor.GetColor(PredefinedColor.COLOR.GREEN));
    }
	
	/// <summary>
	/// The color tints the button's UISprite; the label text keeps its own color.
	/// </summary>
	void SetOKButton(string label, Color buttonColor)
    {
        this.okButtonLabel.text = label;
        this.okButton.GetComponent<UISprite>().color = buttonColor;
    }
	
	void SetCancelButton(bool visible)
    {
        this.cancelButton.SetActive(visible);
    }
	
	/// <summary>
	/// Setting a label also makes the button visible.
	/// </summary>
	void SetCancelButton(string label)
    {
        this.SetCancelButton(true);
        this.cancelButtonLabel.text = label;
    }

    
    /// <summary>
    /// Activates the popup and its children, then plays the intro clip; only when it ends are
    /// analytics reported and POPUP_SHOWED dispatched.
    /// </summary>
    void Show()
    {
        gameObject.SetActive(true);
        foreach (Transform child in gameObject.transform)
            child.gameObject.SetActive(true);

        UIClipAnimation clipAnim = this.gameObject.SafeComponent<UIClipAnimation>();
		
        // Hide calls this with the same clip and length but false as the last argument.
        clipAnim.SetAnimationParams(animationClip, this.gameObject, 0, 1.2f, true);
		
        clipAnim.OnFinished = () =>
                              {
                                  OnIntroFinish();

                                  Evt.Dispatch(Event.POPUP_SHOWED);
                              };

        clipAnim.Play();
    }

    /// <summary>
    /// A positive delay defers the whole hide to a coroutine; zero or a negative value hides now.
    /// </summary>
    public void Hide(float delay = 0f)
    {
        if (delay > 0f)
        {
            StartCoroutine(HideAfterDelay(delay));
            return;
        }

        var clipAnim = this.gameObject.SafeComponent<UIClipAnimation>();
        clipAnim.SetAnimationParams(animationClip, this.gameObject, 0, 1.2f, false);
        // Order on finish: deactivate, run the hide callback, dispatch POPUP_HIDDEN, then
        // OnOutroFinish, which may bring up the next queued popup.
        clipAnim.OnFinished = () =>
        {
            this.gameObject.SetActive(false);

            if (onHideDel != null)
                onHideDel();
			
			Evt.Dispatch(Event.POPUP_HIDDEN);

            this.OnOutroFinish();
        };
        clipAnim.Play();
    }

    private System.Collections.IEnumerator HideAfterDelay(float delay)
    {
        // realtimeSinceStartup is used so the delay still runs out while Time.timeScale is 0.
        float end = Time.realtimeSinceStartup + delay;
        while (Time.realtimeSinceStartup < end)
            yield return null;
        Hide();
    }

    /// <summary>
    /// Replays a call stored by base.Show: eight parameters go to the free-text overload and two to
    /// the type overload, while null or any other count is ignored. The casts must match exactly; a
    /// boxed int or double at index 7 fails the float unboxing with InvalidCastException.
    /// </summary>
    protected override void ShowDequeuedPopup(object[] showParams)
    {
        if (showParams != null)
        {
            if (showParams.Length == 8)
            {
                this.Show((string)showParams[0], (string)showParams[1], (string)showParams[2], (string)showParams[3], (string)showParams[4], (OnHide)showParams[5], (OnConfirm)showParams[6], (float)showParams[7]);
            }
            else if (showParams.Length == 2)
            {
                this.Show((MenuTutorialPopupType)showParams[0], (OnHide)showParams[1]);
            }
        }
    }

    protected override void OnIntroFinish()
    {
        // Reports the title that was shown, as tracked in _currTitle.
        this.ReportPopupToAnalytics(this._currTitle);
    }

    protected override void OnOutroFinish()
    {
        // Reports the close, unregisters this popup as displayed and then checks the queue, so the
        // next popup can only start after this one is fully hidden.
        this.ReportPopupClosedToAnalytics(this._currTitle);
        this.UnregisterThisPopupDisplayed();
        ShowQueuedPopupIfNeeded();
    }

    /// <summary>
    /// Invoked once per hide, after the popup is deactivated; each Show overwrites it.
    /// </summary>
    public OnHide onHideDel;
}
