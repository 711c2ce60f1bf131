/*
 * Starts store purchases and restores and acts on each paid answer. Buy and RestorePurchases both
 * pass OnPurchased as the callback. It skips a null receipt and reports the price to analytics. It
 * then turns ads off for "deactivate_ads", or, for the week, month and year products, sets the
 * static HasSubscription flag and raises OnActivateSubscription.
 */
using Billing;

namespace cymerel {
	public class SubscriptionProduct {
		public string id;
		public float price;
		public string currency;
	}

	/// <summary>
	/// Buys and restores products through the store: "deactivate_ads" switches ads off, the week,
	/// month and year products activate the subscription.
	/// </summary>
	public class SubscriptionController : Singleton<SubscriptionController> {
		public delegate void OnActivateSubscriptionDelegate(SubscriptionProduct product);

		public static bool HasSubscription { get; private set; }

		public event OnActivateSubscriptionDelegate OnActivateSubscription;

		public void Buy(string productId) {
			Store.Purchase(productId, OnPurchased);
		}

		public void RestorePurchases() {
			Store.Restore(OnPurchased);
		}

		private void OnPurchased(string productId, Receipt receipt) {
			if (receipt == null) {
				Dlog("Not paid: " + productId);
				return;
			}
			var product = new SubscriptionProduct { id = productId, price = receipt.Price, currency = receipt.Currency };
			AnalyticsController.Purchase(product.price, product.currency);
			// Any other product id is still reported to analytics above but changes nothing.
			switch (product.id) {
				case "deactivate_ads":
					AdsManager.EnableAds = false;
					break;
				case "1_week":
				case "1_month":
				case "1_year":
					HasSubscription = true;
					if (OnActivateSubscription != null) OnActivateSubscription(product);
					break;
			}
		}
	}
}
