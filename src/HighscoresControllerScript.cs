/*
 * Drives the leaderboard scene. On start it shows the local player's stored name and best score,
 * then fills a list from HighScoreService for the monthly or all-time view. Switching views or
 * saving a new name clears the list, stops any request still running and starts a fresh one.
 * Update pauses and resumes time and music to follow Interop.pauseGame.
 */
using Assets.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HighscoresControllerScript : MonoBehaviour
{
    public InputField usernameInput;
    public Text highScoreText;
    private HighScore myHighscore;

    public GameObject scoreList;
    public GameObject scoreEntryPrefab;
    public GameObject loadingIndicator;

    public GameObject monthLink;
    public GameObject allTimeLink;

    [SerializeField]
    private AudioSource buttonAS;

    /// <summary>
    /// The selected view; the scene opens on the monthly list.
    /// </summary>
    private bool forMonth = true;
    /// <summary>
    /// The list request in progress, kept so a newer request can stop it.
    /// </summary>
    private Coroutine scoresRequest;

    // Use this for initialization
    void Start()
    {
        MusicController.instance.PlayMenuMusic();

        var backgroundMusic = PlayerPrefs.GetInt(OptionProperty.BackgroundMusic);
        // Passes whether the stored BackgroundMusic option equals 1; GetInt returns 0 when the key
        // is unset.
        Interop.PlayInterstitialAd(backgroundMusic == 1);

        myHighscore = HighScoreService.instance.GetMyHighScore();

        if (usernameInput != null)
        {
            if (!string.IsNullOrEmpty((myHighscore.name ?? string.Empty).Trim()) && (myHighscore.name ?? string.Empty).Trim() != "Guest")
            {
                usernameInput.text = myHighscore.name;
            }
        }

        if (highScoreText != null)
        {
            highScoreText.text = myHighscore.score.ToString();
        }

        UpdateListWithScores(forMonth);
    }

    void Update()
    {
        // Acts only on a change: time stops when pauseGame becomes true while running at normal
        // speed, and resumes with menu music when it becomes false while stopped.
        if (Interop.pauseGame && Time.timeScale == 1.0f)
        {
            Time.timeScale = 0.0f;
            MusicController.instance.PauseMusic();
        }
        else if (!Interop.pauseGame && Time.timeScale == 0.0f)
        {
            Time.timeScale = 1.0f;
            MusicController.instance.PlayMenuMusic();
        }
    }

    void UpdateListWithScores(bool monthSelected)
    {
        if (scoreList == null)
        {
            return;
        }

        SetHighScoreForText(monthSelected);

        // We need to clear previous entries
        while (scoreList.transform.childCount > 0)
        {
            // Destroy takes effect only at the end of the frame, so each child is detached first;
            // without that, childCount would never drop and the loop would not end.
            Transform child = scoreList.transform.GetChild(0);
            child.SetParent(null);
            GameObject.Destroy(child.gameObject);
        }

        loadingIndicator.SetActive(true);

        // Get and render high scores; a request still running for the list just cleared is dropped
        if (scoresRequest != null)
        {
            StopCoroutine(scoresRequest);
        }
        // The callback reads the forMonth field when the response arrives, not the parameter. A
        // failed request yields an empty array, which leaves the list empty and hides the loading
        // indicator.
        scoresRequest = StartCoroutine(HighScoreService.instance.GetHighScores(forMonth, myHighscore.currency, (HighScore[] scores) =>
        {
            // Rank numbers count only the rows shown, so skipping a blocked player leaves no gap.
            int number = 1;

            foreach (var highScore in scores)
            {
                // We jump highscore blocked players
                if (highScore.block && highScore.id != myHighscore.id) { continue; }

                GameObject newScore = Instantiate(scoreEntryPrefab);
                newScore.transform.SetParent(scoreList.transform, false);

                // The local player's row is found by matching ids and highlighted in yellow, and
                // it is shown even when blocked.
                if (highScore.id == myHighscore.id)
                {
                    newScore.GetComponent<Image>().color = Color.yellow;
                }

                newScore.transform.Find("Number").GetComponent<Text>().text = number.ToString();
                newScore.transform.Find("Name").GetComponent<Text>().text = highScore.name;
                newScore.transform.Find("Score").GetComponent<Text>().text = (forMonth ? highScore.monthlyScore : highScore.score).ToString();

                number++;

                // number passes 50 right after the fiftieth row, so at most 50 rows appear.
                if (number > 50)
                {
                    break;
                }
            }

            loadingIndicator.SetActive(false);

        }));
    }

    /// <summary>
    /// Any value other than Month selects the all-time list.
    /// </summary>
    public void UpdateFor(string value)
    {
        if (value == "Month")
        {
            MusicController.instance.Play(buttonAS);

            forMonth = true;
            UpdateListWithScores(forMonth);
        }
        else
        {
            MusicController.instance.Play(buttonAS);

            forMonth = false;
            UpdateListWithScores(forMonth);
        }
    }

    /// <summary>
    /// The selected link gets the darker gray (68/255) and sibling index 1; the other link gets the
    /// lighter gray (204/255) and index 3.
    /// </summary>
    private void SetHighScoreForText(bool forMonth)
    {
        if (forMonth)
        {
            allTimeLink.GetComponent<Text>().color = new Color(204f / 255f, 204f / 255f, 204f / 255f);
            monthLink.GetComponent<Text>().color = new Color(68f / 255f, 68f / 255f, 68f / 255f);

            monthLink.transform.SetSiblingIndex(1);
            allTimeLink.transform.SetSiblingIndex(3);
        }
        else
        {
            allTimeLink.GetComponent<Text>().color = new Color(68f / 255f, 68f / 255f, 68f / 255f);
            monthLink.GetComponent<Text>().color = new Color(204f / 255f, 204f / 255f, 204f / 255f);

            allTimeLink.transform.SetSiblingIndex(1);
            monthLink.transform.SetSiblingIndex(3);
        }
    }

    public void PlayGame()
    {
        MusicController.instance.Play(buttonAS);
        SceneManager.LoadScene("Gameplay");
    }

    public void MainMenu()
    {
        MusicController.instance.Play(buttonAS);
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// The list reloads whether or not the save succeeded, but only when the name actually changed,
    /// because HighScoreService skips the callback otherwise.
    /// </summary>
    public void ChangeUsername(InputField input)
    {
        StartCoroutine(HighScoreService.instance.ChangeUsername(input.text, myHighscore,
            (bool success) =>
            {
                if (!success)
                {
                    Debug.Log("Error saving to webserver");
                }

                UpdateListWithScores(forMonth);
            }));
    }
}
