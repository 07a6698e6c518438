/*
 * Drives whole runs of the app through Game and checks the menu, options and highscores scenes:
 * which scene each button opens, which music plays, which Interop events reach the host, how the
 * sound toggles persist through a PlayerPrefs file, and how pausing freezes time and music. Each
 * test adds its own handlers to Interop's static events and removes them in finally, so no handler
 * outlives its test.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    [Fact]
    public void TheMenuOpensEachSceneWithMusicAndAdsAndSendsFeedbackToTheHost()
    {
        var told = new List<string>();
        // Both handlers write into one list, so the assertions check the order of ad and feedback
        // messages as well as their count.
        EventHandler ad = (sender, e) => told.Add("ad"), feedback = (sender, e) => told.Add("feedback");
        Interop.ShowAdEvent += ad;
        Interop.SendFeedbackEvent += feedback;
        try
        {
            var game = new Game();
            // The main menu asks the host for one ad as it opens, before any click.
            Assert.Equal(new[] { "ad" }, told);
            Assert.True(Game.Find<AudioSource>("MenuMusic").isPlaying);
            game.Click("SendFeedback");
            Assert.Equal(new[] { "ad", "feedback" }, told);

            game.Click("Options");
            Assert.NotNull(Game.Find<OptionsControllerScript>());
            game.Click("MainMenu");
            game.Click("Highscores");
            Assert.NotNull(Game.Find<HighscoresControllerScript>());
            game.Click("MainMenu");
            // The music controller made again with the menu gives way to the kept one.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<MusicController>());

            // Starting play swaps the music, and both sources are found by object name: gameplay
            // music playing, menu music stopped.
            game.Click("PlayGame");
            Assert.NotNull(Game.Find<GameControllerScript>());
            Assert.True(Game.Find<AudioSource>("GameplayMusic").isPlaying);
            Assert.False(Game.Find<AudioSource>("MenuMusic").isPlaying);
        }
        finally
        {
            Interop.ShowAdEvent -= ad;
            Interop.SendFeedbackEvent -= feedback;
        }
    }

    [Fact]
    public void OptionsTogglesSwapIconsSilenceAndAreKeptAcrossRuns()
    {
        // One prefs path serves both runs below, so the second run reads what the first saved.
        var prefs = Game.NewFile();
        var game = new Game(prefs);
        game.Click("Options");
        game.Click("ToggleSoundEffects");
        game.Click("ToggleBackgroundMusic");
        // With both toggles off, each button shows the first icon of its pair; turning music back
        // on below shows the second.
        Assert.Equal("soundFxButtonIcons[0]", Icon("soundFxButton"));
        Assert.Equal("backgroundMusicButtonIcons[0]", Icon("backgroundMusicButton"));
        Assert.False(Game.Find<AudioSource>("MenuMusic").isPlaying);
        Assert.False(Game.Find<AudioSource>("buttonAS").isPlaying);

        // The app writes its preferences as it quits, and the next run reads them.
        PlayerPrefs.Save();
        // A new Game resets the engine and the scripts' statics but keeps this file, so only saved
        // preferences carry over.
        game = new Game(prefs);
        Assert.False(Game.Find<AudioSource>("MenuMusic").isPlaying);
        game.Click("Options");
        Assert.Equal("soundFxButtonIcons[0]", Icon("soundFxButton"));
        Assert.Equal("backgroundMusicButtonIcons[0]", Icon("backgroundMusicButton"));

        // Turning music on again restarts the menu music at once, without leaving Options.
        game.Click("ToggleBackgroundMusic");
        Assert.Equal("backgroundMusicButtonIcons[1]", Icon("backgroundMusicButton"));
        Assert.True(Game.Find<AudioSource>("MenuMusic").isPlaying);
    }

    /// <summary>
    /// Compares by sprite name, e.g. soundFxButtonIcons[0] for the first icon of the sound-effects
    /// pair.
    /// </summary>
    static string Icon(string button) => Game.Find<Image>(button).sprite.name;

    [Fact]
    public void HighscoresAsksForAnInterstitialAndPausesAndResumesWithTheHost()
    {
        var withSound = new List<bool>();
        // Records WithSound for each interstitial request; opening Highscores should send exactly
        // one, with sound on.
        EventHandler<InterstitialAdEventArgs> interstitial = (sender, e) => withSound.Add(e.WithSound);
        Interop.PlayInterstitialAdEvent += interstitial;
        var shown = new StringWriter();
        var stdout = Console.Out;
        try
        {
            var game = new Game();
            game.Click("Highscores");
            Assert.Equal(new[] { true }, withSound);

            var music = Game.Find<AudioSource>("MenuMusic");
            game.Click("PauseGame");
            // The same AudioSource is checked after pausing and after resuming, so the music must
            // be paused and resumed, not replaced.
            Assert.Equal(0f, Time.timeScale);
            Assert.False(music.isPlaying);
            game.Click("ResumeGame");
            Assert.Equal(1f, Time.timeScale);
            Assert.True(music.isPlaying);

            // Output is captured only around ShowVideo, since the Admob class prints "admob:
            // interstitial" and its id when it shows one; stdout is restored in finally even if
            // the click throws.
            Console.SetOut(shown);
            game.Click("ShowVideo");
        }
        finally
        {
            Console.SetOut(stdout);
            Interop.PlayInterstitialAdEvent -= interstitial;
        }
        Assert.Contains("admob: interstitial", shown.ToString());
    }
}
