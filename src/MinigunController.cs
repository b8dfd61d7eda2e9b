/*
 * Spins a minigun barrel and plays its sounds in step with SpecialWeaponController callbacks.
 * SetItem sets the top spin speed from the weapon's rate of fire. For a positive first-shot delay
 * it also sets an acceleration that reaches that speed in exactly that delay, and warm-up and
 * cool-down sounds are skipped until SetItem has run. Shooting start spins up with a warm-up clip,
 * shooting stop loops a between-series sound, and hide or reload spin down with a cool-down clip.
 */
using System;
using UnityEngine;
using UnityHelpers;

public class MinigunController : MonoBehaviour, SpecialWeaponController
{
    private const float MINIGUN_BARRELS = 6f;
	private const float MINS_PEED = 0f;
	public Transform minigunCanon;

	bool _instantlySpeedUp = true;

	WeaponItem _weaponItem;
	AudioSource _audioSource;
	UnityHelpers.Sequence _startingSoundDelayedCall;

	Vector3 _minigunCanonAxis;
	float _minigunCanonAgnel;
	float _onSpeedUpAcceleration;
	float _onSlowDownAcceleration;
	float _currentAcceleration;
	float _currentSpeed;
	float _maxSpeed;

	bool _isWeaponStarted;
	bool _initialized;
	bool betweenShotsSoundsFlag;

	public bool CanShoot
	{
		get
		{
			return true;
		}
	}

	private float TimeToMaxSpeed
	{
		get
		{
			// Seconds left until max speed. With a max of 200, speed 0 and acceleration 100, this
			// gives 2; at max speed (an instant spin-up) it is 0.
			if (_currentSpeed >= _maxSpeed)
				return 0f;
			return (_maxSpeed-_currentSpeed)/_currentAcceleration; 
		}
	}

	public void OnEnable()
	{
		if (minigunCanon == null)
			DDebug.LogError("Minigun canon transform was not set.");
        _audioSource = gameObject.SafeComponent<AudioSource>();

		// Reads the barrel's starting rotation as an angle and an axis; Update keeps adding to
		// that angle around the same axis.
		minigunCanon.localRotation.ToAngleAxis(out _minigunCanonAgnel, out _minigunCanonAxis);

		// Outside a between-series pause, acceleration is cleared so the barrel neither keeps
		// speeding up nor keeps slowing down.
		if (!betweenShotsSoundsFlag)
			_currentAcceleration = 0;

	}

	public void OnDisable()
	{
		CancelSpecialWeaponStartingSound();
		if(!betweenShotsSoundsFlag)
			_currentAcceleration = _currentSpeed = 0;
		_audioSource.Stop();
	}

	private void Update()
	{
		// Speed changes by acceleration each frame and is clamped to the range from zero to max,
		// so a slowdown stops at rest instead of reversing.
		_currentSpeed += _currentAcceleration * Time.deltaTime;
		if (_currentSpeed < 0)
			_currentSpeed = 0;
		else if (_currentSpeed > _maxSpeed)
			_currentSpeed = _maxSpeed;
		
		_minigunCanonAgnel += _currentSpeed * Time.deltaTime;
		minigunCanon.localRotation = Quaternion.AngleAxis(_minigunCanonAgnel, _minigunCanonAxis);
	}

	#region SpecialWeaponController implementation
	public void SetItem(WeaponItem value)
	{
		_weaponItem = value;

		// Example: a rate of fire of 6 gives a top speed of about 200 degrees per second.
		float maxSpeed = 33.333332f;
		_maxSpeed = maxSpeed * _weaponItem.RateOfFire;

		// A delay at or below float.Epsilon counts as instant: the barrel jumps to full speed on
		// start and drops to zero on stop.
		_instantlySpeedUp = _weaponItem.firstShootDelay <= float.Epsilon;
		if (!_instantlySpeedUp)
		{
			// Example: a top speed of 200 with a 2 s delay gives an acceleration of 100, reaching
			// full speed in exactly 2 s.
			_onSpeedUpAcceleration = (_maxSpeed-MINS_PEED)/_weaponItem.firstShootDelay;
		}
		
		_onSlowDownAcceleration = -_onSpeedUpAcceleration;

		_initialized = true;
	}

	public void OnShootingStart()
	{
		if (!_isWeaponStarted)
			StartWeapon();
	}

	public void OnShoot()
	{
		// stop sounds between shots at animation start
		_audioSource.Stop();
	}

	public void OnShootingStop()
	{
		// Only a started weapon that has had SetItem loops the between-series sound, which also
		// sets the flag that OnEnable and OnDisable check.
		if( _isWeaponStarted && _initialized)
		{
			PlaySoundBetweenSeries();
		}

	}

	public void OnWeaponHide()
	{
		StopWeapon();
	}

	public void OnWeaponShow()
	{
		// Fix weapon state after show. 
		_isWeaponStarted = false;
	}
	public void OnReload()
	{
		StopWeapon();
	}

	#endregion

	private void StartWeapon()
	{
		if (_isWeaponStarted)
			return;
		
		// Spin-up always starts from rest, even if an earlier spin-down had not finished.
		_currentSpeed = 0;

		if (_instantlySpeedUp)
		{
			_currentSpeed = _maxSpeed;
		}
		else
		{
			_currentAcceleration = _onSpeedUpAcceleration;
		}

		PlayWarmUpSound();

		_isWeaponStarted = true;
	}

	private void StopWeapon()
	{
		if (_instantlySpeedUp)
		{
			_currentSpeed = 0;
		}
		else
		{
			_currentAcceleration = _onSlowDownAcceleration;
		}

		PlayCoolDownSound();
		
		_isWeaponStarted = false;
	}

	private void PlayWarmUpSound()
	{
		if( _initialized)
		{
			if( _weaponItem.startShootingSounds.Length>0 )
			{
				betweenShotsSoundsFlag = false;

				AudioClip startSoundClip = _weaponItem.startShootingSounds[UnityEngine.Random.Range(0, _weaponItem.startShootingSounds.Length)];

				// A 3 s clip with 2 s left to max speed gives delay 1, and playback starts 1 s
				// into the clip. A clip no longer than the remaining spin-up starts from 0 after
				// -delay seconds.
				float delay = startSoundClip.length - TimeToMaxSpeed;

				_audioSource.clip = startSoundClip;
				_audioSource.loop = false;
				
				if (delay > 0)
				{
					_audioSource.time = delay;
					_audioSource.Play();
				}
				else
				{
					_audioSource.time = 0;
					CancelSpecialWeaponStartingSound();
					// Any earlier pending start is cancelled first, and this one is stored so
					// OnDisable can abort it.
					_startingSoundDelayedCall = Delayed.Call( -delay, ()=>{
						_audioSource.Play();
					});
				}
			}

		}
	}
	private void PlayCoolDownSound()
	{
		if( !_initialized)
		{
			return;
		}

		betweenShotsSoundsFlag = false;

		_audioSource.Stop();
		if (_weaponItem.stopShootingSounds.Length > 0)
		{
			_audioSource.clip = _weaponItem.stopShootingSounds[UnityEngine.Random.Range(0, _weaponItem.stopShootingSounds.Length)];
			_audioSource.loop = false;
			_audioSource.time = 0;
			_audioSource.Play();
		}
	}
	private void PlaySoundBetweenSeries()
	{
		betweenShotsSoundsFlag = true;

		_audioSource.Stop();
		if (_weaponItem.betweenShotsSounds.Length > 0)
		{
			_audioSource.clip = _weaponItem.betweenShotsSounds[UnityEngine.Random.Range(0, _weaponItem.betweenShotsSounds.Length)];
			// Loops until OnShoot or the cool-down stops it.
			_audioSource.loop = true;
			_audioSource.time = 0;
			_audioSource.Play();
		}
	}

	private void CancelSpecialWeaponStartingSound()
	{
		if (_startingSoundDelayedCall != null)
		{
			_startingSoundDelayedCall.Abort();
		}
		_startingSoundDelayedCall = null;
	}
}
