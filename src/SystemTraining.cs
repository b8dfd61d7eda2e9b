/*
 * Holds small Unity data and UI types. The sound sets are assets holding arrays of clips or
 * SoundAsset entries, and each getter picks one entry at random, some only after passing a chance
 * roll. EnemyPath owns a list of WayPoint assets whose stored positions are offsets from the
 * path's transform when a container is set. Destroying a path destroys each waypoint, and each
 * waypoint destroys its command first. The mission UI behaviours toggle buttons and popups and
 * dispatch string events, and Module builds resource paths and records transform snapshots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class PlayerSoundSet : ScriptableObject
{
	/// <summary>
	/// Returns null when metalSounds is null or empty, otherwise a uniform pick; the integer
	/// Random.Range excludes its max, so a length of 3 yields index 0, 1 or 2. GetWoodSound and
	/// GetObjectSound follow the same rule.
	/// </summary>
	public AudioClip GetMetalSound()
	{
		AudioClip result;
		if (this.metalSounds != null && this.metalSounds.Length > 0)
			result = this.metalSounds[UnityEngine.Random.Range(0, this.metalSounds.Length)];
		else
		{
			result = null;
		}
		return result;
	}

	public AudioClip GetWoodSound()
	{
		AudioClip result;

		if (this.woodSounds != null && this.woodSounds.Length > 0)
			result = this.woodSounds[UnityEngine.Random.Range(0, this.woodSounds.Length)];
		else
		{
			result = null;
		}
		return result;
	}

	public AudioClip GetObjectSound()
	{
		AudioClip result;

		if (this.objectSounds != null && this.objectSounds.Length > 0)
			result = this.objectSounds[UnityEngine.Random.Range(0, this.objectSounds.Length)];
		else
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Uniform pick with no empty check, so death needs at least one entry; healed, revive,
	/// levelStart and waveStart below follow the same rule.
	/// </summary>
	public SoundAsset getDeathSound()
	{
		return this.death[UnityEngine.Random.Range(0, this.death.Length)];
	}

	/// <summary>
	/// The float Random.Range includes both ends, so the roll lies in [0,1]; with the default
	/// chance of 0.3, roughly 30% of calls return an asset and the rest return null.
	/// </summary>
	public SoundAsset getBeingHitSound()
	{
		SoundAsset result;
		if (UnityEngine.Random.Range(0f, 1f) <= this.beingHitSoundChance)
		{
			result = this.beingHit[UnityEngine.Random.Range(0, this.beingHit.Length)];
		}
		else
		{
			result = null;
		}
		return result;
	}

	public SoundAsset getHeadshotTauntSound()
	{
		SoundAsset result;
		if (UnityEngine.Random.Range(0f, 1f) <= this.headshotTauntChance)
		{
			result = this.headshotTaunt[UnityEngine.Random.Range(0, this.headshotTaunt.Length)];
		}
		else
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// The first roll gates any taunt at all. A second coin flip then tries the list for the
	/// current world name. With killTauntChance 0.3 on "harbor", about 0.15 of calls use
	/// killTauntHarbor and another 0.15 use killTaunt.
	/// </summary>
	public SoundAsset getKillTauntSound()
	{
		SoundAsset result;
		if (UnityEngine.Random.Range(0f, 1f) <= this.killTauntChance)
		{
			if (UnityEngine.Random.Range(0f, 1f) <= 0.5)
			{
				// Each matching world returns early, which skips the generic pick. An unlisted
				// world name or a failed flip falls through to killTaunt.
				if (UserPreferences.WorldName == "harbor")
				{
					result = this.killTauntHarbor[UnityEngine.Random.Range(0, this.killTauntHarbor.Length)];
					return result;
				}

				if (UserPreferences.WorldName == "metro")
				{
					result = this.killTauntMetro[UnityEngine.Random.Range(0, this.killTauntMetro.Length)];
					return result;
				}

				if (UserPreferences.WorldName == "desert")
				{
					result = this.killTauntDesert[UnityEngine.Random.Range(0, this.killTauntDesert.Length)];
					return result;
				}
			}

			result = this.killTaunt[UnityEngine.Random.Range(0, this.killTaunt.Length)];
		}
		else
		{
			result = null;
		}
		return result;
	}

	public SoundAsset getHealedSound()
	{
		return this.healed[UnityEngine.Random.Range(0, this.healed.Length)];
	}

	public SoundAsset getReviveSound()
	{
		return this.revive[UnityEngine.Random.Range(0, this.revive.Length)];
	}

	public SoundAsset getLevelStartSound()
	{
		return this.levelStart[UnityEngine.Random.Range(0, this.levelStart.Length)];
	}

	public SoundAsset getWaveStartSound()
	{
		return this.waveStart[UnityEngine.Random.Range(0, this.waveStart.Length)];
	}

	public PlayerSoundSet()
	{
	}

	[SerializeField]
	public SoundAsset[] death;

	[SerializeField]
	public SoundAsset[] beingHit;

	[SerializeField]
	public SoundAsset[] headshotTaunt;

	[SerializeField]
	public SoundAsset[] killTaunt;

	[SerializeField]
	public SoundAsset[] killTauntHarbor;

	[SerializeField]
	public SoundAsset[] killTauntMetro;

	[SerializeField]
	public SoundAsset[] killTauntDesert;

	[SerializeField]
	public SoundAsset[] healed;

	[SerializeField]
	public SoundAsset[] revive;

	[SerializeField]
	public SoundAsset[] levelStart;

	[SerializeField]
	public SoundAsset[] waveStart;

	[SerializeField]
	public AudioClip[] walkSounds;

	[SerializeField]
	public AudioClip[] climbSounds;

	[SerializeField]
	public AudioClip[] metalSounds;

	[SerializeField]
	public AudioClip[] woodSounds;

	[SerializeField]
	public AudioClip[] objectSounds;

	/// <summary>
	/// These chances are compared against a roll in [0,1], so a value of 1 or more always passes.
	/// </summary>
	[SerializeField]
	public float beingHitSoundChance = 0.3f;

	[SerializeField]
	public float headshotTauntChance = 0.3f;

	[SerializeField]
	public float killTauntChance = 0.3f;
}

/// <summary>
/// Pairs a clip with the volume to play it at; volume defaults to 1.
/// </summary>
[Serializable]
public class SoundAsset : ScriptableObject
{
	public SoundAsset()
	{
	}

	[SerializeField]
	public AudioClip clip;

	[SerializeField]
	public float volume = 1f;
}

[Serializable]
public class TerroristSoundSet : ScriptableObject
{
	public TerroristSoundSet()
	{
	}

	public SoundAsset getDeathSound()
	{
		return this.death[UnityEngine.Random.Range(0, this.death.Length)];
	}

	/// <summary>
	/// Unlike the player version there is no chance roll: null is returned only for an empty array,
	/// and beingHit must not be null.
	/// </summary>
	public SoundAsset getBeingHitSound()
	{
		return (this.beingHit.Length != 0) ? this.beingHit[UnityEngine.Random.Range(0, this.beingHit.Length)] : null;
	}

	[SerializeField]
	public SoundAsset[] death;

	[SerializeField]
	public SoundAsset[] beingHit;
}

public class EnemyPath : MonoBehaviour
{
	public EnemyPath()
	{
	}

	/// <summary>
	/// Creates and stores the list on first access, so callers get a non-null list and items they
	/// add persist in _points.
	/// </summary>
	public List<WayPoint> Points
	{
		get
		{
			List<WayPoint> result;
			if (this._points != null)
				result = this._points;
			else
			{
				result = (this._points = new List<WayPoint>());
			}
			return result;
		}
	}

	/// <summary>
	/// Each waypoint's Destroy also destroys its command before the list is emptied.
	/// </summary>
	private void OnDestroy()
	{
		if (this._points != null)
		{
			if (this._points.Count > 0)
			{
				foreach (WayPoint wayPoint in this._points)
				{
					wayPoint.Destroy();
				}
				this._points.Clear();
			}
		}
	}

	/// <summary>
	/// Reads _points directly rather than Points, so it needs the list to exist; matching is by ==
	/// on the command.
	/// </summary>
	public bool HasSpecificAction(EnemyCommandCustom command)
	{
		foreach (WayPoint waypoint in this._points)
		{
			if (waypoint.command == command)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Builds a fresh list of copies rather than editing in place. Copies of unmatched waypoints
	/// keep sharing the original command object, because Copy copies the reference.
	/// </summary>
	public void ChangeWaypoints(EnemyCommandCustom originalCommand, EnemyCommandCustom replacedTo)
	{
		List<WayPoint> list = new List<WayPoint>(this._points.Count);
		foreach (WayPoint waypoint in this._points)
		{
			WayPoint wayPoint = waypoint.Copy();
			if (waypoint.command == originalCommand)
			{
				DDebug.LogWarning("Replacing command", LogTags.SOLDIER);
				wayPoint.command = replacedTo;
			}
			list.Add(wayPoint);
		}
		this._points = list;
	}

	[SerializeField]
	public List<WayPoint> _points;
}
[Serializable]
public class PathContainer : MonoBehaviour
{
	/// <summary>
	/// Makes sure both lists exist before use; OnDestroy handles either list being null as well.
	/// </summary>
	public void Init()
	{
		if (this._waves == null)
		{
			this._waves = new List<EnemyWave>();
		}
		if (this._sets == null)
		{
			this._sets = new List<EnemyWaveSet>();
		}
	}

	/// <summary>
	/// Unity's bool conversion skips entries that are null or already destroyed, then each list is
	/// emptied.
	/// </summary>
	private void OnDestroy()
	{
		if (this._waves != null)
		{
			if (this._waves.Count > 0)
			{
				foreach (EnemyWave enemyWave in this._waves)
				{
					if (enemyWave)
					{
						enemyWave.Destroy();
					}
				}
				this._waves.Clear();
			}
		}
		if (this._sets != null)
		{
			if (this._sets.Count > 0)
			{
				foreach (EnemyWaveSet enemyWaveSet in this._sets)
				{
					if (enemyWaveSet)
					{
						enemyWaveSet.Destroy();
					}
				}
				this._sets.Clear();
			}
		}
	}

	[SerializeField]
	[HideInInspector]
	public List<EnemyWave> _waves;

	[SerializeField]
	[HideInInspector]
	public List<EnemyWaveSet> _sets;
}

public class WayPoint : ScriptableObject
{
	public WayPoint()
	{
	}

	public float radius
	{
		get
		{
			return this.radiusPrivate;
		}
		set
		{
			this.radiusPrivate = value;
		}
	}

	/// <summary>
	/// With a container, the stored position is an offset from the container's transform. For
	/// example, a container at (10,0,0) and a stored (1,0,0) give (11,0,0), and setting (12,0,0)
	/// stores (2,0,0). Without a container, the stored value is absolute.
	/// </summary>
	public Vector3 Position
	{
		get
		{
			Vector3 result;
			if (this.container == null)
			{
				result = this.position;
			}
			else
			{
				result = this.container.gameObject.transform.position + this.position;
			}
			return result;
		}
		set
		{
			if (this.container == null)
			{
				this.position = value;
			}
			else
			{
				this.position = value - this.container.gameObject.transform.position;
			}
		}
	}

	public void Init()
	{
	}

	public void Destroy()
	{
		if (this.command)
		{
			this.command.Destroy();
			this.command = null;
		}
		UnityEngine.Object.Destroy(this);
	}

	/// <summary>
	/// container is assigned before Position so that the setter turns the world position back into
	/// the same offset. In the other order, the world position would be stored as the offset.
	/// </summary>
	public WayPoint Copy()
	{
		WayPoint copy = ScriptableObject.CreateInstance<WayPoint>();
		copy.Init();
		copy.command = this.command;
		copy.container = this.container;
		copy.Position = this.Position;
		copy.radius = this.radius;
		copy.name = base.name;
		return copy;
	}

	public EnemyCommandCustom command;

	public bool isSelected;

	public EnemyPath container;

	public Vector3 position = Vector3.zero;

	private float radiusPrivate = 0.5f;
}

public class MissionFailedScreen : MonoBehaviour
{
	public MissionFailedScreen()
	{
	}

	/// <summary>
	/// Enables the three buttons' colliders so they can be clicked, points the upgrade button at
	/// the tab for the primary weapon's category (any other category opens the assault rifle tab),
	/// and may show the gift popup.
	/// </summary>
	public void MissionFailedAnimFinish()
	{
		Debug.Log("game failed MissionFailedAnimFinish");
		Evt.Dispatch("MissionFailedScreen.MISSION_FINISHED_ANIM_END");
		this._quitBtn.GetComponent<BoxCollider>().enabled = true;
		this._upgradeBtn.GetComponent<BoxCollider>().enabled = true;
		this._retryBtn.GetComponent<BoxCollider>().enabled = true;
		string viewName = string.Empty;
		switch (EquipmentManager.Instance.GetPrimaryWeapon().category)
		{
		case GearItem.GearItemCategory.HEAVY_RIFLE:
			viewName = "heavyRifleTab_get";
			break;
		case GearItem.GearItemCategory.SHOTGUN:
			viewName = "shotgunTab_get";
			break;
		case GearItem.GearItemCategory.PISTOL:
			viewName = "pistolTab_get";
			break;
		case GearItem.GearItemCategory.SMG:
			viewName = "smgTab_get";
			break;
		default:
			viewName = "assaultRifleTab_get";
			break;
		}
		this._upgradeBtn.GetComponent<SwitchSceneMapButton>().viewName = viewName;
		// The gift popup needs the tutorial passed, the popup allowing itself, the balance flag
		// set, and either a mission index above 1 or a mission that is not primary.
		if (TutorialManager.TutorialPassed() && MinigunGiftPopup.Instance.CanShow() && ChallengeBalance.minigunpopFlag && ((UnityHelpers.MonoSingleton<ChallengeBalance>.instance.currentMission.missionIndex > 1 || UnityHelpers.MonoSingleton<ChallengeBalance>.instance.currentMission.missionType != ChallengeMission.Type.primary)))
		{
			MinigunGiftPopup.Instance.Show();
		}
	}

	[SerializeField]
	private GameObject _quitBtn;

	[SerializeField]
	private GameObject _upgradeBtn;

	[SerializeField]
	private GameObject _retryBtn;

	/// <summary>
	/// Holds the same event name that MissionFailedAnimFinish dispatches as a literal, so listeners
	/// can subscribe by constant.
	/// </summary>
	public struct Events
	{
		public const string MISSION_FINISHED_ANIM_END = "MissionFailedScreen.MISSION_FINISHED_ANIM_END";
	}
}

public class MissionSettingsPopupBackButton : MonoBehaviour
{
	public MissionSettingsPopupBackButton()
	{
	}

	/// <summary>
	/// The paused popup is activated first. The coroutine is started by its string name, so
	/// renaming the method breaks this call silently.
	/// </summary>
	private void OnClick()
	{
		NGUITools.SetActive(this.gamePausedPopup.gameObject, true);
		base.StartCoroutine("delayedDisableSettngsPopup");
	}

	private IEnumerator delayedDisableSettngsPopup()
	{
		// Waiting for the end of the frame hides the settings popup only after the paused popup
		// has been active for a frame.
		yield return new WaitForEndOfFrame();
		NGUITools.SetActive(this.settingsPopup, false);
		Evt<string>.Dispatch("GameAnalytics.PopupClosed", "ingameSettings");
		yield break;
	}

	public GameObject settingsPopup;

	public GamePausedPopup gamePausedPopup;
}

public class MissionTopBarController : MonoBehaviour
{
	/// <summary>
	/// Both buttons are hidden after any toggle, so a shown bar displays neither button until a
	/// switch method is called.
	/// </summary>
	public void SetActive(bool pActivate)
	{
		base.gameObject.SetActive(pActivate);
		this.DisableAllButtons();
	}

	/// <summary>
	/// Hiding both buttons first means at most one of the two is visible after either switch call.
	/// </summary>
	public void switchOptionsButton(bool pEnabled)
	{
		this.DisableAllButtons();
		if (this.optionsButton != null)
		{
			this.optionsButton.SetActive(pEnabled);
		}
	}

	public void switchQuitButton(bool pEnabled)
	{
		this.DisableAllButtons();
		if (this.quitButton != null)
		{
			this.quitButton.SetActive(pEnabled);
		}
	}

	private void DisableAllButtons()
	{
		if (this.optionsButton != null)
		{
			this.optionsButton.SetActive(false);
		}
		if (this.quitButton != null)
		{
			this.quitButton.SetActive(false);
		}
	}

	public GameObject optionsButton;

	public GameObject quitButton;
}

public class MissionTopBarSettingsButton : MonoBehaviour
{
	private void OnClick()
	{
		// Opens the popup through its singleton and reports the popup name as a string event.
		SettingPopup.Instance.Show();
		Evt<string>.Dispatch("GameAnalytics.NewPopup", "ingameSettings");
	}

	public SettingPopup settings;
}

public class Module
{
	/// <summary>
	/// Static fields initialize in the order written, so sep must stay above the paths that use it.
	/// On '/' platforms AssetDatabasePath becomes "Assets/Resources/Info/Modules/".
	/// </summary>
	public static readonly char sep = Path.DirectorySeparatorChar;

	public static readonly string ResourcesPath = string.Concat(new object[]
	{
		"Assets",
		Module.sep,
		"Resources",
		Module.sep
	});

	public static readonly string ModulesPath = string.Concat(new object[]
	{
		"Info",
		Module.sep,
		"Modules",
		Module.sep
	});

	public static readonly string AssetDatabasePath = Module.ResourcesPath + Module.ModulesPath;

	[Serializable]
	public class TransformData
	{
		/// <summary>
		/// Captures world position, world rotation and lossyScale. Apply writes that scale into
		/// localScale, so the scale comes back exactly only when the target's parents are unscaled.
		/// </summary>
		public TransformData(Transform transform)
		{
			this.position = transform.position;
			this.scale = transform.lossyScale;
			this.rotation = transform.rotation;
		}

		public void Apply(GameObject obj)
		{
			Transform transform = obj.transform;
			transform.position = this.position;
			transform.localScale = this.scale;
			transform.rotation = this.rotation;
		}

		[SerializeField]
		public Vector3 position;

		[SerializeField]
		public Vector3 scale;

		[SerializeField]
		public Quaternion rotation;
	}
}
