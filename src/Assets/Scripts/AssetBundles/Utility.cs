/*
 * Builds bundle names by prefixing a folder and a file stem to the id, so
 * GetSkinAssetBundleName(12) gives "skin/skin12".
 */
namespace AssetBundles
{
	/// <summary>
	/// Bundle names on the CDN
	/// </summary>
	public static class Utility
	{
		public static string GetScriptAssetBundleName( string fileName )	{ return "script/script" + fileName; }
		public static string GetSkinAssetBundleName( int skinId )			{ return "skin/skin" + skinId; }
		public static string GetBgAssetBundleName( int bgId )				{ return "bg/bg" + bgId; }
		public static string GetCharaAssetBundleName( int charaId )			{ return "chara/chara" + charaId; }
		public static string GetSoundAssetBundleName( int soundId )			{ return "sound/sound" + soundId; }
		/// <summary>
		/// Only the language is lower-cased, so ("ui", "English") gives "localize/ui_english"; a
		/// null language throws on ToLower.
		/// </summary>
		public static string GetLocalizeAssetBundleName( string group, string language )	{ return "localize/" + group + "_" + language.ToLower(); }
	}
}
