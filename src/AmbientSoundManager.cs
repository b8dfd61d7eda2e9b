/*
 * Drives background audio from one singleton. Menu music, in-game music and a looping ambient bed
 * are cross-faded with volume tweens as the menu is entered or left. A coroutine ticking every
 * half second plays random ambient additions on a second source. Enemy and dog spawn events play
 * shouts and barks on that same source, gated by a flag and by one shared cooldown: a level load
 * clears the flag and the screen-shown analytics event sets it. The challenge set's world picks
 * between the game and metro clip lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityHelpers;

public class AmbientSoundManager : MonoSingleton<AmbientSoundManager>
{
    /// <summary>
    /// Cooldown in seconds shared by shouts and barks. The coroutine lowers the timer in 0.5 steps
    /// and the check needs it below zero, so 0.5 becomes 0.0 after one tick and -0.5 after the
    /// second, and a new shout can come about one second after the last.
    /// </summary>
    private const float terroristShoutCooldown = 0.5f;
    private const float terroristShoutChance = 0.75f;
    private const float dogBarkChance = 1.0f;

    public List<AudioClip> gameAmbient = new List<AudioClip>();
    public List<AudioClip> gameAmbientAdditions = new List<AudioClip>();
    public List<AudioClip> metroAmbient = new List<AudioClip>();
    public List<AudioClip> metroAmbientAdditions = new List<AudioClip>();
    public List<AudioClip> menuMusic = new List<AudioClip>();
    public List<AudioClip> gameMusic = new List<AudioClip>();
    public List<AudioClip> missionComplete = new List<AudioClip>();
    public List<AudioClip> missionFailed = new List<AudioClip>();
    public List<AudioClip> terroristShout = new List<AudioClip>();
    public List<AudioClip> dogBark = new List<AudioClip>();
	
    public AudioSource musicSource;
    public AudioSource gameMusicSource;
    public AudioSource gameSource;
    public AudioSource additionsSource;
	
    /// <summary>
    /// Extra seconds, from x to y, waited after each addition's clip length.
    /// </summary>
    public Vector2 additionalAmbientRange = new Vector2(10.0f, 20.0f);
    /// <summary>
    /// Starts at 10, so the first addition comes after about ten seconds outside the menu.
    /// </summary>
    private float additionalAmbientTimer = 10.0f;
    private float terroristShoutTimer = default(float);
    private int lastTerroristShoutIndex = -1;
	
    private bool menu;
    private bool allowShouts;

    /// <summary>
    /// Shouts and barks stay off after every level load until the next screen-shown event.
    /// </summary>
    void OnLevelWasLoaded(int levelIntex)
    {
        allowShouts = false;
    }

    /// <summary>
    /// Clip lists must not be empty, because Random.Range(0, 0) returns 0 and indexing an empty
    /// list throws. Ending with MenuLeft starts the manager in the in-game state, which needs
    /// ChallengeBalance.instance to exist already.
    /// </summary>
    void Start()
    {
        if (musicSource != null)
        {
            musicSource.clip = menuMusic[UnityEngine.Random.Range(0, menuMusic.Count)];
            musicSource.volume = 0.0f;
            musicSource.Play();
        }
        if (gameMusicSource != null)
        {
            gameMusicSource.clip = gameMusic[UnityEngine.Random.Range(0, gameMusic.Count)];
            gameMusicSource.Play();
        }
		
        MenuLeft();
		
        StartCoroutine(UpdateCoroutine());
		
        Evt<string>.Register("GameAnalytics.NewScreenShowed", OnMissionStarted);
        Evt.Register("EnemySpawned", OnEnemySpawned);
        Evt.Register("DogSpawned", OnDogSpawned);
    }

    public override void OnDestroy()
    {
        Evt<string>.Unregister("GameAnalytics.NewScreenShowed", OnMissionStarted);

        Evt.Unregister("EnemySpawned", OnEnemySpawned);
        Evt.Unregister("DogSpawned", OnDogSpawned);
		
        StopAllCoroutines();
        base.OnDestroy();
    }
	
    /// <summary>
    /// Both timers fall by 0.5 per tick only outside the menu. WaitForSeconds uses scaled time, so
    /// a time scale of 0 stalls them.
    /// </summary>
    private IEnumerator UpdateCoroutine()
    {
        while (true)
        {
            if (!menu)
            {
                additionalAmbientTimer -= 0.5f;
                terroristShoutTimer -= 0.5f;
                if (additionalAmbientTimer < 0.0f)
                {
                    AudioClip additionalClip = null;
                    if ((int)ChallengeBalance.instance.currentSet.world == 0)
                    {
                        additionalClip = gameAmbientAdditions[UnityEngine.Random.Range(0, gameAmbientAdditions.Count)];
                    }
                    else
                    {
                        additionalClip = metroAmbientAdditions[UnityEngine.Random.Range(0, metroAmbientAdditions.Count)];
                    }
					
                    if (additionsSource)
                    {
                        additionsSource.PlayOneShot(additionalClip);
                    }
					
                    // A 3 second clip with the default 10 to 20 range schedules the next addition
                    // 13 to 23 seconds later.
                    additionalAmbientTimer = additionalClip.length + UnityEngine.Random.Range(additionalAmbientRange.x, additionalAmbientRange.y);
                }
            }
			
            yield return new WaitForSeconds(0.5f);
        }
    }
	
    private void OnMissionStarted(string name)
    {
        allowShouts = true;
    }

    private void OnEnemySpawned()
    {
        if (allowShouts && terroristShoutTimer < 0f && UnityEngine.Random.value < terroristShoutChance)
        {
            int index = UnityEngine.Random.Range(0, terroristShout.Count);
            // A repeat of the last clip moves to the next index: with 3 clips and last index 2, a
            // roll of 2 becomes (2 + 1) % 3 = 0. Mathf.Max keeps the divisor at least 1.
            if (index == lastTerroristShoutIndex)
            {
                index = (index + 1) % Mathf.Max(1, terroristShout.Count);
            }
			
            lastTerroristShoutIndex = index;
            additionsSource.PlayOneShot(terroristShout[index]);
            terroristShoutTimer = terroristShoutCooldown;
        }
    }
	
    private void OnDogSpawned()
    {
        // Barks share the shout flag and cooldown, so a bark also holds back the next shout.
        if (allowShouts && terroristShoutTimer < 0f && UnityEngine.Random.value < dogBarkChance)
        {
            int index = UnityEngine.Random.Range(0, dogBark.Count);
            additionsSource.PlayOneShot(dogBark[index]);
            terroristShoutTimer = terroristShoutCooldown;
        }
    }

    /// <summary>
    /// TweenVolume.Begin takes a duration in seconds and a target volume. Menu music rises to 1
    /// over half a second, while game music and ambient fall to 0 over one second.
    /// </summary>
    public void MenuEntered()
    {
        menu = true;
		
        if (musicSource)
        {
            TweenVolume.Begin(musicSource.gameObject, 0.5f, 1f);
        }
        if (gameMusicSource)
        {
            TweenVolume.Begin(gameMusicSource.gameObject, 1f, 0f);
        }
        if (gameSource)
        {
            TweenVolume.Begin(gameSource.gameObject, 1f, 0f);
        }
    }

    /// <summary>
    /// Restarts the ambient loop with a fresh random clip for the current world and fades it to
    /// full volume; game music settles at 0.7.
    /// </summary>
    public void MenuLeft()
    {
        menu = false;
		
        if (gameSource)
        {
            if ((int)ChallengeBalance.instance.currentSet.world == 0)
            {
                gameSource.clip = gameAmbient[UnityEngine.Random.Range(0, gameAmbient.Count)];
            }
            else
            {
                gameSource.clip = metroAmbient[UnityEngine.Random.Range(0, metroAmbient.Count)];
            }
            gameSource.loop = true;
            gameSource.Play();
            TweenVolume.Begin(gameSource.gameObject, 0.5f, 1f);
        }
        if (musicSource)
        {
            TweenVolume.Begin(musicSource.gameObject, 1f, 0f);
        }
        if (gameMusicSource)
        {
            TweenVolume.Begin(gameMusicSource.gameObject, 1f, 0.7f);
        }
    }
	
    private void FadeOutAllAmbient()
    {
        if (musicSource)
        {
            TweenVolume.Begin(musicSource.gameObject, 1f, 0f);
        }
        if (gameMusicSource)
        {
            TweenVolume.Begin(gameMusicSource.gameObject, 1f, 0f);
        }
        if (gameSource)
        {
            TweenVolume.Begin(gameSource.gameObject, 1f, 0f);
        }
    }
	
    /// <summary>
    /// The result jingle is picked at random and played through NGUITools.PlaySound as the fades
    /// begin.
    /// </summary>
    public void MissionCompleted()
    {
        FadeOutAllAmbient();
        NGUITools.PlaySound(missionComplete[UnityEngine.Random.Range(0, missionComplete.Count)]);
    }
	
    public void MissionFailed()
    {
        FadeOutAllAmbient();
        NGUITools.PlaySound(missionFailed[UnityEngine.Random.Range(0, missionFailed.Count)]);
    }
}
