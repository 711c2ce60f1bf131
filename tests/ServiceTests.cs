/*
 * Scene-level tests for the ad, store, settings, analytics and Facebook services, driven through
 * the GameTest helpers. Start launches the game, Run feeds script steps such as clicks, waits and
 * popup answers, and Printed and Shown are used to read what each service logged and which objects
 * are on screen. The tests assert on the service log lines, so a changed message text breaks them.
 */
using Billing;
using cymerel;
using UnityEngine;
using Xunit;

public class ServiceTests : GameTest
{
    [Fact]
    public void BannerComesAfterTwoSecondsHidesForTheShopAndInterstitialsWaitTwentyMinutes()
    {
        Start(device: true);
        Printed();
        // After 0.8 seconds no banner has appeared, but after a further 0.3 it has.
        Run("wait 0.8");
        Assert.DoesNotContain("[Ads] banner shown", Printed());
        Run("wait 0.3");
        Assert.Contains("[Ads] banner shown", Printed());
        // Opening the shop hides the banner; closing it and waiting 2.1 seconds brings it back.
        Run("click btnShop");
        Assert.Contains("[Ads] banner hidden", Printed());
        Run("click btnClose", "wait 2.1");
        Assert.Contains("[Ads] banner shown", Printed());

        Open(0);
        Run("wait 1");
        Assert.Contains("[Ads] interstitial shown", Printed());
        // Showing the interstitial stores its time in the inventory, here within five seconds of
        // now.
        Assert.InRange(CoreManager.Timestamp - PlayerInfo.Inventory.Get("interstitial_timestamp"), 0, 5);
        // A fresh start inside that stored window opens the same picture without a second
        // interstitial.
        Start(device: true);
        Open(0);
        Run("wait 1");
        Assert.DoesNotContain("[Ads] interstitial shown", Printed());
    }

    [Fact]
    public void UnpaidStoreLeavesTheShopAndSettingsAsTheyWere()
    {
        // The shop is left open at start, and no paid answer is set, so every purchase fails.
        Start(closeShop: false);
        Run("click btn1");
        Assert.Contains("[Store] purchase 1_week: not paid", Printed());
        // After the failed purchase the shop is no longer on screen.
        Assert.False(Shown("ShopUI(Clone)"));
        Run("click btnShop", "click btnRestore");
        Assert.Contains("[Store] restore: 0 owned", Printed());
        // Remove-ads and restore from settings must also fail without changing the subscription or
        // ads flags.
        Run("click btnSettings", "click btnRemoveAds", "click btnRestore");
        var printed = Printed();
        Assert.Contains("[Store] purchase deactivate_ads: not paid", printed);
        Assert.Contains("[Store] restore: 0 owned", printed);
        Assert.False(SubscriptionController.HasSubscription);
        Assert.True(AdsManager.EnableAds);
        Assert.True(Shown("SettingsUI(Clone)"));
    }

    [Fact]
    public void PaidSubscriptionUnlocksPicturesAndPaidRemoveAdsDestroysTheBanner()
    {
        Start();
        // Once set, any purchase succeeds with this receipt, whose price and currency reach the
        // Facebook log.
        Store.PaidAnswer = new Receipt { Price = 4.99f, Currency = "USD" };
        Assert.True(Shown("dollar"));
        Run("click btnShop", "click btn2");
        Assert.True(SubscriptionController.HasSubscription);
        // The "dollar" markers go away once the subscription is held.
        Assert.False(Shown("dollar"));
        Assert.Contains("[Facebook] purchase 4.99 USD", Printed());

        // The two-second wait lets the banner appear before remove-ads destroys it.
        Run("wait 2", "click btnSettings", "click btnRemoveAds", "wait 0.1");
        Assert.False(AdsManager.EnableAds);
        Assert.False(Shown("banner"));
        // Opening picture 2 afterwards still shows no banner in the stitching scene.
        Run("click btnBack", "click image 2", "wait 0.2");
        Assert.True(Shown("Field"));
        Assert.False(Shown("banner"));
    }

    [Fact]
    public void SettingsButtonsOpenTheirPagesMailAndPrivacyDeleteSteps()
    {
        Start(device: true);
        Run("click btnSettings", "click btnDetails");
        Assert.True(Shown("details"));
        Run("click btnBack");
        Assert.False(Shown("details"));
        Assert.True(Shown("SettingsUI(Clone)"));

        // Each external target is logged as an "open" line rather than leaving the app.
        Run("click btnFeedback", "click btnRate", "click btnTos", "click btnPrivacy");
        var printed = Printed();
        // The mail subject carries the support id, URL-encoded.
        Assert.Contains("open mailto:support@pixelapp.example?subject=support%20id%3A00000000-0000-0000-0000-000000000000", printed);
        Assert.Contains("[RateBox]", printed);
        Assert.Contains("open http://pixelapp.example/terms-of-service/", printed);
        Assert.Contains("open http://pixelapp.example/privacy-policy/", printed);

        // Deleting data takes two popup confirmations and ends in an information popup.
        Run("click btnPrivacySettings", "popup Delete my data", "popup Yes, i am sure");
        Assert.Contains("[Popup] Information: Please send your request for personal data deletion", Printed());
        Run("popup Ok");
        // Answering Ok leaves no popup open.
        Assert.Empty(MNPopup.Open);

        Run("click btnUnlimited");
        Assert.True(Shown("ShopUI(Clone)"));
        // The first close only leaves the conditions page, so the shop stays.
        Run("click btnConditions", "click btnClose");
        Assert.True(Shown("ShopUI(Clone)"));
        // The second close shuts the shop, and back then shuts settings.
        Run("click btnClose", "click btnBack", "wait 0.1");
        Assert.False(Shown("ShopUI(Clone)"));
        Assert.False(Shown("SettingsUI(Clone)"));
    }

    [Fact]
    public void AnalyticsRunOnlyOnDeviceAndUnityAndFacebookOnlyInRelease()
    {
        Start();
        Run("click btnImport");
        // Without the device flag, no Firebase lines are logged.
        Assert.DoesNotContain("[Firebase]", Printed());

        Start(device: true);
        Run("click btnImport");
        var printed = Printed();
        Assert.Contains("[Firebase] scene id=create", printed);
        // Unity Analytics stays silent while the build counts as a debug build.
        Assert.DoesNotContain("[Unity Analytics]", printed);

        // Turning the debug flag off makes the next scene change log to Unity Analytics and
        // Facebook too.
        UnityEngine.Debug.isDebugBuild = false;
        Run("click btnAlbum");
        printed = Printed();
        Assert.Contains("[Unity Analytics] scene id=my_works", printed);
        Assert.Contains("[Facebook] scene id=my_works", printed);
    }

    [Fact]
    public void FacebookButtonHidesOnceConnected()
    {
        Start();
        Assert.True(Shown("btnFacebook"));
        var button = GameObject.Find("btnFacebook");
        // The button is switched off for a 0.1 second wait and back on before it is clicked.
        button.SetActive(false);
        Run("wait 0.1");
        button.SetActive(true);
        Run("click btnFacebook");
        Assert.False(Shown("btnFacebook"));
        // After login the button is hidden and the manager reports a logged-in user.
        Assert.True(FacebookManager.IsLoggedIn);
    }
}
