/*
 * Fixed settings: language switching always on, and BundleVersion read from Application.version.
 */
using UnityEngine;

/// <summary>
/// アプリの設定値
/// </summary>
public static class AppSettings
{
	// 言語切り替えを使う
	public static bool IsEnableLanguage { get { return true; } }
	public static string BundleVersion { get { return Application.version; } }
}
