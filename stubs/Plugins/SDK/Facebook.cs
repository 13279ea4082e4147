// Stand-in for the Facebook SDK for Unity (Facebook.Unity): never logged in on its own. A test may set FB.StandInLoginUserId
// (the next login succeeds with that user id) or AccessToken.CurrentAccessToken (already logged in). Answers come on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum ShareDialogMode { AUTOMATIC, NATIVE, WEB, FEED }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IShareResult : IResult { string PostId { get; } }
    public interface IGraphResult : IResult { IList<object> ResultList { get; } Texture2D Texture { get; } }
    public interface IAppLinkResult : IResult { string Url { get; } string TargetUrl { get; } string Ref { get; } IDictionary<string, object> Extras { get; } }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; set; }

        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions ?? new string[0];
            LastRefresh = lastRefresh;
        }

        public string TokenString { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
        public string UserId { get; private set; }
        public DateTime? LastRefresh { get; private set; }
    }

    class StandInResult : ILoginResult, IShareResult, IGraphResult, IAppLinkResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public string RawResult { get; set; } = "";
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public string PostId { get; set; }
        public IList<object> ResultList { get; set; } = new List<object>();
        public Texture2D Texture { get; set; }
        public string Url { get; set; }
        public string TargetUrl { get; set; }
        public string Ref { get; set; }
        public IDictionary<string, object> Extras { get; set; } = new Dictionary<string, object>();
    }

    public static class FB
    {
        public static string StandInLoginUserId;

        public static string AppId { get; private set; } = "";
        public static string GraphApiVersion { get; set; } = "v2.12";
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
        public static bool LimitAppEventUsage { get; set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Init("", null, true, true, true, false, true, null, "en_US", onHideUnity, onInitComplete);
        }

        public static void Init(string appId, string clientToken = null, bool cookie = true, bool logging = true, bool status = true, bool xfbml = false,
            bool frictionlessRequests = true, string authResponse = null, string javascriptSDKLocale = "en_US", HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null)
        {
            AppId = appId ?? "";
            IsInitialized = true;
            if (onInitComplete != null) StandInDispatcher.Post(() => onInitComplete());
        }

        internal static void ResetStatics() { IsInitialized = false; AppId = ""; StandInLoginUserId = null; AccessToken.CurrentAccessToken = null; }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { LogIn(permissions, callback); }
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { LogIn(permissions, callback); }

        /// <summary>
        /// Login shows no dialog and never checks IsInitialized, whereas the Facebook SDK throws
        /// when FB.Init has not been called.
        /// </summary>
        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string userId = StandInLoginUserId;
            StandInDispatcher.Post(() =>
            {
                var result = new StandInResult();
                if (string.IsNullOrEmpty(userId))
                {
                    result.Cancelled = true;
                    result.RawResult = "{\"cancelled\":true}";
                }
                else
                {
                    AccessToken.CurrentAccessToken = new AccessToken("standin-token-" + userId, userId, DateTime.UtcNow.AddDays(60), permissions, DateTime.UtcNow);
                    result.AccessToken = AccessToken.CurrentAccessToken;
                    result.ResultDictionary["user_id"] = userId;
                    result.RawResult = "{\"user_id\":\"" + userId + "\"}";
                }
                callback?.Invoke(result);
            });
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        /// <summary>
        /// ShareLink shows no dialog and always succeeds with a random post id, whereas the SDK
        /// opens a share dialog that the user may cancel.
        /// </summary>
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            StandInDispatcher.Post(() => callback?.Invoke(new StandInResult { PostId = Guid.NewGuid().ToString("N") }));
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            ShareLink(link, linkName, linkDescription, picture, callback);
        }

        /// <summary>
        /// API sends no Graph request and always answers with an error result, whatever the query,
        /// whereas the SDK returns Graph data.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            StandInDispatcher.Post(() => callback?.Invoke(new StandInResult { Error = "Facebook stand-in: no Graph API" }));
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback) { StandInDispatcher.Post(() => callback?.Invoke(new StandInResult())); }
        /// <summary>
        /// LogAppEvent and LogPurchase record nothing, unlike the SDK, which sends app events to
        /// Facebook.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) { }
        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null) { }

        public static class Mobile
        {
            public static ShareDialogMode ShareDialogMode { get; set; }
        }
    }

    public enum HttpMethod { GET, POST, DELETE }
}
