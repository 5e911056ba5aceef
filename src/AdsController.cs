/*
 * Keeps one persistent ad manager alive across scenes and handles three jobs. It settles GDPR
 * consent from saved PlayerPrefs codes, asking a remote consent-config endpoint when the region is
 * unknown. It starts the Fyber SDK and routes its callbacks for banners, interstitials and
 * rewarded videos. It also keeps a cache of house ads: requestAdsList fetches the list at most
 * about once a day or when ADS_VERSION changes, writes each image to the temporary cache folder
 * and stores its click URLs and the ad count in PlayerPrefs, and getNextAd and OpenPlayStore read
 * them back.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using FyberPlugin;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Text.RegularExpressions;

using Firebase.Analytics;
using Firebase.Messaging;

public class AdsController : MonoBehaviour
{
    /// <summary>
    /// Passed to Fyber.With in Start, together with securityToken, to start the SDK.
    /// </summary>
    public string appId;
    public string securityToken;

    /// <summary>
    /// Shape of the house-ads JSON: images[i] is downloaded as ad i, and urls[i] holds that ad's
    /// click links. The version is compared with LAST_ADS_VERSION to decide whether to download
    /// again.
    /// </summary>
    [System.Serializable]
    public class OwnAdsRepository
    {
        public int version;
        public string[] images;
        public ImagesCollection[] urls;
    }

    [System.Serializable]
    public class ImagesCollection
    {
        public string[] urls;
    }

    /// <summary>
    /// Shape of the remote consent-config reply; only this flag is read.
    /// </summary>
    [System.Serializable]
    public class ConsentRequired
    {
        public bool is_request_in_eea_or_unknown;
    }

    /// <summary>
    /// Initial texture size for cached ads; LoadImage in getImage resizes the texture to the stored
    /// image anyway.
    /// </summary>
    private static int adWidth = 1055;
    private static int adHeight = 198;
    /// <summary>
    /// Play counters that checkAd compares with MAX_PLAYS to decide when to preload and when to
    /// show an interstitial.
    /// </summary>
    public static int retries = 0;
    public static int levels = 0;
    public static int MAX_PLAYS = 3;
    public static bool adsEnabled = true;
    /// <summary>
    /// Stored as "ADS_VERSION" after a successful fetch; when the saved value differs, Start
    /// fetches again even within 24 hours.
    /// </summary>
    private static int ADS_VERSION = 3;

    private static string ADS_URL = "http://ads.example/mobile-apps/getAds3.php";

    /// <summary>
    /// Index of the house ad now shown; -1 means none is valid, which OpenPlayStore treats as
    /// nothing to open.
    /// </summary>
    private int currentAd = -1;

    private static AdsController _instance;
    public static AdsController Instance { get { return _instance; } }

    public Ad interstitialAd;
    public BannerAd bannerAd;

    /// <summary>
    /// Set while a Fyber request is pending; cleared by the availability and failure callbacks, so
    /// requests don't overlap.
    /// </summary>
    private bool requestingInterstitial = false;
    private bool requestingRewardedAd = false;

    public delegate void OnVideoFailed();
    /// <summary>
    /// Caller's rewarded-video failure handler; each failure path calls it once and then clears it.
    /// </summary>
    private OnVideoFailed CallBackFunction;

    public OwnAdsRepository adsRepository;
    /// <summary>
    /// Guards against starting requestAdsList twice; set before each start and reset at the end of
    /// the coroutine.
    /// </summary>
    private bool isRequestingOwnAds = false;

    public GameObject consentDialog;

    #region Awake
    void Awake()
    {
        // The first instance wins; any later copy, for example one in a reloaded scene, destroys
        // its whole GameObject.
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
        }
    }
    #endregion

    IEnumerator TestFyber()
    {
        yield return new WaitForSeconds(15f);
        IntegrationAnalyzer.ShowTestSuite();
    }

    /// <summary>
    /// Runs the same consent check as Start each time scene 0 is loaded again.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (level == 0)
        {
            // UserConsent 0 means undecided, -1 means declined, and any other value means granted.
            // UserInEU 1 means a known EU user, 0 means unknown.
            int userconsent = PlayerPrefs.GetInt("UserConsent", 0);
            int usereu = PlayerPrefs.GetInt("UserInEU", 0);

            FirebaseAnalytics.SetUserProperty("eu_user", usereu.ToString());

            if (userconsent == 0)
            {
                if (usereu == 1)
                {
                    ShowUserConsentDialog();
                }
                else if (usereu == 0)
                {
                    // The coroutine runs until its web request and then yields, so the
                    // SetGdprConsent(false) below runs first. A reply from outside the EEA later
                    // turns consent on.
                    StartCoroutine(ShowConsentDialogIfNeeded());
                }

                User.SetGdprConsent(false);
            }
            else if (userconsent == -1)
            {
                User.SetGdprConsent(false);
            }
            else
            {
                User.SetGdprConsent(true);
            }
        }
    }

    /// <summary>
    /// Asks the remote config whether the request comes from the EEA or an unknown region. If so it
    /// shows the dialog; otherwise it grants consent. It doesn't write UserInEU, so the check
    /// repeats on later loads until UserConsent changes.
    /// </summary>
    IEnumerator ShowConsentDialogIfNeeded()
    {
        WWW request = new WWW("https://adservice.google.com/getconfig/pubvendors");
        yield return request;
        if (string.IsNullOrEmpty(request.error))
        {
            // Escape sequences in the body are unescaped before JsonUtility parses it.
            string json = Regex.Unescape(request.text);
            try
            {
                ConsentRequired responseData = JsonUtility.FromJson<ConsentRequired>(json);
                if (responseData.is_request_in_eea_or_unknown == true)
                {
                    ShowUserConsentDialog();
                    FirebaseAnalytics.SetUserProperty("eu_user", "1");
                }
                else
                {
                    FirebaseAnalytics.SetUserProperty("eu_user", "0");
                    User.SetGdprConsent(true);
                }
            }
            catch
            {
                // A bad body leaves consent at the false already set by the caller.
                Debug.LogError("Unable to parse consent info");
            }
        }
        else
        {
            FirebaseAnalytics.LogEvent("Unable_to_get_consent_info");
        }
    }

    // Use this for initialization
    void Start()
    {
        // The root is kept across scene loads, so the Fyber subscriptions and the cached state
        // survive.
        DontDestroyOnLoad(this.gameObject.transform);

        int userconsent = PlayerPrefs.GetInt("UserConsent", 0);
        int usereu = PlayerPrefs.GetInt("UserInEU", 0);

        FirebaseAnalytics.SetUserProperty("eu_user", usereu.ToString());

        if (userconsent == 0)
        {
            if (usereu == 1)
            {
                ShowUserConsentDialog();
            }
            else if (usereu == 0)
            {
                StartCoroutine(ShowConsentDialogIfNeeded());
            }

            User.SetGdprConsent(false);
        }
        else if (userconsent == -1)
        {
            User.SetGdprConsent(false);
        }
        else
        {
            User.SetGdprConsent(true);
        }

        // When adsEnabled is false, Fyber is never started and no house ads are fetched.
        if (adsEnabled)
        {
            Fyber.With(appId)
                .WithSecurityToken(securityToken)
                .Start();

            long lastUpdateAds = getLastAdsRequest();
            long currentTime = System.DateTime.Now.Ticks;
            // Ticks are turned into milliseconds, then seconds, minutes and hours. A request 30
            // hours ago gives 30, so a new fetch starts. If no request was ever saved, the stored
            // time is 0 and the difference is huge.
            long diff = (currentTime - lastUpdateAds) / System.TimeSpan.TicksPerMillisecond / 1000 / 60 / 60;

            if (diff >= 24 || PlayerPrefs.GetInt("ADS_VERSION", 0) != ADS_VERSION)
            {
                if (!isRequestingOwnAds)
                {
                    isRequestingOwnAds = true;
                    // Started by name, so it could be stopped by name too.
                    StartCoroutine("requestAdsList");
                }
            }
        }

        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
    }

    private void ShowUserConsentDialog()
    {
        // The dialog is added only under an object named "Canvas", and only when no object tagged
        // "Consent" exists yet, so repeated calls don't stack dialogs.
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
        {
            GameObject dialog = GameObject.FindGameObjectWithTag("Consent");
            if (dialog == null)
            {
                Instantiate(consentDialog, canvas.transform);
            }
        }
        // Logs Consent_Dialog_Shown once per install, even if no canvas was found.
        if (PlayerPrefs.GetInt("FirstUserContent", 0) == 0)
        {
            FirebaseAnalytics.LogEvent("Consent_Dialog_Shown");
            PlayerPrefs.SetInt("FirstUserContent", 1);
        }
    }

    /// <summary>
    /// Fetches the house-ads list for the app, in Spanish or English, and downloads images only
    /// when the server version changed. Downloads run one at a time, each saved by saveImage.
    /// </summary>
    public IEnumerator requestAdsList()
    {
        string url = ADS_URL + "?lang=" + (Application.systemLanguage == SystemLanguage.Spanish ? "es" : "en") + "&app=" + Application.identifier;
        url += "&so=android";
        WWW request = new WWW(url);
        yield return request;
        // Any network error leaves adsRepository null and touches neither the cache nor the
        // timestamp.
        if (string.IsNullOrEmpty(request.error))
        {
            // Saved before parsing, so a body that fails to parse still marks this ADS_VERSION as
            // fetched.
            PlayerPrefs.SetInt("ADS_VERSION", ADS_VERSION);
            string json = Regex.Unescape(request.text);
            try
            {
                adsRepository = JsonUtility.FromJson<OwnAdsRepository>(json);
                // The 24-hour timestamp moves only when parsing succeeds.
                setLastAdsRequest();
            }
            catch
            {
                adsRepository = null;
            }

            if (adsRepository != null)
            {
                int version = adsRepository.version;
                int lastVersion = PlayerPrefs.GetInt("LAST_ADS_VERSION", 0);

                // When the version is unchanged, the cached images and URLs are kept and nothing
                // is downloaded.
                if (lastVersion == 0 || lastVersion != version)
                {
                    PlayerPrefs.SetInt("LAST_ADS_VERSION", version);
                    this.clearCachedAds();

                    int numAds = adsRepository.images.Length;
                    // The full count is stored before any image arrives; getNextAd can meet an
                    // index whose file isn't written yet, gets null and returns false.
                    this.setNumAds(numAds);

                    for (int i = 0; i < numAds; i++)
                    {
                        WWW imgRequest = new WWW(adsRepository.images[i]);
                        yield return imgRequest;
                        if (string.IsNullOrEmpty(imgRequest.error))
                        {
                            // Saving runs as its own coroutine, so the next download starts while
                            // this image is written.
                            this.StartCoroutine(this.saveImage(i, imgRequest.texture));
                        }
                        else
                        {
                            // The count is cut to the ads saved so far. With 5 images and a
                            // failure at i = 2, num_ads becomes 2 and only img0 and img1 are used.
                            this.setNumAds(i);
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            adsRepository = null;
        }
        // Reached on every path that finishes the coroutine, so later calls may fetch again.
        isRequestingOwnAds = false;
    }

    /// <summary>
    /// Opens click link i (0 to 2) of the ad now shown. Values outside 0 to 2 index past the
    /// three-slot array from getUrls. Missing keys read as empty strings, so nothing opens.
    /// </summary>
    public void OpenPlayStore(int i)
    {
        string url = string.Empty;
        int numAds = this.getNumAds();
        if (numAds > 0 && currentAd < numAds && currentAd != -1)
        {
            url = getUrls(currentAd).urls[i];
        }
        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }
    }

    /// <summary>
    /// Shows the next cached house ad in the image, in a loop. It returns false when no ad could be
    /// shown. When adsEnabled is false it returns true and leaves the image as it is.
    /// </summary>
    public bool getNextAd(RawImage image)
    {
        bool ret = true;
        if (adsEnabled)
        {
            int numAds = this.getNumAds();
            if (numAds > 0)
            {
                // With 3 ads and currentAd -1, the order is 0, 1, 2, 0 and so on.
                currentAd = (currentAd + 1) % numAds;
                Texture2D imageData = this.getImage(currentAd);
                if (imageData != null)
                {
                    image.texture = imageData;
                    image.enabled = true;
                }
                else
                {
                    // An unreadable file resets the rotation, so the next call starts again at ad
                    // 0.
                    currentAd = -1;
                    ret = false;
                }
            }
            else
            {
                // With an empty cache a fetch starts, but the image is not updated when it ends;
                // the caller has to call again.
                if (!isRequestingOwnAds)
                {
                    isRequestingOwnAds = true;
                    StartCoroutine(requestAdsList());
                }
                ret = false;
            }
        }
        return ret;
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        string url = string.Empty;
        // Acts only when the user opened the notification and its data has a "url" entry.
        if (e.Message.NotificationOpened && e.Message.Data.TryGetValue("url", out url))
        {
            Application.OpenURL(url);
        }
    }

    #region events handlers
    /// <summary>
    /// Paired with OnDisable so a disabled or destroyed controller receives no SDK callbacks.
    /// </summary>
    private void OnEnable()
    {
        FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;
        FyberCallback.AdAvailable += OnAdAvailable;
        FyberCallback.AdNotAvailable += OnAdNotAvailable;
        FyberCallback.RequestFail += OnRequestFail;
        FyberCallback.AdStarted += OnAdStarted;
        FyberCallback.AdFinished += OnAdFinished;
    }

    /// <summary>
    /// Unregisters the events from the SDK broadcaster.
    /// </summary>
    private void OnDisable()
    {
        FyberCallback.NativeError -= OnNativeExceptionReceivedFromSDK;
        FyberCallback.AdAvailable -= OnAdAvailable;
        FyberCallback.AdNotAvailable -= OnAdNotAvailable;
        FyberCallback.RequestFail -= OnRequestFail;
        FyberCallback.AdStarted -= OnAdStarted;
        FyberCallback.AdFinished -= OnAdFinished;
    }

    /// <summary>
    /// Called when an event/exception has occured in the native SDK.
    /// </summary>
    /// <param name="message">The message describing the exception/event that has occured.</param>
    public void OnNativeExceptionReceivedFromSDK(string message)
    {
        Debug.Log("ERROR: " + message);
    }

    /// <summary>
    /// Banner: an existing banner is shown again; otherwise the new one is kept and started.
    /// Interstitials are stored for checkAd or ShowInterstitialMultiplayer. Rewarded videos play at
    /// once, because they are requested only when the player asks to watch.
    /// </summary>
    private void OnAdAvailable(Ad ad)
    {
        if (ad.AdFormat == AdFormat.BANNER)
        {
            if (this.bannerAd != null)
            {
                bannerAd.Show();
            }
            else
            {
                this.bannerAd = ad as BannerAd;
                bannerAd.Start();
            }
        }
        else if (ad.AdFormat == AdFormat.INTERSTITIAL)
        {
            this.interstitialAd = ad;
            this.requestingInterstitial = false;
        }
        else if (ad.AdFormat == AdFormat.REWARDED_VIDEO)
        {
            ad.Start();
            this.requestingRewardedAd = false;
        }
    }

    /// <summary>
    /// Clears the stored ad and the pending flag for the format. For rewarded video it also tells
    /// the caller through the one-shot callback.
    /// </summary>
    private void OnAdNotAvailable(AdFormat adFormat)
    {
        if (adFormat == AdFormat.BANNER)
        {
            this.bannerAd = null;
        }
        else if (adFormat == AdFormat.INTERSTITIAL)
        {
            this.requestingInterstitial = false;
            this.interstitialAd = null;
            FirebaseAnalytics.LogEvent("ADS", "Action", "Interstitial FAILED");
            FirebaseAnalytics.LogEvent("ADS_Interstitial_Not_Available", "Action", "Interstitial FAILED");
        }
        else if (adFormat == AdFormat.REWARDED_VIDEO)
        {
            this.requestingRewardedAd = false;
            FirebaseAnalytics.LogEvent("ADS", "Action", "Rewarded Video FAILED");
            FirebaseAnalytics.LogEvent("ADS_Rewarded_Video_Not_Available", "Action", "Rewarded Video FAILED");
            if (this.CallBackFunction != null)
            {
                this.CallBackFunction();
                this.CallBackFunction = null;
            }
        }
    }

    /// <summary>
    /// The failure doesn't say which format it was. A pending interstitial is assumed first, so if
    /// both are pending only the interstitial flag clears and the rewarded callback does not fire.
    /// </summary>
    private void OnRequestFail(RequestError error)
    {
        // failure
        Debug.Log("OnRequestError: " + error.Description);

        //interstitial
        if (this.requestingInterstitial)
        {
            this.requestingInterstitial = false;
        }
        //rewarded video
        else if (this.requestingRewardedAd)
        {
            this.requestingRewardedAd = false;
            if (this.CallBackFunction != null)
            {
                this.CallBackFunction();
                this.CallBackFunction = null;
            }
        }
        FirebaseAnalytics.LogEvent(
          "ADS",
          new Parameter("Action", "Ad FAILED"),
          new Parameter("Label", error.Description)
        );
    }

    private void OnAdStarted(Ad ad)
    {
        if (ad.AdFormat == AdFormat.BANNER)
        {
            // Banners are kept visible only in the scene at build index 1 and hidden in every
            // other scene.
            if (SceneManager.GetActiveScene().buildIndex != 1)
            {
                BannerAd bannerad = ad as BannerAd;
                bannerad.Hide();
            }
        }
        else if (ad.AdFormat == AdFormat.INTERSTITIAL)
        {
            FirebaseAnalytics.LogEvent("ADS", "Action", "Interstitial SHOWN");
        }
        else if (ad.AdFormat == AdFormat.REWARDED_VIDEO)
        {
            FirebaseAnalytics.LogEvent("ADS", "Action", "Rewarded Video SHOWN");
        }
    }

    /// <summary>
    /// A rewarded video closed after finishing unlocks one more level and loads a scene. An
    /// interstitial ending in multiplayer returns to the game-modes scene.
    /// </summary>
    private void OnAdFinished(AdResult result)
    {
        if (result.AdFormat == AdFormat.REWARDED_VIDEO)
        {
            if (result.Status == AdStatus.OK)
            {
                if (result.Message == "CLOSE_FINISHED")
                {
                    // This local hides the static levels counter; it holds the saved LevelsOpen
                    // before the increment.
                    int levels = PlayerPrefs.GetInt("LevelsOpen", 0);
                    PlayerPrefs.SetString("last_play_timestamp", string.Empty);
                    PlayerPrefs.SetInt("LevelsOpen", levels + 1);
                    FirebaseAnalytics.LogEvent("ADS", "Action", "Rewarded Video COMPLETED");
                    if (SceneManager.GetActiveScene().buildIndex == 1)
                    {
                        SceneManager.LoadScene(1);
                    }
                    else
                    {
                        // With LevelsOpen at 4 it becomes 5 and build index 6 loads.
                        SceneManager.LoadScene(levels + 2);
                    }
                }
            }
        }
        if (result.AdFormat == AdFormat.INTERSTITIAL)
        {
            if (!MultiplayerManager.isSinglePlayer)
            {
                SceneManager.LoadScene("Scenes/GameModes");
            }
        }
    }
    #endregion

    #region fyber
    /// <summary>
    /// Called after each play or level. With MAX_PLAYS 3, a counter at 2 preloads an interstitial.
    /// A counter at 3 or more shows the loaded ad and resets both counters, or requests one again
    /// if none is ready. The first branch is checked first, so a counter at 2 only preloads even
    /// when the other is higher.
    /// </summary>
    public void checkAd()
    {
        if (adsEnabled)
        {
            if (retries == (MAX_PLAYS - 1) || levels == (MAX_PLAYS - 1))
            {
                this.RequestInterstitial();
            }
            else if (retries >= MAX_PLAYS || levels >= MAX_PLAYS)
            {
                if (this.interstitialAd != null)
                {
                    this.interstitialAd.Start();
                    this.interstitialAd = null;
                    levels = 0;
                    retries = 0;
                }
                else
                {
                    this.RequestInterstitial();
                }
            }
        }
    }

    public void RequestAndShowBanner()
    {
        if (adsEnabled)
        {
            if (bannerAd != null)
            {
                bannerAd.Show();
            }
            else
            {
                this.RequestBanner();
            }
        }
    }

    /// <summary>
    /// Destroys the native banner, so RequestAndShowBanner must request a new one.
    /// </summary>
    public void HideBannerAndDestroy()
    {
        if (bannerAd != null)
        {
            bannerAd.Destroy();
            bannerAd = null;
        }
    }

    public void RequestInterstitialMultiplayer()
    {
        if (adsEnabled && !requestingInterstitial)
        {
            FirebaseAnalytics.LogEvent("ADS", "Action", "Interstitial REQUESTED (Multiplayer)");
            this.RequestInterstitial();
        }
    }

    /// <summary>
    /// With no ad loaded it goes straight to the game-modes scene. Otherwise OnAdFinished makes
    /// that move after the ad ends, but only in multiplayer.
    /// </summary>
    public void ShowInterstitialMultiplayer()
    {
        if (this.interstitialAd != null)
        {
            this.interstitialAd.Start();
            this.interstitialAd = null;
        }
        else
        {
            SceneManager.LoadScene("Scenes/GameModes");
        }
    }

    /// <summary>
    /// The callback is replaced even when no request starts because one is pending or ads are off.
    /// It fires only on a failure path, never on success.
    /// </summary>
    public void showRewardedVideo(OnVideoFailed NewCallBackFunction)
    {
        this.CallBackFunction = NewCallBackFunction;
        if (adsEnabled && !requestingRewardedAd)
        {
            this.requestingRewardedAd = true;
            this.RequestRewardBasedVideo();
        }
    }

    private void RequestBanner()
    {
        // request the ad
        BannerRequester.Create()
            .Request();
    }

    private void RequestInterstitial()
    {
        if (!requestingInterstitial)
        {
            this.requestingInterstitial = true;

            // request the ad
            InterstitialRequester.Create()
                .Request();
        }
    }

    private void RequestRewardBasedVideo()
    {
        // request the ad
        RewardedVideoRequester.Create()
            .NotifyUserOnCompletion(false)
            .Request();
    }

    IEnumerator RequestInterstitialAfterFail()
    {
        yield return new WaitForSeconds(60);
        RequestInterstitial();
    }
    #endregion

    #region ownads
    /// <summary>
    /// Removes the image files and single-URL keys for indexes below the current count, then sets
    /// the count to 0.
    /// </summary>
    private void clearCachedAds()
    {
        int numAds = this.getNumAds();
        for (int i = 0; i < numAds; i++)
        {
            PlayerPrefs.DeleteKey("url" + i);
            deleteImage(i);
        }
        this.setNumAds(0);
    }

    private void setNumAds(int num)
    {
        PlayerPrefs.SetInt("num_ads", num);
    }

    /// <summary>
    /// Reads 0 when no count was ever saved.
    /// </summary>
    private int getNumAds()
    {
        return PlayerPrefs.GetInt("num_ads");
    }

    private void saveUrl(int id, string url)
    {
        PlayerPrefs.SetString("url" + id, url);
    }

    private string getUrl(int id)
    {
        return PlayerPrefs.GetString("url" + id);
    }

    /// <summary>
    /// Writes keys "url{id}_0" to "url{id}_2" only when there are exactly three links; otherwise
    /// any earlier values stay.
    /// </summary>
    private void saveUrls(int id, ImagesCollection urls)
    {
        if (urls.urls.Length == 3)
        {
            for (int i = 0; i <= 2; i++)
            {
                PlayerPrefs.SetString("url" + id + "_" + i, urls.urls[i]);
            }
        }
    }

    /// <summary>
    /// Always returns three slots; missing keys come back as empty strings.
    /// </summary>
    private ImagesCollection getUrls(int id)
    {
        ImagesCollection ic = new ImagesCollection();
        ic.urls = new string[3];
        for (int i = 0; i <= 2; i++)
        {
            ic.urls[i] = PlayerPrefs.GetString("url" + id + "_" + i);
        }
        return ic;
    }

    /// <summary>
    /// Encodes as JPG, writes "img{id}" into the temporary cache and then stores the ad's links. It
    /// waits a frame between steps, and it reads adsRepository at the end, so that must still hold
    /// the same list.
    /// </summary>
    private IEnumerator saveImage(int id, Texture2D image)
    {
        byte[] bytes = image.EncodeToJPG();
        yield return null;
        System.IO.File.WriteAllBytes(Application.temporaryCachePath + "/img" + id, bytes);
        yield return null;
        this.saveUrls(id, this.adsRepository.urls[id]);
    }

    /// <summary>
    /// Returns null when the file is missing or can't be read, which makes getNextAd reset its
    /// rotation.
    /// </summary>
    private Texture2D getImage(int id)
    {
        Texture2D image = null;
        try
        {
            byte[] bytes = System.IO.File.ReadAllBytes(Application.temporaryCachePath + "/img" + id);
            image = new Texture2D(adWidth, adHeight);
            image.LoadImage(bytes);
        }
        catch
        {
            return null;
        }
        return image;
    }

    private void deleteImage(int id)
    {
        if (File.Exists(Application.temporaryCachePath + "/img" + id))
        {
            File.Delete(Application.temporaryCachePath + "/img" + id);
        }
    }

    private void setLastAdsRequest()
    {
        PlayerPrefs.SetString("last_ad_request", System.DateTime.Now.Ticks.ToString());
    }

    /// <summary>
    /// A missing key reads as "0", which Start treats as no earlier request.
    /// </summary>
    private long getLastAdsRequest()
    {
        return System.Convert.ToInt64(PlayerPrefs.GetString("last_ad_request", "0"));
    }

    #endregion
}
