// Stand-in for the Prime31 Google Play billing plugin, a billing service that is not rebuilt. It answers unpaid: a
// purchase fails unless a test's own call to markPaidByTest has marked that sku paid; a paid sku can be consumed once.
using System.Collections;

namespace Prime31
{
    public class GooglePurchase
    {
        public string productId;
        public override string ToString() => "GooglePurchase: " + productId;
    }

    public class GoogleSkuInfo
    {
        public string productId;
        public override string ToString() => "GoogleSkuInfo: " + productId;
    }

    public static class GoogleIABManager
    {
        public static Action billingSupportedEvent;
        public static Action<string> billingNotSupportedEvent;
        public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static Action<string> queryInventoryFailedEvent;
        public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
        public static Action<GooglePurchase> purchaseSucceededEvent;
        public static Action<string, int> purchaseFailedEvent;
        public static Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static Action<string> consumePurchaseFailedEvent;
    }

    public static class GoogleIAB
    {
        static readonly HashSet<string> paid = new HashSet<string>();

        // For tests only: no start, setting or host calls it.
        public static void markPaidByTest(string sku) => paid.Add(sku);

        /// <summary>
        /// The key is ignored, and no billingSupportedEvent or billingNotSupportedEvent follows,
        /// though the real init raises one of them.
        /// </summary>
        public static void init(string publicKey) { }

        /// <summary>
        /// Answers at once and lists no owned purchases, even for a sku marked paid; the real query
        /// reports what the user owns.
        /// </summary>
        public static void queryInventory(string[] skus) => GoogleIABManager.queryInventorySucceededEvent?.Invoke(
            new List<GooglePurchase>(), skus.Select(s => new GoogleSkuInfo { productId = s }).ToList());

        public static void purchaseProduct(string sku)
        {
            if (paid.Contains(sku))
            {
                GoogleIABManager.purchaseSucceededEvent?.Invoke(new GooglePurchase { productId = sku });
            }
            else
            {
                GoogleIABManager.purchaseFailedEvent?.Invoke("not paid: billing is a stand-in here", 1);
            }
        }

        public static void consumeProduct(string sku)
        {
            if (paid.Remove(sku))
            {
                GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(new GooglePurchase { productId = sku });
            }
            else
            {
                GoogleIABManager.consumePurchaseFailedEvent?.Invoke("not bought: " + sku);
            }
        }
    }

    public static class Utils
    {
        public static void logObject(object obj)
        {
            foreach (var item in obj is IEnumerable list && !(obj is string) ? list.Cast<object>() : new[] { obj })
            {
                Console.WriteLine(item);
            }
        }
    }
}
