/*
 * Runs the tutorial's guide tips one at a time. Each tip has a string key, and its done flag is
 * kept in ObscuredPrefs under "guide_" plus the key; a flag never written reads as still pending.
 * Other code raises the showGuide and disGuide events through Evt, and guideComplute maps tutorial
 * waves to guides. showGuide hands the key and its matching guide object to the GuideTip on the
 * parent node. disGuide marks the key done, hides the tip and often chains to the next guide.
 * m_curGuideKey holds the one current key, and both handlers check it.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

public class GuideManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start. GuideSwapWeapon and GuideTip reach the manager and its key strings through it.
    /// </summary>
    public static GuideManager instance;
    public GameObject m_guideParentNode;

    public GameObject m_zoomGuide;
    public GameObject m_changeBulletGuide;
    public GameObject m_swapWeaponGuide;

    public GameObject m_grenadeGuide;
    public GameObject m_addHpGuide;
    public GameObject m_analepticGuide;
    public GameObject m_knifeGuide;

    public GameObject m_fireButton;
    public GameObject m_aimButton;

    /// <summary>
    /// During the tutorial these controls stay hidden until disGuide closes the change-bullet guide
    /// and the zoom guide.
    /// </summary>
    public GameObject m_zoom;
    public GameObject m_changeBullet;

    /// <summary>
    /// Empty means no guide is on screen. showGuide sets it, and disGuide clears it before chaining
    /// so the next guide's key sticks.
    /// </summary>
    private string m_curGuideKey = string.Empty;
    /// <summary>
    /// Each key is the prefs suffix and the localization key of the tip text. Lookups also match it
    /// against guide object names.
    /// </summary>
    public string GUIDE_KEY0_1 = "GuideSensity";    //开场：VR 建议灵敏度
    public string GUIDE_KEY0 = "ZoomGuide";         //开场：VR Zoom
    public string GUIDE_KEY1 = "DrumsShoot";        //开场：小鼓打靶
    public string GUIDE_KEY2 = "ChangeBullet";      //切换子弹类型
    public string GUIDE_KEY3 = "ShootHead";         //射击爆头
    public string GUIDE_KEY4 = "GuideSwapWeapons"; //切换武器
    public string GUIDE_KEY5 = "ShowHostageInf";    //人质信息提示
    public string GUIDE_KEY6 = "GuideShieldEnemy"; //射击护盾怪		
    public string GUIDE_KEY7 = "GuideGrenade";    //投掷物 手榴弹	
    public string GUIDE_KEY8 = "GuideHpAdd"; //加血		
    public string GUIDE_KEY9 = "GuideAnaleptic"; //兴奋剂		
    public string GUIDE_KEY10 = "GuideKnife"; //匕首		
    public string GUIDE_KEY11 = "GuideShootItem"; //射击拳击出来物品		
    public string GUIDE_KEY12 = "GuideKnife2"; //匕首2	
    /// <summary>
    /// Holds the seven guide objects added in Start. Lookups compare GameObject.name with a key, so
    /// those names must equal the key strings.
    /// </summary>
    private ArrayList m_objList = new ArrayList();
	// Use this for initialization
	void Start () 
    {
        // Registered before the mission check below, which dispatches SHOW_GUIDE and needs
        // showGuide already listening.
        Evt<string>.Register(SHOW_GUIDE, showGuide);
        Evt<string>.Register(DIS_SHOW_GUIDE, disGuide);

        m_objList.Add(m_zoomGuide);
        m_objList.Add(m_changeBulletGuide);
        m_objList.Add(m_swapWeaponGuide);
        m_objList.Add(m_grenadeGuide);
        m_objList.Add(m_addHpGuide);
        m_objList.Add(m_analepticGuide);
        m_objList.Add(m_knifeGuide);
        instance = this;
        // Before the tutorial is passed, every key except GUIDE_KEY11 is reset to pending, so each
        // run replays the guides. GUIDE_KEY11 relies on the default of true.
        if (!TutorialManager.TutorialPassed())
        {
            m_zoom.SetActive(false);
            m_changeBullet.SetActive(false);

            setGuideState(GUIDE_KEY0_1, true);
            setGuideState(GUIDE_KEY0, true);
            setGuideState(GUIDE_KEY1, true);
            setGuideState(GUIDE_KEY2, true);
            setGuideState(GUIDE_KEY3, true);
            setGuideState(GUIDE_KEY4, true);
            setGuideState(GUIDE_KEY5, true);
            setGuideState(GUIDE_KEY6, true);
            setGuideState(GUIDE_KEY7, true);
            setGuideState(GUIDE_KEY8, true);
            setGuideState(GUIDE_KEY9, true);
            setGuideState(GUIDE_KEY10, true);
            setGuideState(GUIDE_KEY12, true);
        }
        else
        {
            m_zoom.SetActive(true);
            m_changeBullet.SetActive(true);
        }

        ChallengeMission mission = ChallengeBalance.instance.currentMission;
        // Start_666 opens with the swap-weapon guide. Start_m1wh opens with GUIDE_KEY8, which
        // disGuide chains to GUIDE_KEY9 and then GUIDE_KEY7.
        if (mission.UniqueKey == ("Start_666"))
        {
            Evt<string>.Dispatch(SHOW_GUIDE, instance.GUIDE_KEY4);
        }
        else if (mission.UniqueKey == ("Start_m1wh"))
        {
            Evt<string>.Dispatch(SHOW_GUIDE, instance.GUIDE_KEY8);
        }
    }
		
	// Update is called once per frame
	void Update () 
    {
    }

    void OnDestroy()
    {
        Evt<string>.Unregister(SHOW_GUIDE, showGuide);
        Evt<string>.Unregister(DIS_SHOW_GUIDE, disGuide);
    }

    public static string SHOW_GUIDE = "showGuide";
    public static string DIS_SHOW_GUIDE = "disGuide";
    /// <summary>
    /// GuideTip reads this while building its close handlers, so showGuide sets it before calling
    /// showGuideText.
    /// </summary>
    public string getCurGuideKey()
    {
        return m_curGuideKey;
    }

    void showGuide(string key)
    {
        // A finished guide is ignored. This also stops disGuide's chained calls for finished
        // steps, and m_curGuideKey keeps its value.
        if (!getGuideState(key))
        {
            return;
        }
        
        m_curGuideKey = key;
        m_guideParentNode.SetActive(true);

        GameObject guideObj = null;
        // GUIDE_KEY12 borrows the object named GUIDE_KEY10. The general loop below still overrides
        // it if an object named GUIDE_KEY12 exists, because the last match wins.
        if (key == GUIDE_KEY12)
        {
            foreach (GameObject obj in m_objList)
            {
                if (obj.name == GUIDE_KEY10)
                {
                    guideObj = obj;
                }
            }
        }

        foreach (GameObject obj in m_objList)
        {
            if (obj.name == key)
            {
                guideObj = obj;
            }
        }       

        // With no matching object, the first click on the tip hides it instead of switching to the
        // pointer sprite.
        bool showTip = guideObj != null;

        // This delegate runs when the player closes the text tip, after GuideTip's own
        // sprite-or-hide handler.
        m_guideParentNode.GetComponent<GuideTip>().showGuideText(key, guideObj, showTip, delegate()
        {
                if (key == GUIDE_KEY4)
                {
                    if (guideObj)
                    {
                        GuideSwapWeapon swapWeapon = guideObj.GetComponent<GuideSwapWeapon>();
                        if (swapWeapon)
                        {
                            swapWeapon.SetWeaponObjDep();
                        }
                    }
                }
                // The knife tips hold the game until the knife is used; disGuide resumes it.
                if (key == GUIDE_KEY10 || key == GUIDE_KEY12)
                {
                    PlayerManager.instance.Pause(false);
                }

                // Depth 13 lifts the fire and aim buttons while the guide is up; disGuide puts
                // them back to 0.
                UIWidget uiWidget = m_fireButton.GetComponent<UIWidget>();
                if (uiWidget != null)
                {
                    uiWidget.depth = 13;
                }

                uiWidget = m_aimButton.GetComponent<UIWidget>();
                if (uiWidget != null)
                {
                    uiWidget.depth = 13;
                }
        });

        // Pauses the player while these tips are up; disGuide resumes them again on close.
        if (key == GUIDE_KEY5 || key == GUIDE_KEY12)
        {
            PlayerManager.instance.Pause(false);
        }
    }

    /// <summary>
    /// Moves the parent sprite up by 40. Pair each call with releasDepth so the depth returns to
    /// where it started.
    /// </summary>
    void AddDepth()
    {
        UISprite e_uiSp = m_guideParentNode.GetComponent<UISprite>();
        if (e_uiSp != null)
        {
            e_uiSp.depth += 40;
        }
    }
    void releasDepth()
    {
        UISprite e_uiSp = m_guideParentNode.GetComponent<UISprite>();
        if (e_uiSp != null)
        {
            e_uiSp.depth -= 40;
        }
    }

    void disGuide(string key)
    {
        // disAllGuide acts on whatever guide is current. GUIDE_KEY3 and GUIDE_KEY6 are only marked
        // done here, sending their count event once if still pending. They return without hiding
        // the tip or clearing m_curGuideKey. Other keys fall through as if passed by name.
        if (key == "disAllGuide") {
            key = m_curGuideKey;
            if (string.Empty == key) {
                return;
            }

            if (key == GUIDE_KEY3) {
                if (getGuideState(key))
                {
                    GameEventCollection.EventSend_Count(5);
                }
                setGuideState(key, false);
                return;
            }

            if (key == GUIDE_KEY6)
            {
                if (getGuideState(key))
                {
                    GameEventCollection.EventSend_Count(72);
                }
                setGuideState(key, false);
                return;
            }
        }
        // Dismissing a guide that is not on screen does nothing, so a stale event cannot close a
        // different tip.
        if (key != m_curGuideKey)
        {
            return;
        }

        // The knife guide cannot close while GUIDE_KEY5 is still pending; GUIDE_KEY5's own
        // dismissal shows GUIDE_KEY10 afterwards.
        if (key == GUIDE_KEY10 && getGuideState(GUIDE_KEY5))
        {
            return;
        }
     
        if (!getGuideState(key))
        {
            return;
        }

        // GUIDE_KEY12 matches both checks, so it resumes twice, matching the two pauses made in
        // showGuide and its close delegate.
        if (key == GUIDE_KEY5 || key == GUIDE_KEY12)
        {
            PlayerManager.instance.Resume(false);
        }

        if (key == GUIDE_KEY10 || key == GUIDE_KEY12)
        {
            PlayerManager.instance.Resume(false);
        }

        setGuideState(key, false);

        m_guideParentNode.GetComponent<GuideTip>().Hide();

        string gObjName = key;
        if (key == GUIDE_KEY12)
        {
            gObjName = GUIDE_KEY10;
        }

        // Hides each listed object with that name; for GUIDE_KEY12 this is the GUIDE_KEY10 object
        // it borrowed.
        foreach (GameObject obj in m_objList)
        {
            if (obj.name == gObjName)
            {
                obj.SetActive(false);
            }
        }

        m_curGuideKey = string.Empty;

        UIWidget uiWidget = m_fireButton.GetComponent<UIWidget>();
        if (uiWidget != null)
        {
            uiWidget.depth = 0;
        }
        uiWidget = m_aimButton.GetComponent<UIWidget>();
        if (uiWidget != null)
        {
            uiWidget.depth = 0;
        }

        // Chains run GUIDE_KEY8 to KEY9 to KEY7, GUIDE_KEY5 to KEY10, GUIDE_KEY2 to KEY1, and
        // GUIDE_KEY0_1 to KEY0. Each step shows only if still pending.
        if (key == GUIDE_KEY8)
        {
            showGuide(GUIDE_KEY9);
        }
        
        if (key == GUIDE_KEY9)
        {
            showGuide(GUIDE_KEY7);
        }

        if (key == GUIDE_KEY5)
        {
            GameEventCollection.EventSend_Count(19);
            showGuide(GUIDE_KEY10);
        }

        if (key == GUIDE_KEY2)
        {
            showGuide(GUIDE_KEY1);
            m_changeBullet.SetActive(true);
            GameEventCollection.EventSend_Count(3);
        }

        if (key == GUIDE_KEY0_1)
        {
            showGuide(GUIDE_KEY0);
        }

        // Closing the zoom guide reveals the zoom control hidden in Start.
        if (key == GUIDE_KEY0)
        {
            m_zoom.SetActive(true);
            GameEventCollection.EventSend_Count(2);
        }

        if (key == GUIDE_KEY1)
        {
            GameEventCollection.EventSend_Count(4);
        }

        if (key == GUIDE_KEY4)
        {
            GameEventCollection.EventSend_Count(18);
        }
        
        if (key == GUIDE_KEY10 || key == GUIDE_KEY12)
        {
            GameEventCollection.EventSend_Count(71);
        }


        if (key == GUIDE_KEY7)
        {
            GameEventCollection.EventSend_Count(73);
        }
    }

    /// <summary>
    /// true means pending and false means done.
    /// </summary>
    public void setGuideState(string key, bool enable)
    {
        ObscuredPrefs.SetBool("guide_" + key, enable);
    }

    public bool getGuideState(string key)
    {
        // A key never written counts as pending, so a new guide key shows by default.
        return ObscuredPrefs.GetBool("guide_" + key, true);
    }

    /// <summary>
    /// Only the StartTutorialAllInOne mission acts on waves. Wave 3 shows GUIDE_KEY0_1, which
    /// chains to the zoom guide, and wave 4 shows GUIDE_KEY2, which chains to GUIDE_KEY1. Wave 5
    /// dismisses GUIDE_KEY1 if it is current. Every other case leaves guideKey empty.
    /// </summary>
    public void guideComplute(int enemyWaveIndex)
    {
        int missionIndex = ChallengeBalance.instance.currentMission.missionIndex;
        string missionKey = ChallengeBalance.instance.currentMission.UniqueKey;
        string guideKey = string.Empty;

        if (missionKey == ("StartTutorialAllInOne"))
        {
            if (enemyWaveIndex == 3)
            {
                guideKey = GUIDE_KEY0_1;
            }
            else if (enemyWaveIndex == 4)
            {
                guideKey = GUIDE_KEY2;
            }
            else if (enemyWaveIndex == 5)
            {
                disGuide(GUIDE_KEY1);
            }
            else if (enemyWaveIndex == 6)
            {
            }


        }
        else if (missionKey == ("Start_666"))
        {
        }
        else if (missionKey == ("Start_m1wh"))
        {
            if (enemyWaveIndex == 2)
            {
            }
        }
        else if (missionKey == ("Start_m2wh"))
        {

        }

        if (string.Empty != guideKey)
        {
            showGuide(guideKey);
        }      
    }
}
