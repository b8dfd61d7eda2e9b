/*
 * Drives a paged mission-selection map for one challenge mission set: each page shows five
 * numbered mission slots for one chapter, plus that chapter's spec-op and survival buttons, and
 * clicking any of them opens the matching briefing panel and highlights the clicked button.
 * OnEnable picks the starting mission, derives the page position and chapter from its one-based
 * mission index, binds every button, and wires the next and previous arrows, which shift the
 * position by five and rebuild the same bindings. SetMapUI swaps in the chapter's map objects and
 * refreshes the cached button, highlight and label references, so it must run before any code that
 * touches them. The current set, mission and mission list live in static fields that the click
 * handlers read. CreateMissionSetView finally reopens the briefing for the current mission.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;

public class PlayMissionSetSlot : MonoBehaviour {
	/// <summary>
	/// The five slot buttons. When mapRoot_primary is set, SetMapUI overwrites them from the active
	/// chapter map; otherwise the assigned objects are used as they are.
	/// </summary>
	public GameObject[] MissionButton = new GameObject[5];

	/// <summary>
	/// The "Selection" highlight child of each slot, parallel to MissionButton by index;
	/// SetButtonActive switches these.
	/// </summary>
	private GameObject[] MissionSelection = new GameObject[5];

	/// <summary>
	/// The label on each slot's "name" child, refreshed with UpdateNGUIText after the slot number
	/// text changes.
	/// </summary>
	private UILabelExt[] MissionBackgroundText = new UILabelExt[5];

	public GameObject mapRoot_primary;

	public GameObject mapRoot_spec;

	public GameObject mapRoot_survival;

	public GameObject nextButton;

	public GameObject previousButton;

	/// <summary>
	/// Position of currentIndex within its page, 1 to 5. A remainder of 0 is stored as 5, so index
	/// 10 stays on the page holding 6 to 10. currentIndex - currentNum is the zero-based list
	/// position of the page's first slot.
	/// </summary>
	private int currentNum;

	/// <summary>
	/// One-based mission index that fixes which page is shown; next and previous move it in steps
	/// of five.
	/// </summary>
	private int currentIndex;

	/// <summary>
	/// Computed as (currentIndex - 1) / 5, so indices 1 to 5 give chapter 0 and 6 to 10 give
	/// chapter 1. It picks the map object and the spec-op mission.
	/// </summary>
	private int chapterId;

	private GameObject mapRoot;

	public ChallengeMissionSet missionSet;

	/// <summary>
	/// Spec-op button parts for the chapter shown. SetMapUI resets them to null and fills them only
	/// when mapRoot_spec has a child named by the chapter number, so callers test specButton before
	/// use.
	/// </summary>
	private GameObject specButton;

	private GameObject specSelection;

	private GameObject specLock;

	private UILabelExt specBackgroundText;

	/// <summary>
	/// Survival button parts, reset and filled by SetMapUI the same way as the spec-op ones.
	/// </summary>
	private GameObject survivalButton;

	private GameObject survivalSelection;

	private UILabelExt survivalBackgroundText;

	public BriefingPanel briefing;

	public BriefingPanel bossbriefing;

	/// <summary>
	/// OnEnable assigns currentSet, currentMission and missionsArray from missionSet; the click
	/// handlers and CheckWorldUnlocked read them afterwards.
	/// </summary>
	public static ChallengeMissionSet currentSet;

	public static ChallengeMission currentMission = null;

	public static List<ChallengeMission> missionsArray;

	[NonSerialized]
	public static bool animateCompletedMission;

	[NonSerialized]
	public static bool animateSpecOpsUnlocked;

	public static PlayMissionSetSlot instance;

	public ChallengeMissionsScreen challengeMissionsScreen;

	[SerializeField]
	private BundleDownloader bundleDownloader;

	private bool lastMissionSetLocked = true;

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Makes the chapter's map the only visible one and recaches the slot, highlight and label
	/// references, along with the spec-op and survival parts for that chapter.
	/// </summary>
	private void SetMapUI(int mapIndex)
	{
		// Without a primary map root, only the highlight and label references are rebuilt from the
		// assigned buttons; the spec and survival references keep their earlier values.
		if (mapRoot_primary == null)
		{
			int slot = 0;
			GameObject[] missionButton = MissionButton;
			foreach (GameObject gameObject in missionButton)
			{
				MissionSelection[slot] = gameObject.FindGameObjectWithNameInChilds("Selection");
				MissionBackgroundText[slot] = gameObject.FindGameObjectWithNameInChilds("name").GetComponent<UILabelExt>();
				slot++;
			}
			return;
		}
		// Every chapter map is hidden first, so only the child named "map" plus the index stays
		// visible.
		for (int k = 0; k < mapRoot_primary.transform.childCount; k++)
		{
			mapRoot_primary.transform.GetChild(k).gameObject.SetActive(false);
		}
		string n = "map" + mapIndex;
		mapRoot = mapRoot_primary.FindGameObjectWithNameInChilds(n);
		mapRoot.SetActive(true);
		// Slots are children named "1" to "5" under the map; each one's "button_label" child
		// becomes the slot button at array position l - 1.
		for (int l = 1; l < 6; l++)
		{
			MissionButton[l - 1] = mapRoot.FindGameObjectWithNameInChilds(l.ToString()).FindGameObjectWithNameInChilds("button_label");
		}
		int slotIndex = 0;
		GameObject[] missionButton2 = MissionButton;
		foreach (GameObject button in missionButton2)
		{
			MissionSelection[slotIndex] = button.FindGameObjectWithNameInChilds("Selection");
			MissionBackgroundText[slotIndex] = button.FindGameObjectWithNameInChilds("name").GetComponent<UILabelExt>();
			slotIndex++;
		}
		specButton = null;
		specSelection = null;
		specLock = null;
		specBackgroundText = null;
		// Only the child whose name equals the chapter number is activated and cached. If no child
		// matches, the spec references stay null and the callers skip the spec button.
		for (int m = 0; m < mapRoot_spec.transform.childCount; m++)
		{
			GameObject specRoot = mapRoot_spec.transform.GetChild(m).gameObject;
			if (specRoot.name.Equals(mapIndex.ToString()))
			{
				specRoot.SetActive(true);
				specButton = specRoot.FindGameObjectWithNameInChilds("button_label");
				specSelection = specButton.FindGameObjectWithNameInChilds("Selection");
				specLock = specButton.FindGameObjectWithNameInChilds("lock");
				specBackgroundText = specButton.FindGameObjectWithNameInChilds("name").GetComponent<UILabelExt>();
				continue;
			}
			specRoot.SetActive(false);
		}
		survivalButton = null;
		survivalSelection = null;
		survivalBackgroundText = null;
		for (int o = 0; o < mapRoot_survival.transform.childCount; o++)
		{
			GameObject survivalRoot = mapRoot_survival.transform.GetChild(o).gameObject;
			if (survivalRoot.name.Equals(mapIndex.ToString()))
			{
				survivalRoot.SetActive(true);
				survivalButton = survivalRoot.FindGameObjectWithNameInChilds("button_label");
				survivalSelection = survivalButton.FindGameObjectWithNameInChilds("Selection");
				survivalBackgroundText = survivalButton.FindGameObjectWithNameInChilds("name").GetComponent<UILabelExt>();
			}
			else
			{
				survivalRoot.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Advances one page of five missions and rebuilds every binding for the new chapter. Adding 5
	/// leaves currentIndex % 5 unchanged, so currentNum keeps its value through the next-button
	/// test. Example: from index 7 (currentNum 2) it moves to 12, the page base becomes 10, the
	/// chapter becomes 2 and the labels read 11 to 15. Next is then hidden when 10 + 5 &gt;=
	/// missionsArray.Count.
	/// </summary>
	private void next()
	{
		currentIndex = currentIndex + 5;
		previousButton.SetActive(true);
		if (currentIndex - currentNum + 5 >= missionsArray.Count)
		{
			nextButton.SetActive(false);
		}
		currentNum = currentIndex % 5;
		if (currentNum == 0)
		{
			currentNum = 5;
		}
		chapterId = (currentIndex - 1) / 5;
		SetMapUI(chapterId);
		// Clears any highlight left over from the previous page before the new handlers are bound.
		SetButtonActive(Buttons.inactive);
		if ((bool)specButton)
		{
			UIText component = specButton.FindGameObjectWithNameInChilds("mission_label").GetComponent<UIText>();
			component.text = "挑战";
			specBackgroundText.UpdateNGUIText();
			List<ChallengeMission> specArray = missionSet.specOps;
			ChallengeMission curSpecMission = null;
			// Keeps the last spec-op whose chapterId matches. The Complete mark then follows
			// HasAlreadyFinishedMission and the lock icon follows Locked.
			foreach (ChallengeMission item in specArray)
			{
				if (item.chapterId == chapterId)
				{
					curSpecMission = item;
				}
			}
			GameObject gameObject = specButton.FindGameObjectWithNameInChilds("Complete");
			gameObject.SetActive(curSpecMission.HasAlreadyFinishedMission);
			specLock.SetActive(curSpecMission.Locked);
			// The handler captures this page's spec mission and list. Clicking it shows the
			// regular briefing and highlights the spec button.
			specButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
			{
				if (briefing != null)
				{
					briefing.gameObject.SetActive(true);
					bossbriefing.gameObject.SetActive(false);
					briefing.Show(curSpecMission, currentSet, specArray, false, false, false, false, false);
					Buttons buttons = Buttons.ButtonSpec;
					SetButtonActive(buttons);
				}
			};
		}
		if ((bool)survivalButton)
		{
			UIText survivalLabel = survivalButton.FindGameObjectWithNameInChilds("mission_label").GetComponent<UIText>();
			survivalLabel.text = "生存";
			survivalBackgroundText.UpdateNGUIText();
			ChallengeMission curSurvivalMission = missionSet.GetSurvivalMission();
			GameObject survivalCompleteMark = survivalButton.FindGameObjectWithNameInChilds("Complete");
			// For survival the Complete mark follows the mission's Locked flag instead, and is
			// shown while the mission is unlocked.
			survivalCompleteMark.SetActive(!curSurvivalMission.Locked);
			survivalButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
			{
				if (briefing != null)
				{
					// The survival mission is fetched again at click time, so the briefing
					// receives the set's mission as it is then.
					curSurvivalMission = missionSet.GetSurvivalMission();
					briefing.gameObject.SetActive(true);
					bossbriefing.gameObject.SetActive(false);
					// Survival briefings get no mission list and pass true where the other buttons
					// pass false.
					briefing.Show(curSurvivalMission, currentSet, null, true, false, false, false, false);
					Buttons buttons = Buttons.ButtonSurvival;
					SetButtonActive(buttons);
				}
			};
		}
		for (int i = 0; i < 5; i++)
		{
			// The per-iteration copy is needed because the lambda would otherwise capture the
			// shared loop variable and see 5 once the loop ends.
			int slot = i;
			UIText missionLabel = MissionButton[i].FindGameObjectWithNameInChilds("mission_label").GetComponent<UIText>();
			// The label is one-based: on the page whose base is 5 the slots read 6 to 10, while
			// their list positions are 5 to 9.
			missionLabel.text = string.Empty + (currentIndex - currentNum + slot + 1);
			MissionBackgroundText[i].UpdateNGUIText();
			MissionButton[i].SetActive(true);
			// Slots past the end of missionsArray are hidden and the loop moves on to the next
			// slot, so the CreateMissionSetView check and the toggle below are skipped for them.
			if ((bool)MissionButton[i] && currentIndex - currentNum + slot < missionsArray.Count)
			{
				GameObject completeMark = MissionButton[i].FindGameObjectWithNameInChilds("Complete");
				completeMark.SetActive(!missionsArray[currentIndex - currentNum + slot].Locked);
				// The handler reads currentIndex and currentNum when it is clicked, not when it is
				// bound; every page change rebinds all slots, so the two values agree.
				MissionButton[i].SafeComponent<UIButtonDelegate>().onClickHandler = delegate
				{
					if (briefing != null)
					{
						ChallengeMission challengeMission = missionsArray[currentIndex - currentNum + slot];
						// Boss missions use bossbriefing and every other type uses briefing;
						// whichever panel is not used is deactivated.
						if (challengeMission.missionType == ChallengeMission.Type.boss)
						{
							briefing.gameObject.SetActive(false);
							bossbriefing.gameObject.SetActive(true);
							bossbriefing.Show(missionsArray[currentIndex - currentNum + slot], currentSet, missionsArray, false, false, false, false, false);
						}
						else
						{
							briefing.gameObject.SetActive(true);
							bossbriefing.gameObject.SetActive(false);
							briefing.Show(missionsArray[currentIndex - currentNum + slot], currentSet, missionsArray, false, false, false, false, false);
						}
						Buttons button = Buttons.inactive;
						// slot + 1 maps to Button1 to Button5, which SetButtonActive turns into
						// MissionSelection[slot].
						switch (slot + 1)
						{
						case 1:
							button = Buttons.Button1;
							break;
						case 2:
							button = Buttons.Button2;
							break;
						case 3:
							button = Buttons.Button3;
							break;
						case 4:
							button = Buttons.Button4;
							break;
						case 5:
							button = Buttons.Button5;
							break;
						}
						SetButtonActive(button);
					}
				};
			}
			else
			{
				MissionButton[i].SetActive(false);
				continue;
			}
			// When the page reached holds the current mission's index, CreateMissionSetView
			// reopens that mission's briefing and highlight.
			if (currentIndex == currentMission.missionIndex)
			{
				CreateMissionSetView(missionSet);
			}
			// Deactivating and then reactivating the slot makes Unity run its components'
			// OnDisable and OnEnable again.
			MissionButton[i].SetActive(false);
			MissionButton[i].SetActive(true);
		}
	}

	/// <summary>
	/// Moves back one page of five and rebuilds the bindings the same way next does. Previous is
	/// hidden once currentIndex &lt;= 5, which is the first page. Example: from 12 it goes to 7,
	/// currentNum becomes 2, the chapter becomes 1 and the labels read 6 to 10.
	/// </summary>
	private void previous()
	{
		currentIndex = currentIndex - 5;
		nextButton.SetActive(true);
		currentNum = currentIndex % 5;
		if (currentIndex <= 5)
		{
			previousButton.SetActive(false);
		}
		if (currentNum == 0)
		{
			currentNum = 5;
		}
		chapterId = (currentIndex - 1) / 5;
		SetMapUI(chapterId);
		SetButtonActive(Buttons.inactive);
		if ((bool)specButton)
		{
			UIText component = specButton.FindGameObjectWithNameInChilds("mission_label").GetComponent<UIText>();
			component.text = "挑战";
			specBackgroundText.UpdateNGUIText();
			List<ChallengeMission> specArray = missionSet.specOps;
			ChallengeMission curSpecMission = null;
			foreach (ChallengeMission item in specArray)
			{
				if (item.chapterId == chapterId)
				{
					curSpecMission = item;
				}
			}
			GameObject gameObject = specButton.FindGameObjectWithNameInChilds("Complete");
			gameObject.SetActive(curSpecMission.HasAlreadyFinishedMission);
			specLock.SetActive(curSpecMission.Locked);
			specButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
			{
				if (briefing != null)
				{
					briefing.gameObject.SetActive(true);
					bossbriefing.gameObject.SetActive(false);
					briefing.Show(curSpecMission, currentSet, specArray, false, false, false, false, false);
					Buttons buttons = Buttons.ButtonSpec;
					SetButtonActive(buttons);
				}
			};
		}
		if ((bool)survivalButton)
		{
			UIText survivalLabel = survivalButton.FindGameObjectWithNameInChilds("mission_label").GetComponent<UIText>();
			survivalLabel.text = "生存";
			survivalBackgroundText.UpdateNGUIText();
			ChallengeMission curSurvivalMission = missionSet.GetSurvivalMission();
			GameObject survivalCompleteMark = survivalButton.FindGameObjectWithNameInChilds("Complete");
			survivalCompleteMark.SetActive(!curSurvivalMission.Locked);
			survivalButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
			{
				if (briefing != null)
				{
					curSurvivalMission = missionSet.GetSurvivalMission();
					briefing.gameObject.SetActive(true);
					bossbriefing.gameObject.SetActive(false);
					briefing.Show(curSurvivalMission, currentSet, null, true, false, false, false, false);
					Buttons buttons = Buttons.ButtonSurvival;
					SetButtonActive(buttons);
				}
			};
		}
		for (int i = 0; i < 5; i++)
		{
			int slot = i;
			UIText missionLabel = MissionButton[i].FindGameObjectWithNameInChilds("mission_label").GetComponent<UIText>();
			missionLabel.text = string.Empty + (currentIndex - currentNum + slot + 1);
			MissionBackgroundText[i].UpdateNGUIText();
			MissionButton[i].SetActive(true);
			// Only slots whose list position lies inside missionsArray get a Complete update and a
			// click handler here.
			if ((bool)MissionButton[i] && currentIndex - currentNum + slot < missionsArray.Count)
			{
				GameObject completeMark = MissionButton[i].FindGameObjectWithNameInChilds("Complete");
				completeMark.SetActive(!missionsArray[currentIndex - currentNum + slot].Locked);
				MissionButton[i].SafeComponent<UIButtonDelegate>().onClickHandler = delegate
				{
					if (briefing != null)
					{
						ChallengeMission challengeMission = missionsArray[currentIndex - currentNum + slot];
						if (challengeMission.missionType == ChallengeMission.Type.boss)
						{
							briefing.gameObject.SetActive(false);
							bossbriefing.gameObject.SetActive(true);
							bossbriefing.Show(missionsArray[currentIndex - currentNum + slot], currentSet, missionsArray, false, false, false, false, false);
						}
						else
						{
							briefing.gameObject.SetActive(true);
							bossbriefing.gameObject.SetActive(false);
							briefing.Show(missionsArray[currentIndex - currentNum + slot], currentSet, missionsArray, false, false, false, false, false);
						}
						Buttons button = Buttons.inactive;
						switch (slot + 1)
						{
						case 1:
							button = Buttons.Button1;
							break;
						case 2:
							button = Buttons.Button2;
							break;
						case 3:
							button = Buttons.Button3;
							break;
						case 4:
							button = Buttons.Button4;
							break;
						case 5:
							button = Buttons.Button5;
							break;
						}
						SetButtonActive(button);
					}
				};
			}
			if (currentIndex == currentMission.missionIndex)
			{
				CreateMissionSetView(missionSet);
			}
			MissionButton[i].SetActive(false);
			MissionButton[i].SetActive(true);
		}
	}

	/// <summary>
	/// Keeps at most one highlight on. All five slot highlights, plus the spec and survival ones
	/// when they exist, are switched off, and then the one for button is switched on. Passing
	/// inactive leaves them all off.
	/// </summary>
	private void SetButtonActive(Buttons button)
	{
		int slotIndex = 0;
		GameObject[] missionButton = MissionButton;
		// MissionButton is walked only for its length of five; the counter indexes
		// MissionSelection.
		foreach (GameObject gameObject in missionButton)
		{
			MissionSelection[slotIndex].SetActive(false);
			slotIndex++;
		}
		if (specSelection != null)
		{
			specSelection.SetActive(false);
		}
		if (survivalSelection != null)
		{
			survivalSelection.SetActive(false);
		}
		switch (button)
		{
		case Buttons.Button1:
			MissionSelection[0].SetActive(true);
			break;
		case Buttons.Button2:
			MissionSelection[1].SetActive(true);
			break;
		case Buttons.Button3:
			MissionSelection[2].SetActive(true);
			break;
		case Buttons.Button4:
			MissionSelection[3].SetActive(true);
			break;
		case Buttons.Button5:
			MissionSelection[4].SetActive(true);
			break;
		case Buttons.ButtonSpec:
			if (specSelection != null)
			{
				specSelection.SetActive(true);
			}
			break;
		case Buttons.ButtonSurvival:
			if (survivalSelection != null)
			{
				survivalSelection.SetActive(true);
			}
			break;
		}
	}

	/// <summary>
	/// Runs each time the panel is shown. It publishes the set to the static fields, picks the
	/// mission to centre on, builds the page that contains it and wires the arrows.
	/// </summary>
	public void OnEnable()
	{
		currentSet = missionSet;
		currentMission = missionSet.GetCurrentMainMission();
		missionsArray = missionSet.missions;
		// If ChallengeBalance holds a mission of any type other than primary, the view moves to
		// that mission's chapter through GetCurrChapterMission.
		if (MonoSingleton<ChallengeBalance>.instance.currentMission != null && MonoSingleton<ChallengeBalance>.instance.currentMission.missionType != ChallengeMission.Type.primary)
		{
			currentMission = missionSet.GetCurrChapterMission(MonoSingleton<ChallengeBalance>.instance.currentMission.chapterId);
		}
		// With no current mission, the first one is unlocked and chosen. Once the tutorial is
		// passed, the second is unlocked and chosen instead, which needs at least two missions in
		// the list.
		if (currentMission == null)
		{
			currentMission = missionsArray[0];
			missionsArray[0].Locked = false;
			if (TutorialManager.TutorialPassed())
			{
				missionsArray[1].Locked = false;
				currentMission = missionsArray[1];
			}
		}
		currentIndex = currentMission.missionIndex;
		// Example: missionIndex 10 gives 10 % 5 = 0, stored as 5. The page base is then 5 and the
		// chapter is (10 - 1) / 5 = 1, so the slots show 6 to 10 with 10 in slot five.
		currentNum = currentIndex % 5;
		if (currentNum == 0)
		{
			currentNum = 5;
		}
		chapterId = (currentIndex - 1) / 5;
		SetMapUI(chapterId);
		// Indices 1 to 5 make up the first page, so previous is hidden there.
		if (currentIndex <= 5)
		{
			previousButton.SetActive(false);
		}
		else
		{
			previousButton.SetActive(true);
		}
		// Next is shown only if some mission lies beyond this page's five list positions.
		if (currentIndex - currentNum + 5 >= missionsArray.Count)
		{
			nextButton.SetActive(false);
		}
		else
		{
			nextButton.SetActive(true);
		}
		if ((bool)specButton)
		{
			UIText component = specButton.FindGameObjectWithNameInChilds("mission_label").GetComponent<UIText>();
			component.text = "挑战";
			specBackgroundText.UpdateNGUIText();
			List<ChallengeMission> specArray = missionSet.specOps;
			ChallengeMission curSpecMission = null;
			foreach (ChallengeMission item in specArray)
			{
				if (item.chapterId == chapterId)
				{
					curSpecMission = item;
				}
			}
			GameObject gameObject = specButton.FindGameObjectWithNameInChilds("Complete");
			gameObject.SetActive(curSpecMission.HasAlreadyFinishedMission);
			specLock.SetActive(curSpecMission.Locked);
			specButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
			{
				if (briefing != null)
				{
					briefing.gameObject.SetActive(true);
					bossbriefing.gameObject.SetActive(false);
					briefing.Show(curSpecMission, currentSet, specArray, false, false, false, false, false);
					Buttons buttons = Buttons.ButtonSpec;
					SetButtonActive(buttons);
				}
			};
		}
		if ((bool)survivalButton)
		{
			UIText survivalLabel = survivalButton.FindGameObjectWithNameInChilds("mission_label").GetComponent<UIText>();
			survivalLabel.text = "生存";
			survivalBackgroundText.UpdateNGUIText();
			ChallengeMission curSurvivalMission = missionSet.GetSurvivalMission();
			GameObject survivalCompleteMark = survivalButton.FindGameObjectWithNameInChilds("Complete");
			survivalCompleteMark.SetActive(!curSurvivalMission.Locked);
			survivalButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
			{
				if (briefing != null)
				{
					curSurvivalMission = missionSet.GetSurvivalMission();
					briefing.gameObject.SetActive(true);
					bossbriefing.gameObject.SetActive(false);
					briefing.Show(curSurvivalMission, currentSet, null, true, false, false, false, false);
					Buttons buttons = Buttons.ButtonSurvival;
					SetButtonActive(buttons);
				}
			};
		}
		for (int i = 0; i < 5; i++)
		{
			int slot = i;
			UIText missionLabel = MissionButton[i].FindGameObjectWithNameInChilds("mission_label").GetComponent<UIText>();
			missionLabel.text = string.Empty + (currentIndex - currentNum + slot + 1);
			MissionButton[i].SetActive(true);
			MissionBackgroundText[i].UpdateNGUIText();
			// Slots whose list position is past the end of missionsArray are hidden, as on a last
			// page with fewer than five missions.
			if ((bool)MissionButton[i] && currentIndex - currentNum + slot < missionsArray.Count)
			{
				GameObject completeMark = MissionButton[i].FindGameObjectWithNameInChilds("Complete");
				completeMark.SetActive(!missionsArray[currentIndex - currentNum + slot].Locked);
				MissionButton[i].SafeComponent<UIButtonDelegate>().onClickHandler = delegate
				{
					if (briefing != null)
					{
						ChallengeMission challengeMission = missionsArray[currentIndex - currentNum + slot];
						if (challengeMission.missionType == ChallengeMission.Type.boss)
						{
							briefing.gameObject.SetActive(false);
							bossbriefing.gameObject.SetActive(true);
							bossbriefing.Show(missionsArray[currentIndex - currentNum + slot], currentSet, missionsArray, false, false, false, false, false);
						}
						else
						{
							briefing.gameObject.SetActive(true);
							bossbriefing.gameObject.SetActive(false);
							briefing.Show(missionsArray[currentIndex - currentNum + slot], currentSet, missionsArray, false, false, false, false, false);
						}
						Buttons button = Buttons.inactive;
						switch (slot + 1)
						{
						case 1:
							button = Buttons.Button1;
							break;
						case 2:
							button = Buttons.Button2;
							break;
						case 3:
							button = Buttons.Button3;
							break;
						case 4:
							button = Buttons.Button4;
							break;
						case 5:
							button = Buttons.Button5;
							break;
						}
						SetButtonActive(button);
					}
				};
			}
			else
			{
				MissionButton[i].SetActive(false);
			}
		}
		// The arrows are bound once here; next and previous rebuild the page in place without
		// running OnEnable again.
		if ((bool)nextButton)
		{
			nextButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
			{
				next();
			};
		}
		if ((bool)previousButton)
		{
			previousButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
			{
				previous();
			};
		}
		// Runs last, after SetMapUI has cached the highlight references it switches.
		CreateMissionSetView(missionSet);
	}

	private void Update()
	{
	}

	/// <summary>
	/// Resets the view to the current mission. It clears highlights, hides both briefings and runs
	/// the first-unlock check, then reopens the briefing for that mission and highlights its
	/// button.
	/// </summary>
	public void CreateMissionSetView(ChallengeMissionSet set)
	{
		SetButtonActive(Buttons.inactive);
		briefing.Hide();
		bossbriefing.Hide();
		bool flag = false;
		ChallengeMission challengeMission = currentMission;
		// A non-primary mission held by ChallengeBalance takes over, so a spec-op or survival
		// mission held there gets its own briefing and highlight.
		if (MonoSingleton<ChallengeBalance>.instance.currentMission != null && MonoSingleton<ChallengeBalance>.instance.currentMission.missionType != ChallengeMission.Type.primary)
		{
			challengeMission = MonoSingleton<ChallengeBalance>.instance.currentMission;
		}
		CheckWorldUnlocked();
		if (!flag)
		{
			int currentMainMissionIndex = missionSet.GetCurrentMainMissionIndex();
			ChallengeMission challengeMission2 = null;
			// At index 0 (no main mission yet), challengeMission2 stays null, and the tutorial
			// branch below skips it.
			if (currentMainMissionIndex > 0)
			{
				challengeMission2 = missionsArray[currentMainMissionIndex - 1];
			}
			// Before the tutorial is passed, the mission just before the current main one is
			// flagged to animate its completion.
			if (!TutorialManager.TutorialPassed() && challengeMission2 != null)
			{
				challengeMission2.AnimatedOnComplete = true;
			}
			if (briefing != null)
			{
				if (challengeMission.missionType == ChallengeMission.Type.specOp)
				{
					briefing.gameObject.SetActive(true);
					bossbriefing.gameObject.SetActive(false);
					briefing.Show(challengeMission, currentSet, currentSet.specOps, false, false, false, false, false);
					Buttons button = Buttons.ButtonSpec;
					SetButtonActive(button);
				}
				else if (challengeMission.missionType == ChallengeMission.Type.survival)
				{
					briefing.gameObject.SetActive(true);
					bossbriefing.gameObject.SetActive(false);
					briefing.Show(challengeMission, currentSet, null, true, false, false, false, false);
					Buttons button2 = Buttons.ButtonSurvival;
					SetButtonActive(button2);
				}
				else
				{
					// This branch shows currentMission and takes its slot from missionIndex % 5,
					// where 0 means slot five. Index 7 gives 2, which is Button2; index 10 gives
					// 0, which is Button5.
					if (challengeMission.missionType == ChallengeMission.Type.boss)
					{
						briefing.gameObject.SetActive(false);
						bossbriefing.gameObject.SetActive(true);
						bossbriefing.Show(currentMission, currentSet, currentSet.missions, false, false, false, false, false);
					}
					else
					{
						briefing.gameObject.SetActive(true);
						bossbriefing.gameObject.SetActive(false);
						briefing.Show(currentMission, currentSet, currentSet.missions, false, false, false, false, false);
					}
					Buttons button3 = Buttons.inactive;
					switch (currentMission.missionIndex % 5)
					{
					case 1:
						button3 = Buttons.Button1;
						break;
					case 2:
						button3 = Buttons.Button2;
						break;
					case 3:
						button3 = Buttons.Button3;
						break;
					case 4:
						button3 = Buttons.Button4;
						break;
					case 0:
						button3 = Buttons.Button5;
						break;
					}
					SetButtonActive(button3);
				}
			}
		}
	}

	/// <summary>
	/// Shows the set's first-unlock popup once. The first time the set's first mission is unlocked
	/// while IsWorldUncovered is false, the popup is queued unless its type is NO_POPUP, and
	/// IsWorldUncovered is set so later calls skip it. cheat unlocks the set first. The method
	/// reads currentSet, so OnEnable must have run.
	/// </summary>
	public void CheckWorldUnlocked(bool cheat = false)
	{
		if (cheat)
		{
			missionSet.Locked = false;
		}
		if (!currentSet.IsWorldUncovered && !missionSet.missions[0].Locked)
		{
			if (currentSet.popupOnFirstUnlock != MenuTutorialPopup.MenuTutorialPopupType.NO_POPUP)
			{
				PopupsHelper.MenuTutorialPopupsQueue.showPopup(currentSet.popupOnFirstUnlock);
			}
			currentSet.IsWorldUncovered = true;
		}
	}

	/// <summary>
	/// Resets the tutorial popup queue whenever the panel is disabled, including through Hide.
	/// </summary>
	private void OnDisable()
	{
		PopupsHelper.MenuTutorialPopupsQueue.reset();
	}

	/// <summary>
	/// Clears the highlights before deactivating; the deactivation also triggers OnDisable.
	/// </summary>
	public void Hide()
	{
		SetButtonActive(Buttons.inactive);
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Button1 to Button5 match MissionSelection indices 0 to 4; inactive selects no highlight.
	/// </summary>
	private enum Buttons
	{
		Button1 = 0,
		Button2 = 1,
		Button3 = 2,
		Button4 = 3,
		Button5 = 4,
		ButtonSpec = 5,
		ButtonSurvival = 6,
		inactive = 7
	}
}
