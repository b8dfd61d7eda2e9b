/*
 * A menu button that shows one challenge mission as locked, unlocked or finished and opens its
 * briefing panel when selected. InitUI stores the mission, its set, the mission list and the
 * button's index, registers SetSelected for the shared selection event, and draws icons and labels
 * through SetUI. A click dispatches that event with the button's index, and SetSelected compares
 * the dispatched index with its own, so only the matching button stays selected and shows its
 * briefing. OnDisable clears the selection and removes the handler.
 */
using UnityEngine;
using UnityHelpers;

public class ChallengeMissionButton : UISelectBase {
    /// <summary>
    /// SetUI assigns these states in order and keeps the last one that applies, so a finished
    /// mission shows as Finished even though it is also unlocked.
    /// </summary>
    public enum MissionState
    {
        Lock,
        UnLock_unFinish,
        Finished,
    }

    public const string Evt_MissionButtonSelected = "Evt_Mission_Button_Selected";

    public GameObject LockIcon;
    public GameObject UnlockIcon;
    public GameObject FinishedIcon;

    public GameObject SelectIcon;
    public GameObject SelectIcon_lock;

    public GameObject clickButton;

    public UIText missionIndexLabel;
    public UIText missionNameLabel;

    private MissionState _missionState;
    private ChallengeMissionSet _missionSet;
    private System.Collections.Generic.List<ChallengeMission> _missionArray;
    private ChallengeMission _mission;
    private int _index;

    protected bool _selected = false;
    public override bool selected
    {
        get { return _selected; }
        set
        {
            this._selected = value;
            // The plain highlight is set before the null check, so a button that has no mission
            // yet still toggles it.
            SelectIcon.SetActive(value);
            if (_mission == null)
                return;
            // When a locked variant exists, a locked mission shows only SelectIcon_lock and an
            // unlocked one only SelectIcon, so just one highlight is visible at a time.
            if (SelectIcon_lock) {
                if (_mission.Locked) {
                    SelectIcon_lock.SetActive(value);
                    SelectIcon.SetActive(false);
                }
                else {
                    SelectIcon.SetActive(value);
                    SelectIcon_lock.SetActive(false);
                }
            }
            else {
                SelectIcon.SetActive(value);
            }

            // Deselecting ends here; only a selection swaps the briefing panels.
            if (!_selected)
                return;

            if (_mission.missionType == ChallengeMission.Type.boss)
            {
                if (ChallengeMissionSetControler.instance.bossbriefing != null)
                {
                    ChallengeMissionSetControler.instance.briefing.gameObject.SetActive(false);
                    ChallengeMissionSetControler.instance.bossbriefing.gameObject.SetActive(true);
                    ChallengeMissionSetControler.instance.bossbriefing.Show(_mission, _missionSet, _missionArray, false, false, false, false, false);
                }
            }
            else if (_mission.missionType == ChallengeMission.Type.survival)
            {
                if (ChallengeMissionSetControler.instance.briefing != null)
                {
                    // From here on, _mission is the set's survival mission rather than the one
                    // passed to InitUI, and its briefing gets no mission list.
                    _mission = _missionSet.GetSurvivalMission();
                    ChallengeMissionSetControler.instance.briefing.gameObject.SetActive(true);
                    ChallengeMissionSetControler.instance.bossbriefing.gameObject.SetActive(false);
                    ChallengeMissionSetControler.instance.briefing.Show(_mission, _missionSet, null, true, false, false, false, false);
                }
            }
            else
            {
                if (ChallengeMissionSetControler.instance.briefing != null)
                {
                    ChallengeMissionSetControler.instance.briefing.gameObject.SetActive(true);
                    ChallengeMissionSetControler.instance.bossbriefing.gameObject.SetActive(false);
                    ChallengeMissionSetControler.instance.briefing.Show(_mission, _missionSet, _missionArray, false, false, false, false, false);
                }
            }
        }
    }

    void Awake()
    {
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
        selected = false;
        EvtBase<EvtDelegate<int>>.Unregister(Evt_MissionButtonSelected, SetSelected);
    }

    void SetSelected(int index)
    {
        // With a dispatched index of 2, the button whose _index is 2 becomes selected and every
        // other button handling the event is deselected.
        selected = _index == index;
    }

    public void InitUI(ChallengeMission challengeMission, ChallengeMissionSet challengeMissionSet, System.Collections.Generic.List<ChallengeMission> missionArray, int index, bool select = false)
    {
        _missionSet = challengeMissionSet;
        _mission = challengeMission;
        _missionArray = missionArray;
        _index = index;

        // Registration comes before the dispatch below, so this button receives its own selection
        // event.
        EvtBase<EvtDelegate<int>>.Register(Evt_MissionButtonSelected, SetSelected);

        SetUI();
        clickButton.SafeComponent<UIButtonDelegate>().onClickHandler = () => { Evt<int>.Dispatch(Evt_MissionButtonSelected, _index); };

        // A button that is already selected dispatches again, so the other buttons deselect and
        // this one shows its briefing again; otherwise the select argument is applied directly,
        // with no event.
        if (selected)
        {
            Evt<int>.Dispatch(Evt_MissionButtonSelected, _index);
        }
        else
        {
            selected = select;
        }
    }

    void SetUI()
    {
        _missionState = MissionState.Lock;
        // Reading Locked can also persist an unlock when the mission's preceding mission, or all
        // of its set's specOp missions for a boss, are finished.
        if (!_mission.Locked)
        {
            _missionState = MissionState.UnLock_unFinish;
        }
        if (_mission.HasAlreadyFinishedMission)
        {
            _missionState = MissionState.Finished;
        }
        // The first time the mission shows unlocked, its popup is queued.
        if (_mission.IsItFirstUnlock && _mission.popupOnFirstUnlock != MenuTutorialPopup.MenuTutorialPopupType.NO_POPUP)
        {
            // The flag is cleared before the popup is queued, so the popup is queued only on this
            // first unlocked display.
            _mission.IsItFirstUnlock = false;
            PopupsHelper.MenuTutorialPopupsQueue.showPopup(_mission.popupOnFirstUnlock);
        }

        if (LockIcon)
            LockIcon.SetActive(_missionState == MissionState.Lock);

        if (UnlockIcon)
            UnlockIcon.SetActive(_missionState == MissionState.UnLock_unFinish);

        if (FinishedIcon)
            FinishedIcon.SetActive(_missionState == MissionState.Finished);

        if (missionIndexLabel != null)
        {
            // Numbers run five per chapter: chapterId 1 and index 2 give 1 * 5 + 2 + 1 = 8.
            missionIndexLabel.text = "" + (_mission.chapterId * 5 + _index + 1);
        }
        if (missionNameLabel != null)
        {
            // Only survival, specOp and boss set the name, so a primary mission keeps whatever
            // text the label already had.
            if (_mission.missionType == ChallengeMission.Type.survival)
            {
                missionNameLabel.text = "生存";
            }
            if (_mission.missionType == ChallengeMission.Type.specOp)
            {
                missionNameLabel.text = "挑战";
            }
            if (_mission.missionType == ChallengeMission.Type.boss)
            {
                missionNameLabel.text = "首领";
            }
        }
    }
}
