/*
 * Shop window that starts a subscription purchase or a restore when a button is tapped. On Start
 * it hands itself to BlackScreenHolder, logs the open to analytics, then wires every button. Each
 * purchase and restore handler closes the window right after its call, while the legal buttons
 * only open links or the conditions overlay.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace cymerel
{
    using ui;

    [Prefab("ShopUI")]
    public class ShopUI : Singleton<ShopUI>
    {
        [SerializeField] private Button btn1;
        [SerializeField] private Button btn2;
        [SerializeField] private Button btn3;
        [SerializeField] private Button btnClose;
        [SerializeField] private Button btnTos;
        [SerializeField] private Button btnPrivacy;
        [SerializeField] private Button btnConditions;
        [SerializeField] private GameObject conditionsScreen;
        [SerializeField] private Button btnRestore;

        private void Start()
        {
            BlackScreenHolder.Instance.Up(gameObject, true);

            AnalyticsController.SubscriptionOpen();
            AnalyticsController.InApp();

            btn1.onClick.AddListener(() =>
            { 
                // The string is the product id handed to SubscriptionController; the three
                // purchase buttons differ only in this id.
                SubscriptionController.Instance.Buy("1_week");
                CloseWindowAndDestroy();
            });

            btn2.onClick.AddListener(() => {
                SubscriptionController.Instance.Buy("1_month");
                CloseWindowAndDestroy();
            });

            btn3.onClick.AddListener(() =>
            {
                SubscriptionController.Instance.Buy("1_year");
                CloseWindowAndDestroy();
            });

            btnRestore.onClick.AddListener(() =>
            {
                SubscriptionController.Instance.RestorePurchases();
                CloseWindowAndDestroy();
            });

            btnClose.onClick.AddListener(() =>
            {
                // Close works in two steps: with the conditions overlay open it only hides the
                // overlay so the shop stays, and a second tap destroys the window.
                if (conditionsScreen.activeSelf)
                {
                    conditionsScreen.SetActive(false);
                }
                else
                {
                    Destroy(gameObject);
                }
            });

            btnConditions.onClick.AddListener(() =>
            {
                conditionsScreen.SetActive(true);
            });

            // Links open through Application.OpenURL and leave the shop open.
            btnTos.onClick.AddListener(() => {
                Application.OpenURL("http://apppublisher.example/terms-of-service/");
            });

            btnPrivacy.onClick.AddListener(() => {
                Application.OpenURL("http://apppublisher.example/privacy-policy/");
            });
        }
    }
}
