// Stand-in for the Adjust SDK for Unity (com.adjust.sdk): starts nothing; tracked events are recorded in Adjust.TrackedEvents.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }
    public enum AdjustLogLevel { Verbose = 1, Debug, Info, Warn, Error, Assert, Suppress }

    public class AdjustAttribution
    {
        public string adid;
        public string network;
        public string adgroup;
        public string campaign;
        public string creative;
        public string clickLabel;
        public string trackerName;
        public string trackerToken;
    }

    public class AdjustEventSuccess { public string Adid; public string Message; public string Timestamp; public string EventToken; public Dictionary<string, object> JsonResponse; }
    public class AdjustEventFailure { public string Adid; public string Message; public string Timestamp; public string EventToken; public bool WillRetry; public Dictionary<string, object> JsonResponse; }
    public class AdjustSessionSuccess { public string Adid; public string Message; public string Timestamp; public Dictionary<string, object> JsonResponse; }
    public class AdjustSessionFailure { public string Adid; public string Message; public string Timestamp; public bool WillRetry; public Dictionary<string, object> JsonResponse; }

    public class AdjustConfig
    {
        public string appToken;
        public AdjustEnvironment environment;
        public AdjustLogLevel? logLevel;
        public bool? sendInBackground;
        public bool? eventBufferingEnabled;
        public bool? launchDeferredDeeplink;
        public double? delayStart;
        public string defaultTracker;
        public string sceneName;
        public Action<AdjustAttribution> attributionChangedDelegate;
        public Action<AdjustEventSuccess> eventSuccessDelegate;
        public Action<AdjustEventFailure> eventFailureDelegate;
        public Action<AdjustSessionSuccess> sessionSuccessDelegate;
        public Action<AdjustSessionFailure> sessionFailureDelegate;
        public Action<string> deferredDeeplinkDelegate;

        public AdjustConfig(string appToken, AdjustEnvironment environment) { this.appToken = appToken; this.environment = environment; }
        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel) : this(appToken, environment) { }

        public void setLogLevel(AdjustLogLevel logLevel) { this.logLevel = logLevel; }
        public void setSendInBackground(bool sendInBackground) { this.sendInBackground = sendInBackground; }
        public void setEventBufferingEnabled(bool enabled) { eventBufferingEnabled = enabled; }
        public void setLaunchDeferredDeeplink(bool launch) { launchDeferredDeeplink = launch; }
        public void setDelayStart(double delay) { delayStart = delay; }
        public void setDefaultTracker(string tracker) { defaultTracker = tracker; }
        public void setAttributionChangedDelegate(Action<AdjustAttribution> d, string sceneName = "Adjust") { attributionChangedDelegate = d; this.sceneName = sceneName; }
        public void setEventSuccessDelegate(Action<AdjustEventSuccess> d, string sceneName = "Adjust") { eventSuccessDelegate = d; }
        public void setEventFailureDelegate(Action<AdjustEventFailure> d, string sceneName = "Adjust") { eventFailureDelegate = d; }
        public void setSessionSuccessDelegate(Action<AdjustSessionSuccess> d, string sceneName = "Adjust") { sessionSuccessDelegate = d; }
        public void setSessionFailureDelegate(Action<AdjustSessionFailure> d, string sceneName = "Adjust") { sessionFailureDelegate = d; }
        public void setDeferredDeeplinkDelegate(Action<string> d, string sceneName = "Adjust") { deferredDeeplinkDelegate = d; }
    }

    public class AdjustEvent
    {
        public string eventToken;
        public double? revenue;
        public string currency;
        public string transactionId;
        public List<string> callbackList = new List<string>();
        public List<string> partnerList = new List<string>();
        public readonly Dictionary<string, string> callbackParameters = new Dictionary<string, string>();
        public readonly Dictionary<string, string> partnerParameters = new Dictionary<string, string>();

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }
        public void addCallbackParameter(string key, string value) { callbackParameters[key] = value; callbackList.Add(key); callbackList.Add(value); }
        public void addPartnerParameter(string key, string value) { partnerParameters[key] = value; partnerList.Add(key); partnerList.Add(value); }
        public void setTransactionId(string transactionId) { this.transactionId = transactionId; }
    }

    public class Adjust : MonoBehaviour
    {
        public bool startManually = true;
        public bool eventBuffering = false;
        public bool sendInBackground = false;
        public bool launchDeferredDeeplink = true;
        public string appToken = "{Your App Token}";
        public AdjustLogLevel logLevel = AdjustLogLevel.Info;
        public AdjustEnvironment environment = AdjustEnvironment.Sandbox;

        public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();
        public static AdjustConfig StartedConfig { get; private set; }
        public static bool Enabled { get; private set; } = true;

        // Test hook: the attribution the stand-in reports (tracker name "Organic" by default).
        public static AdjustAttribution StandInAttribution = new AdjustAttribution { trackerName = "Organic", network = "Organic", trackerToken = "standin" };

        protected virtual void Awake()
        {
            if (!startManually)
            {
                var config = new AdjustConfig(appToken, environment);
                config.setLogLevel(logLevel);
                start(config);
            }
        }

        /// <summary>
        /// No session is opened and nothing is sent to Adjust's servers: the config is stored and,
        /// if an attribution delegate was set, StandInAttribution is posted to it, where the real
        /// SDK reports the attribution its server returns.
        /// </summary>
        public static void start(AdjustConfig adjustConfig)
        {
            if (adjustConfig == null) { Debug.Log("[Adjust] missing config"); return; }
            StartedConfig = adjustConfig;
            Debug.Log("[Adjust] start " + adjustConfig.appToken + " (" + adjustConfig.environment + ")");
            Action<AdjustAttribution> changed = adjustConfig.attributionChangedDelegate;
            if (changed != null) StandInDispatcher.Post(() => changed(StandInAttribution));
        }

        /// <summary>
        /// Events are recorded even after setEnabled(false), unlike the real SDK, which does not
        /// track events while disabled.
        /// </summary>
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (adjustEvent == null) return;
            TrackedEvents.Add(adjustEvent);
            Debug.Log("[Adjust] event " + adjustEvent.eventToken);
        }

        internal static void ResetStatics() { TrackedEvents.Clear(); StartedConfig = null; Enabled = true; StandInAttribution = new AdjustAttribution { trackerName = "Organic", network = "Organic", trackerToken = "standin" }; }

        public static void setEnabled(bool enabled) { Enabled = enabled; }
        public static bool isEnabled() { return Enabled; }
        /// <summary>
        /// These methods have empty bodies here, so offline mode, push tokens, deep links and
        /// session parameters have no effect.
        /// </summary>
        public static void setOfflineMode(bool enabled) { }
        public static void sendFirstPackages() { }
        public static void setDeviceToken(string deviceToken) { }
        public static void appWillOpenUrl(string url) { }
        public static void addSessionCallbackParameter(string key, string value) { }
        public static void addSessionPartnerParameter(string key, string value) { }
        public static void resetSessionCallbackParameters() { }
        public static void resetSessionPartnerParameters() { }
        public static AdjustAttribution getAttribution() { return StartedConfig != null ? StandInAttribution : null; }
        /// <summary>
        /// A fixed id is returned once start has run, where the real SDK returns the adid its
        /// server assigned to the device.
        /// </summary>
        public static string getAdid() { return StartedConfig != null ? "standin-adid" : null; }
        /// <summary>
        /// getIdfa and getGoogleAdId give empty strings, where the real SDK gives the device's
        /// advertising identifier.
        /// </summary>
        public static string getIdfa() { return ""; }
        public static void getGoogleAdId(Action<string> onDeviceIdsRead) { StandInDispatcher.Post(() => onDeviceIdsRead?.Invoke("")); }
    }
}
