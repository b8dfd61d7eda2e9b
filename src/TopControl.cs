/*
 * Wires the activity and settings buttons to open their popups each time the object is enabled. It
 * listens for the show_top_bottom event from Start until the object is destroyed. OnEnable also
 * calls the event handler directly with both flags true.
 */
using UnityEngine;

public class TopControl : MonoBehaviour
{
    public static string SHOW_BOTTOM = "show_top_bottom";
    public static bool showBottomButton = true;
    public GameObject bottomObj;

    public UIButtonDelegate m_buttonActivity;
    public UIButtonDelegate m_buttonSetting;

    /// <summary>
    /// Static delegate slots shared by all instances.
    /// </summary>
    static UIButtonDelegate.UIDelegate xr;
    static UIButtonDelegate.UIDelegate xs;

    void disShowRoot()
    {
        gameObject.SetActive(true);
    }
    // Use this for initialization
    void Start()
    {
        EvtBase<EvtDelegate<bool, bool>>.Register(SHOW_BOTTOM, showBottom);
    }

    void OnEnable()
    {
        showBottom(true, true);
        
        // The handlers are assigned on every enable, so each assignment replaces the previous one
        // rather than stacking.
        m_buttonActivity.onClickHandler = () =>
        {
            ActivitiesMainPopup.Instance.Show();
        };

        m_buttonSetting.onClickHandler = () =>
        {
            SettingPopup.Instance.Show();
        };
    }

    // Update is called once per frame
    void Update()
    {

    }

    void showBottom(bool enable, bool rootDis = true)
    {

    }

    void OnDestroy()
    {
        EvtBase<EvtDelegate<bool, bool>>.Unregister(SHOW_BOTTOM, showBottom);
    }
}
