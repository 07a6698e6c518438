using System.Diagnostics;
using System.Reflection;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine, the scripts' statics and Interop are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game as the example does: its scenes and its clicks, 30 frames a second.</summary>
public sealed class Game
{
    /// <summary>A new run of the app, on the given PlayerPrefs file or a new one, and the given high-score server or none.</summary>
    public Game(string prefs = null, string highscores = "http://127.0.0.1:1")
    {
        PlayerPrefs.FilePath = prefs ?? NewFile();
        Environment.SetEnvironmentVariable("HIGHSCORES_URL", highscores);
        MusicController.instance = null;
        HighScoreService.instance = null;
        AdManagerScript.Instance = null;
        typeof(HighScoreService).GetField("sessionScore", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        Interop.pauseGame = false;
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        Seconds(0.1f);
    }

    public static string NewFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

    public void Seconds(float seconds)
    {
        for (int frame = 0; frame < seconds * 30; frame++)
        {
            Engine.Step(1 / 30f);
        }
    }

    public void Click(string line)
    {
        Host.Click(line);
        Seconds(0.1f);
    }

    /// <summary>Plays frames until done, as the web requests take real time.</summary>
    public void Until(Func<bool> done)
    {
        for (var clock = Stopwatch.StartNew(); !done(); Thread.Sleep(30))
        {
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "timed out");
            Engine.Step(1 / 30f);
        }
    }

    /// <summary>Plays frames until the Highscores screen has its list (or has given up on it).</summary>
    public void UntilListed() => Until(() => !Find<HighscoresControllerScript>().loadingIndicator.activeSelf);

    public static T Find<T>() => UnityEngine.Object.FindObjectOfType<T>();

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
}
