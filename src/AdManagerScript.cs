/*
 * Keeps a single ad object alive across scene loads, starts the Admob plugin with a banner unit
 * and an interstitial unit, and shows a smart banner at the bottom centre straight away. ShowVideo
 * shows the interstitial only when the plugin reports that one is loaded.
 */
using UnityEngine;
using admob;

public class AdManagerScript : MonoBehaviour
{
    public static AdManagerScript Instance { get; set; }

    void Start()
    {
        // The copy made when the menu scene loads again gives way to the kept one.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        DontDestroyOnLoad(gameObject);

        Admob.Instance().initAdmob("YOUR_ADMOB_BANNER_ID", "YOUR_ADMOB_INTERSTITIAL_ID");
        ShowBanner();

        Interop.ShowAd();
    }

    public static void ShowBanner()
    {        
        Admob.Instance().showBannerRelative(AdSize.SmartBanner, AdPosition.BOTTOM_CENTER, 0, "defaultBanner");
    }

    public void ShowVideo()
    {
        if (Admob.Instance().isInterstitialReady())
        {
            Admob.Instance().showInterstitial();
        }
    }
}
