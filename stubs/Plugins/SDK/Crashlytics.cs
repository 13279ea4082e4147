// Stand-in for Fabric Crashlytics for Unity (Fabric.Crashlytics.Crashlytics), with the project's PushView/PopView additions:
// every call is written to Debug.Log; nothing is sent or recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        static readonly Stack<string> views = new Stack<string>();

        internal static void ResetStatics() { views.Clear(); }

        public static void SetDebugMode(bool debugMode) { Debug.Log("[Crashlytics] SetDebugMode " + debugMode); }
        /// <summary>
        /// Crash and ThrowNonFatal only write a log line here, whereas Fabric's Crashlytics.Crash
        /// makes the app crash and ThrowNonFatal raises a non-fatal exception to be reported.
        /// </summary>
        public static void Crash() { Debug.Log("[Crashlytics] Crash (stand-in: no crash)"); }
        public static void ThrowNonFatal() { Debug.Log("[Crashlytics] ThrowNonFatal (stand-in: nothing thrown)"); }
        public static void Log(string message) { Debug.Log("[Crashlytics] " + message); }
        public static void SetKeyValue(string key, string value) { Debug.Log("[Crashlytics] " + key + " = " + value); }
        public static void SetUserIdentifier(string identifier) { Debug.Log("[Crashlytics] user id " + identifier); }
        public static void SetUserEmail(string email) { Debug.Log("[Crashlytics] user email " + email); }
        public static void SetUserName(string name) { Debug.Log("[Crashlytics] user name " + name); }
        public static void RecordCustomException(string name, string reason, string stackTraceString) { Debug.Log("[Crashlytics] exception " + name + ": " + reason); }
        public static void RecordCustomException(string name, string reason, System.Diagnostics.StackTrace stackTrace) { Debug.Log("[Crashlytics] exception " + name + ": " + reason); }
        public static void RecordException(Exception e) { Debug.Log("[Crashlytics] exception " + e); }

        public static void PushView(string viewName) { PushView(viewName, false); }

        public static void PushView(string viewName, bool isModal)
        {
            views.Push(viewName);
            Debug.Log("[Crashlytics] view " + string.Join(" > ", views.ToArray()));
        }

        public static void PopView()
        {
            if (views.Count > 0) views.Pop();
            Debug.Log("[Crashlytics] view " + string.Join(" > ", views.ToArray()));
        }
    }
}
