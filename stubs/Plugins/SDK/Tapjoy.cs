// Stand-in for the Tapjoy SDK for Unity (TapjoyUnity.Tapjoy, TJPlacement): never connected, no content, no currency granted.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public delegate void OnConnectSuccessHandler();
        public delegate void OnConnectFailureHandler();
        public delegate void OnGetCurrencyBalanceResponseHandler(string currencyName, int balance);
        public delegate void OnGetCurrencyBalanceResponseFailureHandler(string error);
        public delegate void OnSpendCurrencyResponseHandler(string currencyName, int balance);
        public delegate void OnSpendCurrencyResponseFailureHandler(string error);
        public delegate void OnEarnedCurrencyHandler(string currencyName, int amount);

        public static event OnConnectSuccessHandler OnConnectSuccess;
        public static event OnConnectFailureHandler OnConnectFailure;
        public static event OnGetCurrencyBalanceResponseHandler OnGetCurrencyBalanceResponse;
        public static event OnGetCurrencyBalanceResponseFailureHandler OnGetCurrencyBalanceResponseFailure;
        public static event OnSpendCurrencyResponseHandler OnSpendCurrencyResponse;
        public static event OnSpendCurrencyResponseFailureHandler OnSpendCurrencyResponseFailure;
        public static event OnEarnedCurrencyHandler OnEarnedCurrency;

        public static bool IsConnected { get { return false; } }
        public static bool PushNotificationDisabled { get; private set; }
        public static string UserId { get; private set; }

        public static void Connect() { Connect(null); }

        /// <summary>
        /// Connect ignores sdkKey and raises OnConnectFailure on the next frame, so
        /// OnConnectSuccess is never raised, whereas the Tapjoy SDK connects with the key.
        /// </summary>
        public static void Connect(string sdkKey)
        {
            Debug.Log("[Tapjoy] Connect (stand-in: not connected)");
            StandInDispatcher.Post(() => OnConnectFailure?.Invoke());
        }

        internal static void ResetStatics() { PushNotificationDisabled = false; UserId = null; }

        public static void SetDebugEnabled(bool enabled) { }
        public static void SetPushNotificationDisabled(bool disabled) { PushNotificationDisabled = disabled; }
        public static void SetUserID(string userId) { UserId = userId; }
        public static void SetDeviceToken(string token) { }
        public static void SetGcmSender(string senderId) { }
        public static void ActionComplete(string actionId) { }
        public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId = null) { }

        public static void GetCurrencyBalance() { StandInDispatcher.Post(() => OnGetCurrencyBalanceResponseFailure?.Invoke("Tapjoy stand-in: not connected")); }
        public static void SpendCurrency(int amount) { StandInDispatcher.Post(() => OnSpendCurrencyResponseFailure?.Invoke("Tapjoy stand-in: not connected")); }
        /// <summary>
        /// AwardCurrency grants nothing and raises no event, whereas the SDK adds the amount to the
        /// user's virtual currency.
        /// </summary>
        public static void AwardCurrency(int amount) { }
        public static void ShowDefaultEarnedCurrencyAlert() { }

    }

    public class TJPlacement
    {
        public delegate void OnRequestSuccessHandler(TJPlacement placement);
        public delegate void OnRequestFailureHandler(TJPlacement placement, string error);
        public delegate void OnContentReadyHandler(TJPlacement placement);
        public delegate void OnContentShowHandler(TJPlacement placement);
        public delegate void OnContentDismissHandler(TJPlacement placement);

        public static event OnRequestSuccessHandler OnRequestSuccess;
        public static event OnRequestFailureHandler OnRequestFailure;
        public static event OnContentReadyHandler OnContentReady;
        public static event OnContentShowHandler OnContentShow;
        public static event OnContentDismissHandler OnContentDismiss;

        readonly string name;

        TJPlacement(string name) { this.name = name; }

        public static TJPlacement CreatePlacement(string placementName) { return new TJPlacement(placementName); }

        public string GetName() { return name; }
        public bool IsContentAvailable() { return false; }
        public bool IsContentReady() { return false; }

        public void RequestContent()
        {
            StandInDispatcher.Post(() => OnRequestFailure?.Invoke(this, "Tapjoy stand-in: no content"));
        }

        /// <summary>
        /// ShowContent does nothing here, whereas the SDK displays the placement's loaded content.
        /// </summary>
        public void ShowContent() { }

    }
}
