/*
 * Hub popup for the activities menu. Awake caches the component as the shared instance, hides the
 * root while activating its children, and a second later refreshes the login-day count. Show wires
 * every button, then fades the panel in. The back button and each activity button fade it out
 * through Hide, and an activity button then opens its own popup.
 */
using UnityEngine;
using UnityHelpers;

public class ActivitiesMainPopup : AbstractPopup {

	// EventKey
	public const string SHOW_DAILY_REWARD = "show_dailyReward";

    public GameObject nextDayLobinBtn;
    public GameObject dailyAwardBtn;
    public GameObject daysAwardBtn;
    public GameObject CZGiftBtn;
    public GameObject firstPayGiftBtn;

    public UIButtonDelegate backButton;

    protected UIPanel panel;
	/// <summary>
	/// Set in Awake; the getter falls back to a scene search by name. GameObject.Find only returns
	/// active objects, so once Awake has hidden the popup, the getter depends on this cached value.
	/// </summary>
	protected static ActivitiesMainPopup instance = null;
	public static ActivitiesMainPopup Instance {
		get {
			if ( instance != null ) {
				return instance;
			}
			
			GameObject obj = GameObject.Find( "Popup - Activity" );
			if ( obj != null ) {
				instance = obj.GetComponent<ActivitiesMainPopup>();
				return instance;
			}
			DDebug.LogError( "No ActivitiesMainPopup instance available", LogTags.UI_SCREEN );
			
			return null;
		}
	}
	
	//lifecycle
	protected virtual void Awake() 
	{
		instance = this;

		// bug. NGUI fail
		gameObject.SetActive( false );
        foreach (Transform child in gameObject.transform)
        {
            child.gameObject.SetActive(true);
        }
		
		panel = GetComponent<UIPanel>();

		Delayed.Call(1f, delegate(){
	        DailyChallengeController.SetLoginDaysCount();
	    }, null);
	}
	
	void Start() 
	{
	
	}

	void Update() 
	{
	
	}

	public void Show()
	{
		// Create:
		OnCreateView();
		
		// Show:
		gameObject.SetActive(true);
		
		if (panel) 
		{
			// Example: alpha starts at 0, nothing happens for 0.5 s, then it rises to 1 over 0.25
			// s, so OnIntroFinish fires about 0.75 s after Show.
			panel.alpha = 0;
			FadeUIPanelTo fadeAction = new FadeUIPanelTo(1, 0.25f);
			Call call = new Call(delegate() { OnIntroFinish(); });
			Sequence seq = new Sequence(new FiniteTimeAction[]{ fadeAction, call });
			Delayed.Call(0.50f, delegate() {
				seq.Start(gameObject);
			}, null);
		}
		else 
		{
			OnIntroFinish();
		}
	}
	
    public void OnCreateView()
    {
        backButton.gameObject.SetActive(true);

        // Handlers are assigned with =, so calling OnCreateView on every Show replaces earlier
        // handlers instead of stacking them.
        backButton.onClickHandler = delegate() 
		{
			Hide();
		};

        nextDayLobinBtn.SafeComponent<UIButtonDelegate>().onClickHandler = delegate()
        {
            Hide();
            ActivityMain_NextDayPopup.Instance.Show();
        };

        dailyAwardBtn.SafeComponent<UIButtonDelegate>().onClickHandler = delegate()
        {
            Hide();
            DailyRewardController.MainActivity_DailyRewardPopup();
        };

        daysAwardBtn.SafeComponent<UIButtonDelegate>().onClickHandler = delegate()
        {
            Hide();
            ActivityMain_daysRewardPopup.Instance.Show();
        };

        firstPayGiftBtn.SafeComponent<UIButtonDelegate>().onClickHandler = delegate()
        {
            Hide();
            ActivityMain_FirstPayGiftPopup.Instance.Show();
        };

        CZGiftBtn.SafeComponent<UIButtonDelegate>().onClickHandler = delegate()
        {
            Hide();
            ActivityMain_CZGiftPopup.Instance.Show();
        };
    }
	
	public override void Hide()
	{
		if (panel) 
		{
			// Alpha starts at 1 so the fade always runs the full 0.25 s; deactivation and
			// OnOutroFinish wait until the fade has ended.
			panel.alpha = 1;
			FadeUIPanelTo fadeAction = new FadeUIPanelTo(0, 0.25f);
			Call call = new Call(delegate() { 
				gameObject.SetActive( false );
				OnOutroFinish();
			});
			Sequence seq = new Sequence(new FiniteTimeAction[]{ fadeAction, call });
			seq.Start(gameObject);
		}
		else 
		{
			gameObject.SetActive( false );
			OnOutroFinish();
		}
	}
}
