/*
 * Reads and writes the local player's high-score record in PlayerPrefs and exchanges scores with a
 * web service. A single instance survives scene loads, and callers run its methods as coroutines
 * that report back through callbacks, with an empty array or false when a request reports an
 * error. Id, name, best score and currency are stored under HighScoreProperty keys, while
 * sessionScore lives only in a static field and starts at zero each run. SetHighScore saves
 * locally first and then posts the same record.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Assets.Scripts
{
    public class HighScoreService : MonoBehaviour
    {
        public static HighScoreService instance;

        /// <summary>
        /// When the HIGHSCORES_URL environment variable is set it replaces the fixed base address;
        /// the variable is read again on every request.
        /// </summary>
        private static string WEBSERVICE_URL => Environment.GetEnvironmentVariable("HIGHSCORES_URL") ?? "http://www.highscores.example/HighScoresWebAPI";
        private const string GAME_NAME = "IceCreamCashier";

        /// <summary>
        /// Score last saved during this run; static so it outlasts scene loads, and copied into
        /// every record that GetMyHighScore builds.
        /// </summary>
        private static int sessionScore;

        /// <summary>
        /// Sent with every GET and POST; it is filled in Awake, so the coroutines depend on Awake
        /// having run.
        /// </summary>
        private Dictionary<string, string> headers;

        void Awake()
        {
            headers = new Dictionary<string, string>();
            headers.Add("version", "V2");

            MakeSingleton();
        }

        /// <summary>
        /// Awake runs before any Start in the scene, so instance is already set when controllers
        /// call it; a second copy that arrives with a reloaded scene destroys itself.
        /// </summary>
        void MakeSingleton()
        {
            if(instance != null)
            {
                Destroy(this.gameObject);
            }
            else
            {
                instance = this;
                DontDestroyOnLoad(this.gameObject);
            }
        }

        public IEnumerator GetHighScores(bool forMonth, string currency, Action<HighScore[]> callback)
        {
            // forMonth is formatted as True or False in the query string.
            WWW download = new WWW(string.Format("{0}/api/HighScores?game={1}&forMonth={2}&currency={3}", WEBSERVICE_URL, GAME_NAME, forMonth, currency), null, headers);
            yield return download;

            if (!string.IsNullOrEmpty(download.error))
            {
                Debug.LogError("Error downloading: " + download.error);
                callback(new HighScore[0]);
            }
            else
            {
                Debug.Log(download.text);

                HighScoreResult result = JsonUtility.FromJson<HighScoreResult>(download.text);
                callback(result.results);
            }
        }

        /// <summary>
        /// With no stored id, every call creates a fresh Guid, and that id is kept only after
        /// SaveToPlayerPrefs writes it; a stored id that is not a valid Guid makes the constructor
        /// throw.
        /// </summary>
        public HighScore GetMyHighScore()
        {
            Guid id = new Guid(PlayerPrefs.GetString(HighScoreProperty.Id, Guid.NewGuid().ToString()));
            string name = PlayerPrefs.GetString(HighScoreProperty.Name, "Guest");
            int score = PlayerPrefs.GetInt(HighScoreProperty.Score, 0);
            var currency = PlayerPrefs.GetString(HighScoreProperty.Currency, "USD");

            return new HighScore(id.ToString(), 0, name, score, false, currency) { sessionScore = sessionScore };
        }

        public void SaveToPlayerPrefs(HighScore hs)
        {
            PlayerPrefs.SetString(HighScoreProperty.Id, hs.id);
            PlayerPrefs.SetString(HighScoreProperty.Name, hs.name);
            PlayerPrefs.SetInt(HighScoreProperty.Score, hs.score);
            PlayerPrefs.SetString(HighScoreProperty.Currency, hs.currency);

            sessionScore = hs.sessionScore;

            PlayerPrefs.Save();
        }

        /// <summary>
        /// If the post fails, the record is still saved locally.
        /// </summary>
        public IEnumerator SetHighScore(HighScore hs, Action<bool> success)
        {
            SaveToPlayerPrefs(hs);

            // Send Highscore to webservice
            yield return SetToWebService(hs, success);
        }

        public IEnumerator SetToWebService(HighScore hs, Action<bool> success)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", GAME_NAME);
            form.AddField("id", hs.id);
            form.AddField("name", hs.name);
            form.AddField("score", hs.score);
            // The score saved for this run is sent in the monthlyScore field.
            form.AddField("monthlyScore", hs.sessionScore);
            form.AddField("currency", hs.currency);
            
            WWW download = new WWW(string.Format("{0}/api/HighScores", WEBSERVICE_URL), form.data, headers);
            yield return download;

            if (!string.IsNullOrEmpty(download.error))
            {
                Debug.LogError("Error downloading: " + download.error);
                success(false);
            }
            else
            {
                Debug.Log(download.text);
                success(true);
            }
        }

        /// <summary>
        /// A blank or unchanged name ends the coroutine without calling success, so callers'
        /// callbacks run only when a save was attempted; the name on the passed record is changed
        /// in place.
        /// </summary>
        public IEnumerator ChangeUsername(string newUsername, HighScore myHighscore, Action<bool> success)
        {
            // Changed username
            if (!string.IsNullOrEmpty(newUsername.Trim()) && myHighscore.name != newUsername.Trim())
            {
                myHighscore.name = newUsername.Trim();

                yield return SetHighScore(myHighscore, success);
            }
        }
    }

    public static class HighScoreProperty
    {
        public static string Id = "HighScoreProperty_Id";
        public static string Name = "HighScoreProperty_Name";
        public static string Score = "HighScoreProperty_Score";

        public static string Currency = "HighScoreProperty_Currency";
        public static string Date { get; internal set; }
    }
}
