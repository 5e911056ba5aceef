using UnityEngine;

using UnityEngine.SceneManagement;
using OnePF;
using Firebase.Analytics;

/// <summary>
/// Holds premium state. It decides from the install referrer or stored settings whether ads are on,
/// starts billing otherwise, and grants premium on a purchase or an owned item.
/// </summary>
public class ShopManager : MonoBehaviour 
{
	private static ShopManager _instance = null;

	#region Constants
	private static string SKU_PREMIUM = "sku_premium";
	#endregion

	public GameObject noAdsButton;

	public static bool shopEnabled;

	#region Singleton
	public static ShopManager Instance
	{
		get
		{
			return _instance;
		}
	}

	// It's always good practice to initialize things that other game  
	// objects might depend on in the Awake function since Awake always 
	// gets called first.
	void Awake () 
	{
		// A second copy destroys its whole GameObject and leaves the first instance in place.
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

	void Start()
	{
		// Initialize Encrypted Player Preferences
		SecurePlayerPrefs.Init();

		// An object named isDeluxe in the scene grants premium outright and reloads scene 0
		// without starting billing.
		if (GameObject.Find ("isDeluxe") != null) {
			ShopManager.shopEnabled = false;
			AdsController.adsEnabled = false;
			PlayerPrefs.SetInt ("LevelsOpen", Manager.NUM_LEVELS);
			SecurePlayerPrefs.SetString ("SETTINGS", "NO_ADS_ALL_LEVELS_UNLOCKED");
			FirebaseAnalytics.SetUserProperty ("no_ads", "1");
			SceneManager.LoadScene (0);

		} else {
			// The referrer is asked from Android only once. Afterwards REFERRER is stored, even as
			// "NOT_SET", so this branch is skipped.
			string referrer = SecurePlayerPrefs.GetString ("REFERRER", string.Empty); 
			if (referrer == string.Empty) {
				AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"); 
				AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
				referrer = currentActivity.Call<string> ("getInstallationReferrer");

				if (referrer != null && referrer != string.Empty) {
					SecurePlayerPrefs.SetString ("REFERRER", referrer);
					// Only this one referrer value grants premium. Any other value stores NOT_SET.
					if (referrer == "com.garnoro.apps") {
						SecurePlayerPrefs.SetString ("SETTINGS", "NO_ADS_ALL_LEVELS_UNLOCKED");
						FirebaseAnalytics.SetUserProperty ("no_ads", "1");
					} else {
						SecurePlayerPrefs.SetString ("SETTINGS", "NOT_SET");
						FirebaseAnalytics.SetUserProperty ("no_ads", "0");
					}
				} else {
					SecurePlayerPrefs.SetString ("REFERRER", "NOT_SET");
					SecurePlayerPrefs.SetString ("SETTINGS", "NOT_SET");
					FirebaseAnalytics.SetUserProperty ("no_ads", "0");
				}
			}
			initShop ();
		}
	}

	public void initShop()
	{
		// Iniciar shop:

		string settings = SecurePlayerPrefs.GetString ("SETTINGS", string.Empty);

		// Stored premium skips billing setup entirely, keeps ads off and opens all levels.
		if (settings == "NO_ADS_ALL_LEVELS_UNLOCKED") {
			AdsController.adsEnabled = false;
			PlayerPrefs.SetInt("LevelsOpen", Manager.NUM_LEVELS);
		} else {
			var options = new Options ();
			options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
			options.checkInventory = true;
			options.verifyMode = OptionsVerifyMode.VERIFY_ONLY_KNOWN;


			// Scenes holding an isCountDown object use a separate store key.
			if (GameObject.Find ("isCountDown") == null) {
				options.storeKeys.Add (OpenIAB_Android.STORE_GOOGLE,
					"YOUR_GOOGLE_PLAY_PUBLIC_KEY");
			} else {
				options.storeKeys.Add (OpenIAB_Android.STORE_GOOGLE,
					"YOUR_COUNTDOWN_GOOGLE_PLAY_PUBLIC_KEY");
			}
			OpenIAB.init (options);
		}
	}

	#region Unity MonoBehaviour Functions
	void OnEnable() 
	{
		// Listen to all events for illustration purposes
		OpenIABEventManager.billingSupportedEvent 		+= OnBillingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent 	+= OnBillingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent 	+= OnQueryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent 	+= OnQueryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent 		+= OnPurchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent 			+= OnPurchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumeSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent 	+= OnConsumeFailedEvent;

		// Map skus for different stores
		OpenIAB.mapSku(SKU_PREMIUM, 		OpenIAB_Android.STORE_GOOGLE, "sku_premium_android");


		// Both store SKUs map to the one internal SKU_PREMIUM name, which the handlers compare
		// against.
		OpenIAB.mapSku(SKU_PREMIUM, 		OpenIAB_iOS.STORE, "sku_premium_ios");
	}


	#endregion 

	#region Shop Logic

	// Called when In-App Billing is supported
	public void OnBillingSupportedEvent()
	{
		// shopEnabled becomes true here only when noAdsButton is set.
		OpenIAB.queryInventory(new string[]{SKU_PREMIUM});
		if (noAdsButton != null) {
			noAdsButton.SetActive (true);
			shopEnabled = true;
		}
	}

	// Called when In-App Billing is not supported
	public void OnBillingNotSupportedEvent(string error)
	{
	}

	//Called when an inventory query succeeds
	public void OnQueryInventorySucceededEvent(Inventory inventory)
	{
		// Check if the app already has premium user permission
		Purchase premiumPurchase = inventory.GetPurchase(SKU_PREMIUM);
		// PurchaseState 0 marks a completed purchase. Owning premium grants the same as buying it
		// and reloads scene 0.
		if (premiumPurchase != null && premiumPurchase.PurchaseState == 0)
		{
			ShopManager.shopEnabled = false;
			if (noAdsButton != null) {
				noAdsButton.SetActive (false);
			}
			AdsController.adsEnabled = false;
			PlayerPrefs.SetInt("LevelsOpen", Manager.NUM_LEVELS);
			SecurePlayerPrefs.SetString ("SETTINGS", "NO_ADS_ALL_LEVELS_UNLOCKED");

			FirebaseAnalytics.SetUserProperty ("no_ads", "1");

			SceneManager.LoadScene(0);


		} else {
			// Without premium, each successful query switches ads and the shop back on.
			AdsController.adsEnabled = true;
			ShopManager.shopEnabled = true;
			if (noAdsButton != null) {
				noAdsButton.SetActive (true);
			}
		}
	}

	//Called when an inventory query fails
	public void OnQueryInventoryFailedEvent(string error)
	{
	}

	//Called when a shop item purchase succeeds
	public void OnPurchaseSucceededEvent(Purchase purchase)
	{
		// The payload saved by PurchasePremium must come back unchanged. An empty saved value
		// never matches, so a purchase without a prior PurchasePremium call grants nothing.
		string verifyDevpayload = SecurePlayerPrefs.GetString ("DEV_PAYLOAD", string.Empty);

		// Compare payload. The payload information 
		// can be used to uniquely identify the player. 
		// For example, setting the payload to be the 
		// player's user ID allows you to verify in your
		// own server on purchase callback that the 
		// purchase is associated with that user ID.

		// For increased security, you should verify these results 
		// server side with Google play: https://developers.google.com/android-publisher/v2/purchases/
		if (purchase.DeveloperPayload == verifyDevpayload && verifyDevpayload != string.Empty && purchase.PurchaseState == 0)
		{
			if (purchase.Sku == SKU_PREMIUM) {
				ShopManager.shopEnabled = false;
				AdsController.adsEnabled = false;
				PlayerPrefs.SetInt("LevelsOpen", Manager.NUM_LEVELS);
				SecurePlayerPrefs.SetString ("SETTINGS", "NO_ADS_ALL_LEVELS_UNLOCKED");

				FirebaseAnalytics.SetUserProperty ("no_ads", "1");

				FirebaseAnalytics.LogEvent ("Shop", "Action", "Premium purchased");

				SceneManager.LoadScene(0);
			}
		}
	}

	//Called when a shop item purchase fails
	public void OnPurchaseFailedEvent(int code, string message)
	{
		FirebaseAnalytics.LogEvent ("Shop", "Action", "Premium purchase canceled");
	}

	//Called when a consume purchase succeeds
	public void OnConsumeSucceededEvent(Purchase purchase)
	{
    }

	//Called when a consume purchase fails
	public void OnConsumeFailedEvent(string error)
	{
	}

	public void PurchasePremium()
	{
		FirebaseAnalytics.LogEvent ("Shop", "Action", "Premium purchase started");

		// Four random bytes are read as a signed 32-bit int, so the payload is a decimal string
		// from -2147483648 to 2147483647.
		byte[] payloadBytes = new byte[4];
		using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider ()) {
			rng.GetBytes (payloadBytes);
		}
		string devPayload = System.BitConverter.ToInt32 (payloadBytes, 0).ToString();
		// The payload is saved before the store call so OnPurchaseSucceededEvent can compare it. A
		// new purchase overwrites the previous payload.
		SecurePlayerPrefs.SetString ("DEV_PAYLOAD", devPayload);
		OpenIAB.purchaseProduct (SKU_PREMIUM,devPayload);
	}
#endregion
}
