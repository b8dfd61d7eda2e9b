/*
 * Drives an enemy's fire at the object tagged with oponentTag by scripting its shooting ahead of
 * time as a list of timed actions and then playing that list back frame by frame.
 * AddShootingActions and AddOtherActivities append entries to shootingActions, deciding in advance
 * which shots hit and where taunts, reloads and pauses fall. Update counts down the current entry
 * and TryToSetNextAction advances the index, while ApplyCurrentAction turns each entry into a
 * bullet, throw, animation or reload. PredictHit sums durations up to the next hitting shot to
 * drive an on-screen countdown, and MissNearbyHitAction, registered for the endBulletAnimation
 * event, turns a nearby hit into a miss. Tuning values come through properties that prefer balance
 * data over the inspector fields.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityHelpers;

[RequireComponent (typeof(Enemy))]
public class EnemyShooting : MonoBehaviour {

	public void Awake ()
	{
		enemy = gameObject.GetComponent<Enemy>();
		
		// Both velocities start from the inspector bulletVelocity; the firing code itself reads
		// the bulletVelocity field.
		bulletVelocityRPG = bulletVelocity;
		bulletVelocityGrenade = bulletVelocity;

		// Starting the timer here means EmitBullet forces misses until ContinueHitMin seconds have
		// passed since Awake, the same grace it gives after MissNearbyHitAction.
		damageTakenTimer = Time.time;
		enemyHitting = GetComponent<EnemyHitting>();
		// The integer Range excludes its upper bound, so the first taunt counter lies in
		// 0..tauntFrequencyMax-1.
		tauntCounter = UnityEngine.Random.Range (0, tauntFrequencyMax);

		if (bulletSpawnPointPrefab) {
			bulletSpawnPoint = (GameObject) Instantiate(bulletSpawnPointPrefab);
			GameObject gun_boneGO = gameObject.FindGameObjectWithNameInChilds("Gun_bone");
			Transform bulletSpawnPointTransform = bulletSpawnPoint.transform;
			
			// Assigning transform.parent keeps the world pose, so the prefab's local position,
			// scale and rotation are saved first and re-applied to place the spawn point relative
			// to Gun_bone.
			Vector3 localPos = bulletSpawnPointTransform.localPosition;
			Vector3 localScale = bulletSpawnPointTransform.localScale;
			Quaternion localRotation = bulletSpawnPointTransform.localRotation;
			bulletSpawnPointTransform.parent = gun_boneGO.transform;
			bulletSpawnPointTransform.localPosition = localPos;
			bulletSpawnPointTransform.localScale = localScale;
			bulletSpawnPointTransform.localRotation = localRotation;

			// The fixed name lets Start locate this object again by searching the children.
			bulletSpawnPoint.name = "bulletSpawnPoint";
		}
	}

	public void Start () {
		audioSource = gameObject.SafeComponent<AudioSource>();
		
		// dynamicNode is static, so the lookup of the "Dynamic" object is shared by every instance
		// and made only once.
		if (dynamicNode == null) {
			dynamicNode = GameObject.Find("Dynamic").transform;
		}

		bulletSpawnPoint = gameObject.FindGameObjectWithNameInChilds ("bulletSpawnPoint");

		_oponentObject = GameObject.FindWithTag (oponentTag);

		// When the opponent has a child named "Camera - Main", shots aim at it; otherwise
		// EmitBullet falls back to the opponent's root position.
		GameObject oponentHeadObject = _oponentObject.FindGameObjectWithNameInChilds ("Camera - Main");
		if (oponentHeadObject != null) {
			_oponentHead = oponentHeadObject.transform;
		}
		
		_oponent = _oponentObject.GetComponent (typeof(IMortalGameObject)) as IMortalGameObject;

		anim = GetComponent<AnimationStateController>();
        if (anim == null) {
             anim = GetComponentInChildren<AnimationStateController>();
        }
		
		muzzleFlash = gameObject.GetComponent<Fx_MuzzleFlash>();
		// With the default 10 shots per second this gives 0.1 s between shots.
		shootingTime = 1f / ShotsPerSecond;

		if (counterObject) {
			textMesh = counterObject.GetComponent<TextMesh>();
			label = counterObject.GetComponent<UILabel>();
		}
        
        shootNotification = gameObject.GetComponent<ShootNotificationSetter>();
		// The callback can arrive after this component is destroyed, which is why
		// MissNearbyHitAction begins with a null check on itself.
		EvtBase<EvtDelegate>.Register("endBulletAnimation", new EvtDelegate(MissNearbyHitAction));
	}

	public void StartShooting () {
		started = true;
		// Passing true lets playback step off a NOT_SHOOTING entry into the following shooting
		// entries, which TryToSetNextAction otherwise refuses.
		TryToSetNextAction (true);

		//start playing of shoot sound in loop-play state

		if (weaponSettings != null && weaponSettings.shootSounds != null && weaponSettings.shootSounds.Length > 0 && !weaponSettings.shootSoundIsSingle) {
			// Only looping weapons start their sound here; single-shot weapons play one clip per
			// bullet in EmitBullet.
			audioSource.clip = weaponSettings.shootSounds [UnityEngine.Random.Range (0, weaponSettings.shootSounds.Length)];
			audioSource.Play ();
		}
	}
	public void StopShooting () {
		// The echo plays only if shooting had actually started, so repeated stops do not repeat
		// it.
		if (started && weaponSettings != null && weaponSettings.echoSounds != null && weaponSettings.echoSounds.Length > 0 && audioSource != null) {
			audioSource.PlayOneShot (weaponSettings.echoSounds [UnityEngine.Random.Range (0, weaponSettings.echoSounds.Length)]);
		}

		started = false;
		// A running reload keeps its animation; otherwise the action state is blanked.
		if (!isReloading) {
			if (anim != null)
				anim.stateAction = " ";
		}
		// A living enemy keeps its script and just jumps to the next idle entry, while a dead one
		// has the whole script and its timers reset.
		if (enemy != null && enemy.alive) {
            SetNextActionIdle ();
		} else {
			RemoveShootingActions ();
		}
		

		//stop playing of shoot sound in loop-play state
		
		if (weaponSettings != null && weaponSettings.shootSounds != null && weaponSettings.shootSounds.Length > 0 && !weaponSettings.shootSoundIsSingle && audioSource != null) {
			audioSource.Stop ();
		}
	}

	public void AddOtherActivities (float period) {
		shootingActions.Add (new EnemyShootingAction(EnemyShootingActionType.NOT_SHOOTING, period));

		// A negative timeSinceHit means no shooting has been scheduled yet, so idle time is only
		// counted toward the next hit once a hit schedule exists.
		if (timeSinceHit >= 0) {
			timeSinceHit += period;
		}
		totalTime += period;
	}
	/// <summary>
	/// Appends enough shots and gaps to fill period seconds. Each loop pass adds one zero-length
	/// shot followed by a taunt, a reload, a series pause or an ordinary shot gap, and every added
	/// duration advances actionsPeriod, timeSinceHit and totalTime together so the hit schedule
	/// tracks scripted time.
	/// </summary>
	public void AddShootingActions (float period)
	{
		float actionsPeriod = 0f;
		float periodWithoutTauntOrReload = 0f;

		// The first scheduled batch draws the time to the first hit from the start range; later
		// batches continue from the existing schedule.
		if (timeSinceHit < 0) {
			nextHitTime = UnityEngine.Random.Range (StartHitMin, StartHitMax);
			timeSinceHit = 0;
		}

		// A period of -1 asks for endless shooting: a 25-second batch is built now and more
		// batches are appended as playback nears the end.
		if (period == -1) {
			period = endlessShootingPeriods;
			endlessShooting = true;
		}

		float additionalTime = AddStartingShootDelayAction ();

		actionsPeriod += additionalTime;
		timeSinceHit += additionalTime;
		periodWithoutTauntOrReload += additionalTime;
		totalTime += additionalTime;
				
		while (actionsPeriod < period) {
			AddShootAction ();
			
			float tauntPeriod = AddTauntAction ();
			float reloadPeriod = AddReloadAction ();

			if (tauntPeriod > 0) {
				actionsPeriod += tauntPeriod;
				timeSinceHit += tauntPeriod;
				totalTime += tauntPeriod;
			} else if (reloadPeriod > 0) {
				actionsPeriod += reloadPeriod;
				timeSinceHit += reloadPeriod;
				totalTime += reloadPeriod;
			} else {
				// In series mode, once continuous shooting since the last pause exceeds
				// SerieDuration a pause is inserted and the count restarts. With 10 shots per
				// second and a SerieDuration of 0.5, the pause follows after the 0.1 s gaps pass
				// 0.5, so a series holds about five or six shots.
				if (shootingMode == ShootingMode.series && periodWithoutTauntOrReload > SerieDuration) {
					
					float serieDelayAdditionalTime = AddSerieDelayAction ();
					
					actionsPeriod += serieDelayAdditionalTime;
					timeSinceHit += serieDelayAdditionalTime;
					totalTime += serieDelayAdditionalTime;
					
					periodWithoutTauntOrReload = 0f;
				} else {
					float shootDelayAdditionalTime = AddShootDelayAction ();
					actionsPeriod += shootDelayAdditionalTime;
					timeSinceHit += shootDelayAdditionalTime;
					periodWithoutTauntOrReload += shootDelayAdditionalTime;
					totalTime += shootDelayAdditionalTime;
				}
			}
		}
		// The final entry always carries a duration, so the overshoot is trimmed from it to make
		// the batch end exactly at period. For example, a 0.3 s pause taking actionsPeriod from
		// 24.9 to 25.2 with period 25 is cut to 0.1 s.
		shootingActions [shootingActions.Count - 1].duration -= actionsPeriod - period;
		totalTime -= actionsPeriod - period;
	}

	private bool AddShootAction ()
	{
		// Thrown weapons hit on every shot. Otherwise a hit happens once timeSinceHit passes
		// nextHitTime, and subtracting carries the excess into the next wait: with nextHitTime 2
		// and timeSinceHit 2.1, the shot hits, 0.1 s carries over and a new wait is drawn from the
		// continue range.
		if (timeSinceHit > nextHitTime || this.grenadeThrower || this.bazookaThrower) {
			shootingActions.Add (new EnemyShootingAction(EnemyShootingActionType.SHOOT_AND_HIT, 0));
			timeSinceHit -= nextHitTime;
			nextHitTime = UnityEngine.Random.Range (ContinueHitMin, ContinueHitMax);

			return true;
		} else {
			shootingActions.Add (new EnemyShootingAction(EnemyShootingActionType.SHOOT_AND_MISS, 0));
			
			return false;
		}
	}
	private float AddTauntAction ()
	{
		// Taunts are only scripted during endless shooting; the counter drops once per shot and a
		// taunt fires when it goes below zero, then restarts in 7..14.
		if (enemyHitting != null && endlessShooting && enemyHitting.HasTauntAnimation) {
			tauntCounter--;
			if (tauntCounter < 0) {
				shootingActions.Add (new EnemyShootingAction(EnemyShootingActionType.TAUNT, enemyHitting.CurrentTauntVariantAnimDuration));
				
				tauntCounter = UnityEngine.Random.Range(this.tauntFrequencyMin, this.tauntFrequencyMax);
				// A non-zero return tells AddShootingActions to count the taunt's length instead
				// of adding a shot gap this pass.
				return enemyHitting.CurrentTauntVariantAnimDuration;
			}
		}
		return 0f;
	}
	private float AddReloadAction ()
	{
		if (!reloadingEnabled) return 0;

		// Every shot is counted toward the magazine; with magCapacity 10, the tenth shot is
		// followed by a reload of ReloadingDuration and the count restarts at zero.
		firedShoots++;
		if (firedShoots >= magCapacity) {
			firedShoots = 0;
			shootingActions.Add (new EnemyShootingAction(EnemyShootingActionType.RELOAD, ReloadingDuration));
			
			return ReloadingDuration;
		}
		return 0f;
	}
	private float AddShootDelayAction ()
	{
		// RemoveShootingActions sets shootingTime to zero, so it is recomputed from ShotsPerSecond
		// before the next gap is added.
		if (shootingTime <= 0) {
			shootingTime = 1f / ShotsPerSecond;
		}
		shootingActions.Add (new EnemyShootingAction(EnemyShootingActionType.WAIT_FOR_SHOOT, shootingTime));
		
		return shootingTime;
	}
	private float AddStartingShootDelayAction ()
	{
		// Each batch opens with this fixed 0.1 s aiming step, which ApplyCurrentAction uses to
		// start the shoot animation.
		shootingActions.Add (new EnemyShootingAction(EnemyShootingActionType.WAIT_FOR_AIM, 0.1f));
		
		return 0.1f;
	}
	private float AddSerieDelayAction ()
	{
		shootingActions.Add (new EnemyShootingAction(EnemyShootingActionType.SERIE_DELAY, DelayBetweenSeries));

		return DelayBetweenSeries;
	}
	/// <summary>
	/// Returns every counter to its "nothing scheduled" state, including the -1 markers that
	/// AddShootingActions, AddOtherActivities and RefreshText check for.
	/// </summary>
	private void RemoveShootingActions ()
	{
		currentShootingAction = null;
		shootingActions.RemoveRange (0, shootingActions.Count);
		firedShoots = 0;

		shootingTime = 0;
		
		currentShootingActionNumber = 0;
		currentShootingActionDuration = 0;
		
		timeSinceHit = -1;
		totalTime = 0;
		totalTimeLapsed = 0;
		predictedHitTime = -1;
		
		started = false;
		_isReloading = false;
		_isThrowing = false;
		nextHitTime = -1;
	}

	private void RefreshText ()
	{
		// The notification setter receives the remaining time or a kill notice; if none is
		// attached to this object it is looked up among the children for the next refresh.
		if (shootNotification) {
			if(enemy.alive)
				shootNotification.timeLeft(predictedHitTime);
			else
				shootNotification.enemyKilled();

		}else{
		     shootNotification = gameObject.GetComponentInChildren<ShootNotificationSetter>();			
		}
		// The numeric counter is blanked when the enemy is dead, no hit is predicted, or the
		// rounded-up time is 2 or more. So 0.8 rounds up to 1 and shows as "800" milliseconds,
		// while 1.2 rounds up to 2 and hides it.
		if (!enemy.alive || Mathf.CeilToInt(predictedHitTime) > 1.5 || predictedHitTime == -1)
		{
			if (textMesh)
			{
				textMesh.text = string.Empty;
			}
			if (label)
			{
				label.text = string.Empty;
			}
		}
		else
		{
			if (counterObject)
			{
				if (textMesh)
				{
					textMesh.text = (predictedHitTime * 1000.0f).ToString("F0");
				}
				if (label)
				{
					label.text = (predictedHitTime * 1000.0f).ToString("F0");
				}
			}
		}
	}

	private void SetShootingAction (int actionNumber)
	{
		// An index past the end is logged and ignored, leaving the current action untouched.
		if (actionNumber >= shootingActions.Count) {
			DDebug.LogError ("Action number out of range!" + actionNumber + " / " + shootingActions.Count, LogTags.AI);
			return;
		}

		currentShootingAction = shootingActions [actionNumber];
		// The duration is copied into a separate countdown so Update can decrement it without
		// changing the scripted entry.
		currentShootingActionDuration = currentShootingAction.duration;

		ApplyCurrentAction ();
	}

	private void TryToSetNextAction (bool startShooting = false)
	{
		// NOT_SHOOTING entries act as stops: playback moves onto the next entry only if that entry
		// is a shooting one and the current entry is also a shooting one, or StartShooting asked
		// to begin.
		if (currentShootingActionNumber + 1 < shootingActions.Count) {
			EnemyShootingAction nextAction = shootingActions [currentShootingActionNumber + 1];


			if (nextAction.type != EnemyShootingActionType.NOT_SHOOTING) {
				if (startShooting || (currentShootingAction != null && currentShootingAction.type != EnemyShootingActionType.NOT_SHOOTING)) {
					SetShootingAction (++currentShootingActionNumber);
				}
			}
		} else {
			// At the end of an endless script another batch is appended and the step retried; the
			// new batch starts with an aiming entry, so the retry finds a next action. A script
			// that is not endless stays on its last entry.
			if (endlessShooting && currentShootingActionNumber + 3 > shootingActions.Count) {
				AddShootingActions(endlessShootingPeriods);
				TryToSetNextAction(startShooting);
            }
        }
    }

    private void SetNextActionIdle(){
        // Nothing happens when the script is empty or already resting on an idle entry.
        if(shootingActions.Count == 0 || shootingActions[currentShootingActionNumber].type == EnemyShootingActionType.NOT_SHOOTING){
            return;
        }
        // Skips forward to the next NOT_SHOOTING entry and applies it. If there is none, the index
        // ends on the last entry while currentShootingAction stays unchanged.
        while ((currentShootingActionNumber + 1) < shootingActions.Count ) {            
            EnemyShootingAction nextAction = shootingActions [++currentShootingActionNumber];
            if (nextAction.type == EnemyShootingActionType.NOT_SHOOTING) {
                    currentShootingAction = shootingActions[currentShootingActionNumber];            
                    currentShootingActionDuration = currentShootingAction.duration;
		            ApplyCurrentAction ();
                return;
            }            
        }
        
    }
    
	private void ApplyCurrentAction ()
	{
		// WAIT_FOR_SHOOT and NOT_SHOOTING have no case and only refresh the prediction below.
		switch (currentShootingAction.type) {
            case EnemyShootingActionType.SHOOT_AND_HIT:
    			EmitBullet(true);
    			break;
    		case EnemyShootingActionType.SHOOT_AND_MISS:
    			EmitBullet(false);
    			break;
    		case EnemyShootingActionType.RELOAD:
    			if(reloadingEnabled){
    			    ReloadWeapon();
    			}
    			break;
    		case EnemyShootingActionType.TAUNT:
    			if (enemyHitting != null && enemyHitting.HasTauntAnimation)
    				enemyHitting.PlayTauntAnimation (false);
    			break;
    		case EnemyShootingActionType.SERIE_DELAY:
    			// A strafing enemy keeps its strafing-shoot animation through pauses; otherwise
    			// the action state is blanked during the pause.
    			if (enemy.isStrafeing)
    			{
    				PlayShootStrafe();
    			}
    			else
    			{
    				anim.stateAction = " ";
    			}
    			break;
    		case EnemyShootingActionType.WAIT_FOR_AIM:
    			if (enemy.isStrafeing)
    			{
    				PlayShootStrafe();
    			}
    			else
    			{
    				anim.stateAction = "shoot";
    				if (shootingMode == ShootingMode.alwaysOn)
    					anim.SetCurrentAnim (0.1f, false, true, false);
    				else
    					anim.SetCurrentAnim (0.1f, false, false, false);
    				
    			}
    			break;
		};
		// Every applied action re-predicts the next hit, so the countdown restarts from each
		// action boundary.
		PredictHit ();
	}

	public void PredictHit()
	{
		int localActionNumber = currentShootingActionNumber;
		float hitTime = 0;
		bool finded = false;
		
		// This keeps an endless script at least five entries ahead of playback before scanning.
		if (endlessShooting && currentShootingActionNumber + 5 > shootingActions.Count) {
			AddShootingActions(endlessShootingPeriods);
		}
		
		// Sums full durations from the current entry up to and including the next hit, which
		// itself has zero length. For example, gap 0.1, miss 0, gap 0.1 and hit 0 give 0.2 s.
		// Update then subtracts frame time from it.
		while (localActionNumber < shootingActions.Count) {
			EnemyShootingAction action = shootingActions[localActionNumber];
			hitTime += action.duration;
			
			if (action.type == EnemyShootingActionType.SHOOT_AND_HIT) {
				finded = true;
				break;
			}
			localActionNumber++;
		}
		
		if (finded) {
			predictedHitTime = hitTime;
		} else {
			predictedHitTime = -1;
		}
	
		RefreshText();
	}

	public void MissNearbyHitAction()
	{
		if (this == null) return;
		// Entries are objects held in the list, so changing a found entry's type changes the
		// script itself.
		int localActionNumber = currentShootingActionNumber;
		float hitTime = -1;
		
		// Only the first hit within reach is turned into a miss. Because the sum starts at -1,
		// scanning stops once more than 5 s of durations lie before any hit, and a later hit is
		// left as it is.
		while (localActionNumber < shootingActions.Count) {
			EnemyShootingAction action = shootingActions[localActionNumber];
			if (action.type == EnemyShootingActionType.SHOOT_AND_HIT) {
				action.type = EnemyShootingActionType.SHOOT_AND_MISS;
				break;
			}
			hitTime += action.duration;
			localActionNumber++;
			if (hitTime > 4.0f) break;
		}
		
		// Resetting the timer makes EmitBullet force misses for the next ContinueHitMin seconds as
		// well.
		damageTakenTimer = Time.time;
		PredictHit();
		RefreshText();
	}
	
	public void Update ()
	{
		// While paused, neither the countdown nor the prediction advances.
		if(enemy.IsPaused)
			return;
		
		if(!enemy.alive)
		{
			predictedHitTime = -1;
			RefreshText();
			return;
		}
		
		// On the first frame after a script exists, entry 0 is loaded and applied, and the frame
		// ends without counting time.
		if (currentShootingAction == null && shootingActions.Count > 0) {
			currentShootingActionNumber = 0;
			SetShootingAction(currentShootingActionNumber);
			
			return;
		}

		
		// The advance is tried before subtracting, so a newly loaded action starts losing time in
		// the same frame. While playback rests at a stop, the countdown keeps going negative and
		// the advance is retried every frame.
		if (currentShootingActionDuration <= 0) {
			TryToSetNextAction ();			
		}
		currentShootingActionDuration -= Time.deltaTime;
		totalTimeLapsed += Time.deltaTime;

		
		predictedHitTime -= Time.deltaTime;
		RefreshText();
	}

    private void EmitBullet(bool shouldHit){          
        // A shot within ContinueHitMin seconds of the last damage timer reset becomes a miss
        // whatever the script said.
        if(Time.time - damageTakenTimer < ContinueHitMin) 
		        shouldHit = false;        
        if (bullet != null) {
            // No new bullet or throw starts while a throw animation is still running.
            if(isThrowing)
                return;
            if (muzzleFlash) {
    			muzzleFlash.StartSingleShoot();
            }			
			Vector3 playerPos = _oponentHead != null ? _oponentHead.position : _oponentObject.transform.position;
			float spread = this.spread;
			// The aim point is jittered independently on each axis by up to spread, 0.2 units by
			// default.
			playerPos += new Vector3(Random.Range(-spread, spread), Random.Range(-spread, spread), Random.Range(-spread, spread));
			Vector3 lengthVector = playerPos - bulletSpawnPoint.transform.position;
			Vector3 normalizedVector = lengthVector;
			
			normalizedVector.Normalize();
			
			// The direction is rescaled to 3 units so straight bullets fly on past the aim point
			// rather than stopping at it.
			normalizedVector.Scale(Vector3.one*3);
			// Flight time is distance over speed; for example, 20 units at 40 units per second
			// gives 0.5 s.
			float time = (lengthVector.magnitude / bulletVelocity);
			
			float damage = shouldHit ? Damage : 0;

			Enemy enemy = gameObject.GetComponent<Enemy>();
			var _this = this;
			
			if (grenadeThrower || bazookaThrower)
			{
				anim.stateAction = "throwItem";
				anim.SetCurrentLength(throwTime);
				anim.SetCurrentAnim(0.3f, false,false, false);
				_isThrowing = true;
				
				// Both delayed calls are stored on the Enemy, and each removes its own entry when
				// it runs. With the defaults, the first runs at 1.3 s to end the throw and the
				// second at 0.5 s to release the projectile.
				List<UnityHelpers.Action> actions = new List<UnityHelpers.Action>(2);
				actions.Add((UnityHelpers.Action) Delayed.Call(throwTime - 0.2f, () => {
					enemy.GrenadeThrowSound();
					anim.stateAction = " ";
					_isThrowing = false;
					
					enemy.RemoveAction(actions[0]);

				}, gameObject));
				actions.Add((UnityHelpers.Action) Delayed.Call(grenadeThrowDelay, () => {
					GameObject bulletInstance = (GameObject) Object.Instantiate (bullet);
					
					// The spawned projectile is destroyed after bulletDestroyTime seconds in any
					// case.
					Object.Destroy(bulletInstance, bulletDestroyTime);
					
					bulletInstance.transform.position = bulletSpawnPoint.transform.position;
					bulletInstance.transform.parent = dynamicNode;
					bulletInstance.transform.LookAt(playerPos);
					GrenadeExplosion grenade = bulletInstance.GetComponent<GrenadeExplosion>();
					grenade.wave = enemy.wave();
					grenade.duration = time;
					grenade.StartCounting();
					if (bazookaThrower)
					{
						enemy.BazookaLaunchSound();
						grenade.target = _oponentHead;
					}
					
					Sequence sequence = new Sequence();
					// An angle between -1 and 1 degrees means a straight flight toward the
					// opponent's head; any other angle builds a two-part arc.
					if(grenadeAngle > -1f && grenadeAngle < 1f)
					{
						MoveTowards grenadeHitScenario = new MoveTowards(_oponentHead, time, 0.4f);
						sequence.AddAction(grenadeHitScenario);
					}
					else
					{
						float parabolaXDeltaRight = 1.5f;
						float length = lengthVector.magnitude;
						float Y = lengthVector.y;
						
						// The vector is scaled by (length - 1.5) / length and its height restored,
						// so a 10-unit throw shortens x and z by 15 percent while keeping the
						// drop.
						lengthVector *= (length - parabolaXDeltaRight) / length;
						lengthVector.y = Y;
						
						Vector3 halfH = lengthVector * 0.5f;
						// The arc height is half the distance times tan of grenadeAngle; for a
						// half-distance of 5 units at the default 20 degrees, this is about 1.8
						// units.
						float amplitude = halfH.magnitude * Mathf.Tan(grenadeAngle/180*Mathf.PI);
						
						AttackNotifications.RegisterEnemyGameObject(bulletInstance, -1f);
						
						Vector3 part1Delta = halfH;
						Vector3 part2Delta = halfH;
						part1Delta.y += amplitude;
						part2Delta.y -= amplitude;
						
						// The first half eases out with sin(t·π/2) while rising by the amplitude.
						// The second half's curve equals 1 - cos(t·π/2), going from 0 to 1 with
						// ease-in while falling by the same amount, so the two halves form an arc.
						MoveBy part1 = new MoveBy(part1Delta, time*0.5f, null, (timeRate) => {
							return Mathf.Sin(timeRate * 0.5f * Mathf.PI);
						}, null);
						
						MoveBy part2 = new MoveBy(part2Delta, time*0.5f, null, (timeRate) =>  {
							return 1f + Mathf.Sin((timeRate + 3) * 0.5f * Mathf.PI);
						}, null);
												
						sequence.AddAction(part1);
						sequence.AddAction(part2);
					}
					
					// The thrower's position at release is what the hit notification reports as
					// the source.
					Vector3 hitPos = gameObject.transform.position;
					// When the sequence finishes, the thrown projectile deals Damage, scaled by
					// ChallengeBalance if present; the shouldHit flag does not enter this path.
					Call call = new Call(() => {
						float _damage = Damage;
						if (ChallengeBalance.instance != null) {
							//new balance factoring
							_damage *= ChallengeBalance.instance.ChangeEnemyDamage();
						}
						_oponent.TakeDamage (_damage, base.transform.position);
						(_oponent as PlayerHealth).gameObject.GetComponent<Fx_GrenadeHit>().GrenadeHit();

						LeanTween.cancel(bulletInstance);
						AttackNotifications.UnregisterEnemyGameObject(bulletInstance);
						
						AttackNotifications.NotifiHitFromPosition(hitPos, true);
						
						bulletInstance.GetComponent<GrenadeExplosion>().Remove();
						
						Handheld.Vibrate ();
						
						if (_this != null && _this.gameObject != null && _this.weaponSettings != null && _this.weaponSettings.shootSounds != null && _this.weaponSettings.shootSounds.Length > 0) {
							(_oponent as PlayerHealth).gameObject.GetComponent<AudioSource>().PlayOneShot(weaponSettings.shootSounds [Random.Range (0, weaponSettings.shootSounds.Length)]);
						}
					});
					sequence.AddAction(call);
					
					sequence.Start(bulletInstance);
					// The sequence is handed to the projectile so it holds the scheduled
					// detonation.
					grenade.scheduledExplode.Add(sequence);

					if (grenade.rotate)
					{
						LeanTween.rotate(bulletInstance, Random.rotation.eulerAngles * 5, time);
					}
					else
					{
						// A non-rotating projectile is turned to face away from the aim point.
						bulletInstance.transform.LookAt(bulletInstance.transform.position + (bulletInstance.transform.position - playerPos));
					}
					enemy.RemoveAction(actions[1]);

				}, gameObject));
				
				enemy.StoreAction(actions[0]);
				enemy.StoreAction(actions[1]);
				if (kamikaze)
				{
					// A kamikaze thrower disables its behaviour components after 0.25 s, becomes a
					// free physics body flung backward and upward with a random spin, and is
					// destroyed after 2 s.
					Delayed.Call(0.25f, () => {
						//disable mono
						gameObject.GetComponent<Enemy>().enabled = false;
						gameObject.GetComponent<SimpleHitController>().enabled = false;
						gameObject.GetComponent<AnimationStateController>().enabled = false;
						gameObject.GetComponent<Animation>().enabled = false;
						this.enabled = false;

						Rigidbody body = gameObject.GetComponent<Rigidbody>();
						body.detectCollisions = false;
						body.isKinematic = false;
						body.useGravity = true;
						body.freezeRotation = false;
						body.velocity = -transform.forward * 30;
						body.velocity += Vector3.up * 30;
						body.angularVelocity = new Vector3(Random.value, Random.value, Random.value) * 100;
					}, gameObject);
					
					Delayed.Call(2.0f, () => {
						Destroy(gameObject);
					}, gameObject);
				}
			}
			else
			{
				// Single-shot weapons play one clip per bullet here; looping weapons were started
				// in StartShooting.
				if (weaponSettings != null && weaponSettings.shootSounds.Length > 0 && weaponSettings.shootSoundIsSingle) {
					audioSource.PlayOneShot (weaponSettings.shootSounds [Random.Range (0, weaponSettings.shootSounds.Length)]);
				}
				if (enemy.isStrafeing)
				{
					PlayShootStrafe();
				}
				else
				{
					anim.stateAction = "shoot";
                    if(this.shootingMode == ShootingMode.alwaysOn)
    					anim.SetCurrentAnim (0.1f, false, true, false);
					else
    					anim.SetCurrentAnim (0.1f, false, false, false);
				}

				
				Hashtable param = new Hashtable();
				param.Add("shouldHit", shouldHit);
				param.Add("damage", damage);
				
				// Bullets come from the shared pool and are only tweened visually; damage is
				// decided later in MakeHitAndRemove.
				if (bulletsPerShoot == 1)
				{
					Transform bulletTransform = BulletsPool.instance.GetEnemyBullet();
					bulletTransform.position = bulletSpawnPoint.transform.position;
					bulletTransform.LookAt(playerPos);
					LeanTween.move(bulletTransform.gameObject, playerPos + normalizedVector, time);
					
					param.Add("bullet", bulletTransform);
				}
				else if (bulletsPerShoot > 1)
				{
					Transform[] bulletTransforms = new Transform[bulletsPerShoot];
					for (int i = 0; i < bulletsPerShoot; i++)
					{
						bulletTransforms [i] = BulletsPool.instance.GetEnemyBullet();
						bulletTransforms [i].position = bulletSpawnPoint.transform.position;
						bulletTransforms [i].LookAt(playerPos);
						LeanTween.move(bulletTransforms [i].gameObject, playerPos + normalizedVector, time);
						
						// After the first bullet, each following bullet aims at the opponent's
						// root position plus fresh spread, rather than at the head.
						playerPos = _oponentObject.transform.position + new Vector3(Random.Range(-spread, spread), 
						                                             Random.Range(-spread, spread), 
						                                             Random.Range(-spread, spread));
					}
					
					param.Add("bullet", bulletTransforms);
				}
				param.Add("sourcePosition", gameObject.transform.position);
				// Damage is resolved once the calculated flight time has passed, using the values
				// captured in param.
				Delayed.Call(time, () => {
					MakeHitAndRemove(param);
				}, gameObject);
				
				// Each straight shot also registers this shooter with AttackNotifications with a
				// value of 0.5.
				AttackNotifications.RegisterEnemyGameObject(gameObject, 0.5f);
			}
        }
	}
	
    private void PlayShootStrafe()
    {        
        Enemy enemy = gameObject.GetComponent<Enemy>();
        anim.Play(enemy.shootingStrafe);
    }

	/// <summary>
	/// Reads the values captured at firing time. Only scripted hits deal damage, and TakeDamage's
	/// result decides whether the hit notification reports damage.
	/// </summary>
	private void MakeHitAndRemove(Hashtable hash)
	{
		bool shouldHit = (bool) hash["shouldHit"];

		bool hitted = false;
		if (shouldHit && _oponent != null && (_oponent as PlayerHealth).gameObject != null) {
			float damage = (float) hash["damage"];
			if (ChallengeBalance.instance != null) {
				//new balance factoring
				damage *= ChallengeBalance.instance.ChangeEnemyDamage();
			}
			hitted = _oponent.TakeDamage (damage, base.transform.position);
		}

		if (shouldHit)
			AttackNotifications.NotifiHitFromPosition((Vector3) hash["sourcePosition"], hitted);
		
		var ricochetIndex = 5;
		// With a range of 0..4, a ricochet clip plays on about one bullet in five, hit or miss.
		if (_oponent != null && (_oponent as PlayerHealth).gameObject != null && UnityEngine.Random.Range(0, ricochetIndex) == 0) {
			if (weaponSettings != null && weaponSettings.ricochetSound != null && weaponSettings.ricochetSound.Length > 0) {
				AudioClip clip = weaponSettings.ricochetSound [UnityEngine.Random.Range (0, weaponSettings.ricochetSound.Length)];
				(_oponent as PlayerHealth).gameObject.GetComponent<PlayerWeapon>().PlayHitSound(clip);
			}
		}
	}
	
	private void ReloadWeapon ()
	{		
		_isReloading = true;
		anim.stateAction = "reload";
		anim.SetCurrentLength(ReloadingDuration);
		
		// The reload ends on a timer of the same length as its scripted entry, which clears the
		// flag StopShooting checks.
		Delayed.Call(ReloadingDuration, StopReloading, gameObject);
	}
	private void StopReloading ()
	{
		_isReloading = false;
		
		anim.stateAction = " ";
	}

	private float GetBalanceValue (string prop, float def)
	{
		// An enemy with customBalance always uses the fallback default.
		if (enemy.customBalance) {
			return def;
		}
		BalanceEnemy currentBalance;
		//we don't care about isBoss, they have been set balances too
		if ((grenadeThrower || bazookaThrower) && ChallengeBalance.instance.balanceThrower != null) {
			currentBalance = ChallengeBalance.instance.balanceThrower;
		} else if (ChallengeBalance.instance.balanceEnemy != null) {
			currentBalance = ChallengeBalance.instance.balanceEnemy;
		} else if (enemy.balance != null && !enemy.boss) {
			currentBalance = enemy.balance;
		} else {
			return def;
		}

		//new balance factoring
		switch (prop) {
			case "serieDuration":
				return currentBalance.prop_serieDuration[0]._value;
			case "delayBetweenSeries":
				return currentBalance.prop_delayBetweenSeries[0]._value;
			case "accurancy":
				return currentBalance.prop_accurancy[0]._value;
			case "startDelay":
				return currentBalance.prop_startDelay[0]._value;
			case "damage":
				return currentBalance.prop_damage[0]._value;
			case "reloadingDuration":
				return currentBalance.prop_reloadingDuration[0]._value;
			case "bulletVelocityGrenade":
				return currentBalance.prop_bulletVelocityGrenade[0]._value;
			case "bulletVelocityRPG":
				return currentBalance.prop_bulletVelocityRPG[0]._value;
			case "shotsPerSecond":
				return currentBalance.prop_shotsPerSecond[0]._value;
			case "startHitMin":
				// Hit windows come from kill-count-based tables and are scaled by the developer
				// multipliers, so they shift as the player's KillCount grows.
				return currentBalance.GetStartHitMin(ScoreManager.Instance.KillCount, 0)._value * DeveloperModeUi.startBalanceMultiplier;
			case "startHitMax":
				return currentBalance.GetStartHitMax(ScoreManager.Instance.KillCount, 0)._value * DeveloperModeUi.startBalanceMultiplier;
			case "continueHitMin":
				return currentBalance.GetContinueHitMin(ScoreManager.Instance.KillCount, 0)._value * DeveloperModeUi.continueBalanceMultiplier;
			case "continueHitMax":
				return currentBalance.GetContinueHitMax(ScoreManager.Instance.KillCount, 0)._value * DeveloperModeUi.continueBalanceMultiplier;
			default:
				return currentBalance.Get(prop, def);
		}
	}
	private float Get (string prop)
	{
		// Each key is spelled like one of the balance fields below, and GetValue<float> with that
		// key supplies the default used when no balance data applies.
		return GetBalanceValue (prop, this.GetValue<float> (prop));
	}

	

	public float ShotsPerSecond {
		get { return Get("shotsPerSecond"); }
	}
	public float SerieDuration {
		get { return Get("serieDuration"); }
	}
	public float DelayBetweenSeries {
		get { return Get("delayBetweenSeries"); }
	}
	public float Accurancy {
		get { return Get("accurancy"); }
	}
	public float StartDelay {
		get { return Get("startDelay"); }
	}
	public float Damage {
		get { return Get("damage"); } 
	}
	public float ReloadingDuration {
		get { return Get("reloadingDuration"); }
	}
	public float BulletVelocity {
		// Grenade and rocket throwers read their own velocity keys; every other weapon reads
		// bulletVelocity.
		get { return grenadeThrower ? Get("bulletVelocityGrenade") : bazookaThrower ? Get("bulletVelocityRPG") : Get("bulletVelocity"); }
	}
	public float StartHitMin {
		get { return Get("startHitMin"); }
	}
	public float StartHitMax {
		get { return Get("startHitMax"); }
	}
	public float ContinueHitMin {
		get { return Get("continueHitMin"); }
	}
	public float ContinueHitMax {
		get { return Get("continueHitMax"); }
	}

	public bool isReloading {
		get { return this._isReloading; }
	}
	public bool isThrowing {
		get { return this._isThrowing; }
	}
	public bool Started {
		get { return this.started; }
	}
	[HideInInspector]
	public float bulletVelocityRPG;
	[HideInInspector]
	public float bulletVelocityGrenade;
	

	private Enemy enemy;
	[HideInInspector]
	public float nextHitTime = -1;

	private GameObject bulletSpawnPoint;
	
	private bool started = false;
	
	private int firedShoots = 0;
	
	private bool _isReloading = false;
	
	private GameObject _oponentObject;
	private Transform _oponentHead;
	private IMortalGameObject _oponent;
	
	private bool _isThrowing = false;

	/// <summary>
	/// Shared by every instance as the parent for thrown projectiles.
	/// </summary>
	private static Transform dynamicNode = null;
	
	#region Balance settings
	
	public float shotsPerSecond = 10f;
	
	public float delayBetweenSeries = 0.3f;
	public float serieDuration = 0.5f;
	
	public float accurancy = 1f;
	public float spread = 0.2f;
	
	public float startDelay = 0.2f;
	public int bulletsPerShoot = 1;
	
	public float damage = 0.5f;
	public int magCapacity = 10;
	
	public bool reloadingEnabled = true;
	public float reloadingDuration = 3;
	
	public string oponentTag = "Player";
	
	public float grenadeAngle = 20;
	public float grenadeThrowDelay = 0.5f;
	public float throwTime = 1.5f;
	
	public float bulletVelocity = 40f;

	public float startHitMax = 0.5f;
	public float continueHitMin = 3f;
	public float continueHitMax = 10f;
	
	#endregion Balance Settings

	private List<EnemyShootingAction> shootingActions = new List<EnemyShootingAction> ();
	/// <summary>
	/// -1 until the first shooting batch is scheduled; afterwards it holds scripted time since the
	/// last hit.
	/// </summary>
	private float timeSinceHit = -1;
	/// <summary>
	/// -1 means no hitting shot lies ahead; RefreshText hides the counter in that case.
	/// </summary>
	private float predictedHitTime = -1;

	private AnimationStateController anim;
    private AudioSource audioSource;
	private EnemyHitting enemyHitting;
	/// <summary>
	/// Length in seconds of each batch appended for endless shooting.
	/// </summary>
	private float endlessShootingPeriods = 25;
	
	/// <summary>
	/// Index into shootingActions of the entry being played.
	/// </summary>
	private int currentShootingActionNumber;
	private EnemyShootingAction currentShootingAction;
	
	/// <summary>
	/// Seconds left on the current entry, decremented in Update and allowed to go negative.
	/// </summary>
	private float currentShootingActionDuration;

	private float totalTime;
	private float totalTimeLapsed;
	public bool endlessShooting;
	private const float bulletDestroyTime = 60f;
	
    private float shootingTime;

	private ShootNotificationSetter shootNotification;
	/// <summary>
	/// Time of the last miss-forcing event; EmitBullet compares it against ContinueHitMin.
	/// </summary>
	private float damageTakenTimer;
	
	private TextMesh textMesh;
	private UILabel label;
	
	private Fx_MuzzleFlash muzzleFlash;
	
	public ShootingMode shootingMode;
	
	public GameObject bullet;
	public bool grenadeThrower = false;
	public bool bazookaThrower = false;
	public bool kamikaze = false;
	
	public float startHitMin;
	public GameObject bulletSpawnPointPrefab;
	public WeaponItem weaponSettings;
	
	public GameObject counterObject;

	/// <summary>
	/// Shots left before the next taunt, used only during endless shooting.
	/// </summary>
	private int tauntCounter;
	private int tauntFrequencyMin = 7;
	private int tauntFrequencyMax = 15;
}
