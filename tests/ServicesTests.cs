/*
 * Covers ads, consent, analytics, push messages and purchases. Tests steer the SDK classes through
 * static fields such as Fyber.requests, Fyber.noFill, OpenIAB.grantPurchases and
 * Application.openedUrls, and read FirebaseAnalytics.logged through Logged. Serve is a loopback
 * HTTP proxy that the own-ads test routes the game's requests through, so the ad list and images
 * come from in-memory bytes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Firebase.Analytics;
using Firebase.Messaging;
using FyberPlugin;
using OnePF;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ServicesTests
{
    /// <summary>
    /// Evaluated on each access, so it follows the instance of the current start.
    /// </summary>
    static AdsController Ads => AdsController.Instance;
    /// <summary>
    /// Counts exact matches, so a line logged twice gives 2.
    /// </summary>
    static int Logged(string line) => FirebaseAnalytics.logged.Count(l => l == line);

    [Fact]
    public void AnInterstitialIsRequestedAtMaxPlaysLessOneAndShownAtMaxPlays()
    {
        Play.Start();
        // One below MAX_PLAYS only requests the interstitial.
        AdsController.retries = AdsController.MAX_PLAYS - 1;
        Ads.checkAd();
        Assert.Contains(AdFormat.INTERSTITIAL, Fyber.requests);
        Assert.Equal(0, Logged("ADS Action=Interstitial SHOWN"));

        AdsController.retries = AdsController.MAX_PLAYS;
        AdsController.levels = 1;
        Ads.checkAd();
        Assert.Equal(1, Logged("ADS Action=Interstitial SHOWN"));
        // Showing resets both counters and drops the ad object.
        Assert.Equal(0, AdsController.retries + AdsController.levels);
        Assert.Null(Ads.interstitialAd);
    }

    [Fact]
    public void TheBannerShowsInSceneOneHidesElsewhereAndGoesWithPause()
    {
        Play.Start(null, () => SceneManager.active = 1);
        BannerAd first = Ads.bannerAd;
        Assert.True(first.visible);

        Play.Find("BannerController").SendMessage("OnApplicationPause", true);
        // Pausing destroys the banner and clears the reference; resuming creates a new visible
        // one.
        Assert.True(first.destroyed);
        Assert.Null(Ads.bannerAd);
        Play.Find("BannerController").SendMessage("OnApplicationPause", false);
        Assert.True(Ads.bannerAd.visible);

        Play.Start();
        // In the level scene the banner exists but is hidden.
        Assert.False(Ads.bannerAd.visible);
    }

    [Fact]
    public void AWatchedVideoSkipsTheLevelAndNoFillShowsTheError()
    {
        Play.Start(null, () => PlayerPrefs.SetInt("LevelsOpen", 1));
        SkipPanel skip = Play.Get<SkipPanel>("SkipButton");
        Assert.True(skip.gameObject.activeSelf);
        skip.OpenPanel();
        skip.ShowVideo();
        // A watched video opens one more level and loads build index 3.
        Assert.Equal(2, PlayerPrefs.GetInt("LevelsOpen"));
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);

        Fyber.noFill = true;
        skip.ShowVideo();
        // With no fill the loading panel closes and the error panel shows; closing hides both and
        // opens no level.
        Assert.False(skip.loadingPanel.activeSelf);
        Assert.True(skip.errorPanel.activeSelf);
        skip.ClosePanel();
        Assert.False(skip.panel.activeSelf || skip.errorPanel.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("LevelsOpen"));

        Fyber.requestFails = true;
        skip.ShowVideo();
        Assert.True(skip.errorPanel.activeSelf);
    }

    [Fact]
    public void TheSkipButtonHidesOnOpenLevelsAndInMultiplayer()
    {
        Play.Start(null, () => PlayerPrefs.SetInt("LevelsOpen", 2));
        // With two levels open the button is hidden, as it also is in multiplayer.
        Assert.False(Play.Find("SkipButton").activeSelf);
        Play.Start(null, () => MultiplayerManager.isSinglePlayer = false);
        Assert.False(Play.Find("SkipButton").activeSelf);
    }

    [Fact]
    public void TheMultiplayerInterstitialReturnsToGameModes()
    {
        Play.Start(null, () => MultiplayerManager.isSinglePlayer = false);
        int gameModes = SceneManager.scenes.IndexOf("Scenes/GameModes");
        Ads.RequestInterstitialMultiplayer();
        Ads.ShowInterstitialMultiplayer();
        Assert.Equal(1, Logged("ADS Action=Interstitial SHOWN"));
        // Showing returns to GameModes, found by its index in the scene list.
        Assert.Equal(gameModes, SceneManager.GetActiveScene().buildIndex);

        SceneManager.active = LevelScene.Index;
        // With no new request nothing more is logged, yet the scene still goes to GameModes.
        Ads.ShowInterstitialMultiplayer();
        Assert.Equal(1, Logged("ADS Action=Interstitial SHOWN"));
        Assert.Equal(gameModes, SceneManager.GetActiveScene().buildIndex);
    }

    // A loopback HTTP proxy of the test's own: answers each GET by its path, 404 otherwise.
    static int Serve(Dictionary<string, byte[]> files)
    {
        // Port 0 lets the system pick a free port, read back at the end.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // A background thread does not keep the test run alive; it serves one connection at a
        // time, forever.
        new Thread(() =>
        {
            while (true)
            {
                using TcpClient client = listener.AcceptTcpClient();
                NetworkStream stream = client.GetStream();
                var request = new StringBuilder();
                while (!request.ToString().Contains("\r\n\r\n")) request.Append((char)stream.ReadByte());
                // Through a proxy the request line carries the absolute URL, so only its path is
                // matched.
                string path = new System.Uri(request.ToString().Split(' ')[1]).AbsolutePath;
                byte[] body = files.TryGetValue(path, out byte[] b) ? b : new byte[0];
                // A missing path gets 404 with an empty body; Connection: close and disposing the
                // client end each reply.
                byte[] head = Encoding.ASCII.GetBytes($"HTTP/1.1 {(b == null ? "404 Not Found" : "200 OK")}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
                stream.Write(head.Concat(body).ToArray());
            }
        }) { IsBackground = true }.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    [Fact]
    public void OwnAdsAreFetchedCachedShownInTurnAndOpenTheirLinks()
    {
        string list = "{\"version\":7,\"images\":[\"http://ads.example/a.jpg\",\"http://ads.example/b.jpg\"],"
            + "\"urls\":[{\"urls\":[\"a0\",\"a1\",\"a2\"]},{\"urls\":[\"b0\",\"b1\",\"b2\"]}]}";
        int port = Serve(new Dictionary<string, byte[]>
        {
            ["/mobile-apps/getAds3.php"] = Encoding.UTF8.GetBytes(list),
            ["/a.jpg"] = new byte[] { 1, 2, 3 },
            ["/b.jpg"] = new byte[] { 4, 5 },
        });
        Play.Start(null, () => System.Net.Http.HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port));
        // Ten steps let the list and both images download.
        Engine.Step(10);
        RawImage image = Play.Get<RawImage>("OwnAd");

        Assert.True(Ads.getNextAd(image));
        Assert.True(image.enabled);
        Assert.Equal(new byte[] { 1, 2, 3 }, ((Texture2D)image.texture).bytes);
        Ads.getNextAd(image);
        Assert.Equal(new byte[] { 4, 5 }, ((Texture2D)image.texture).bytes);
        Ads.OpenPlayStore(1);
        // After two calls the second ad is showing, so link 1 of its list is b1.
        Assert.Equal("b1", Application.openedUrls.Last());

        Play.Start();
        Engine.Step(10);
        // A fresh start on the default proxy has no ad to show and opens no link.
        Assert.False(Ads.getNextAd(image));
        Ads.OpenPlayStore(0);
        Assert.Empty(Application.openedUrls);
    }

    [Fact]
    public void AnEuUserWithoutConsentGetsTheDialogOnceAndStoredConsentGoesToTheAdSdk()
    {
        Play.Start(null, () => PlayerPrefs.SetInt("UserInEU", 1));
        // Loading build index 0 brings up the dialog once, under Canvas.
        SceneManager.LoadScene(0);
        Engine.Step();
        Assert.Single(GameObject.FindGameObjectsWithTag("Consent"));
        Assert.Equal("Canvas", GameObject.FindGameObjectWithTag("Consent").transform.parent.gameObject.name);
        Assert.Equal(1, Logged("Consent_Dialog_Shown"));
        Assert.Equal(0, Logged("Unable_to_get_consent_info"));
        Assert.False(User.consent);

        // A stored -1 means refused: no consent and no dialog.
        Play.Start(null, () => PlayerPrefs.SetInt("UserConsent", -1));
        Assert.False(User.consent);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Consent"));

        Play.Start(null, () => PlayerPrefs.SetInt("UserConsent", 1));
        Assert.True(User.consent);

        // Unknown whether the user is in the EU: no consent until it is answered.
        Play.Start();
        Assert.False(User.consent);
        Assert.Equal(1, Logged("Unable_to_get_consent_info"));
    }

    [Fact]
    public void AnOpenedPushMessageOpensItsUrl()
    {
        Play.Start();
        var closed = new FirebaseMessage { NotificationOpened = false };
        closed.Data["url"] = "https://example.org/closed";
        FirebaseMessaging.Receive(closed);
        // A message not opened from its notification opens nothing.
        Assert.Empty(Application.openedUrls);

        var opened = new FirebaseMessage { NotificationOpened = true };
        opened.Data["url"] = "https://example.org/news";
        FirebaseMessaging.Receive(opened);
        Assert.Equal(new[] { "https://example.org/news" }, Application.openedUrls);
    }

    [Fact]
    public void TheScreenIsLoggedAtStartAndOnLaterLoadsButNotOnTheMenu()
    {
        Play.Start();
        Assert.Equal(1, Logged("Screen Name=Level1"));
        SceneManager.LoadScene(3);
        // Build index 3 logs Level2; the menu at index 0 is not logged.
        Assert.Equal(1, Logged("Screen Name=Level2"));
        SceneManager.LoadScene(0);
        Assert.Equal(0, Logged("Screen Name=Menu"));
    }

    [Fact]
    public void AnUnpaidPurchaseFailsAndAGrantedOneUnlocksEverything()
    {
        Play.Start();
        Assert.Equal("NOT_SET", SecurePlayerPrefs.GetString("SETTINGS", ""));
        Assert.Equal("NOT_SET", SecurePlayerPrefs.GetString("REFERRER", ""));
        Assert.True(Play.Find("NoAdsButton").activeSelf);
        Play.Get<ShopButton>("ShopButton").PurchasePremium();
        Engine.Step();
        // Without grantPurchases the purchase is cancelled and nothing unlocks.
        Assert.Equal(1, Logged("Shop Action=Premium purchase canceled"));
        Assert.True(AdsController.adsEnabled);
        Assert.Equal(0, PlayerPrefs.GetInt("LevelsOpen"));

        // A success event with another payload changes nothing and stays in the level.
        ShopManager.Instance.OnPurchaseSucceededEvent(new Purchase { Sku = "sku_premium", DeveloperPayload = "other", PurchaseState = 0 });
        Assert.True(AdsController.adsEnabled);
        Assert.Equal(LevelScene.Index, SceneManager.GetActiveScene().buildIndex);

        OpenIAB.grantPurchases = true;
        Play.Get<ShopButton>("ShopButton").PurchasePremium();
        Engine.Step();
        // A granted purchase turns ads off, opens all levels, stores the settings flag and loads
        // build index 0.
        Assert.False(AdsController.adsEnabled);
        Assert.Equal(Manager.NUM_LEVELS, PlayerPrefs.GetInt("LevelsOpen"));
        Assert.Equal("NO_ADS_ALL_LEVELS_UNLOCKED", SecurePlayerPrefs.GetString("SETTINGS", ""));
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void AnInventoryHoldingPremiumRestoresItOnStart()
    {
        Play.Start(null, () =>
        {
            OpenIAB.grantPurchases = true;
            // Bought before the scene's first steps, the premium item is restored on start-up in
            // the same way, and the no-ads button is hidden as well.
            OpenIAB.purchaseProduct("sku_premium", "earlier");
        });
        Engine.Step();
        Assert.False(AdsController.adsEnabled);
        Assert.False(Play.Find("NoAdsButton").activeSelf);
        Assert.Equal(Manager.NUM_LEVELS, PlayerPrefs.GetInt("LevelsOpen"));
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }
}
