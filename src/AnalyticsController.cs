/*
 * Sends gameplay and purchase events to analytics services: each public method logs to Firebase
 * Analytics on device, then passes the same event name and data to Send, which forwards to Unity
 * Analytics and the Facebook SDK only in release builds on device. Start turns on Firebase
 * collection and logs a login event.
 */
using System.Collections.Generic;
using Facebook.Unity;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Analytics;

namespace cymerel {
	public class AnalyticsController : Singleton<AnalyticsController> {

		void Awake() {
			EnsureOneCopy();
		}

		void Start() {
			if(!CoreManager.IsDevice) return;
			FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
			FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
		}

		static void Send(string eventName, Dictionary<string, object> data) {
			// Firebase gets events in every device build, while Unity and Facebook receive them
			// only when ReleaseBuild is also true.
			if(!CoreManager.ReleaseBuild || !CoreManager.IsDevice) return;
			Dlog ("Send event to Unity:" + eventName);
			Analytics.CustomEvent(eventName, data);
			Dlog("Send event to FB:" + eventName);
			FB.LogAppEvent(eventName, null, data);
		}

		public static void Purchase(float price, string currency) {
			// Unlike the other senders it neither checks IsDevice nor goes through Send, so these
			// calls are made whatever the build or platform.
			FB.LogPurchase(price, currency);
			FirebaseAnalytics.LogEvent(
				FirebaseAnalytics.EventEcommercePurchase,
				new Parameter(FirebaseAnalytics.ParameterPrice, price),
				new Parameter(FirebaseAnalytics.ParameterCurrency, currency)
			);
		}

		public static void SubscriptionOpen() {
			if(!CoreManager.IsDevice) return;
			string evt = "fb_mobile_initiated_checkout_sub";
			FirebaseAnalytics.LogEvent(evt);
			Dictionary<string, object> data = new Dictionary<string, object>() {
			};
			Send(evt, data);
		}

		public static void NoAdsOpen() {
			if(!CoreManager.IsDevice) return;
			string evt = "fb_mobile_initiated_checkout";
			FirebaseAnalytics.LogEvent(evt);
			Dictionary<string, object> data = new Dictionary<string, object>() {
			};
			Send(evt, data);
		}

		public static void RateUs() {
			if(!CoreManager.IsDevice) return;
			string evt = "dialog_mobile_rate";
			FirebaseAnalytics.LogEvent(evt);
			Dictionary<string, object> data = new Dictionary<string, object>() {
			};
			Send(evt, data);
		}

		public static void Complete(int sx, int sy) {
			if(!CoreManager.IsDevice) return;
			string evt = "dialog_pattern_complete";
			// The sx and sy values go both into Firebase parameters and into Send's dictionary, so
			// all three services get the same keys.
			FirebaseAnalytics.LogEvent(evt, new Parameter("sx", sx), new Parameter("sy", sy));
			Dictionary<string, object> data = new Dictionary<string, object>() {
				{"sx", sx},
				{"sy", sy},
			};
			Send(evt, data);
		}

		public static void Scene(string tag) {
			if(!CoreManager.IsDevice) return;
			string evt = "scene";
			FirebaseAnalytics.LogEvent(evt, new Parameter("id", tag));
			Dictionary<string, object> data = new Dictionary<string, object>() {
				{ "id", tag},
			};
			Send(evt, data);
		}

		public static void InApp() {
		}

	}
}
