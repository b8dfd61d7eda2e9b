/*
 * Settings popup reached through a static Instance. Instance returns the object cached by Awake or
 * finds it by name in the scene, and logs an error and returns null when neither exists. Show
 * wires the buttons, activates the object and, after 0.5 s, fades its panel in over 0.25 s before
 * OnIntroFinish. Hide fades it out, deactivates it and calls OnOutroFinish. Without a UIPanel,
 * both happen at once.
 */
using UnityEngine;
using UnityHelpers;

public class SettingPopup : AbstractPopup
{
    protected static SettingPopup instance = null;
    public static SettingPopup Instance
    {
        get
        {
            if(instance != null)
            {
                return instance;
            }
            GameObject go = GameObject.Find("Popup - setting");
            if(go != null)
            {
                instance = go.GetComponent<SettingPopup>();
                return instance;
            }
            DDebug.LogError("No SettingPopup instance available");
            return null;
        }
    }

	public UIButtonDelegate backButton;
	public UIButtonDelegate debugSkipGuide;
	public ResumeGame resumeBtn;

	protected UIPanel panel;

	protected virtual void Awake()
	{
		instance = this;
		gameObject.SetActive(false);

		// Children are activated while the popup itself is hidden, so they are all on whenever it
		// is shown.
		foreach (Transform t in gameObject.transform)
		{
			t.gameObject.SetActive(true);
		}

		panel = this.GetComponent<UIPanel>();
	}

	public void Show()
	{
		OnCreateView();

		gameObject.SetActive(true);

		if(panel)
		{
			// Setting alpha to 0 first keeps the panel invisible during the half-second delay.
			panel.alpha = 0;
			var fadeUIPanelTo = new FadeUIPanelTo(1.0f, 0.25f);
			Call.Delegate onIntroFinishCallback = () => {
				OnIntroFinish();
			};

			var callFuncOnIntroFinish = new Call(onIntroFinishCallback);
			var seq = new Sequence(fadeUIPanelTo, callFuncOnIntroFinish);
			
			Delayed.Call (0.5f, () => {
				seq.Start(gameObject);
			});
		}
		else
		{
			OnIntroFinish();
		}
	}

	public void OnCreateView()
	{
		this.backButton.gameObject.SetActive(true);
		this.backButton.onClickHandler = delegate
		{
			Hide();
		};
		// Wired only when the button is assigned and the tutorial is not passed. It closes the
		// popup, resumes the game, and marks the tutorial and the challenge as done.
		if (this.debugSkipGuide && !TutorialManager.TutorialPassed())
		{
			this.debugSkipGuide.onClickHandler = delegate
			{
				Hide();
				resumeBtn.InvokeClick();
				UnityHelpers.MonoSingleton<TutorialManager>.instance.ForcePassTutorial();
				UnityHelpers.MonoSingleton<PlayerManager>.instance.PlayerFinishedChallenge();
				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("GuideWeaponUpgrade", 1);
			};
		}
	}

	public override void Hide()
	{
		if(panel)
		{
			panel.alpha = 1;
			
			var fadeUIPanelTo = new FadeUIPanelTo(0f, 0.25f);
			
			Call.Delegate callbackAction = delegate {
				gameObject.SetActive(false);
				OnOutroFinish();
			};
			var callFuncName = new Call (callbackAction);
			var seq = new Sequence(fadeUIPanelTo, callFuncName);
			seq.Start(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
			OnOutroFinish();
		}
	}
}
