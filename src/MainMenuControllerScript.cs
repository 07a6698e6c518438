/*
 * Main menu buttons each play the click sound through the shared MusicController and load the
 * named scene, while Start switches to menu music. MusicController.instance must already exist
 * when Start runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuControllerScript : MonoBehaviour
{
    [SerializeField]
    private AudioSource buttonAS = null;

    // Use this for initialization
    void Start()
    {
        MusicController.instance.PlayMenuMusic();
    }

    public void PlayGame()
    {
        MusicController.instance.Play(buttonAS);
        SceneManager.LoadScene("Gameplay");
    }

    public void Highscores()
    {
        MusicController.instance.Play(buttonAS);
        SceneManager.LoadScene("Highscores");
    }

    public void Options()
    {
        MusicController.instance.Play(buttonAS);
        SceneManager.LoadScene("Options");
    }

    public void SendFeedback()
    {
        Interop.SendFeedback();
    }
}
