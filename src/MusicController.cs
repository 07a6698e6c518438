/*
 * Keeps one persistent music player across scenes and gates all audio on the stored options. Awake
 * claims the singleton, looks up the two scene objects holding menu and gameplay music, and writes
 * default option values. The play methods read the BackgroundMusic or SoundFx preference on each
 * call, so a changed preference takes effect on the next call.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MusicController : MonoBehaviour
{
    public static MusicController instance;
    AudioSource menuBGMusicSource;
    AudioSource gameplayBGMusicSource;

    // Use this for initialization
    void Awake()
    {
        this.MakeSingleton();
        // GameObject.Find returns null when no active object has that name. Both objects must
        // therefore be in the scene, or GetComponent throws.
        this.menuBGMusicSource = GameObject.Find("MenuMusic").GetComponent<AudioSource>();
        this.gameplayBGMusicSource = GameObject.Find("GameplayMusic").GetComponent<AudioSource>();
        // This runs in Awake, before any Start, so the PlayMenuMusic call in
        // MainMenuControllerScript sees the default 1. PlayerPrefs.GetInt returns 0 for a missing
        // key, which would read as music off.
        OptionProperty.Init();
    }

    private void MakeSingleton()
    {
        // A second copy is destroyed, so only the first one, kept across scene loads, stays in
        // instance.
        if (instance != null)
            Destroy(gameObject);
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void StopMusic()
    {
        if (this.menuBGMusicSource.isPlaying)
        {
            this.menuBGMusicSource.Stop();
        }
        if (this.gameplayBGMusicSource.isPlaying)
        {
            this.gameplayBGMusicSource.Stop();
        }
    }

    public void PauseMusic()
    {
        if (this.menuBGMusicSource.isPlaying)
        {
            this.menuBGMusicSource.Pause();
        }
        if (this.gameplayBGMusicSource.isPlaying)
        {
            this.gameplayBGMusicSource.Pause();
        }
    }

    public void PlayMenuMusic()
    {
        int musicOn = PlayerPrefs.GetInt(OptionProperty.BackgroundMusic);
        if (musicOn == 0)
        {
            StopMusic();
            return;
        }

        if (this.gameplayBGMusicSource.isPlaying)
        {
            this.gameplayBGMusicSource.Stop();
        }

        // The track starts only when the source is idle, so returning to the menu does not restart
        // a track that is already playing.
        if (this.menuBGMusicSource.isPlaying == false)
        {
            this.menuBGMusicSource.Play();
        }
    }

    public void PlayGameplayMusic()
    {
        int musicOn = PlayerPrefs.GetInt(OptionProperty.BackgroundMusic);
        if (musicOn == 0)
        {
            StopMusic();
            return;
        }

        if (this.menuBGMusicSource.isPlaying)
        {
            this.menuBGMusicSource.Stop();
        }

        if (this.gameplayBGMusicSource.isPlaying == false)
        {
            this.gameplayBGMusicSource.Play();
        }
    }

    public void Play(AudioSource source)
    {
        int sound = PlayerPrefs.GetInt(OptionProperty.SoundFx);
        if (sound == 0)
        {
            return;
        }

        // The bypass flags keep effects, listener effects and reverb zones from altering the click
        // sound.
        source.bypassEffects = true;
        source.bypassListenerEffects = true;
        source.bypassReverbZones = true;
        source.Play();
    }
}

public static class OptionProperty
{
    public static string BackgroundMusic = "OptionProperty_BackgroundMusic";
    public static string SoundFx = "OptionProperty_SoundFx";
    public static string Date { get; internal set; }

    public static void Init()
    {
        //set default if it does not exist
        if (PlayerPrefs.HasKey(BackgroundMusic) == false)
        {
            PlayerPrefs.SetInt(BackgroundMusic, 1);
        }
        if (PlayerPrefs.HasKey(SoundFx) == false)
        {
            PlayerPrefs.SetInt(SoundFx, 1);
        }
    }
}
