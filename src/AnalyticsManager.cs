/*
 * Keeps one persistent analytics object that logs a "Screen" event with the active scene name. It
 * logs the first scene from Start and later scenes on load; reloads of scene 0 are not logged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Firebase.Analytics;

public class AnalyticsManager : MonoBehaviour
{

    private static AnalyticsManager _instance;
    public static AnalyticsManager Instance { get { return _instance; } }

    #region Awake
    void Awake()
    {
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

    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(this.gameObject.transform);
        FirebaseAnalytics.LogEvent("Screen", "Name", SceneManager.GetActiveScene().name);
    }

    void OnLevelWasLoaded(int level)
    {
        if (level != 0)
        {
            FirebaseAnalytics.LogEvent("Screen", "Name", SceneManager.GetActiveScene().name);
        }
    }
}
