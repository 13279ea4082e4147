/*
 * Device helpers: the two-letter ISO code of the current system region, and opening a url through
 * Application.OpenURL.
 */
using System.Globalization;
using UnityEngine;

/// <summary>
/// ネイティブ側の機能
/// </summary>
public static class BOKApp
{
	public static string GetCountryCode()
	{
		return RegionInfo.CurrentRegion.TwoLetterISORegionName;
	}

	// SNS のアプリがあればアプリで、無ければブラウザで開く（アプリの判定は端末側）
	public static void OpenURLWithApp( string url )
	{
		Application.OpenURL( url );
	}
}
