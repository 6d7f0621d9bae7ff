// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): no ads are served here. An interstitial
// loads a test ad at once and Show prints it; a banner prints when it shows or hides.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }

    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class InterstitialAd
    {
        readonly string m_AdUnitId;
        bool m_Loaded;

        public InterstitialAd(string adUnitId)
        {
            m_AdUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            m_Loaded = true;
        }

        public bool IsLoaded()
        {
            return m_Loaded;
        }

        public void Show()
        {
            if (!m_Loaded)
                return;
            m_Loaded = false;
            Debug.Log("interstitial ad " + m_AdUnitId);
        }
    }

    public class BannerView
    {
        public bool Showing;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void Show()
        {
            Showing = true;
            Debug.Log("banner shown");
        }

        public void Hide()
        {
            Showing = false;
            Debug.Log("banner hidden");
        }
    }
}
