// Stands in for the Google Mobile Ads plug-in (GoogleMobileAds.Api; an ad service, not rebuilt).
// Loads succeed at once and raise OnAdLoaded; Show raises the events a user who watches the ad to
// its end would see. Each prints what it shows.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Console.WriteLine("[Ads] initialize " + appId);
    }

    public class AdRequest
    {
        public class Builder
        {
            /// <summary>
            /// The device id is ignored here; the real builder adds it to the request's test
            /// devices.
            /// </summary>
            public Builder AddTestDevice(string deviceId) => this;

            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class BannerView
    {
        private readonly string adUnitId;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) => this.adUnitId = adUnitId;

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("[Ads] banner shown at the bottom: " + adUnitId);
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Hide() => Console.WriteLine("[Ads] banner hidden");

        /// <summary>
        /// Empty here; the real Destroy releases the banner's resources.
        /// </summary>
        public void Destroy() { }
    }

    public class InterstitialAd
    {
        private readonly string adUnitId;

        public InterstitialAd(string adUnitId) => this.adUnitId = adUnitId;

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public event EventHandler<EventArgs> OnAdOpening;

        public event EventHandler<EventArgs> OnAdClosed;

        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request) => OnAdLoaded?.Invoke(this, EventArgs.Empty);

        public void Show()
        {
            Console.WriteLine("[Ads] interstitial shown: " + adUnitId);
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            // Closing follows opening at once here, where the real ad closes only when the user
            // dismisses it.
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() { }
    }

    public class RewardBasedVideoAd
    {
        internal static RewardBasedVideoAd instance;
        private bool loaded;

        public static RewardBasedVideoAd Instance => instance ??= new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public event EventHandler<EventArgs> OnAdOpening;

        public event EventHandler<EventArgs> OnAdStarted;

        public event EventHandler<Reward> OnAdRewarded;

        public event EventHandler<EventArgs> OnAdClosed;

        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Console.WriteLine("[Ads] rewarded video loaded: " + adUnitId);
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Console.WriteLine("[Ads] rewarded video shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // The reward is fixed here at type "reward", amount 1, whatever the ad unit's
            // configured reward is in the real service.
            OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
