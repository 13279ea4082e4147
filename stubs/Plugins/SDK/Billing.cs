// Stand-in for the store SDKs: Prime31's Google In-App Billing plugin (Prime31.GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo, P31RestKit) on top of StandInStore. The store answers "cancelled / not paid" on the next engine frame; only a
// test's own call to StandInStore.AnswerPaidOnce(...) makes the next purchase answer paid, with a receipt signed for the stand-in server.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class StandInStore
{
    public const string SigningKey = "bok-standin-store";
    public const int DefaultPrice = 120;

    static int paidAnswers;
    static readonly List<string> paidProducts = new List<string>();

    // Test hook: prices (in yen) per product id; products not listed cost DefaultPrice.
    public static readonly Dictionary<string, int> Prices = new Dictionary<string, int>();

    public static bool IsAvailable { get { return true; } }
    public static string CurrencyCode { get { return "JPY"; } }
    public static string CurrencySymbol { get { return "¥"; } }

    public static int GetPriceValue(string productId) { return productId != null && Prices.TryGetValue(productId, out int p) ? p : DefaultPrice; }
    public static string GetPrice(string productId) { return CurrencySymbol + GetPriceValue(productId); }

    // Test hook: the next purchase (of any product) answers paid.
    public static void AnswerPaidOnce() { paidAnswers++; }

    // Test hook: the next purchase of this product answers paid.
    public static void AnswerPaidOnce(string productId) { paidProducts.Add(productId); }

    public static void Reset() { paidAnswers = 0; paidProducts.Clear(); Prices.Clear(); }

    // Answers on the next engine frame: done(paid, receipt, signature, transactionId); unpaid is done(false, null, null, null).
    public static void Purchase(string productId, Action<bool, string, string, string> done)
    {
        bool paid = false;
        if (paidProducts.Remove(productId)) paid = true;
        else if (paidAnswers > 0) { paidAnswers--; paid = true; }
        if (!paid)
        {
            StandInDispatcher.Post(() => done?.Invoke(false, null, null, null));
            return;
        }
        string transactionId = Guid.NewGuid().ToString();
        string receipt = MakeReceipt(productId, transactionId);
        string signature = Sign(receipt);
        StandInDispatcher.Post(() => done?.Invoke(true, receipt, signature, transactionId));
    }

    public static string MakeReceipt(string productId, string transactionId)
    {
        return "{\"product_id\":\"" + Escape(productId) + "\",\"transaction_id\":\"" + Escape(transactionId) + "\",\"paid\":true}";
    }

    // Lowercase hex HMAC-SHA256 of the exact receipt text, UTF-8 key "bok-standin-store".
    public static string Sign(string receipt)
    {
        using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(SigningKey)))
        {
            byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(receipt ?? ""));
            var sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }

    public static bool Verify(string receipt, string signature) { return receipt != null && signature != null && Sign(receipt) == signature; }

    static string Escape(string s) { return (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\""); }
}

public class P31RestKit
{
    public static class ErrorCode
    {
        public const int NO_ERROR = 0;
    }
}

namespace Prime31
{
    public class GooglePurchase
    {
        public enum GooglePurchaseState { Purchased, Canceled, Refunded }

        public string packageName;
        public string orderId;
        public string productId;
        public string developerPayload;
        public string type;
        public long purchaseTime;
        public GooglePurchaseState purchaseState;
        public string purchaseToken;
        public string signature;
        public string originalJson;

        public override string ToString() { return string.Format("<GooglePurchase> productId: {0}, orderId: {1}, state: {2}", productId, orderId, purchaseState); }
    }

    public class GoogleSkuInfo
    {
        public string title;
        public string price;
        public string type;
        public string description;
        public string productId;
        public string priceCurrencyCode;
        public long priceAmountMicros;

        public override string ToString() { return string.Format("<GoogleSkuInfo> productId: {0}, price: {1} {2}", productId, price, priceCurrencyCode); }
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> p, List<GoogleSkuInfo> s) { queryInventorySucceededEvent?.Invoke(p, s); }
        internal static void RaiseAwaitingVerification(string json, string sig) { purchaseCompleteAwaitingVerificationEvent?.Invoke(json, sig); }
        internal static void RaisePurchaseSucceeded(GooglePurchase p) { purchaseSucceededEvent?.Invoke(p); }
        internal static void RaisePurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }
        internal static void RaiseConsumeSucceeded(GooglePurchase p) { consumePurchaseSucceededEvent?.Invoke(p); }
        internal static void RaiseConsumeFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
    }

    public static class GoogleIAB
    {
        public const int UserCancelled = -1005;

        // Paid purchases not consumed yet (what queryInventory reports as owned).
        static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// enableLogging ignores its argument and logs nothing, whereas Prime31's plugin turns on
        /// logging in the native billing code.
        /// </summary>
        public static void enableLogging(bool shouldEnable) { }
        public static void setAutoVerifySignatures(bool shouldVerify) { }

        /// <summary>
        /// init ignores publicKey and always reports billing as supported on the next frame,
        /// whereas the Prime31 plugin binds to the device's billing service and can raise
        /// billingNotSupportedEvent instead.
        /// </summary>
        public static void init(string publicKey)
        {
            IsInitialized = true;
            StandInDispatcher.Post(GoogleIABManager.RaiseBillingSupported);
        }

        public static void unbindService() { IsInitialized = false; }
        /// <summary>
        /// This is always false here, whereas the plugin asks the device's billing service.
        /// </summary>
        public static bool areSubscriptionsSupported() { return false; }

        /// <summary>
        /// queryInventory never fails and invents a title, description and price for every sku it
        /// is given, whereas the plugin reports only the skus the store knows.
        /// </summary>
        public static void queryInventory(string[] skus)
        {
            var purchases = new List<GooglePurchase>(owned);
            var infos = new List<GoogleSkuInfo>();
            foreach (string sku in skus ?? new string[0])
            {
                infos.Add(new GoogleSkuInfo
                {
                    productId = sku,
                    title = sku,
                    description = sku,
                    type = "inapp",
                    price = StandInStore.GetPrice(sku),
                    priceCurrencyCode = StandInStore.CurrencyCode,
                    priceAmountMicros = StandInStore.GetPriceValue(sku) * 1000000L,
                });
            }
            StandInDispatcher.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, infos));
        }

        public static void purchaseProduct(string sku) { purchaseProduct(sku, ""); }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            StandInStore.Purchase(sku, (paid, receipt, signature, transactionId) =>
            {
                if (!paid)
                {
                    GoogleIABManager.RaisePurchaseFailed("User canceled. (response: -1005:User cancelled)", UserCancelled);
                    return;
                }
                var purchase = new GooglePurchase
                {
                    packageName = Application.identifier,
                    orderId = transactionId,
                    productId = sku,
                    developerPayload = developerPayload,
                    type = "inapp",
                    purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    purchaseState = GooglePurchase.GooglePurchaseState.Purchased,
                    purchaseToken = transactionId,
                    signature = signature,
                    originalJson = receipt,
                };
                owned.Add(purchase);
                GoogleIABManager.RaiseAwaitingVerification(receipt, signature);
                GoogleIABManager.RaisePurchaseSucceeded(purchase);
            });
        }

        public static void consumeProduct(string sku)
        {
            GooglePurchase p = owned.Find(x => x.productId == sku);
            if (p == null)
            {
                StandInDispatcher.Post(() => GoogleIABManager.RaiseConsumeFailed("Item not owned: " + sku));
                return;
            }
            owned.Remove(p);
            StandInDispatcher.Post(() => GoogleIABManager.RaiseConsumeSucceeded(p));
        }

        public static void consumeProducts(string[] skus) { foreach (string sku in skus ?? new string[0]) consumeProduct(sku); }

        public static void Reset() { owned.Clear(); IsInitialized = false; }
    }
}
