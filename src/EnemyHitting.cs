/*
 * Serializable attack and taunt variants configure a per-frame melee state machine that damages
 * the player. After StartHitting, Update advances a timer through attack, waitForImpact,
 * waitForAttackAnimationFinish and waitForTauntAnimationFinish. Each attack picks a random variant
 * and splits the damage over the variant's hit delays. It then waits out the rest of the
 * animation, and after hitsBeforeBreak attacks it may taunt before resting for breakDuration. Dead
 * or paused enemies do not advance it.
 */
using System;
using UnityEngine;
using UnityHelpers;

/// <summary>
/// One melee animation: each hitDelays entry is seconds since the previous hit, and the audioClips
/// index matches the hit index.
/// </summary>
[Serializable]
public class EnemyAttackVariant
{
	public float animationLength;
	public float[] hitDelays;
	public AudioClip[] audioClips;
}

[Serializable]
public class EnemyTauntVariant
{
	/// <summary>
	/// Chance from 0 to 1 that the taunt plays when a break begins.
	/// </summary>
	public float tauntChance;
	public float animationDuration;
	public AudioClip audioClip;
}

[RequireComponent( typeof( Enemy ) )]
public class EnemyHitting : MonoBehaviour
{
	public EnemyAttackVariant[] attackVariants;
    public EnemyTauntVariant[] tauntVariants;
	public float damage;
	/// <summary>
	/// Number of attack animations before each break.
	/// </summary>
	public int hitsBeforeBreak;
	public float breakDuration;

    private AudioSource audioSource;
    private AnimationStateController anim = null;
    private Enemy enemy = null;

	private enum State
	{
		idle,
		attack,
		waitForImpact,
		waitForAttackAnimationFinish,
        waitForTauntAnimationFinish,
	}

    /// <summary>
    /// Out-of-range values become a random valid index: with 3 variants, setting 5 yields 0, 1 or
    /// 2.
    /// </summary>
    public int CurrentAttackVariant
    {
        get
        {
            return currentAttackVariant;
        }
        set
        {
            currentAttackVariant = value;
            if (currentAttackVariant < 0 || currentAttackVariant >= attackVariants.Length)
            {
                currentAttackVariant = UnityEngine.Random.Range(0, attackVariants.Length);
            }
        }
    }

	/// <summary>
	/// Duration of the taunt variant PlayTauntAnimation would play next, because that method
	/// advances the index after each taunt.
	/// </summary>
	public float CurrentTauntVariantAnimDuration { get { return tauntVariants[currentTauntVariant].animationDuration; } }

    public bool HasTauntAnimation { get { return tauntVariants != null && tauntVariants.Length > 0; } }

	/// <summary>
	/// Summed hitDelays per variant, used to wait out the rest of the animation after the last hit.
	/// </summary>
	private float[] hitDelaysDuration;

	private int currentAttackVariant;
    private int currentTauntVariant;

	private int currentHitAnimation;
	private int currentHitInVariant;

	private State state = State.idle;
	private float stateTimer = 0;

    private void Start()
	{
        this.audioSource = gameObject.SafeComponent<AudioSource>();
        enemy = gameObject.GetComponent<Enemy>();
        anim = this.enemy.GetComponent<AnimationStateController>();

		currentAttackVariant = currentTauntVariant = 0;
		// Requires attackVariants and every hitDelays array to be assigned.
		hitDelaysDuration = new float[attackVariants.Length];
		state = State.idle;

		for (int i = 0; i < attackVariants.Length; i++)
		{
			for (int j = 0; j < attackVariants[i].hitDelays.Length; j++)
			{
				hitDelaysDuration[i] += attackVariants[i].hitDelays[j];
			}
		}

		if (tauntVariants != null)
		{
			// The first taunt variant is random; later ones cycle in order.
			currentTauntVariant = UnityEngine.Random.Range(0, tauntVariants.Length);
		}
	}

    private void PlayTauntSound(EnemyTauntVariant tauntVariant)
    {
        if (tauntVariant.audioClip == null)
            return;
        this.audioSource.clip = tauntVariant.audioClip;
        this.audioSource.Play();
    }

    /// <summary>
    /// Uses the clip matching the hit index, or a random clip when there are fewer clips: with 2
    /// clips, hit 2 picks clip 0 or 1.
    /// </summary>
    private void PlayHitSound(EnemyAttackVariant hitVariant, int hitIndex)
    {
        if (hitVariant.audioClips == null || (hitVariant.audioClips != null && hitVariant.audioClips.Length < 1))
            return;
        if (hitVariant.audioClips.Length > hitIndex)
            this.audioSource.clip = hitVariant.audioClips[hitIndex];
        else
            this.audioSource.clip = hitVariant.audioClips[UnityEngine.Random.Range(0, hitVariant.audioClips.Length)];

        this.audioSource.Play();
    }

	void Update()
	{
		// A dead enemy resets its animation variant and stops here.
		if ( enemy.alive == false )
		{
			anim.stateVariant = 0;
			return;
		}

        bool shouldAttack = this.attackVariants != null && this.attackVariants.Length != 0;
        // The machine stays idle until StartHitting; pausing freezes the timer.
        if (!shouldAttack || this.enemy.IsPaused || this.state == State.idle)
			return;
		
		// The timer is reset only after a hit and at the end of the animation and break waits.
		stateTimer += Time.deltaTime;

		switch ( state )
		{
			case State.attack:
				Attack();
				break;
		
			case State.waitForImpact:
				WaitForImpact();
				break;

			case State.waitForAttackAnimationFinish:
				WaitForAttackAnimationFinish();
				break;
			
			case State.waitForTauntAnimationFinish:
				WaitForTauntAnimationFinish();
				break;
		}
	}

	private void Attack()
	{
		anim.stateAction = "meele";
		// Attack lasts one frame: it picks a random variant and moves on to wait for that
		// variant's first hit.
		currentAttackVariant = UnityEngine.Random.Range(0, attackVariants.Length);
		anim.stateVariant = currentAttackVariant;
		state = State.waitForImpact;
	}

	private void WaitForImpact()
	{
		// Each hit fires once the timer passes that hit's delay, counted from the previous hit.
		if ( stateTimer > attackVariants[currentAttackVariant].hitDelays[currentHitInVariant] )
		{
			//do damage
			float curDamage = this.damage;
            if (MonoSingleton<ChallengeBalance>.instance != null)
            {
                curDamage *= MonoSingleton<ChallengeBalance>.instance.ChangeEnemyDamage();
            }
            // Damage is split evenly across the variant's hits after any ChallengeBalance scaling:
            // 30 damage with two delays deals 15 per hit.
            float damage = curDamage / attackVariants[currentAttackVariant].hitDelays.Length;
            this.PlayHitSound(this.attackVariants[currentAttackVariant], currentHitInVariant);
            PlayerManager.instance.playerHealth.TakeDamage(damage, this.transform.position);
			AttackNotifications.NotifiHitFromPosition(this.transform.position, true);

			currentHitInVariant++;
			stateTimer = 0;
			if ( currentHitInVariant >= attackVariants[currentAttackVariant].hitDelays.Length )
			{
				currentHitInVariant = 0;
				state = State.waitForAttackAnimationFinish;
			}
		}
	}
	
	private void WaitForAttackAnimationFinish()
	{
		// Waits out the rest of the animation: animationLength 1.0 with delays 0.2 and 0.3 waits
		// 0.5 after the last hit.
		if ( stateTimer > attackVariants[currentAttackVariant].animationLength - hitDelaysDuration[currentAttackVariant] )
		{
			stateTimer = 0;
			// ready for next waves of attacks
			currentHitAnimation++;
			if ( currentHitAnimation < hitsBeforeBreak )
			{
				state = State.attack;
			}
			else
			{
				//vydýchd sa panak statocne ponad stale zavadza manstra
				currentHitAnimation = 0;
                // The break follows whether or not a taunt actually plays.
                PlayTauntAnimation();
				state = State.waitForTauntAnimationFinish;
			}
		}
	}
    
	private void WaitForTauntAnimationFinish()
	{
		if ( stateTimer > breakDuration )
		{
			state = State.attack;
			stateTimer = 0;
		}
    }

    public void PlayTauntAnimation(bool randomChance = true)
    {
        // With randomChance set, the taunt plays only if tauntChance beats Random.value, so 0.3
        // gives about 30%; passing false forces it whenever variants exist.
        if (this.HasTauntAnimation && (!randomChance || this.tauntVariants[this.currentTauntVariant].tauntChance > UnityEngine.Random.value))
        {
            anim.stateAction = "taunt";
            anim.stateVariant = this.currentTauntVariant;
            this.PlayTauntSound(this.tauntVariants[this.currentTauntVariant]);

            this.currentTauntVariant++;
            if (this.currentTauntVariant >= this.tauntVariants.Length)
                this.currentTauntVariant = 0;
        }
        else
        {
            // Otherwise the action is set to a blank state with variant 0.
            anim.stateAction = " ";
            anim.stateVariant = 0;
        }
    }

    /// <summary>
    /// Leaves idle; Update runs the cycle from the next unpaused frame.
    /// </summary>
    public void StartHitting()
    {
        state = State.attack;
    }
}
