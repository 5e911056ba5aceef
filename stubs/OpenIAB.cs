// Stand-in for the OpenIAB billing SDK. As the store does, it answers on a later frame (the frame loop
// calls Answer). It answers unpaid: billing is supported, the store holds no
// purchase and a purchase fails. Only a test's own call (OpenIAB.grantPurchases) makes the store
// grant a purchase, which it then holds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace OnePF
{
    public enum SearchStrategy { INSTALLER, BEST_FIT, INSTALLER_THEN_BEST_FIT }

    public enum OptionsVerifyMode { VERIFY_EVERYTHING, VERIFY_SKIP, VERIFY_ONLY_KNOWN }

    public class Options
    {
        public SearchStrategy storeSearchStrategy;
        public bool checkInventory;
        public OptionsVerifyMode verifyMode;
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public static class OpenIAB_iOS
    {
        public const string STORE = "appstore";
    }

    public class Purchase
    {
        public string Sku { get; set; }
        public string DeveloperPayload { get; set; }
        public int PurchaseState { get; set; }
    }

    public class Inventory
    {
        readonly List<Purchase> purchases;
        public Inventory(List<Purchase> purchases) { this.purchases = purchases; }
        public Purchase GetPurchase(string sku) => purchases.FirstOrDefault(p => p.Sku == sku);
    }

    public static class OpenIABEventManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void BillingSupported() => billingSupportedEvent?.Invoke();
        internal static void Inventory(Inventory inventory) => queryInventorySucceededEvent?.Invoke(inventory);
        internal static void Purchased(Purchase purchase) => purchaseSucceededEvent?.Invoke(purchase);
        internal static void PurchaseFailed(int code, string message) => purchaseFailedEvent?.Invoke(code, message);

        internal static void Reset()
        {
            billingSupportedEvent = null;
            billingNotSupportedEvent = null;
            queryInventorySucceededEvent = null;
            queryInventoryFailedEvent = null;
            purchaseSucceededEvent = null;
            purchaseFailedEvent = null;
            consumePurchaseSucceededEvent = null;
            consumePurchaseFailedEvent = null;
        }
    }

    public static class OpenIAB
    {
        /// <summary>Set by a test alone: the store grants the next purchases.</summary>
        public static bool grantPurchases;
        static readonly List<Purchase> held = new List<Purchase>();
        static readonly List<Action> answers = new List<Action>();

        internal static void Answer()
        {
            Action[] due = answers.ToArray();
            answers.Clear();
            foreach (Action answer in due) answer();
        }

        public static void init(Options options)
        {
            Console.WriteLine("billing started");
            answers.Add(OpenIABEventManager.BillingSupported);
        }

        /// <summary>
        /// Empty in this stub; OpenIAB maps the SKU to the given store's own SKU.
        /// </summary>
        public static void mapSku(string sku, string storeName, string storeSku) { }

        public static void queryInventory(string[] skus) =>
            answers.Add(() => OpenIABEventManager.Inventory(new Inventory(held.Where(p => skus.Contains(p.Sku)).ToList())));

        /// <summary>
        /// Without grantPurchases every purchase fails with code -1005, where OpenIAB would start
        /// the store's purchase flow.
        /// </summary>
        public static void purchaseProduct(string sku, string developerPayload)
        {
            if (!grantPurchases)
            {
                Console.WriteLine("purchase failed: not paid");
                answers.Add(() => OpenIABEventManager.PurchaseFailed(-1005, "not paid"));
                return;
            }
            var purchase = new Purchase { Sku = sku, DeveloperPayload = developerPayload, PurchaseState = 0 };
            held.Add(purchase);
            answers.Add(() => OpenIABEventManager.Purchased(purchase));
        }

        internal static void Reset()
        {
            grantPurchases = false;
            held.Clear();
            answers.Clear();
            OpenIABEventManager.Reset();
        }
    }
}
