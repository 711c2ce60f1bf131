/*
 * Settings window that routes each button to a purchase, a restore, rating, a feedback mail, legal
 * links or a native privacy popup, logging most taps to analytics. Listeners are wired once in
 * Start. The data deletion option is a chain of native popups, AskDelete then AskWrite, which ends
 * in a message rather than any deletion in this code.
 */
using cymerel.ui;
using PaperPlaneTools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace cymerel.ui
{
    [Prefab("SettingsUI")]
    public class SettingsUI : Singleton<SettingsUI>
    {
        [SerializeField] private Button btnRemoveAds;
        [SerializeField] private Button btnUnlimited;
        [SerializeField] private Button btnRate;
        [SerializeField] private Button btnFeedback;
        [SerializeField] private Button btnDetails;
        [SerializeField] private Button btnPrivacy;
        [SerializeField] private Button btnTos;
        [SerializeField] private Button btnRestore;
        [SerializeField] private Button btnPrivacySettings;
        [SerializeField] private Button btnBack;
        [SerializeField] private GameObject details;

        private void Start()
        {
            BlackScreenHolder.Instance.Up(gameObject, true);

            btnBack.onClick.AddListener(() =>
            {
                // Back closes the details panel first if it is showing; only a second tap destroys
                // the window.
                if (details.activeSelf)
                {
                    details.SetActive(false);
                }
                else
                {
                    Destroy(gameObject);
                }
            });

            btnDetails.onClick.AddListener(() =>
            {
                details.SetActive(true);
                AnalyticsController.Scene("subscription_details");
            });

            btnRemoveAds.onClick.AddListener(() =>
            {
                AnalyticsController.NoAdsOpen();
                // Unlike the purchases in ShopUI, the window stays open after this call.
                SubscriptionController.Instance.Buy("deactivate_ads");
            });

            btnRate.onClick.AddListener(() =>
            {
                RateBox.Instance.Show(true);
                AnalyticsController.RateUs();
                AnalyticsController.Scene("rate");
            });

            btnFeedback.onClick.AddListener(() =>
            {
                AnalyticsController.Scene("feedback");

                var emailAddress = "support@pixelapp.example";
                // The subject carries AdsManager.idfa and is escaped with the project helper so it
                // stays valid inside the mailto query string.
                var subject = "support id:" + AdsManager.idfa;

                Application.OpenURL("mailto:" + emailAddress + "?subject=" + Utility.Utility.MyEscapeURL(subject));
            });

            btnUnlimited.onClick.AddListener(() =>
            {
                // Opens the shop window on top of settings; settings itself is not closed.
                ShopUI.Activate();
            });

            btnPrivacy.onClick.AddListener(() =>
            {
                Application.OpenURL("http://pixelapp.example/privacy-policy/");
                AnalyticsController.Scene("privacy_policy");
            });

            btnTos.onClick.AddListener(() =>
            {
                Application.OpenURL("http://pixelapp.example/terms-of-service/");
                AnalyticsController.Scene("tos");
            });

            btnRestore.onClick.AddListener(() =>
            {
                // Restore here keeps settings open, while the restore in ShopUI closes its window.
                SubscriptionController.Instance.RestorePurchases();
                AnalyticsController.Scene("restore");
            });

            btnPrivacySettings.onClick.AddListener(() =>
            {
                AnalyticsController.Scene("privacy_settings");
                // The popup has an empty message and three actions; its dismiss listener only
                // logs.
                MNPopup nativePopup = new MNPopup("Privacy Settings", string.Empty);

                MNPopup.MNPopupAction tos = () =>
                {
                    Application.OpenURL("http://apppublisher.example/terms-of-service");
                };
                nativePopup.AddAction("Terms of Use", tos);

                MNPopup.MNPopupAction privacy = () =>
                {
                    Application.OpenURL("http://apppublisher.example/privacy-policy");
                };
                nativePopup.AddAction("Privacy policy", privacy);

                // Choosing delete opens a second confirmation popup instead of acting at once.
                MNPopup.MNPopupAction delete = AskDelete;
                nativePopup.AddAction("Delete my data", delete);

                MNPopup.MNPopupAction dismissListener = () =>
                {
                    Debug.Log("dismiss listener");
                };
                nativePopup.AddDismissListener(dismissListener);

                nativePopup.Show();
            });
        }

        private void AskDelete()
        {
            // Confirming leads to AskWrite; Cancel has an empty action, so it has no effect of its
            // own.
            MNPopup popup = new MNPopup("Warning", "Are you sure that you want delete all your data and info about purchases from the game?");

            MNPopup.MNPopupAction yes = AskWrite;
            popup.AddAction("Yes, i am sure", yes);

            MNPopup.MNPopupAction cancel = () =>
            {
            };
            popup.AddAction("Cancel", cancel);

            MNPopup.MNPopupAction dismissListener = () =>
            {
                Debug.Log("dismiss listener");
            };
            popup.AddDismissListener(dismissListener);

            popup.Show();
        }

        private void AskWrite()
        {
            // The flow ends here: this popup only tells the user how to request deletion, and its
            // single button does nothing further.
            MNPopup popup = new MNPopup("Information", "Please send your request for personal data deletion at info@apppublisher.example with subject Data Deletion Request");

            MNPopup.MNPopupAction cancel = () =>
            {
            };
            popup.AddAction("Ok", cancel);
            popup.Show();
        }
    }
}
