// Stand-in for the project's Android runtime-permission plugin (AndroidPermission): every permission is granted;
// a request answers "true" at once through GameObject.Find(name).SendMessage(callback, "true").
using UnityEngine;

public static class AndroidPermission
{
    public const string WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";
    public const string READ_EXTERNAL_STORAGE = "android.permission.READ_EXTERNAL_STORAGE";
    public const string CAMERA = "android.permission.CAMERA";
    public const string READ_PHONE_STATE = "android.permission.READ_PHONE_STATE";

    // Test hook: set false to make the stand-in refuse (IsGranted false, requests answer "false").
    public static bool StandInGranted = true;

    public static int BuildVersion() { return 26; }
    public static bool IsGranted(string permission) { return StandInGranted; }
    public static bool ShouldShowRequestPermissionRationale(string permission) { return false; }

    public static void RequestPermission(string permission, string gameObjectName, string callbackMethod)
    {
        GameObject go = GameObject.Find(gameObjectName);
        if (go != null) go.SendMessage(callbackMethod, StandInGranted ? "true" : "false", SendMessageOptions.DontRequireReceiver);
    }
}
