/*
 * Wraps the Google Mobile Ads SDK as a singleton: Awake initializes the SDK and hooks
 * rewarded-video events, Init fetches the advertising ID and preloads a rewarded video, and static
 * methods show or hide a bottom banner, request interstitials and show rewarded videos. Each scene
 * load hides the banner, and entering scene_main schedules an interstitial limited to one per 20
 * minutes. Ad state lives in static fields, so all callers share one banner, one interstitial and
 * one pending reward callback.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace cymerel {
	public class AdsManager : Singleton<AdsManager> {
		private static RewardBasedVideoAd rewardBasedVideo;
		private static BannerView bannerView;
		private static InterstitialAd interstitial;
		private static Action<bool> interstitialCallback;

		public delegate void OnAdsDisableDelegate();

		protected static Action<bool> _videoRewardCallback;
		protected static GameObject _videoRewardListener;
		protected static bool _videoRewarded;

		public static string idfa { get; private set; }

		public event OnAdsDisableDelegate OnAdsDisable;

		/// <summary>
		/// Ads are on only when the inventory counter disable_ads is 0 and the config flag
		/// enable_ads is true; the setter stores 0 for true and 1 for false, and only setting false
		/// fires OnAdsDisable.
		/// </summary>
		public static bool EnableAds {
			get { return PlayerInfo.Inventory.Get("disable_ads") == 0 && Config.GetBool("enable_ads"); }
			set {
				PlayerInfo.Inventory.Set("disable_ads", value ? 0 : 1);
				if (!value && Instance.OnAdsDisable != null) {
					Instance.OnAdsDisable();
				}
			}
		}

		void Awake() {
			EnsureOneCopy();

			Dlog("Admob init: ca-app-pub-0000000000000000~0000000000");
			MobileAds.Initialize("ca-app-pub-0000000000000000~0000000000");
			rewardBasedVideo = RewardBasedVideoAd.Instance;
			rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
			rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
			rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
			rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
			rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
			rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
			rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
			// Every scene change goes through this handler, which hides the banner and, for
			// scene_main, starts the interstitial check.
			SceneManager.sceneLoaded += SceneManagerOnSceneLoaded;
		}

		public static void Init() {
			// Off device nothing is requested; HasRewardedVideoReady also checks IsDevice, so
			// rewarded videos never report ready there.
			if(!CoreManager.IsDevice) return;
			//Retrieve the advertising identifier.
			Application.RequestAdvertisingIdentifierAsync(
				delegate (string advertisingId, bool trackingEnabled, string error) {
					idfa = advertisingId;
                    Debug.Log("advertisingId " + advertisingId + " " + trackingEnabled + " " + error);
                }
			);
			RequestRewardBasedVideo();
		}

		public static void ShowBanner() {
			if(!CoreManager.IsDevice) return;
			if (!EnableAds) return;
			// HideBanner destroys any current banner and nulls the field, so the following null
			// check passes and each call replaces the banner with a fresh one.
			HideBanner();
			if (bannerView != null) return;
			bannerView = new BannerView("ca-app-pub-0000000000000000/0000000000", AdSize.Banner, AdPosition.Bottom);
			bannerView.OnAdLoaded += HandleOnAdLoaded;
			bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
			AdRequest.Builder builderBanner = new AdRequest.Builder();
			Config.testDevices.ForEach(i => {
				builderBanner.AddTestDevice(i);
			});
			AdRequest requestBanner = builderBanner.Build();
			Dlog("Admob request banner ");
			bannerView.LoadAd(requestBanner);
		}

		public static void HideBanner() {
			if (bannerView != null) {
				Dlog("Hiding banner");
				bannerView.Hide();
				bannerView.Destroy();
				bannerView = null;
			}
		}

		private static void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e) {
			Dlog("HandleOnAdFailedToLoad:"+ e.Message);
		}

		private static void HandleOnAdLoaded(object sender, EventArgs e) {
			Dlog("HandleOnAdLoaded");
		}

		public static void RequestInterstitial(Action<bool> _interstitialCallback) {
			Dlog("RequestInterstitial");
			// Only the latest callback is kept; a newer request replaces it and destroys the
			// previous interstitial before building a new one.
			interstitialCallback = _interstitialCallback;
			if (interstitial != null) {
				interstitial.Destroy();
			}
			interstitial = new InterstitialAd("ca-app-pub-0000000000000000/1111111111");
			interstitial.OnAdLoaded += HandleOnInterstitialLoaded;
			interstitial.OnAdFailedToLoad += HandleOnInterstitialFailedToLoad;
			interstitial.OnAdOpening += HandleOnInterstitialOpened;
			interstitial.OnAdClosed += HandleOnInterstitialClosed;
			interstitial.OnAdLeavingApplication += HandleOnInterstitialLeavingApplication;
			AdRequest.Builder builder = new AdRequest.Builder();
			Config.testDevices.ForEach(i => {
				builder.AddTestDevice(i);
			});
			AdRequest request = builder.Build();
			interstitial.LoadAd(request);
		}
		private void SceneManagerOnSceneLoaded(Scene arg0, LoadSceneMode arg1) {
			HideBanner();
			// The banner is removed on every scene load; only scene_main with ads enabled
			// schedules ShowInterstitial 1.5 seconds later through Invoke, which finds the method
			// by its name string.
			if (arg0.name == "scene_main" && EnableAds) {
				Dlog("Scene change to main");
				if (EnableAds) {
					Invoke("ShowInterstitial",1.5f);
				}
			}
		}
		private void ShowInterstitial() {
			long interstitialTime = PlayerInfo.Inventory.Get("interstitial_timestamp");
			long ts = CoreManager.Timestamp;
			long pushInterstitialTime = (ts - interstitialTime);
			if (pushInterstitialTime <= 1200) return;  // 20min
			// The timestamp is written only when the ad opens, since HandleOnInterstitialOpened is
			// the one caller of the callback, so a failed load leaves the cooldown untouched and
			// the next main-scene load tries again; the stored value is the time taken before the
			// request.
			RequestInterstitial((success) => {
				PlayerInfo.Inventory.Set("interstitial_timestamp", ts);
			});
		}
		private static void HandleOnInterstitialLeavingApplication(object sender, EventArgs e) {
			Dlog("HandleOnInterstitialLeavingApplication");
		}

		private static void HandleOnInterstitialClosed(object sender, EventArgs e) {
			Dlog("HandleOnInterstitialClosed");
		}

		private static void HandleOnInterstitialOpened(object sender, EventArgs e) {
			Dlog("HandleOnInterstitialOpened");
			if (interstitialCallback != null) {
				interstitialCallback(true);
			}
		}

		private static void HandleOnInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs e) {
			Dlog("HandleOnInterstitialFailedToLoad");
		}

		private static void HandleOnInterstitialLoaded(object sender, EventArgs e) {
			Dlog("HandleOnInterstitialLoaded");
			// The interstitial is shown as soon as it loads, so requesting one also displays it.
			interstitial.Show();
		}

		public static bool HasRewardedVideoReady { get { return CoreManager.IsDevice && rewardBasedVideo != null && rewardBasedVideo.IsLoaded(); } }

		public static void RequestRewardBasedVideo() {
			Dlog("RequestRewardBasedVideo");
			AdRequest request = new AdRequest.Builder()
				.Build();
			rewardBasedVideo.LoadAd(request, Config.GetVideoRewardID());
		}

		public static void ShowRewardedVideo(Action<bool> callback, GameObject target) {
			// Callback and listener are stored even when no video is ready, in which case nothing
			// is shown and the callback is not called.
			_videoRewardCallback = callback;
			_videoRewardListener = target;
			if (HasRewardedVideoReady) {
				// Resetting before showing makes a close without the Rewarded event report false.
				_videoRewarded = false;
				rewardBasedVideo.Show();
			}
		}
		private void HandleRewardBasedVideoLoaded(object sender, EventArgs args) {
			Dlog("HandleRewardBasedVideoLoaded event received");
		}

		private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
			Dlog("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
		}

		private void HandleRewardBasedVideoOpened(object sender, EventArgs args) {
			Dlog("HandleRewardBasedVideoOpened event received");
		}

		private void HandleRewardBasedVideoStarted(object sender, EventArgs args) {
			Dlog("HandleRewardBasedVideoStarted event received");
		}

		private void HandleRewardBasedVideoClosed(object sender, EventArgs args) {
			Dlog("HandleRewardBasedVideoClosed event received");
			// A new video is requested right after each close so one can be ready for the next
			// ShowRewardedVideo.
			RequestRewardBasedVideo();
			// The callback gets whether the video was watched to its reward, and runs only while
			// the listener object still exists.
			if (_videoRewardListener != null) {
				_videoRewardCallback(_videoRewarded);
			}
		}

		private void HandleRewardBasedVideoRewarded(object sender, Reward args) {
			string type = args.Type;
			double amount = args.Amount;
			Dlog("HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);
			// Read in HandleRewardBasedVideoClosed, which passes it to the callback as the result.
			_videoRewarded = true;
		}

		public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args) {
			Dlog("HandleRewardBasedVideoLeftApplication event received");
		}
	}
}
