/*
 * Keeps one end-chapter request as JSON in PlayerPrefs, and each save overwrites the last.
 * SendSaveData resends it and deletes the key only on success, so a failed resend stays for the
 * next call.
 */
using UnityEngine;

namespace Adv
{
	/// <summary>
	/// 送れなかった章の終了（book/endChapter）を残しておき、次の起動のログイン後に送り直す
	/// </summary>
	public static class BreakChapterManager
	{
		private const string SaveKey = "Adv.BreakChapter";

		public static void Save( Network.Api.BookEndChapter api )
		{
			PlayerPrefs.SetString( SaveKey, api.PostToJson() );
			PlayerPrefs.Save();
		}

		public static void SendSaveData()
		{
			var json = PlayerPrefs.GetString( SaveKey, string.Empty );
			if( string.IsNullOrEmpty( json ) ) { return; }

			var api = new Network.Api.BookEndChapter();
			api.PostFromJson( json );
			api.OnRequestFinish = ( a ) => { if( a.Error == Network.Api.Error.None ) { PlayerPrefs.DeleteKey( SaveKey ); } };
			api.Send();
		}
	}
}
