/*
 * Plays hit and critical-hit particle bursts at a world position, using ParticleSystem children
 * that Start looks up by name. Each emitter is optional, and a missing one is skipped. A normal
 * hit moves the parent of Beams to the position, then emits the beams, the ring and two blood
 * systems. A critical hit moves the parents of both CriticalBeams and Beams, then emits the
 * critical beams, the flash and the same blood systems.
 */
using UnityEngine;

public class SimpleHitController : MonoBehaviour
{
	public bool isTrigger;
	private GameObject _hit_beam_emmiter;
	private GameObject _hit_ring_emmiter;
	private GameObject _bloodEmitter;
	private GameObject _bloodEmitter_rays;
	private GameObject _critical_beam_emmiter;
	private GameObject _critical_flash_emmiter;
	private bool _isActivate = true;

	public void GetHit(Vector3 position)
	{
		if (!_isActivate)
		{
			DDebug.LogError("Couldn't find GetHitPrefab in GameObject hierarchy !", LogTags.muzzleFlash);
		}
		else
		{
			if (_hit_beam_emmiter != null)
			{
				// Only the Beams parent is moved; the other emitters are not repositioned here and
				// emit wherever they currently sit.
				_hit_beam_emmiter.transform.parent.position = position;
				// Burst counts are fixed: 20 beam particles, 1 ring, and 15 each of blood splatter
				// and blood rays.
				_hit_beam_emmiter.GetComponent<ParticleSystem>().Emit(20);
			}
			if (_hit_ring_emmiter != null)
				_hit_ring_emmiter.GetComponent<ParticleSystem>().Emit(1);
			if (_bloodEmitter != null)
				_bloodEmitter.GetComponent<ParticleSystem>().Emit(15);
			if (_bloodEmitter_rays != null)
				_bloodEmitter_rays.GetComponent<ParticleSystem>().Emit(15);
		}	
	}

	public void GetCriticalHit(Vector3 position)
	{
		if (!_isActivate)
		{
			DDebug.LogError("Couldn't find Critical prefab in GameObject hierarchy !", LogTags.muzzleFlash);
		}
		else
		{
			if (_critical_beam_emmiter != null)
			{
				_critical_beam_emmiter.transform.parent.position = _hit_beam_emmiter.transform.parent.position = position;
				_critical_beam_emmiter.GetComponent<ParticleSystem>().Emit(20);
			}
			if (_critical_flash_emmiter != null)
				_critical_flash_emmiter.GetComponent<ParticleSystem>().Emit(1);
			if (_bloodEmitter != null)
				_bloodEmitter.GetComponent<ParticleSystem>().Emit(15);
			if (_bloodEmitter_rays != null)
				_bloodEmitter_rays.GetComponent<ParticleSystem>().Emit(15);
		}
	}

	/// <summary>
	/// The lookups run in Start, so GetHit called before this object's Start finds every emitter
	/// null and emits nothing.
	/// </summary>
	void Start()
	{
		_hit_beam_emmiter = UnityHelpers.GameObjectExtensions.FindGameObjectWithNameInChilds(gameObject,"Beams");
		_hit_ring_emmiter = UnityHelpers.GameObjectExtensions.FindGameObjectWithNameInChilds(gameObject,"Ring");
		_bloodEmitter = UnityHelpers.GameObjectExtensions.FindGameObjectWithNameInChilds(gameObject,"blood_splatter");
		_bloodEmitter_rays = UnityHelpers.GameObjectExtensions.FindGameObjectWithNameInChilds(gameObject,"blood_splatter_beams");
		_critical_beam_emmiter = UnityHelpers.GameObjectExtensions.FindGameObjectWithNameInChilds(gameObject,"CriticalBeams");
		_critical_flash_emmiter = UnityHelpers.GameObjectExtensions.FindGameObjectWithNameInChilds(gameObject,"CriticalFlash");
	}
}
