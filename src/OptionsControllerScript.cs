/*
 * Options screen with toggles for background music and sound effects. Each toggle reads the stored
 * flag, flips it, swaps the button sprite, and plays the click through MusicController, which
 * reads the same flags. Sprite index 1 shows on and index 0 shows off, so each icon array needs
 * two entries.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class OptionsControllerScript : MonoBehaviour
{
    [SerializeField]
    private AudioSource buttonAS = null;

    [SerializeField]
    private Button backgroundMusicButton = null;

    [SerializeField]
    private Button soundFxButton = null;

    [SerializeField]
    private Sprite[] backgroundMusicButtonIcons = null;

    [SerializeField]
    private Sprite[] soundFxButtonIcons = null;

    // Use this for initialization
    void Start()
    {
        // Init makes sure both keys exist, so the icons shown match what MusicController reads as
        // on.
        OptionProperty.Init();
        this.InitButtons();
    }

    public void MainMenu()
    {
        MusicController.instance.Play(buttonAS);
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Any stored value other than 1 is shown as off.
    /// </summary>
    private void InitButtons()
    {
        var backgroundMusic = PlayerPrefs.GetInt(OptionProperty.BackgroundMusic);
        if (backgroundMusic == 1)
        {
            this.backgroundMusicButton.image.sprite = this.backgroundMusicButtonIcons[1];
        }
        else
        {
            this.backgroundMusicButton.image.sprite = this.backgroundMusicButtonIcons[0];
        }

        var soundFx = PlayerPrefs.GetInt(OptionProperty.SoundFx);
        if (soundFx == 1)
        {
            this.soundFxButton.image.sprite = this.soundFxButtonIcons[1];
        }
        else
        {
            this.soundFxButton.image.sprite = this.soundFxButtonIcons[0];
        }
    }

    public void ToggleBackgroundMusic()
    {
        var backgroundMusic = PlayerPrefs.GetInt(OptionProperty.BackgroundMusic);
        if (backgroundMusic == 1)
        {
            MusicController.instance.StopMusic();
            this.backgroundMusicButton.image.sprite = this.backgroundMusicButtonIcons[0];
            PlayerPrefs.SetInt(OptionProperty.BackgroundMusic, 0);
        }
        else
        {
            // The flag is written before PlayMenuMusic because that method reads it and would stop
            // the music again while it still held 0.
            this.backgroundMusicButton.image.sprite = this.backgroundMusicButtonIcons[1];
            PlayerPrefs.SetInt(OptionProperty.BackgroundMusic, 1);

            MusicController.instance.PlayMenuMusic();
        }
        MusicController.instance.Play(buttonAS);
    }

    public void ToggleSoundEffects()
    {
        var soundFx = PlayerPrefs.GetInt(OptionProperty.SoundFx);
        if (soundFx == 1)
        {
            this.soundFxButton.image.sprite = this.soundFxButtonIcons[0];
            PlayerPrefs.SetInt(OptionProperty.SoundFx, 0);
        }
        else
        {
            this.soundFxButton.image.sprite = this.soundFxButtonIcons[1];
            PlayerPrefs.SetInt(OptionProperty.SoundFx, 1);
        }
        // Play runs after the flag changes, so switching effects off makes no click and switching
        // them on does.
        MusicController.instance.Play(buttonAS);
    }
}
