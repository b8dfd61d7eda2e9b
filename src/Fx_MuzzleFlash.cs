/*
 * Plays muzzle-flash effects from three named ParticleEmitter children, found under muzzleFx when
 * it is assigned and under this object otherwise. Awake resolves them through SetReferences, which
 * also sets _isActivate. The start methods check that flag and log an error instead of emitting
 * when it is false. StartLoopedShoot repeats EmitMuzzleFx by name through InvokeRepeating until
 * StopLoopedShoot cancels it.
 */
using UnityEngine;

public class Fx_MuzzleFlash : MonoBehaviour
{
	[HideInInspector] public GameObject muzzleFx;
	public Light _light;
	private GameObject _muzzleFlash;
	private GameObject _muzzleSideL;
	private GameObject _muzzleSideR;
	private bool _isActivate = true;
		
	public void StartSingleShoot()
	{
		if (_isActivate)
		{
			EmitMuzzleFx();
		}
		else
		{
			DDebug.LogError("Fx_MuzzleFlash : Couldn't find prefab !", LogTags.muzzleFlash);		
		}
	}
	
	public void StartLoopedShoot(float repeatTime)
	{
		if (_isActivate)
		{
			// The first emission happens at once (delay 0), then once every repeatTime seconds;
			// calling this again without stopping schedules a second repeat.
			InvokeRepeating("EmitMuzzleFx", 0, repeatTime);
		}
		else
		{
			DDebug.LogError("Fx_MuzzleFlash : Couldn't find prefab !", LogTags.muzzleFlash);	
		}
	}
	
	public void StopLoopedShoot() {
		CancelInvoke("EmitMuzzleFx");
	}

	void EmitMuzzleFx()
    {
		_muzzleFlash.GetComponent<ParticleEmitter>().Emit();
		if (_light != null)
		{
			_light.enabled = true;
			// The light stays on for 0.05 seconds per emission and is switched off by a delayed
			// callback.
			UnityHelpers.Delayed.Call(0.05f, () => _light.enabled = false);
		}

		// The side puffs emit only while PlayerManager's weaponFireTest flag is set; the central
		// flash emits on every call.
		if (UnityHelpers.MonoSingleton<PlayerManager>.instance.weaponFireTest)
        {
            _muzzleSideL.GetComponent<ParticleEmitter>().Emit();
            _muzzleSideR.GetComponent<ParticleEmitter>().Emit();
        }
    }

    void Awake()
    {
        SetReferences();
    }

    public void SetReferences()
    {
        // Find the MuzzleFlash prefab in the children hierarchy
        _muzzleFlash = GetChildGameObject("muzzle");

        _muzzleSideL = GetChildGameObject("muzzleSideL");
        // Each lookup overwrites _isActivate, so it is set from all three results below.
        _muzzleSideR = GetChildGameObject("muzzleSideR");
        _isActivate = _muzzleFlash != null && _muzzleSideL != null && _muzzleSideR != null;
    }

    GameObject GetChildGameObject(string name)
    {
		DDebug.Log(this, LogTags.muzzleFlash);
		Transform[] allChildren;
		// Uses Unity's object truth test, so an unassigned or destroyed muzzleFx falls back to
		// this object's own hierarchy.
		if (muzzleFx)
		{
			allChildren = muzzleFx.gameObject.transform.GetComponentsInChildren<Transform>();
		}
		else
		{
			allChildren = transform.GetComponentsInChildren<Transform>();
		}
        foreach (Transform T in allChildren)
        {
            if (T.gameObject.name == name)
            { // check every object's name

                _isActivate = true;
                return T.gameObject;
            }
        }

        _isActivate = false;
        return null;
    }
}
