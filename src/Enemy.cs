/*
 * Runs one scripted enemy, hostage or dog along a waypoint path, with one command per point. Spawn
 * resets health, helmet, shield and animation state, places the body on point 0 and calls
 * ProceedNextPoint. ProceedNextPoint clones commands a fixed window ahead and starts the current
 * one. FixedUpdate then ticks that command while the pause counter is zero and advances when the
 * command reports done. While cloning, estimated durations are summed and shooting start and stop
 * times become activity spans for EnemyShooting; Remove destroys the commands, sinks or flattens
 * the body and despawns it after a delay.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityHelpers;

public class Enemy : MonoBehaviour {
    /// <summary>
    /// Get passes the property name it is given both to the balance tables and to GetValue on this
    /// object, so the strings used by VelocityWalk, Hp and the others match these field names.
    /// </summary>
    public float velocityWalk = 3F;
    public float velocityRoll = 3.4F;
    public float velocityRun = 5F;
    public float velocityRunStrafe = 3F;
    public float rotationSpeed = 360F;
    /// <summary>
    /// GetMissionHP multiplies the mission's recommended weapon power by this and by
    /// customBalanceHPMultiplier, so power 50 with multiplier 1 gives 50 * 2 * 1 = 100 hp.
    /// </summary>
    private const float enemyHealthBaseMultiplier = 2F;
    public float hp = 1F;
	public bool customBalance;
	public bool forceKillAnimation;
	public bool showHealthBar;
    public string tool = string.Empty;
    public string kind = string.Empty;
    public bool forceStopCurrentWave;
    public AnimationMix hit;
    public AnimationMix shootingStrafe;
    public bool isHostage = false;
    public bool isDog = false;
    public bool helmet = false;
	/// <summary>
	/// Copied from helmet in Start so each Spawn can put a lost helmet back at the pose saved in
	/// helmetPosition and helmetRotation.
	/// </summary>
	private bool hadHelmet = false;
	private Vector3 helmetPosition;
	private Quaternion helmetRotation;
    public GameObject helmetGO;
    public GameObject shieldGO;
	private Vector3 shieldPosition;
	private Quaternion shieldRotation;
	public Transform shieldParentTransform;
	public Rigidbody shieldRigidbody;
	public BoxCollider shieldBoxCollider;

    public GameObject[] prefabsToAdd;
    public GameObject[] enemyPointerPrefabs;

    public float currentHp;
    [HideInInspector]
    public float futureHp;
    [HideInInspector]
    public bool futureHelmet;

    public bool boss;
	public bool persistentBossHp;
    public TerroristSoundSet[] soundSets;
    private TerroristSoundSet chosenSoundSet;
    public HostageSoundSet hostageSoundSet;
    public DogSoundSet dogSoundSet;
    public BossSoundSet bossSoundSet;
    public GrenadeThrowerSoundSet grenadeThrowerSoundSet;

    public float killScore = 100;
    private AudioSource audioSource;

	public BalanceEnemy balance;
	public Vector3 centerOffset = new Vector3(0, 1, 0);
	public string statsGroupName = "defaultEnemy";

    /// <summary>
    /// Static, so every persistent boss shares it; Spawn fills it from Hp only while resetBossHp is
    /// set, and otherwise copies it into the new boss.
    /// </summary>
    public static float currentBossHp;
    public static void ResetBossHp()
    {
        resetBossHp = true;
    }
	private static bool resetBossHp = true;

    public static int SearchForShootingForwardNumber = 10;
	public static float DrownAfterDeathTime = 3.0f;

	[HideInInspector]
	public bool rotatedFirstTime;

	[HideInInspector]
	public bool rotatedFirstTimeInEstimations;

    private EnemyShooting enemyShooting;
    public float customBalanceHPMultiplier = 1f;

    private EnemySwapPrefabs _swapPrefabs;

    /// <summary>
    /// Finds the EnemySwapPrefabs on the scene object named "Player container" on first use and
    /// caches it. It is read only when shieldReplacement is set, and that object must exist then.
    /// </summary>
    private EnemySwapPrefabs SwapPrefabs
    {
        get
        {
            if (this._swapPrefabs == null)
            {
                this._swapPrefabs = GameObject.Find("Player container").GetComponent<EnemySwapPrefabs>();
            }
            return this._swapPrefabs;
        }
    }

    /// <summary>
    /// The first matching source wins. customBalance returns def untouched. A bazooka or grenade
    /// thrower uses the challenge thrower table if one exists. Next comes the challenge enemy table
    /// if one exists. Last is this enemy's own balance, which is skipped for bosses or when it is
    /// unset. For example, a grenade thrower with no thrower table but with an enemy table reads
    /// the enemy table.
    /// </summary>
    private float GetBalanceValue(string prop, float def) 
	{
		if (customBalance) 
		{
			return def;
		}

        if (enemyShooting != null)
        {
            if ((enemyShooting.bazookaThrower)||(enemyShooting.grenadeThrower))
            {
                if  (ChallengeBalance.instance.balanceThrower != null)
                {
                    return ChallengeBalance.instance.balanceThrower.Get(prop, def);
                }
            }
        }


		if (ChallengeBalance.instance.balanceEnemy != null) 
		{
			return ChallengeBalance.instance.balanceEnemy.Get(prop, def);
		}
        return balance == null || boss ? def : balance.Get(prop, def);
	}

    /// <summary>
    /// The value GetValue reads under the same name is the default, and GetBalanceValue returns it
    /// unchanged when no table applies.
    /// </summary>
    private float Get(string prop)
    {
        return GetBalanceValue(prop, this.GetValue<float>(prop));
    }
   
    public float VelocityWalk { get { return Get("velocityWalk"); } }
    public float VelocityRoll { get { return Get("velocityRoll"); } }
    public float VelocityRun { get { return Get("velocityRun"); } }
    public float VelocityRunStrafe { get { return Get("velocityRunStrafe"); } }
    
    
    /// <summary>
    /// In challenge mode health comes only from the mission's weapon power and bypasses every
    /// balance table. The value is recomputed on each read, including in GetHpPercentage.
    /// </summary>
    public float Hp
    {
        get
        {
		    if (ChallengeBalance.instance.IsInChallengeMode)
		    {
	            return GetMissionHP();
		    }
		    return Get("hp");
        }
    }

	public float GetMissionHP()
	{
        return  ChallengeBalance.instance.currentMission.RecommendedWeaponPower * enemyHealthBaseMultiplier * customBalanceHPMultiplier;
	}

    [HideInInspector]
	public bool _alive = true;
	/// <summary>
	/// True for a destroyed component (Unity's overloaded null check on this) or when the path's
	/// last point has a command named "Disappear". No path, an empty point list or a null last
	/// command (logged) give false.
	/// </summary>
	public bool scheduledForDisappear
	{
	    get
	    {
	        if (!this)
	        {
	            return true;
	        }

			if (enemyPath != null && enemyPath._points != null)
			{
				int lastPointIndex = enemyPath._points.Count - 1;
				if (lastPointIndex >= 0) 
				{
					EnemyCommandCustom lastPointCommand = enemyPath._points[lastPointIndex].command;
					if (lastPointCommand == null)
					{
						DDebug.LogError("command is null", LogTags.Enemy);
						return false;
					}
					return lastPointCommand.name.Equals("Disappear");
				} 
			}

			return false;
		}
	}

	/// <summary>
	/// Only the change from alive to dead aborts and forgets the actions registered through
	/// StoreAction. A second false aborts nothing, and true restores nothing.
	/// </summary>
	public bool alive
	{
		get 
		{ 
			return _alive; 
		}
		set 
		{
			if (_alive && !value)
			{
				foreach (Action action in storedActions)
				{
					action.Abort();
				}
				storedActions.Clear();
			}
			_alive = value;
		}
	}

	private List<Action> storedActions = new List<Action>();

    private GameObject _path;
	/// <summary>
	/// Assigning null keeps the previous path. When shieldReplacement is set and the path contains
	/// SwapPrefabs' shield action, a new copy is instantiated under the same parent. Only that copy
	/// has its waypoints rewritten, so the assigned object stays unchanged.
	/// </summary>
	public GameObject path
    {
        get
        {
            return _path;
        }
        set
        {
            if (value != null)
            {   
                EnemyPath enemyPath = value.GetComponent<EnemyPath>();
                //we cant check finishing point's command because path should be the same among events
                // hotfix: cant get shield, because it is equipped outside from the path
                if ((shieldReplacement) && (enemyPath.HasSpecificAction(SwapPrefabs.shieldActionToReplace)))
                {
                    _path = Object.Instantiate(value) as GameObject;
                    _path.transform.parent = value.transform.parent;
                    _path.transform.localPosition = value.transform.localPosition;
                    this.enemyPath = _path.GetComponent<EnemyPath>();
                    this.enemyPath.ChangeWaypoints(SwapPrefabs.shieldActionToReplace, SwapPrefabs.shieldActionAsReplacement);
                } 
                else
                {
                    _path = value;
			        this.enemyPath = _path.GetComponent<EnemyPath>();
                }
            }
        }
    }

    public List<int> occupyingQueueIndices = new List<int>();
    public bool isOccupyingMeleeQueue;
    public bool shieldReplacement;

    public GameObject prefabReference;
    private EnemyPath enemyPath;
    /// <summary>
    /// Indexes enemyPath.Points and, because commands holds one entry per point in order, commands
    /// too. Spawn sets it to -1 so the first ProceedNextPoint lands on 0.
    /// </summary>
    private int currentPoint = 0;
    private EnemyWave _wave;
    private bool shootingStarted;
    public EnemyWave wave()
    {
        return _wave;
    }

    public void ForceStopCurrentWave()
    {
        _wave.ForceStop();
    }

    [HideInInspector]
    public List<EnemyCommandCustom> commands = new List<EnemyCommandCustom>();

    [HideInInspector]
    public EnemyCommand currentCommand;

    [System.NonSerialized]
    public bool isStrafeing = false;

    private AnimationStateController anim;

    private float accumulatedDuration;
    private float lastStartShootingTime;
    private float lastStopShootingTime;

    public float lastRotation = -1f;

    public GameObject shadow;
    public Vector3 shadowProjectorOffset = new Vector3(0, 2f, 0.3f);
    public GameObject shadowInstance;
    /// <summary>
    /// Builds per-instance parts. Extra prefabs go under the root, and pointer prefabs go under the
    /// bone each pointer names. The helmet is shown or hidden to match the helmet flag. Armored
    /// enemies store the shield's original pose. A random sound set is chosen, and the AudioSource
    /// used by every sound method is added.
    /// </summary>
    private void Awake()
    {
		foreach (GameObject prefab in prefabsToAdd)
		{
			AddPrefabTo(prefab, transform);
		}
        foreach (GameObject prefab in enemyPointerPrefabs)
        {
            var pointer = prefab.GetComponent<EnemyPointer>();
            var parentBone = gameObject.FindGameObjectWithNameInChilds(pointer.parentBoneName);
            var newPointer = AddPrefabTo(prefab, parentBone.transform);
            Debug.Log("instance prefab name = "+prefab.gameObject.name + "parentBone name =" + parentBone.name);
            pointer = newPointer.GetComponent<EnemyPointer>();
            pointer.enemyPointer = this;
        }
        enemyShooting = GetComponent<EnemyShooting>();

        helmetGO = gameObject.FindGameObjectWithTagInChilds("Helmet");
        if (helmet)
		{
			if (helmetGO)
			{
				helmetGO.SetActive(true);
				futureHelmet = true;
			}
		}
		else
		{
			if (helmetGO)
			{
				helmetGO.SetActive(false);
			}
		}


		if (kind.Equals("armored")) {
			shieldGO = gameObject.FindGameObjectWithNameInChilds("shield");
			if (shieldGO != null)
			{
				shieldParentTransform = shieldGO.transform.parent;
				shieldPosition = shieldGO.transform.localPosition;
				shieldRotation = shieldGO.transform.localRotation;
			}
		}

		// randomly select a soundSet
        if (soundSets.Length > 0)
        {
            // Int Random.Range excludes the maximum, so three sets give index 0, 1 or 2.
            chosenSoundSet = soundSets[Random.Range(0, soundSets.Length)];
        }
        else
        {
            DDebug.LogWarning("No soundSets attached for enemy, should have at least 1", LogTags.Enemy);
        }

        audioSource = gameObject.AddComponent<AudioSource>();
        LoadShadowProjector();
    }

    public void LoadShadowProjector()
    {
        if (shadow != null)
        {
            shadowInstance = GameObject.Instantiate(shadow) as GameObject;
            shadowInstance.transform.position = this.transform.position + shadowProjectorOffset;
            shadowInstance.transform.parent = this.transform;
        }
    }

    /// <summary>
    /// hit and shootingStrafe are cloned so the state InitRuntime sets belongs to this enemy alone;
    /// OnDestroy destroys only clones.
    /// </summary>
    private void Start()
    {
		hit = hit.Clone();
		hit.InitRuntime();
		if (shootingStrafe != null)
		{
			shootingStrafe = shootingStrafe.Clone();
			shootingStrafe.InitRuntime();
		}

        anim = GetComponent<AnimationStateController>();
        if (!anim)
        {
            anim = GetComponentInChildren<AnimationStateController>();
        }
        anim.statePosture = "stand";
        anim.stateMoving = "idle";
        anim.stateWeapon = tool;
        anim.stateKind = kind;

		hadHelmet = helmet;
		if (helmet)
		{
			helmetPosition = helmetGO.transform.localPosition;
			helmetRotation = helmetGO.transform.localRotation;
		}
    }

    private void OnDestroy()
    {
        if (hit != null && hit.isClone)
        {
            hit.Destroy();
            hit = null;
        }

        if (shootingStrafe != null && shootingStrafe.isClone)
        {
            shootingStrafe.Destroy();
            shootingStrafe = null;
        }
        ActionManager.AbortTarget(gameObject);
    }

    /// <summary>
    /// Parents first, then copies the prefab's local position, scale and rotation, so the copy sits
    /// relative to the new parent as authored. A null prefab gives null.
    /// </summary>
    private GameObject AddPrefabTo(GameObject prefab, Transform tr)
    {
        if (prefab)
        {
            var instantiatedPrefab = Instantiate(prefab) as GameObject;
            instantiatedPrefab.transform.parent = tr;
            instantiatedPrefab.transform.localPosition = prefab.transform.localPosition;
            instantiatedPrefab.transform.localScale = prefab.transform.localScale;
            instantiatedPrefab.transform.localRotation = prefab.transform.localRotation;
            return instantiatedPrefab;
        }
        return null;
    }

    /// <summary>
    /// When a command reports done, the next point starts in the same physics step.
    /// </summary>
    private void FixedUpdate()
    {
        if (currentCommand != null && pause == 0)
        {
            currentCommand.FixedUpdate();
            if (currentCommand.isDone)
            {
                ProceedNextPoint();
            }
        }
    }

    public WayPoint GetNextPoint()
    {
        if (currentPoint + 1 < enemyPath.Points.Count)
        {
            return enemyPath.Points[currentPoint + 1];
        }
        return null;
    }

    /// <summary>
    /// Returns null past the end; with currentPoint 3 and offset 2 it returns Points[5].
    /// </summary>
    public WayPoint GetCurrentPoint(int offset)
    {

        if(enemyPath == null) {
            DDebug.Log("EnemyPath", LogTags.Enemy);
        }
        if(enemyPath.Points == null) {
            DDebug.Log("Points", LogTags.Enemy);
        }
        if(currentPoint + offset < 0) {
            DDebug.Log("MINUS!", LogTags.Enemy);
        }

        if (currentPoint + offset < enemyPath.Points.Count)
        {
            return enemyPath.Points[currentPoint + offset];
        }
        return null;
    }

    /// <summary>
    /// Resets per-run state before the first command starts. This covers type-specific events and
    /// tutorial hooks, health, a kinematic gravity-free body, wave, scale, position on point 0,
    /// helmet, shield and animation state.
    /// </summary>
    public void Spawn(EnemyWave wave)
    {
        if (isHostage)
        {
            Evt.Dispatch("HostageSpawned");
            HostageHelpMeSound();
            GameObject.Destroy(this.GetComponentInChildren<ShootNotificationSetter>().gameObject);

            string UniqueKey = ChallengeBalance.instance.currentMission.UniqueKey;
            // For this one mission key, a guide appears one second later. The scene object named
            // "Arrow" is also reparented onto the hostage at a fixed local offset, and its
            // tutorial arrow is enabled.
            if (UniqueKey == "Start_666")
            {
                Delayed.Call(1f, () =>
                {
                    Evt<string>.Dispatch(GuideManager.SHOW_GUIDE, GuideManager.instance.GUIDE_KEY5);
                });
		
                GameObject arrow = GameObject.Find("Arrow");
                if (arrow != null)
                {
                    Debug.Log("GameObject Arrow //////////////////////!= null");
                    arrow.gameObject.transform.parent = gameObject.transform;
                    arrow.gameObject.transform.localPosition = new Vector3(-0.369f, 1.775f, 0.15f);
                    arrow.gameObject.SetActive(true);
                    TutorialArrow tutArrow = transform.Find("Arrow/TutorialArrow").GetComponent<TutorialArrow>();
                    if (tutArrow != null)
                    {
                        tutArrow.gameObject.SetActive(true);
                        tutArrow.color = new Color(0.0f, 1f, 0.0f, 1f);
                        Evt.Dispatch(tutArrow.activationEvent);
                    }
                }

            }


        }
        else if (isDog)
        {
            Evt.Dispatch("DogSpawned");

            string UniqueKey = ChallengeBalance.instance.currentMission.UniqueKey;
            if (UniqueKey == "Start_m1wh")
            {
                if (GuideManager.instance != null)
                {
                    Delayed.Call(1.2f, () =>
                    {
                        Evt<string>.Dispatch(GuideManager.SHOW_GUIDE, GuideManager.instance.GUIDE_KEY12);
                    });
                }

            }

        }
        else
        {
            Evt.Dispatch("EnemySpawned");
            Evt<string>.Dispatch("GameAnalytics.MissionProgress", "enemy spawned: " + name);
        }

        // After ResetBossHp, the first persistent boss computes Hp, say 500, and stores it in all
        // three fields. Later persistent bosses start from whatever currentBossHp then holds.
        // Every other enemy starts at full Hp.
        if (boss && persistentBossHp)
        {
            if (resetBossHp)
            {
                resetBossHp = false;
                currentBossHp = futureHp = currentHp = Hp;
            }
            else
            {
                futureHp = currentHp = currentBossHp;
            }
        }
        else
        {
            futureHp = currentHp = Hp;
        }

        gameObject.SafeComponent<Rigidbody>().useGravity = false;
        gameObject.GetComponent<Rigidbody>().isKinematic = true;

        _wave = wave;
		transform.localScale = scaleParam;

        transform.position = enemyPath.Points[0].Position;
        currentPoint = -1;

		if (hadHelmet)
		{
			helmet = true;
			futureHelmet = true;
			helmetGO.SetActive(true);
			helmetGO.transform.localPosition = helmetPosition;
			helmetGO.transform.localRotation = helmetRotation;
		}

        GetShieldBack();

        alive = true;
        if (anim == null)
        {
            anim = GetComponent<AnimationStateController>();
        }
        if (anim == null)
        {
            anim = GetComponentInChildren<AnimationStateController>();
        }
        anim.statePosture = "stand";
        anim.stateMoving = "idle";
        anim.stateWeapon = tool;
        anim.stateKind = kind;

        // Clearing currentCommand lets ProceedNextPoint advance, and resetting shootingStarted
        // starts the estimation pass with no open span.
        currentCommand = null;
        shootingStarted = false;
        ProceedNextPoint();
    }

    /// <summary>
    /// Reparents the shield and restores its pose from Awake. It then destroys the Rigidbody and
    /// BoxCollider referenced by the fields and clears them. It does nothing if Awake found no
    /// shield.
    /// </summary>
    public void GetShieldBack()
    {
        if (shieldGO != null)
        {
            shieldGO.transform.parent = this.shieldParentTransform;
            shieldGO.transform.localPosition = this.shieldPosition;
            shieldGO.transform.localRotation = this.shieldRotation;
            if (shieldRigidbody != null)
            {
                Object.Destroy(shieldRigidbody);
                shieldRigidbody = null;
            }
            if (shieldBoxCollider != null)
            {
                Object.Destroy(shieldBoxCollider);
                shieldBoxCollider = null;
            }
        }
    }

    /// <summary>
    /// Clones commands only for points not yet cloned, up to SearchForShootingForwardNumber points
    /// past the current one. With 30 points and the default 10, the call at point 0 clones points 0
    /// to 10, and the call at point 1 clones only point 11. Points without a command get null so
    /// list indexes keep matching point indexes.
    /// </summary>
    private void InitializeCommandsForward()
    {
        if (!alive)
        {
            return;
        }
        int startIndex = commands.Count;
        int endIndex = currentPoint + 1 + SearchForShootingForwardNumber;
        if (endIndex > enemyPath.Points.Count)
        {
            endIndex = enemyPath.Points.Count;
        }
        for (int i = startIndex; i < endIndex; i++)
        {
            EnemyCommandCustom commandPrefab = enemyPath.Points[i].command;
            if (commandPrefab != null)
            {
                EnemyCommandCustom command = commandPrefab.Clone() as EnemyCommandCustom;
                commands.Add(command);
                // Each estimate gets its distance from the current point and the total planned so
                // far, and its result extends that total.
                accumulatedDuration += command.EstimateDuration(this, i - currentPoint, accumulatedDuration);
            }
            else
            {
                DDebug.Log("Null command number " + i, LogTags.Enemy);
                commands.Add(null);
            }
        }

        if (endIndex == enemyPath.Points.Count)
        {
            CheckEndlessShooting();
        }
    }

    /// <summary>
    /// Ignores a second start without a stop. Otherwise the time since the last stop counts as
    /// other activity: a stop at 4 and a start at 7 add 3. A start at 0 reports nothing.
    /// </summary>
    public void ShootingStartFound(float overallTime)
    {
        if (shootingStarted)
        {
            DDebug.LogWarning("Double shooting start found " + name + " at " + overallTime, LogTags.Enemy);
            return;
        }
        
        shootingStarted = true;
        if (!enemyShooting)
        {
            return;
        }
        if (overallTime > 0f)
        {
            enemyShooting.AddOtherActivities(overallTime - this.lastStopShootingTime);
        }
        lastStartShootingTime = overallTime;
    }

    /// <summary>
    /// A start at 7 and a stop at 9.5 report 2.5 seconds of shooting. The flag flips even without
    /// an EnemyShooting.
    /// </summary>
    public void ShootingStopFound(float overallTime)
    {
        if (!shootingStarted)
        {
            DDebug.LogWarning("Double shooting stop found " + name + " at " + overallTime, LogTags.Enemy);
            return;
        }

        shootingStarted = false;
        if (!enemyShooting)
        {
            return;
        }

        enemyShooting.AddShootingActions(overallTime - lastStartShootingTime);
        lastStopShootingTime = overallTime;
    }

    private void CheckEndlessShooting()
    {
        if(enemyShooting && !enemyShooting.endlessShooting && shootingStarted)
        {
            enemyShooting.AddShootingActions(-1); //additional stop to prevent endless shooting start
        }
    }
	
	public Vector3 scaleParam = Vector3.one;


    /// <summary>
    /// Does nothing while the current command runs. Otherwise it moves to the next point, extends
    /// the cloned window and starts that point's command. After a command whose estimate is 0, it
    /// recurses, which moves on if that command already reports done. Past the last point,
    /// currentCommand stays null and FixedUpdate stops ticking.
    /// </summary>
    private void ProceedNextPoint()
    {
        if (currentCommand == null || currentCommand.isDone)
        {
            currentCommand = null;
            currentPoint++;
            InitializeCommandsForward(); //forward search for shooting start events and accumulating overall scenario duration
            if (currentPoint < enemyPath.Points.Count)
            {
                currentCommand = commands[currentPoint];
                if (currentCommand != null)
                {
                    currentCommand.StartCommand(this);
                    if (currentCommand == null || currentCommand.EstimatedDuration() == 0)
                    { //instant finish check
                        ProceedNextPoint();
                    }
                }
            }
        }
    }

    public void StoreAction(Action action)
    {
        storedActions.Add(action);
    }

    public void RemoveAction(Action action)
    {
        storedActions.Remove(action);
    }

    /// <summary>
    /// While paused, leaving the wave waits until Resume brings the counter to zero. Tweens are
    /// cancelled before sinking starts. Despawn follows after destroyDelay plus
    /// DrownAfterDeathTime, so Remove(1) waits 4 seconds by default.
    /// </summary>
    public void Remove(float destroyDelay = 0f)
    {
        if (_wave)
        {
            if (pause > 0)
            {
                removeAfterResume = true;
            }
            else
            {
                RemoveFromWave();
            }
        }
        foreach (EnemyCommand command in commands)
        {
            if (command)
            {
                command.Destroy();
            }
        }
        commands.Clear();

        if (currentCommand)
        {
            currentCommand.Destroy();
        }
        currentCommand = null;

        LeanTween.cancel(gameObject);
		StartDrowning();

        Delayed.Call(destroyDelay + DrownAfterDeathTime,
            () =>
            {
                if (this != null && gameObject != null)
				{
                    this.gameObject.DespawnEnemy();
				}    
            });
    }

	/// <summary>
	/// At world y below 0.1 the body sinks 0.5 units; above it, the body is flattened to zero
	/// height over the same time.
	/// </summary>
	private void StartDrowning() 
	{
		if (transform.position.y < 0.1f)
		{
        	LeanTween.moveLocalY(gameObject, transform.localPosition.y - 0.5f, DrownAfterDeathTime);
		}
		else
		{
        	LeanTween.scaleY(gameObject, 0f, DrownAfterDeathTime);
		}
	}

    private bool removeAfterResume = false;
    /// <summary>
    /// Hp is recomputed each call, so 30 of 120 gives 0.25. An Hp of 0 gives an infinite or NaN
    /// float, not an exception.
    /// </summary>
    public float GetHpPercentage()
    {
        return currentHp / Hp;
    }

    public void BeingHitSound()
    {
        if (chosenSoundSet)
        {
            SoundAsset asset = chosenSoundSet.getBeingHitSound();
            if (asset != null)
            {
                audioSource.PlayOneShot(asset.clip, asset.volume);
            }
        }
    }

    /// <summary>
    /// Plays the death sound of each assigned set, so the sounds overlap when more than one set is
    /// assigned.
    /// </summary>
    public void DeathSound()
    {
        if (chosenSoundSet)
        {
            SoundAsset asset = chosenSoundSet.getDeathSound();
            audioSource.PlayOneShot(asset.clip, asset.volume);
        }
        if (hostageSoundSet)
        {
            SoundAsset asset = hostageSoundSet.getHostageExtraKillSound();
            audioSource.PlayOneShot(asset.clip, asset.volume);
        }
        if (dogSoundSet)
        {
            SoundAsset asset = dogSoundSet.getDeathSound();
            audioSource.PlayOneShot(asset.clip, asset.volume);
        }
    }

    private void HostageHelpMeSound()
    {
        if (hostageSoundSet)
        {
            SoundAsset asset = hostageSoundSet.getHelpMeSound();
            audioSource.PlayOneShot(asset.clip, asset.volume);
        }
    }
    
    public SoundAsset GetHostageThankYouAsset()
    {
        return hostageSoundSet ? hostageSoundSet.getThankYouSound() : null;
    }

    public void PlaySoundAsset(SoundAsset asset)
    {
        if (asset)
        {
            audioSource.PlayOneShot(asset.clip, asset.volume);
        }
    }

    public void BossIntroSound()
    {
        if (bossSoundSet)
        {
            SoundAsset asset = bossSoundSet.getIntroSound();
            audioSource.PlayOneShot(asset.clip, asset.volume);
        }
    }

    public void BossTauntSound()
    {
        if (bossSoundSet)
        {
            SoundAsset asset = bossSoundSet.getTauntSound();
            if (asset)
            {
                audioSource.PlayOneShot(asset.clip, asset.volume);
            }
        }
    }

    public void GrenadeThrowSound()
    {
        if (grenadeThrowerSoundSet)
        {
            SoundAsset asset = grenadeThrowerSoundSet.getGrenadeThrowSound();
            if (asset)
            {
                audioSource.PlayOneShot(asset.clip, asset.volume);
            }
        }
    }

    public void BazookaLaunchSound()
    {
        if (grenadeThrowerSoundSet)
        {
            SoundAsset asset = grenadeThrowerSoundSet.getBazookaLaunchSound();
            if (asset)
            {
                audioSource.PlayOneShot(asset.clip, asset.volume);
            }
        }
    }

    /// <summary>
    /// Nesting counter: two Pause calls and one Resume leave the enemy paused. The animation pauses
    /// on the first Pause only and resumes when the count returns to zero.
    /// </summary>
    private int pause;

    public void Pause()
    {
        pause++;
        if (pause == 1 && anim != null)
        {
            anim.Pause();
        }
    }

    public void Resume()
    {
        pause--;
        if (pause == 0)
        {
            if (anim != null)
            {
                anim.Resume();
            }

            if (removeAfterResume)
            {
                removeAfterResume = false;
                RemoveFromWave();
            }
        }
    }

    public bool IsPaused
    {
        get 
        {
            return pause > 0;
        }
    }

    private void RemoveFromWave()
    {
        _wave.RemoveEnemyFromPath(enemyPath);
    }

    /// <summary>
    /// For the last enemy in the wave, an item is created only when the pool waits for a last
    /// powerup. The item is then tied to this enemy, the wave is held, and PowerupWaitFinished is
    /// scheduled. Any other enemy's item has no owner.
    /// </summary>
    public void DropItems()
    {
        DropItemComponent dropItemComponent = gameObject.GetComponent<DropItemComponent>();
        if (dropItemComponent != null)
        {
            DroppableItem item = dropItemComponent.DropItem();
            if (item != null)
            {
                if (_wave.IsEnemyLastInWave(this))
                {
                    if (DroppedItemPool.instance.waitForLastPowerup)
                    {
                        DroppedItemPool.instance.CreateDroppedItem(item.item, gameObject.transform.position, this);

                        _wave.WaitForPowerup();
                        powerupWaitTweenId = LeanTween.delayedCall(gameObject, DroppedItemPool.instance.lastPowerupDelay, PowerupWaitFinished);
                    }
                   
					
                }
                else 
                {
                
                    DroppedItemPool.instance.CreateDroppedItem(item.item, gameObject.transform.position, null);
					
                }
            }
        }
    }

    LTDescr powerupWaitTweenId;

    /// <summary>
    /// Cancelling first keeps the timer from releasing the wave again after an earlier direct call.
    /// </summary>
    public void PowerupWaitFinished()
    {
        powerupWaitTweenId.cancel();
        _wave.WaitForPowerupFinished();
    }

    public void CalculateNewShootingTimeAfterBeingHit()
    {
        if (this != null && enemyShooting != null)
        {
            enemyShooting.MissNearbyHitAction();
        }
    }

    public void FallingStart()
    {
    }

    public void FallingEnd()
    {
    }

    public void FallingMiddle()
    {

    }
}
