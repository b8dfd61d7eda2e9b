using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Keeps the saved music mute flag and the audio sources in step; 1 means muted.
/// </summary>
public class MusicButton : MonoBehaviour
{
    public const string MUSIC_MUTE_KEY = "musicMuteKey";
    AudioSource musicSource;
    AudioSource gameMusicSource;

    void Awake()
    {
        // In gameplay both sources come from the player's ambient sound manager; otherwise only
        // the menu source is used.
        if(PlayerManager.exists)
        {
            musicSource = PlayerManager.instance.GetComponent<AmbientSoundManager>().musicSource;
            gameMusicSource = PlayerManager.instance.GetComponent<AmbientSoundManager>().gameMusicSource;
        }
        else
        {
            GameObject MainMenuObject = GameObject.Find("MainMenu");
            if (MainMenuObject != null)
            {
                // We are in menu scene, indeed it is not necessary because DontDestoryOnLoad should not be used anymore
                //in this scene and all created buttons are disposable.
                musicSource = MainMenuObject.GetComponent<AudioSource>();
                if(musicSource != null)
                {
                    // The menu music ignores the listener volume, so it is not affected by changes
                    // to the global volume.
                    musicSource.ignoreListenerVolume = true;
                }
            }
        }

        
        
        // The saved state is applied to whichever sources were found; a missing source is skipped.
        if (ObscuredPrefs.GetInt(MUSIC_MUTE_KEY, 0) == 1)
        {
            // Source has to be tested because in some scenes we use AudioSourceManager in other scenes
            // this prefab is added as probably the only audio source and actually the music source is second audio sourece
            if(musicSource)
            {
                musicSource.mute = true;
            }
            if(gameMusicSource)
            {
                gameMusicSource.mute = true;
            }

        }
        else
        {
            // Source has to be tested
            if(musicSource)
            {
                musicSource.mute = false;
            }
            if(gameMusicSource)
            {
                gameMusicSource.mute = false;
            }
        }
        UpdateToggle();
    }

    /// <summary>
    /// Each source is flipped on its own, so a source that has fallen out of step stays out of
    /// step.
    /// </summary>
    void OnClick() {
        if(musicSource)
            musicSource.mute = !musicSource.mute;
        if(gameMusicSource)
            gameMusicSource.mute = !gameMusicSource.mute;
        // The saved value follows the menu source; without one the saved flag is flipped.
        bool muted = musicSource ? musicSource.mute : ObscuredPrefs.GetInt(MUSIC_MUTE_KEY, 0) != 1;
        ObscuredPrefs.SetInt(MUSIC_MUTE_KEY, muted ? 1 : 0);
        UpdateToggle();
    }

    void UpdateToggle()
    {
        bool mute = ObscuredPrefs.GetInt(MUSIC_MUTE_KEY, 0) == 1;
        // The toggle shows "on" when music plays, which is the opposite of the stored mute flag.
        GetComponent<Toggle>().On = !mute;
    }
}
