// Stand-in for SgpPlugin, the native platform-identity SDK: term id and auth code are kept in PlayerPrefs; platform id 2 (Android).
using UnityEngine;

public static class SgpPlugin
{
    public enum ServerNo { Develop = 0, Staging = 1, Production = 2 }

    const string TermIdKey = "SgpPlugin.TermId";
    const string AuthCodeKey = "SgpPlugin.AuthCode";

    public static ServerNo CurrentServerNo { get; private set; } = ServerNo.Production;
    public static int PlatformId { get { return 2; } }

    public static string TermId
    {
        get { return PlayerPrefs.GetString(TermIdKey, ""); }
        set { PlayerPrefs.SetString(TermIdKey, value ?? ""); PlayerPrefs.Save(); }
    }

    public static string AuthCode
    {
        get { return PlayerPrefs.GetString(AuthCodeKey, ""); }
        set { PlayerPrefs.SetString(AuthCodeKey, value ?? ""); PlayerPrefs.Save(); }
    }

    public static void SetServerNo(ServerNo no) { CurrentServerNo = no; }
    internal static void ResetStatics() { CurrentServerNo = ServerNo.Production; }

    public static void Delete()
    {
        PlayerPrefs.DeleteKey(TermIdKey);
        PlayerPrefs.DeleteKey(AuthCodeKey);
        PlayerPrefs.Save();
    }
}
