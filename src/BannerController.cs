/*
 * Shows the banner through AdsController when the scene starts. It destroys the banner when the
 * app pauses and requests it again on resume, and removes it when this object is destroyed.
 */
using UnityEngine;

public class BannerController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (AdsController.adsEnabled)
        {
            AdsController.Instance.RequestAndShowBanner();
        }
    }

    void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            if (AdsController.adsEnabled)
            {
                AdsController.Instance.HideBannerAndDestroy();
            }
        }
        else
        {
            if (AdsController.adsEnabled)
            {
                AdsController.Instance.RequestAndShowBanner();
            }
        }
    }

    void OnDestroy()
    {
        if (AdsController.adsEnabled)
        {
            AdsController.Instance.HideBannerAndDestroy();
        }
    }
}
