/*
 * Tracks the player's health, armour, die-hard immortality and remaining hostage allowance. Awake
 * gets its components, plays the level-start sound, and force-resets the stats through
 * revivePlayerLogic(true). Only after that does it record _startHealth, which scales Health and
 * caps healing. TakeDamage splits damage between armour and health and notifies PlayerManager on
 * death. Update, when not paused, advances the immortality timer, which reports progress and its
 * end through Evt events.
 */
using UnityEngine;
using UnityHelpers;


/// <summary>
/// Player health.
/// </summary>
public class PlayerHealth : MonoBehaviour, IMortalGameObject
{
	public GameObject CameraControllerOwner;
	public CameraShaker cameraShaker;
	public float DefaultStartingArmour = 0.0f;
	public float _health;
	private float _startHealth;
	private float _armour = 0;
	public PlayerSoundSet playerSoundSet;
 	
	private AudioSource audioSource;
	
	private DieHardItem immortal;
	private float immortalElapsed;
	
	public KevlarItem kevlarItem;
	
	private PlayerWeapon playerWeapon;
	
	public float previousHealth;
	
	/// <summary>
	/// This is the fraction of armour-absorbed damage kept off health; the rest of that part still
	/// reaches health.
	/// </summary>
	public float damageGrabedByArmour = 0.5f;
	
	public void Awake()
	{	
		cameraShaker = GetComponent<CameraShaker> ();
		
		audioSource = (AudioSource)gameObject.GetComponent<AudioSource>();
		if (!audioSource) audioSource = (AudioSource)gameObject.AddComponent<AudioSource>();
		
		PlayerLevelStartSound();
		
		revivePlayerLogic(true);
		
		playerWeapon = gameObject.GetComponent<PlayerWeapon>();
		
		// This runs after revivePlayerLogic has overwritten _health, so the start value includes
		// the rank and kevlar bonuses.
		_startHealth = _health;
	}
	
	public void Update()
	{
		if (PlayerManager.instance.paused) return;
		UpdateImmortal();
	}

	public bool HasImmortal
	{
		get { return immortal != null; }
	}
	
	public float Health 
	{
		// The getter returns a fraction, for example 50 of 200 gives 0.25. The setter takes a raw
		// absolute value.
		get{ return _health/_startHealth; }
		set{ _health = value; }
	}
	
	public float Armour 
	{
		get{ return _armour; }
		set{ _armour = value; }
	}
	
	public bool ApplyDieHard(DieHardItem dieHard)
	{
		if (_health <= 0) return false;
		// Health is saved only when no die-hard is active, so a second item does not store the
		// inflated value as the health to restore.
		if (immortal == null) previousHealth = _health;
		// A new item replaces the active one, and restarts the timer, only if its duration is at
		// least as long.
		if (immortal == null || immortal.duration <= dieHard.duration)
		{
			immortal = dieHard;
			immortalElapsed = 0;
		}
		// Boundary values. When player shhot an enemy, this valuse should appear on wall/whatever in particle effect
		_health = 666777f;
		return true;
	}
	
	private void UpdateImmortal()
	{
		// The timer advances only while shooting is enabled and boosts are not paused. The event
		// carries progress from 0 up to 1.
		if (playerWeapon.ShootingEnabled && immortal != null && !PlayerManager.instance.boostsArePaused)
		{
			immortalElapsed += Time.deltaTime;
			Evt<float>.Dispatch(immortal.itemKey + "_timeUpdate", immortalElapsed / immortal.Duration);
			if (immortalElapsed >= immortal.Duration)
			{
				CancelImmortal();
			}
		}
	}
	
	public void CancelImmortal()
	{
		if (immortal != null)
		{
			// Restores the health saved in ApplyDieHard.
			_health = previousHealth;
			Evt.Dispatch(immortal.itemKey + "_end");
			immortal = null;
		}
	}
	
	public void RestoreHealth(float restoreValue)
	{
		_health += restoreValue;
		
		// For example, start 100, health 90, restore 25: health becomes 115, then is clamped to
		// 100.
		if(_health > _startHealth) _health = _startHealth;
	}	
	
	public void resetHeath()
	{
		_health = _startHealth;	
	}
	
	public bool TakeDamage(float damageValue, Vector3 hitPosition)
	{
		if (immortal)
		{
			Evt<string>.Dispatch("GameAnalytics.MissionProgress", "major shot but immortal");
			return false;
		}
		
		
		// Dead players and non-positive damage are ignored, and the method returns false.
		if (_health <= 0) return false;
		
		if(damageValue <= 0)
		{
			return false;
		}
		
		// Example with damageGrabedByArmour 0.5: armour 10 and damage 30 gives armour 10 taken and
		// health part 20. Armour drops to 0 and health loses 10*0.5 + 20 = 25. With armour 50 and
		// the same damage, armour drops to 20 and health loses only 15.
		float damageTakenToArmour = _armour > damageValue ? damageValue : _armour ;
		float damageTakenToHealth = damageValue - damageTakenToArmour;
		
		_armour -= damageTakenToArmour;
		_health -= (damageTakenToArmour * (1-damageGrabedByArmour) + damageTakenToHealth) ;
		
		if(_armour < 0) _armour = 0;
		
		if(_health < 0)	_health = 0;
		
		// A lethal hit plays the death sound and calls PlayerDie; otherwise the camera shakes and
		// the hit sound plays. Both paths dispatch PlayerTookDamage and return true.
		if(_health <= 0)
		{
			Evt<string>.Dispatch("GameAnalytics.MissionProgress", "major takes damage: " + damageValue + " and dies");
			PlayerDeathSound();
			PlayerManager.instance.PlayerDie();
		}
		else
		{
			cameraShaker.Shake(hitPosition);
			Evt<string>.Dispatch("GameAnalytics.MissionProgress", "major takes damage: " + damageValue + "; health left: " + _health);

			PlayerHitSound();
		}

		Evt.Dispatch("PlayerTookDamage");

		return true;
	}
	
	/// <summary>
	/// The starting value 1 is replaced in Awake by DefaultStartingHostageCount.
	/// </summary>
	private int _hostageKilledCount = 1;
	public int DefaultStartingHostageCount = 3;
	
	public bool HostageKilled()
	{
		if (_health <= 0) return false;
		
		// With a count of 3, the third kill triggers PlayerDieByHostages and returns true. Earlier
		// kills return false.
		_hostageKilledCount--;
		
		if(_hostageKilledCount <= 0)
		{
			PlayerDeathSound();
			PlayerManager.instance.PlayerDieByHostages();
			_hostageKilledCount = 0;
			return true;
		}
		
		return false;
	}
	
	public void revivePlayer()
	{
		PlayerReviveSound();
		revivePlayerLogic(false);
		
		EquipmentManager.Instance.ActivateRevivePowerups();
	}
	
    /// <summary>
    /// With forceReset false, health is reset only if the player is dead, and the hostage count
    /// only if it is exhausted. Health becomes PlayerHP + kevlar health + rank*5; for example 100 +
    /// 20 + 3*5 = 135. Armour returns to DefaultStartingArmour.
    /// </summary>
    public void revivePlayerLogic(bool forceReset = false)
	{
		if(_health <= 0 || forceReset)
		{
			RanksDefinition rankDefinition = PersistentAssets.instance.ranks;
			int rank = rankDefinition.GetRank(UserPreferences.XpCount);
			_health = UserPreferences.PlayerHP + (kevlarItem != null ? kevlarItem.Health : 0) + rank * 5;
			_armour = DefaultStartingArmour;
		}
		if(_hostageKilledCount <= 0 || forceReset)
		{
			_hostageKilledCount = DefaultStartingHostageCount;
		}
	}

	/// <summary>
	/// Each sound helper plays a one-shot only when the sound set returns an asset.
	/// </summary>
	private void PlayerHitSound()
	{
		SoundAsset sound = playerSoundSet.getBeingHitSound();
		if (sound)
		{
			audioSource.PlayOneShot(sound.clip, sound.volume); 
		}
	}
	
	private void PlayerDeathSound()
	{
		SoundAsset sound = playerSoundSet.getDeathSound();
		if (sound)
		{
			audioSource.PlayOneShot(sound.clip, sound.volume); 
		}
	}
	
	private void PlayerReviveSound()
	{
		SoundAsset sound = playerSoundSet.getReviveSound();
		if (sound)
		{
			audioSource.PlayOneShot(sound.clip, sound.volume); 
		}
	}
	
	private void PlayerLevelStartSound()
	{
		SoundAsset sound = playerSoundSet.getLevelStartSound();
		if (sound)
		{
			audioSource.PlayOneShot(sound.clip, sound.volume); 
		}
	}
	
	private void PlayerHealedSound(bool bigMedikit)
	{
		SoundAsset sound = bigMedikit? playerSoundSet.getHealedSound() : playerSoundSet.getHealedSound();
		if (sound)
		{
			audioSource.PlayOneShot(sound.clip, sound.volume); 
		}
	}
}
