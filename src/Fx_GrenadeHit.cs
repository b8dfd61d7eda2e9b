/*
 * Plays a grenade impact by emitting once from two legacy ParticleEmitter children, which Awake
 * finds by name. A failed lookup clears _isActivate and logs an error, after which GrenadeHit only
 * logs again instead of emitting.
 */
using UnityEngine;

public class Fx_GrenadeHit : MonoBehaviour
{
	public GameObject _explosion;
	public GameObject _sparks;
	private bool _isActivate = true;

	void Awake()
	{
		_explosion = GetChildGameObject("GrenadeExplosion");
		_sparks = GetChildGameObject("GrenadeSparks");
	}
	
	public void GrenadeHit()
	{
		if (!_isActivate)
		{
			DDebug.LogError("Fx_GrenadeHit : Couldn't find GrenadeExplosion or GrenadeSparks prefab !", LogTags.muzzleFlash);
		}
		else
		{
			_explosion.GetComponent<ParticleEmitter>().Emit();
			_sparks.GetComponent<ParticleEmitter>().Emit();
		}
	}
	
	GameObject GetChildGameObject(string name)
	{
		// GetComponentsInChildren includes this object's own Transform and, by default, only
		// active children; the first name match wins.
		Transform[] allChildren = transform.GetComponentsInChildren<Transform>();
		foreach (Transform T in allChildren)
		{ // go thru all children
			if (T.gameObject.name == name)
			{ // check every object's name
				return T.gameObject;
			}
		}
		_isActivate = false;
		DDebug.LogError("Fx_GrenadeHit : Couldn't find GrenadeExplosion or GrenadeSparks prefab !", LogTags.muzzleFlash);
		return null;
	}
}
