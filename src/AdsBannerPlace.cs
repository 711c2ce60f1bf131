/*
 * Shows the bottom banner two seconds after start when ads are enabled, else deactivates the
 * object; hides it while the shop is open, reshows it afterwards, and destroys itself when ads get
 * disabled.
 */
using UnityEngine;

namespace cymerel {
	public class AdsBannerPlace : MonoBehaviour {
		void Start() {
			if (AdsManager.EnableAds) {
				Invoke("ShowBanner",2f);
				return;
			}
			Debug.Log("AdsBannerPlace disable");
			gameObject.SetActive(false);
		}
		void ShowBanner() {
			if (!AdsManager.EnableAds) return;
			// Removing first keeps each handler subscribed once, since this runs again after every
			// shop close.
			ShopUI.OnActivated -= ShopUiOnOnActivated;
			AdsManager.Instance.OnAdsDisable -= InstanceOnOnAdsDisable;
			Debug.Log("AdsBannerPlace enable");
			AdsManager.ShowBanner();
			AdsManager.Instance.OnAdsDisable += InstanceOnOnAdsDisable;
			ShopUI.OnActivated += ShopUiOnOnActivated;
		}
		void OnDestroy() {
			ShopUI.OnActivated -= ShopUiOnOnActivated;
			AdsManager.Instance.OnAdsDisable -= InstanceOnOnAdsDisable;
		}

		void ShopUiOnOnActivated(bool enable) {
			if (enable) AdsManager.HideBanner();
			else {
				if (AdsManager.EnableAds) {
					Invoke("ShowBanner",2f);
				}
			}
		}

		void InstanceOnOnAdsDisable() {
			AdsManager.HideBanner();
			Destroy(gameObject);
		}
	}
}
