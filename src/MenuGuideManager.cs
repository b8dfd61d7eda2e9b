/*
 * Drives step-by-step main-menu guides. When the map shows the "harborIn" node after its intro,
 * one of three handlers picks a list of GuideData steps, and StartGuide walks through it. Each
 * step puts up the blocker to catch input, can lift a target object above it by raising its
 * UIPanel depth, shows a localized hint and an arrow, and waits for a tap on the blocker or the
 * target before NextGuide moves on. Progress is saved per guide type in ObscuredPrefs under the
 * enum name, and a guide counts as finished once the saved index reaches its list's length.
 * m_curData is non-null while a guide runs, which keeps the handlers from starting a second guide.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityHelpers;
using System;
using System.Collections.Generic;


public class MenuGuideManager : UnityHelpers.MonoSingleton<MenuGuideManager> {
	/// <summary>
	/// Event names dispatched through Evt when a step appears and when it is left, so other UI can
	/// react to the guide.
	/// </summary>
	public static string SHOW_GUIDE = "showGuide";
	public static string FINISH_GUIDE = "finishGuide";

    public enum GuideType_Mainmenu
    {
        None,
		GuideWeaponUpgrade,
		GuideMissionSet,
		GuideMissionSet_Survival,
    }
	
	/// <summary>
	/// Index into missionSet.missions; until that mission is unlocked, OnEnable returns early and
	/// no guide handler is registered.
	/// </summary>
	private const int m_weaponUpgrade_mission = 1;

    public List<GuideData> weaponUpgradeDatas = new List<GuideData>();
    public List<GuideData> missionSetDatas = new List<GuideData>();
    public List<GuideData> survivalSetDatas = new List<GuideData>();
    
    
    public GameObject guideInstruction;
    public ChallengeMissionSet missionSet;

    public GameObject arrow;
    public GameObject blocker;

    /// <summary>
    /// Data of the step on screen; the StartGuide_ handlers check that it is null before starting a
    /// guide.
    /// </summary>
    GuideData m_curData;
    UIExtendedLocalize guideLabel;
    GameObject m_curHighLightTarget;
    /// <summary>
    /// True when SetHighLightTargetPanel added the UIPanel itself, which tells
    /// ReleaseHighLightTargetPanel to destroy it instead of lowering its depth.
    /// </summary>
    bool m_newHighLightPanel = false;
    /// <summary>
    /// Index of the current step in m_curGuideDatas, loaded from the saved value in StartGuide.
    /// </summary>
    public int m_guideKey = -1;
    private GuideType_Mainmenu m_guideType = GuideType_Mainmenu.GuideWeaponUpgrade;
	
    protected override void Awake()
    {
        base.Awake();

        guideLabel = guideInstruction.GetComponentOnSelfOrInChilds<UIExtendedLocalize>();
    }

    void OnEnable ()
    {
        // Hides every guide visual first, so a guide cut off by disabling does not leave the
        // blocker up.
        blocker.SetActive(false);
        guideInstruction.SetActive(false);
        arrow.SetActive(false);

        // Clearing m_curData lets the handlers start a guide again.
        m_curData = null;

        if (missionSet.missions[m_weaponUpgrade_mission].Locked)
            return;
        
        // A saved value above zero means the guide was started before, so it is pushed to the list
        // length and an interrupted guide is treated as complete rather than resumed. Example: a
        // saved 2 for a five-step list becomes 5, and GuideFinish_WeapinUpgrade then returns true.
        if (GetGuidekey(GuideType_Mainmenu.GuideWeaponUpgrade) > 0)
            SetGuidekey(GuideType_Mainmenu.GuideWeaponUpgrade, weaponUpgradeDatas.Count);
        
        if (GetGuidekey(GuideType_Mainmenu.GuideMissionSet) > 0)
            SetGuidekey(GuideType_Mainmenu.GuideMissionSet, missionSetDatas.Count);
        
        if (GetGuidekey(GuideType_Mainmenu.GuideMissionSet_Survival) > 0)
            SetGuidekey(GuideType_Mainmenu.GuideMissionSet_Survival, survivalSetDatas.Count);

        // All three handlers listen to the same event. Each one filters on the node name and its
        // own unlock condition, and only the first that starts runs on one "harborIn".
        if (!GuideFinish_WeapinUpgrade())
            Evt.Register<string>("UIMapShowNodeAfterIntro", StartGuide_WeaponUpgrade);

        if (!GuideFinish_MissionSet())
            Evt.Register<string>("UIMapShowNodeAfterIntro", StartGuide_MissionSet);

        if (!GuideFinish_MissionSetSurvival())
            Evt.Register<string>("UIMapShowNodeAfterIntro", StartGuide_MissionSetSurvival);
    }

    void OnDisable()
    {
        Evt.Unregister<string>("UIMapShowNodeAfterIntro", StartGuide_WeaponUpgrade);
        Evt.Unregister<string>("UIMapShowNodeAfterIntro", StartGuide_MissionSet);
        Evt.Unregister<string>("UIMapShowNodeAfterIntro", StartGuide_MissionSetSurvival);
    }

    public static void SetGuidekey(string dataKey, int currKey)
    {
        ObscuredPrefs.SetInt(dataKey, currKey);
    }

    public static void SetGuidekey(GuideType_Mainmenu guideType, int currKey)
    {
        string dataKey = GetGuideTypeString(guideType);

        SetGuidekey(dataKey, currKey);
    }

    public static int GetGuidekey(string dataKey)
    {
        // A missing key reads as 0, so a guide never seen starts at its first step.
        return ObscuredPrefs.GetInt(dataKey, 0);
    }

    public static int GetGuidekey(GuideType_Mainmenu guideType)
    {
        string dataKey = GetGuideTypeString(guideType);

        return GetGuidekey(dataKey);
    }

    /// <summary>
    /// The prefs key is the enum member name, so renaming a member loses the progress saved under
    /// it.
    /// </summary>
    public static string GetGuideTypeString(GuideType_Mainmenu guideType)
    {
        return guideType.ToString();
    }

    List<GuideData> m_curGuideDatas = new List<GuideData>();

    /// <summary>
    /// m_curGuideDatas must be set before this call; the StartGuide_ handlers set it.
    /// </summary>
    public void StartGuide(GuideType_Mainmenu guideType)
    {
        m_guideType = guideType;
        m_guideKey = GetGuidekey(guideType);

        ShowGuide();
    }
	
	#region Guides

    void ShowGuide()
    {
		// Selected step indices send a counter event with a fixed number; indices not listed send
		// nothing.
		switch(m_guideKey)
		{
			case 3: GameEventCollection.EventSend_Count( 6); break;
			case 7: GameEventCollection.EventSend_Count( 7); break;
			case 8: GameEventCollection.EventSend_Count( 8); break;
			case 10: GameEventCollection.EventSend_Count( 9); break;
			case 11: GameEventCollection.EventSend_Count(10); break;
			case 12: GameEventCollection.EventSend_Count(11); break;
			case 14: GameEventCollection.EventSend_Count(12); break;
			case 15: GameEventCollection.EventSend_Count(13); break;
			case 16: GameEventCollection.EventSend_Count(14); break;
			case 17: GameEventCollection.EventSend_Count(15); break;
			case 19: GameEventCollection.EventSend_Count(16); break;
			case 20: GameEventCollection.EventSend_Count(17); break;
		}
		
        // Past the last step the guide ends, which also ends an empty list, or a saved index
        // already at the end, at once.
        if (m_guideKey >= m_curGuideDatas.Count)
        {
            FinishGuide();
            return;
        }

        // The next index is saved before the step is shown, so the stored value counts the steps
        // reached. Example: with three steps starting at key 0, the saves go 1, 2, 3, and the call
        // with key 3 finishes.
        SetGuidekey(m_guideType, m_guideKey + 1);

        m_curData = m_curGuideDatas[m_guideKey];

        m_curHighLightTarget = m_curData.highLightTargetObj;
        // A target object set on the data wins; otherwise the path is looked up below this
        // transform, and a path that is not found leaves no target.
        if (m_curHighLightTarget == null && !string.IsNullOrEmpty(m_curData.highLightTargetPath))
        {
            var targetTransform = transform.Find(m_curData.highLightTargetPath);
            if (targetTransform != null)
                m_curHighLightTarget = targetTransform.gameObject;
        }

        // The blocker goes up at once to catch input, while the hint, the arrow and the target
        // lift wait for the step's delay.
        blocker.SetActive(true);
        guideInstruction.SetActive(false);
        arrow.SetActive(false);

        Evt.Dispatch(SHOW_GUIDE);

        Delayed.Call(m_curData.delayTime, () =>
        {
            SetHighLightTargetPanel();

            if (guideLabel != null && !string.IsNullOrEmpty(m_curData.localizeKey))
            {
                guideInstruction.SetActive(true);
                guideLabel.SetKey(m_curData.localizeKey);
            }

            // Taps on the blocker advance only when the step allows touchScreenSkip; otherwise
            // only a tap on the target can advance.
            blocker.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
            {
                if (m_curData.touchScreenSkip)
                {
                    NextGuide();

                    // Clearing the blocker handler after advancing keeps this same handler from
                    // advancing the guide a second time.
                    blocker.SafeComponent<UIButtonDelegate>().onClickHandler = () => { };
                }
            };

            if (m_curData.highLightTargetSkip && m_curHighLightTarget != null)
            {
                // A temporary UIButtonDelegate on the target advances the guide, and NextGuide
                // destroys it when the step ends.
                m_uiButtonDelegate = m_curHighLightTarget.AddComponent<UIButtonDelegate>();

                m_uiButtonDelegate.onClickHandler = () =>
                {
                    NextGuide();

                    blocker.SafeComponent<UIButtonDelegate>().onClickHandler = () => { };
                };

                if (m_curData.showArrow)
                {
                    arrow.SetActive(true);
                    arrow.transform.position = m_curHighLightTarget.transform.position;
                    
                    // The arrow is mirrored for targets left of world x = 0, and arrowOffset is
                    // then added in local space.
                    if (m_curHighLightTarget.transform.position.x < 0)
                        arrow.transform.localScale = new Vector3(-1f,1f,1f);                        
                    else
                        arrow.transform.localScale = new Vector3(1f,1f,1f);

                    var arrowPos = arrow.transform.localPosition;
                    arrowPos += m_curData.arrowOffset;
                    arrow.transform.localPosition = arrowPos;
                }
            }
        });
    }

    UIButtonDelegate m_uiButtonDelegate;
    void NextGuide()
    {
        // The target lift is undone before the index moves, while m_curHighLightTarget still names
        // this step's target.
        ReleaseHighLightTargetPanel();

        if (m_uiButtonDelegate != null)
        {
            Destroy(m_uiButtonDelegate);
        }

        Evt.Dispatch(FINISH_GUIDE);

        m_guideKey++;
        ShowGuide();
        
    }

    void FinishGuide()
    {
        blocker.SetActive(false);
        guideInstruction.SetActive(false);
        arrow.SetActive(false);

        // Only the in-memory index is reset; the saved prefs value stays at the list length.
        m_guideKey = 0;
        m_curData = null;
        m_curGuideDatas = null;
    }

    void SetHighLightTargetPanel()
    {
        if (m_curHighLightTarget == null)
            return;

        var panel = m_curHighLightTarget.GetComponent<UIPanel>();

        m_newHighLightPanel = panel == null;
        // A panel added here is toggled off and on so the target's widgets are picked up under it,
        // and it starts at depth 10.
        if (m_newHighLightPanel)
        {
            panel = m_curHighLightTarget.AddComponent<UIPanel>();
            m_curHighLightTarget.SetActive(false);
            m_curHighLightTarget.SetActive(true);
            panel.depth = 10;
        }

        // Adding 1100 lifts the target above the blocker; ReleaseHighLightTargetPanel subtracts
        // the same amount, so the two calls must stay paired.
        panel.depth += 1100;
    }

    void ReleaseHighLightTargetPanel()
    {
        if (m_curHighLightTarget == null)
            return;

        var panel = m_curHighLightTarget.GetComponent<UIPanel>();

        if (m_newHighLightPanel)
            Destroy(panel);
        else
            panel.depth -= 1100;
    }

    #endregion

    #region Guide Conditions

    void StartGuide_WeaponUpgrade(string name)
    {
        // Reacts only to the harbor node and only when no guide is running; this guide has no
        // unlock check beyond the one in OnEnable.
        if (name != "harborIn" || m_curData != null)
            return;

        
        m_curGuideDatas = weaponUpgradeDatas;
        StartGuide(GuideType_Mainmenu.GuideWeaponUpgrade);
    }

    void StartGuide_MissionSet(string name)
    {
        if (name != "harborIn" || m_curData != null)
            return;

        // Waits until the first spec-ops entry is unlocked.
        if (missionSet.specOps[0].Locked)
            return;

        m_curGuideDatas = missionSetDatas;
        StartGuide(GuideType_Mainmenu.GuideMissionSet);
    }

    void StartGuide_MissionSetSurvival(string name)
    {
        if (name != "harborIn" || m_curData != null)
            return;

        // Waits until the survival mission is unlocked.
        if (missionSet.GetSurvivalMission().Locked)
            return;
        
        m_curGuideDatas = survivalSetDatas;
        StartGuide(GuideType_Mainmenu.GuideMissionSet_Survival);
    }

    

    /// <summary>
    /// True once the saved index reaches the list length, so an empty list counts as finished.
    /// </summary>
    public bool GuideFinish_WeapinUpgrade()
    {
        return GetGuidekey(GuideType_Mainmenu.GuideWeaponUpgrade) >= weaponUpgradeDatas.Count;
    }
  

    public bool GuideFinish_MissionSet()
    {
        return GetGuidekey(GuideType_Mainmenu.GuideMissionSet) >= missionSetDatas.Count;
    }

    public bool GuideFinish_MissionSetSurvival()
    {
        return GetGuidekey(GuideType_Mainmenu.GuideMissionSet_Survival) >= survivalSetDatas.Count;
    }

    #endregion
}
