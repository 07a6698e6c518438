/*
 * Static bridge through which game code raises requests to show or hide an ad, send feedback or
 * play an interstitial. Whatever subscribes to the matching event handles each request. The class
 * also holds a shared pauseGame flag, which PauseGame sets and ResumeGame clears.
 */
using System;

public class InterstitialAdEventArgs : EventArgs
{
    public InterstitialAdEventArgs(bool withSound)
    {
        this.WithSound = withSound;
    }

    public bool WithSound { get; set; }
}

public static class Interop
{
    public static event EventHandler ShowAdEvent;
    public static event EventHandler HideAdEvent;
    public static event EventHandler SendFeedbackEvent;
    public static event EventHandler<InterstitialAdEventArgs> PlayInterstitialAdEvent;

    public static bool pauseGame = false;

    /// <summary>
    /// The events are static, so the sender is null. The null check skips raising the event when
    /// nothing has subscribed, which would otherwise throw.
    /// </summary>
    public static void ShowAd()
    {
        if (ShowAdEvent != null)
        {
            ShowAdEvent(null, EventArgs.Empty);
        }
    }

    public static void HideAd()
    {
        if (HideAdEvent != null)
        {
            HideAdEvent(null, EventArgs.Empty);
        }
    }

    public static void SendFeedback()
    {
        if (SendFeedbackEvent != null)
        {
            SendFeedbackEvent(null, EventArgs.Empty);
        }
    }

    public static void PlayInterstitialAd(bool withSound)
    {
        if (PlayInterstitialAdEvent != null)
        {
            PlayInterstitialAdEvent(null, new InterstitialAdEventArgs(withSound));
        }
    }

    public static void PauseGame()
    {
        pauseGame = true;
    }

    public static void ResumeGame()
    {
        pauseGame = false;
    }
}
