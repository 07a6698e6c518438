// Ad plug-in stand-in: a plain replacement for the ad plug-in, not the ad service. It prints what
// it would show; an interstitial is ready once the plug-in has an interstitial id.
using System;

namespace admob
{
    public enum AdSize { SmartBanner }

    public enum AdPosition { BOTTOM_CENTER }

    public class Admob
    {
        static readonly Admob instance = new Admob();
        string interstitialId;

        public static Admob Instance() => instance;

        public void initAdmob(string bannerId, string interstitialId)
        {
            this.interstitialId = interstitialId;
            Console.WriteLine($"admob: initialised with banner {bannerId} and interstitial {interstitialId}");
        }

        public void showBannerRelative(AdSize size, AdPosition position, int marginY, string instanceName) =>
            Console.WriteLine($"admob: banner {instanceName} ({size}) at {position}");

        public bool isInterstitialReady() => !string.IsNullOrEmpty(interstitialId);

        public void showInterstitial() => Console.WriteLine($"admob: interstitial {interstitialId}");
    }
}
