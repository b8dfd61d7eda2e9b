/*
 * Kill cam for enemy deaths. On a death event for a qualifying enemy, it clones the gameplay
 * camera, hides the real camera's children and the HUD, and flies the clone toward the enemy's
 * neck bone while slowing time. It then returns the clone and restores everything. OnEnter, the
 * action sequence built in CameraTween, then OnExit and OnExitTimeScale run in that order. The
 * static anyIsPlaying flag blocks a second cam while one runs. waitingForExitTimeScale marks the
 * tail where time is still ramping back to 1, and a new death during that tail cuts the ramp
 * short.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityHelpers;

public class CameraAnimations : MonoBehaviour
{
	/// <summary>
	/// Distance units per second, used to turn the hit distance into the approach duration.
	/// </summary>
	const float cameraSpeed = 70;
	public GameObject cameraPrefab;
	public SoundAsset bulletTimeSound;

	bool waitingForExitTimeScale = false;
	GameObject movieCamera;
	GameObject originalCamera;
	List<Transform> disabledCameras;
	AmbientSoundManager soundManager;
	bool immortalityApplied = false;

	/// <summary>
	/// Static, so it is shared by every instance and only one kill cam plays at a time; cleared on
	/// exit and on destroy.
	/// </summary>
	public static bool anyIsPlaying = false;

	void Start ()
	{
		if (cameraPrefab != null) {
			originalCamera = GameObject.Find ("CamerasContainer");
			if (originalCamera == null) {
                DDebug.LogError("Cant find cameras container");
			}
		}
	}

	/// <summary>
	/// Registered here and unregistered in OnDisable, so a disabled component receives no death
	/// events.
	/// </summary>
	void OnEnable ()
	{
		EvtBase<EvtDelegate<Enemy, float>>.Register ("enemyDie", OnHit);
	}

	void OnDisable ()
	{
		EvtBase<EvtDelegate<Enemy, float>>.Unregister ("enemyDie", OnHit);
	}

	void OnEnter ()
	{
		if (movieCamera != null) {
			Destroy (movieCamera);
		}
		movieCamera = (GameObject)Instantiate (cameraPrefab);
		movieCamera.transform.position = originalCamera.transform.position;
		movieCamera.transform.rotation = originalCamera.transform.rotation;
		movieCamera.SetActive (true);

		// The new list records children that were already inactive, so OnExit does not switch them
		// back on.
		EnableChildrens (originalCamera, false, disabledCameras = new List<Transform>());

		UIManager.Instance.HideHUD ();

		TimeScaleController.BulletTimeAnim = true;
		anyIsPlaying = true;

		// Continuous fire is stopped so shooting does not carry on while the view is on the clone.
		PlayerWeapon playerWeapon = PlayerManager.instance.CameraControllerOwner.GetComponent<PlayerWeapon>();
		if (playerWeapon.ContinousShooting)
		{
			playerWeapon.ShootStop();
		}

		immortalityApplied = true;

		if (soundManager == null) 
		{
			soundManager = PlayerManager.instance.GetComponent<AmbientSoundManager>();
		}

		soundManager.MenuEntered();

		if (bulletTimeSound != null) {
			PlayerManager.instance.audioSource.PlayOneShot (bulletTimeSound.clip, bulletTimeSound.volume);
		}
	}

	void OnExit ()
	{
		soundManager.MenuLeft();

		movieCamera.SetActive (false);
		EnableChildrens (originalCamera, true, disabledCameras);

		// Time is still slowed at this point. The restore ramp follows in the sequence and ends in
		// OnExitTimeScale, which clears this flag.
		waitingForExitTimeScale = true;
		anyIsPlaying = false;
		UIManager.Instance.ShowHUD ();
		
		Evt.Dispatch ("endBulletAnimation");
		Evt.Dispatch ("EnableNavigation");
	}

	void OnExitTimeScale()
	{
		TimeScaleController.BulletTimeAnim = false;
		waitingForExitTimeScale = false;
		
		if (immortalityApplied) {
			immortalityApplied = false;
		}
	}

	void OnDestroy()
	{
		anyIsPlaying = false;
	}

	void OnHit (Enemy enemy, float distance)
	{
		if (anyIsPlaying)
			return;

		bool char_has_helmet = false;
		if (enemy.helmet)
		{
			GameObject tmp_helmet_go = enemy.helmetGO;
			char_has_helmet = tmp_helmet_go != null ? tmp_helmet_go.activeSelf : false;
		}

		// A kill during the restore ramp aborts the clone's running actions and snaps time to 1
		// before a new cam may start.
		if (waitingForExitTimeScale) {
			waitingForExitTimeScale = false;
			ActionManager.AbortTarget (movieCamera);
			TimeScale.scale = 1;
			OnExitTimeScale ();
		}

		// Hostages, enemies without the forced kill flag, and enemies with an active helmet never
		// start the cam.
		if (!anyIsPlaying && !enemy.isHostage && enemy.forceKillAnimation && !char_has_helmet) {
			OnEnter ();
			// Duration is distance over speed: 35 units gives 0.5 s before CameraTween adjusts it.
			CameraTween (enemy, distance / cameraSpeed);
		}
	}

	void CameraTween (Enemy enemy, float time)
	{
		Evt.Dispatch ("OnHitStart");

		var pelvis = enemy.gameObject.FindGameObjectWithNameInChilds ("Base HumanNeck");
		GameObject indicator =  enemy.gameObject.FindGameObjectWithNameInChilds("shootNotification");
		indicator.SetActive (false);
		
		Vector3 sourcePosition = movieCamera.transform.position;
		Vector3 destinationPosition = pelvis.transform.position + Vector3.up * .0f;
		Vector3 direction = destinationPosition - sourcePosition;
		Vector3 random = Vector3.Cross (direction, Vector3.up) * (UnityEngine.Random.Range (0, 2) == 0 ? 1 : -1);
		
		random.Normalize ();
		
		Vector3 normalizedDirection = direction;
		normalizedDirection.Normalize ();
		
		// Point A is 2 units short of the target along the line of sight and 0.3 up; point B is 1
		// unit further in.
		Vector3 cameraPoint_A = sourcePosition + direction + Vector3.up * 0.3f + random * 0 - normalizedDirection * 2;
		Vector3 cameraPoint_B = cameraPoint_A + normalizedDirection * 1;

		float destTimeScale = 0.01f;
		float startTimeScale = 0.3f;

		// Time is held at 0 until the approach interval starts setting the scale each step.
		TimeScale.scale = 0;
		
		// Duration is scaled by max(1, |d| - 0.5) / |d|. A 10-unit shot gives 9.5/10, so 0.95 of
		// the time. A 0.8-unit shot gives 1/0.8, so 1.25 of the time.
		time = time * Mathf.Max (1, (direction - normalizedDirection * .5f).magnitude) / direction.magnitude;

		ActionInterval MoveInterval = new UnityHelpers.MoveTo (cameraPoint_A, time);
		ActionInterval UpdateInterval = new UnityHelpers.UpdateValue (0, 1, time, delegate(float timeRate) {
			movieCamera.transform.LookAt (pelvis.transform.position + Vector3.up * 0);
		});
		ActionInterval TimeScaleInterval = new EaseSine01Concave (new UnityHelpers.UpdateValue (0, 1, time, delegate(float timeRate) {
			// Eased blend of the time scale from 0.3 at the start down to 0.01 at arrival.
			TimeScale.scale = startTimeScale * (1 - timeRate) + destTimeScale * timeRate;
		}));

		ActionInterval approachInterval = new Simultaneity (MoveInterval, UpdateInterval, TimeScaleInterval);

		// The push-in lasts time * 0.5 / |d|, so it is shorter for distant targets.
		float time1 = time * .5f / direction.magnitude;
		ActionInterval MoveToBackOneInterval = new UnityHelpers.MoveTo (cameraPoint_B, time1);
		ActionInterval UpdateToBackOneInterval = new UnityHelpers.UpdateValue (0, 1, time1, delegate(float timeRate) {
			movieCamera.transform.LookAt (pelvis.transform.position + Vector3.up * 0);
		});
		ActionInterval moveBackOneInterval = new Simultaneity (MoveToBackOneInterval, UpdateToBackOneInterval);

		float dieTimeScale = .4f;
		UnityHelpers.Action setTimeScaleAction = new Call (delegate() {
			TimeScale.scale = dieTimeScale;
		});

		// Hold of 0.9 × 0.4 s on the dying enemy, with the camera kept aimed at the neck bone.
		ActionInterval dieInterval = new UnityHelpers.UpdateValue (0, 1, .9f * dieTimeScale, delegate(float timeRate) {
			movieCamera.transform.LookAt (pelvis.transform.position + Vector3.up * 0);
		});

		float time2 = .7f * dieTimeScale;
	
		ActionInstant showSwipeHudAction = new Call (delegate {
			UIManager.Instance.ShowSwipeHUDControls();
		});
		
		// The return runs in two halves of the path: ease-in over the first half, then ease-out
		// over the second while the clone's child rotations slerp back.
		ActionInterval backToStartInterval = new EaseExponentialIn (new UnityHelpers.UpdateValue (0, .5f, time2 * .3f, delegate(float timeRate) {
			movieCamera.transform.position = Vector3.Lerp (cameraPoint_B, sourcePosition, timeRate);
		}));
		ActionInterval backToStartInterval2 = new EaseExponentialOut (new UnityHelpers.UpdateValue (.5f, 1, time2 * .7f, delegate(float timeRate) {
			movieCamera.transform.position = Vector3.Lerp (cameraPoint_B, sourcePosition, timeRate);
		}));
		ActionInterval backToStartInterval3 = new UnityHelpers.UpdateValue (.5f, 1, time2 * .7f, delegate(float timeRate) {
			// Maps the 0.5–1 range to a 0–1 slerp weight.
			float rate = (timeRate - .5f) * 2;
			
			GameObject clon_cont = movieCamera.FindGameObjectWithNameInChilds ("container");
			foreach (Transform trans in clon_cont.transform) {
				// Each child of the clone's container must have a child with the same name under
				// the original camera, or the lookup yields nothing to rotate toward.
				GameObject origGo = originalCamera.FindGameObjectWithNameInChilds (trans.gameObject.name);
				trans.rotation = Quaternion.Slerp (trans.rotation, origGo.transform.rotation, rate);
			}
		});
		ActionInterval backToStartInterval4 = new Simultaneity (backToStartInterval2, backToStartInterval3);

		ActionInstant exitDieerInterval = new Call (OnExit);
		// Ramps the time scale from 0.4 back to 1 over one unit of time.
		ActionInterval restoreTimeScaleInterval = new UnityHelpers.UpdateValue (dieTimeScale, 1, 1, delegate(float timeRate) {
			TimeScale.scale = timeRate;
		}, true);
		ActionInstant exitTimeScaleAction = new Call (OnExitTimeScale);

		// Order: approach, push-in, drop to 0.4 scale, hold, first half of the return, swipe
		// controls shown, second half with rotation blend, exit, time ramp, end of the slow-motion
		// state.
		UnityHelpers.Action action = new Sequence (approachInterval, moveBackOneInterval, setTimeScaleAction, dieInterval, backToStartInterval, showSwipeHudAction, backToStartInterval4, exitDieerInterval, restoreTimeScaleInterval, exitTimeScaleAction);

		action.Start (movieCamera);
	}

	/// <summary>
	/// When disabling, records children that were already inactive into the given list; when
	/// enabling, it skips those listed children, so only the children it switched off come back.
	/// </summary>
	void EnableChildrens (GameObject obj, bool enable, List<Transform> objectsAlreadyDisabled)
	{	
		if (!enable && objectsAlreadyDisabled == null) {
			objectsAlreadyDisabled = new List<Transform> ();
		}

		foreach (Transform trans in obj.transform) {

			if (!enable && !trans.gameObject.activeSelf) { //for disable children and this children is already disabled
				objectsAlreadyDisabled.Add (trans); 
			} else if (enable && objectsAlreadyDisabled != null && objectsAlreadyDisabled.Contains (trans)) //do not enable what was already disabled
				continue;

			trans.gameObject.SetActive (enable);
		}
	}
}
