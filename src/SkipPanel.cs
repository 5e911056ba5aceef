using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Firebase.Analytics;

public class SkipPanel : MonoBehaviour {

	public GameObject panel;
	public GameObject loadingPanel;
	public GameObject errorPanel;

	// Use this for initialization
	void Start () {

		int levelsDone = PlayerPrefs.GetInt ("LevelsOpen", 0);
		int buildIndex = SceneManager.GetActiveScene ().buildIndex;
		// Show the skip button only in levels the user has not done yet and don't include the levels of procedural generation
		if (buildIndex <= levelsDone || buildIndex - 1 == Manager.NUM_LEVELS || !MultiplayerManager.isSinglePlayer) {
			gameObject.SetActive (false);
		}
	}

	void OnApplicationPause(bool isPaused) {
		// The loading panel is dropped when the app pauses, so it is not left showing on return.
		if (isPaused && loadingPanel != null && loadingPanel.activeInHierarchy) {
			loadingPanel.SetActive (false);
		}
	}

	public void OpenPanel() {
		panel.SetActive (true);
	}

	public void ClosePanel() {
		panel.SetActive (false);
		if (errorPanel.activeInHierarchy) {
			errorPanel.SetActive (false);
		}
	}

	public void ShowVideo () {
		loadingPanel.SetActive (true);
		// OnVideoFailed replaces the loading panel with the error panel.
		AdsController.Instance.showRewardedVideo (OnVideoFailed);
	}

	void OnVideoFailed() {
		loadingPanel.SetActive (false); // Disable the loading panel if the video failed.
		errorPanel.SetActive (true); // Display the error info
	}
}
