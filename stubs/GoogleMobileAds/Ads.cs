// Stand-in for Google Mobile Ads (an ad network's Unity plug-in): ads load at once, showing and
// destroying print a line; nothing is drawn.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class InterstitialAd
    {
        string id;
        bool loaded;

        public InterstitialAd(string adUnitId)
        {
            id = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            // Loaded at once here; the plug-in fetches the ad over the network first.
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            Console.WriteLine("interstitial ad shown: " + id);
        }
    }

    public class BannerView
    {
        string id;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            id = adUnitId;
        }

        /// <summary>
        /// Loads and shows nothing here, unlike the plug-in.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
        }

        public void Destroy()
        {
            Console.WriteLine("banner ad destroyed: " + id);
        }
    }
}
