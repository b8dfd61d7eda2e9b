/*
 * Runs one grenade through its life. It can show a countdown label and play tick sounds that speed
 * up, and Update turns the grenade to face back along its path or toward a target. It ends in one
 * of three ways: StartExplosion shows the blast and destroys the grenade, Remove hides and
 * destroys it without the blast, and Cancel only stops its timers. All delays are Sequence objects
 * started on this gameObject. addedToWave makes sure a registration with the wave is undone at
 * most once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;

public class GrenadeExplosion : MonoBehaviour
{
    public GameObject counterObject;
    public GameObject mesh;
    public GameObject explosion;
    public GameObject playerExplosion;
    public bool displayCounter;
    public EnemyWave wave;
    public SoundAsset tickSound;
    public Transform target;
    public bool rotate = true;

    /// <summary>
    /// Holds the whole seconds left, as shown on the label. It stays at 0 until StartCounting runs.
    /// </summary>
    private float counter;
    private bool exploded;

    [HideInInspector]
    public float duration = 4.0f;
    public float range = 10f;

    [HideInInspector]
    public List<Sequence> scheduledExplode = new List<Sequence>();

    private float timer;
    private Quaternion originalRotation;

    private Sequence tick;
    private Sequence tickSoundSequence;
    private Vector3 previousPos = Vector3.zero;
    private bool addedToWave;

	private UILabel label;

	private Transform _cachedTransform;

	void Start()
    {
		if (counterObject)
		{
			label = counterObject.GetComponent<UILabel>();
			if (!displayCounter && label)
				label.enabled = false;
		}
        	
		RefreshText();

		originalRotation = transform.rotation;

        _cachedTransform = transform;
    }

    void Update()
    {
        // If the game is paused, don't do anything
        if (PlayerManager.instance.paused) { return; }

        if (!rotate && target == null)
        {
            // A previousPos of exactly zero counts as "no previous frame yet", so turning and the
            // timer only begin on the second frame.
            if (!previousPos.Equals(Vector3.zero))
            {
                if (timer > 1)
                {
                    _cachedTransform.LookAt(previousPos);
                }
                else
                {
                    // Facing the previous position points the grenade back along the path it has
                    // travelled.
                    _cachedTransform.LookAt(previousPos);

                    Quaternion wantedRotation;

                    wantedRotation = transform.rotation;

                    // For the first second the turn is blended in from the starting rotation. At
                    // timer 0.5 the grenade is halfway between originalRotation and the look-back
                    // rotation, and after one second it snaps straight to it.
                    _cachedTransform.rotation = Quaternion.Slerp(originalRotation, wantedRotation, timer / 1);
                }

                timer += Time.deltaTime;
            }

            previousPos = _cachedTransform.position;
        }
        else if (target)
        {
            _cachedTransform.LookAt(target);
        }
    }

    public void StartCounting()
    {
        // The first delay is the fractional part of duration, so later steps land on whole
        // seconds. Duration 4.0 gives counter 4 and delay 1, and duration 3.5 gives counter 4 and
        // delay 0.5.
        counter = Mathf.CeilToInt(duration);
        float delay = duration - (counter - 1);
        RefreshText();
        tick = new Sequence(new DelayTime(delay), new Call(StepCount));
        tick.Start(gameObject);

        if (tickSound)
        {
            // The first tick sound plays 0.1 s after the first count step.
            tickSoundSequence = new Sequence(new DelayTime(delay + 0.1f), new Call(TickSoundCall));
            tickSoundSequence.Start(gameObject);
        }

        // The addedToWave flag keeps a repeated call from registering the grenade with the wave
        // twice.
        if (wave && !addedToWave)
        {
            wave.AddGrenade();
            addedToWave = true;
        }
    }

    private void RefreshText()
    {
		if (counterObject && label)
		{
			label.text = counter.ToString();
		}
    }

    private void StepCount()
    {
        counter--;
        // Each step reschedules itself only while the new value is above 1, so with duration 4 the
        // label reads 4, 3, 2, 1, one second each, and stops at 1.
        if (counter > 1)
        {
            tick = new Sequence(new DelayTime(1), new Call(StepCount));
            tick.Start(gameObject);
        }
        RefreshText();
    }

    private void TickSoundCall()
    {
        // Unity's overloaded == makes this true once the component has been destroyed, so a sound
        // sequence still pending after destruction returns here.
        if (this == null || !gameObject)
        {
            DDebug.LogError("NULL in TickSoundCall. return from function");
            return;
        }

		TickSound();

        // Ticks speed up as the count falls: every 1 s above 2, every 0.5 s at 2, then every 0.25
        // s. StepCount leaves the counter at 1, so the 0.25 s ticks keep going until the sequence
        // is aborted.
        if (counter > 2)
        {
            tickSoundSequence = new Sequence(new DelayTime(1), new Call(TickSoundCall));
            tickSoundSequence.Start(gameObject);
        }
        else if (counter > 1)
        {
            tickSoundSequence = new Sequence(new DelayTime(0.5f), new Call(TickSoundCall));
            tickSoundSequence.Start(gameObject);
        }
        else if (counter > 0)
        {
            tickSoundSequence = new Sequence(new DelayTime(0.25f), new Call(TickSoundCall));
            tickSoundSequence.Start(gameObject);
        }
    }

    private void TickSound()
    {
        if (tickSound)
        {
            AudioSource audio = gameObject.SafeComponent<AudioSource>();
            audio.PlayOneShot(tickSound.clip, tickSound.volume);
        }
    }

    public void StartExplosion()
    {
        // The exploded flag makes this run once, however often it is called.
        if (!exploded)
        {
            exploded = true;

            gameObject.GetComponent<SphereCollider>().enabled = false;
            gameObject.GetComponent<AudioSource>().Play();
            explosion.SetActive(true);
            mesh.SetActive(false);

            if (wave && addedToWave)
            {
                wave.RemoveGrenade();
                addedToWave = false;
            }

            if (tickSoundSequence != null)
            {
                tickSoundSequence.Abort();
                tickSoundSequence = null;
            }

            if (GetComponent<AudioSource>() != null && GetComponent<AudioSource>().clip != null)
            {
                // The object is destroyed once its audio clip has finished, plus 0.1 s, or after 1
                // s when there is no clip.
                Destroy(gameObject, GetComponent<AudioSource>().clip.length + 0.1f);
            }
            else
            {
                Destroy(gameObject, 1f);
            }
        }
    }

    public void Cancel()
    {
        // Setting the list to null makes a second Cancel, or a Cancel after Remove, do nothing.
        // Cancel stops the timers and the label but does not destroy the grenade.
        if (scheduledExplode != null)
        {
            foreach (Sequence seq in scheduledExplode)
            {
                seq.Abort();
            }
            scheduledExplode.Clear();
            scheduledExplode = null;

            if (counterObject)
            {
                Destroy(counterObject);
            }
            counterObject = null;

            if (tick != null)
            {
                tick.Abort();
                tick = null;
            }

            if (tickSoundSequence != null)
            {
                tickSoundSequence.Abort();
                tickSoundSequence = null;
            }

            if (wave && addedToWave)
            {
                wave.RemoveGrenade();
                addedToWave = false;
            }
        }
    }

    public void Remove()
    {
        // Unlike Cancel, this drops the list without aborting its sequences. It is not guarded by
        // the exploded flag.
        if (scheduledExplode != null)
        {
            scheduledExplode.Clear();
            scheduledExplode = null;
        }

        gameObject.GetComponent<SphereCollider>().enabled = false;
        mesh.SetActive(false);

        if (wave && addedToWave)
        {
            wave.RemoveGrenade();
            addedToWave = false;
        }

        gameObject.GetComponent<AudioSource>().Play();

        if (tickSoundSequence != null)
        {
            tickSoundSequence.Abort();
            tickSoundSequence = null;
        }

        if (GetComponent<AudioSource>() != null && GetComponent<AudioSource>().clip != null)
        {
            Destroy(gameObject, GetComponent<AudioSource>().clip.length + 0.1f);
        }
        else
        {
            Destroy(gameObject, 1f);
        }
    }
}
