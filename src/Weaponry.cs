using UnityEngine;
using UnityHelpers;

// Weapon state
class WeaponState
{	
	public float shootDelay;
	public int clipBulletsLeft;
}

// Weaponry
class Weaponry
{
	private const string WEAPON_TAG = "weapon";
	private const string BULLET_SOURCE_TAG = "_bulletSource";
	private const string BULLET_SOURCE_ZOOM_TAG = "_bulletSourceZoom";
	private const string MUZZLE_FX_TAG = "MuzzleFx";
	
	private int _currWeaponIndex;
	
	// WeaponItem IDs are [0; _numAllAvailableWeapons]
	private GearItemCollection _allAvailableWeapons;
	private int _numAllAvailableWeapons;
	private WeaponState[] _weaponsStates;
	
	private GameObject[] _bulletSources;
	private GameObject[] _bulletSourcesZoom;
	private GameObject[] _weaponsGameObjects;
	private GameObject[] _muzzleFXes;
	
	private SkinnedMeshRenderer[] _skinnedMeshRenderers;
	private SpecialWeaponController[] _specialWeaponsControllers;
	
	public Weaponry(GameObject playerBody, GearItemCollection allAvailableWeapons, int equippedWeaponIndex)
	{
		// Runs while _allAvailableWeapons is still null, so on a new instance it does nothing.
		DestroyAllAvailableWeapons ();
		
		if (playerBody == null)
		{
			DDebug.LogError("No player body passed to Weaponry", LogTags.INITIALIZATION);
		}
		
		if (allAvailableWeapons == null)
		{
			DDebug.LogError("No weapons collection passed to Weaponry", LogTags.INITIALIZATION);
		}
		
		_allAvailableWeapons = allAvailableWeapons;			
		// Every per-weapon array is indexed by the position of the item in the collection, not by
		// child order.
		_numAllAvailableWeapons = _allAvailableWeapons.items.Count;
		_currWeaponIndex = equippedWeaponIndex;
		
		_weaponsStates = new WeaponState[_numAllAvailableWeapons];
		_bulletSources = new GameObject[_numAllAvailableWeapons];
		_bulletSourcesZoom = new GameObject[_numAllAvailableWeapons];
		_weaponsGameObjects = new GameObject[_numAllAvailableWeapons];
		_muzzleFXes = new GameObject[_numAllAvailableWeapons];
		_skinnedMeshRenderers = new SkinnedMeshRenderer[_numAllAvailableWeapons];
		_specialWeaponsControllers = new SpecialWeaponController[_numAllAvailableWeapons];
		
		// This code is assuming that there is 1 to 1 assignment between allAvailableWeapons and weapon objects in player body.
		// Fine as long as it is nicely designed.
		// Note that allAvailableWeapons holds WeaponItems.  so _allAvailableWeapons.items[0] represents one weapon item.
		
		GameObject weaponGameObject;
		WeaponItem weaponItem;
		int collectionIndex;
		int validWeaponsCounter = 0;
		
		// Get all weapon game objects from major and cash them
		foreach(Transform childTransform in playerBody.transform)
		{
			weaponGameObject = childTransform.gameObject;

			// Every tagged weapon starts hidden and is shown only when it is selected.
			if(weaponGameObject.tag == WEAPON_TAG)
			{
				weaponGameObject.SetActive(false);
				
				// If there is weapon item that corresponds to the major's weapon asset...
				weaponItem = _allAvailableWeapons.GetByName(weaponGameObject.name) as WeaponItem;
				
				// ... cash baulet renderer.. weapon object etc.
				if (weaponItem != null)
				{
					// count number of recognized weapons for the error message below
					++validWeaponsCounter;
					
					// This assumes no clones
					collectionIndex = _allAvailableWeapons.items.IndexOf(weaponItem);
				
					_weaponsGameObjects[collectionIndex] = weaponGameObject;
					// Optionally there can be special components on the weapon object. Saving references of referenced components on this object.
					_specialWeaponsControllers[collectionIndex] = weaponGameObject.GetComponent(typeof(SpecialWeaponController)) as SpecialWeaponController;
					
					// Bullet sources are found by name as the item key plus a suffix, anywhere
					// under the player body.
					_bulletSources[collectionIndex] = playerBody.FindGameObjectWithNameInChilds(weaponItem.itemKey + BULLET_SOURCE_TAG);
					_bulletSourcesZoom[collectionIndex] = playerBody.FindGameObjectWithNameInChilds(weaponItem.itemKey + BULLET_SOURCE_ZOOM_TAG);
					// we want muzzle fx attached to weapon, not bullet source
					_muzzleFXes[collectionIndex] = _bulletSources[collectionIndex].FindGameObjectWithNameInChilds(MUZZLE_FX_TAG);
					
					_skinnedMeshRenderers[collectionIndex] = weaponGameObject.GetComponent<SkinnedMeshRenderer>();
						
					// Begin init weapon states
					WeaponState state = new WeaponState();				
					state.clipBulletsLeft = weaponItem.ClipCapacity;
					// Delay in seconds between shots; with a rate of 10, the delay is 0.1 s.
					state.shootDelay = 1 / weaponItem.RateOfFire;
					
					_weaponsStates[collectionIndex] = state;
				}
				else
				{
					DDebug.LogError("There is a weapon in the Major's rig of name \"" + weaponGameObject.name + "\" that has no corresponding weapon in all available weapons collection.", LogTags.INITIALIZATION);	
				}
			}
		}
		
		// Only counts matches, so a duplicate child can hide a missing one, and slots without a
		// match stay null in every array.
		if(validWeaponsCounter < _numAllAvailableWeapons)
		{
			DDebug.LogError("Not all available weapons have corresponding assets in Major's rig", LogTags.INITIALIZATION);	
		}
	}
	
	// The current weapon index - so other methods can ask what the current weapon is
	public int CurrWeaponIndex 	{ get { return _currWeaponIndex;	} }
	
	// Get the correct weapon info
	public WeaponItem CurrWeaponItem 			{ get { return _allAvailableWeapons.items[_currWeaponIndex] as WeaponItem; 	} }
	public WeaponState CurrWeaponState 			{ get { return _weaponsStates[_currWeaponIndex];				} }
	public GameObject CurrWeaponBulletSource 	{ get { return _bulletSources[_currWeaponIndex];				} }
	public GameObject CurrWeaponBulletSourceZoom 	{ get { return _bulletSourcesZoom[_currWeaponIndex];				} }
	public GameObject CurrWeaponMuzzleFX 		{ get { return _muzzleFXes[_currWeaponIndex];					} }
	public GameObject CurrWeaponGO 				{ get { return _weaponsGameObjects[_currWeaponIndex];			} }
	public SpecialWeaponController CurrWeaponScpecialController 	{ get { return _specialWeaponsControllers[_currWeaponIndex];			} }
	
	public bool SetCurrWeapon(int weaponIndex)
	{
		if(!IsWeaponIdexValid(weaponIndex))
		{
			return false;
		}			
		
		_currWeaponIndex = weaponIndex;
		return true;
	}
	
	public int GetWeaponIndex(string weaponKey)
	{
		return _allAvailableWeapons.GetGearIndex(weaponKey);
	}
	
	// Tailored to get the correct weapon by weapon ID
	public WeaponItem GetWeaponItem(int weaponIndex)
	{
		if(!IsWeaponIdexValid(weaponIndex))
		{
			return null;
		}
		
		return _allAvailableWeapons.items[weaponIndex] as WeaponItem;
	}
	
	public WeaponState GetWeaponState(int weaponIndex)
	{
		if(!IsWeaponIdexValid(weaponIndex))
		{
			return null;
		}
		
		return _weaponsStates[weaponIndex];
	}
	
	public void Destroy()
	{
		DestroyAllAvailableWeapons ();
	}

	public bool IsWeaponIdexValid(int index) 
	{
		// Valid indexes run from 0 to count - 1; anything else is logged and rejected.
		if (index < 0 || index > _numAllAvailableWeapons - 1) 
		{
			DDebug.LogError ("Attempt to use weapon index that doesn't exist", LogTags.INITIALIZATION);
			return false;
		}
		
		return true;
	}
	
	private void DestroyAllAvailableWeapons()
	{
		if (_allAvailableWeapons != null) 
		{
			// Destroys the collection object itself, so anything else that refers to it loses it
			// too.
			Object.Destroy (_allAvailableWeapons);
			_allAvailableWeapons = null;
		}
	}
}
