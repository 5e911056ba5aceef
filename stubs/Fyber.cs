// Stand-in for the Fyber ad SDK (ads are not rebuilt): a request answers at once through
// FyberCallback with an ad of its format, or with AdNotAvailable / RequestFail when the host's or a
// test's switch says so. Each call prints one line.
using System;
using System.Collections.Generic;

namespace FyberPlugin
{
    public enum AdFormat { BANNER, INTERSTITIAL, REWARDED_VIDEO }

    public enum AdStatus { OK, Error }

    public class RequestError
    {
        public string Description { get; set; }
    }

    public class AdResult
    {
        public AdFormat AdFormat { get; set; }
        public AdStatus Status { get; set; }
        public string Message { get; set; }
    }

    public class Ad
    {
        public AdFormat AdFormat { get; set; }

        /// <summary>
        /// The SDK shows the ad and reports AdFinished once the user closes it; this stub reports
        /// AdStarted and AdFinished at once, always with status OK.
        /// </summary>
        public virtual void Start()
        {
            Console.WriteLine("ad shown: " + AdFormat);
            FyberCallback.AdStarted?.Invoke(this);
            FyberCallback.AdFinished?.Invoke(new AdResult { AdFormat = AdFormat, Status = AdStatus.OK, Message = AdFormat == AdFormat.REWARDED_VIDEO ? "CLOSE_FINISHED" : "CLOSE" });
        }
    }

    public class BannerAd : Ad
    {
        public bool visible, destroyed;

        public override void Start()
        {
            visible = true;
            Console.WriteLine("banner shown");
            FyberCallback.AdStarted?.Invoke(this);
        }

        public void Show() { visible = true; Console.WriteLine("banner shown"); }
        public void Hide() { visible = false; Console.WriteLine("banner hidden"); }
        public void Destroy() { visible = false; destroyed = true; Console.WriteLine("banner destroyed"); }
    }

    public static class FyberCallback
    {
        public static Action<string> NativeError;
        public static Action<Ad> AdAvailable;
        public static Action<AdFormat> AdNotAvailable;
        public static Action<RequestError> RequestFail;
        public static Action<Ad> AdStarted;
        public static Action<AdResult> AdFinished;
    }

    public class Fyber
    {
        /// <summary>Switches: no ad to fill a request, or the request itself fails.</summary>
        public static bool noFill, requestFails;
        public static readonly List<AdFormat> requests = new List<AdFormat>();
        public static string appId;

        public static Fyber With(string id)
        {
            appId = id;
            return new Fyber();
        }

        public Fyber WithSecurityToken(string token) => this;
        public void Start() => Console.WriteLine("fyber started: " + appId);

        internal static void Request(AdFormat format)
        {
            Console.WriteLine("ad requested: " + format);
            requests.Add(format);
            if (requestFails) FyberCallback.RequestFail?.Invoke(new RequestError { Description = "request failed" });
            else if (noFill) FyberCallback.AdNotAvailable?.Invoke(format);
            else FyberCallback.AdAvailable?.Invoke(format == AdFormat.BANNER ? new BannerAd { AdFormat = format } : new Ad { AdFormat = format });
        }

        internal static void Reset()
        {
            noFill = requestFails = false;
            requests.Clear();
            User.consent = null;
            FyberCallback.NativeError = null;
            FyberCallback.AdAvailable = null;
            FyberCallback.AdNotAvailable = null;
            FyberCallback.RequestFail = null;
            FyberCallback.AdStarted = null;
            FyberCallback.AdFinished = null;
        }
    }

    public static class User
    {
        public static bool? consent;
        public static void SetGdprConsent(bool value)
        {
            consent = value;
            Console.WriteLine("gdpr consent: " + value);
        }
    }

    public static class IntegrationAnalyzer
    {
        public static void ShowTestSuite() => Console.WriteLine("fyber test suite");
    }

    public class BannerRequester
    {
        public static BannerRequester Create() => new BannerRequester();
        /// <summary>
        /// In this stub the answer comes before Request returns, while the SDK answers later
        /// through FyberCallback.
        /// </summary>
        public void Request() => Fyber.Request(AdFormat.BANNER);
    }

    public class InterstitialRequester
    {
        public static InterstitialRequester Create() => new InterstitialRequester();
        public void Request() => Fyber.Request(AdFormat.INTERSTITIAL);
    }

    public class RewardedVideoRequester
    {
        public static RewardedVideoRequester Create() => new RewardedVideoRequester();
        /// <summary>
        /// The argument is ignored here; in the SDK it turns on a notice to the user when the video
        /// completes.
        /// </summary>
        public RewardedVideoRequester NotifyUserOnCompletion(bool notify) => this;
        public void Request() => Fyber.Request(AdFormat.REWARDED_VIDEO);
    }
}
