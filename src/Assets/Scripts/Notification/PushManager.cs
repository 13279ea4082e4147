/*
 * Coroutine that sends PushToken.DeviceToken through UserSetDeviceToken and waits for the send; a
 * null or empty token ends it without any request.
 */
using System.Collections;
using UnityEngine;

namespace Notification.Push
{
	/// <summary>
	/// プッシュ通知のデバイストークンをサーバーに登録する
	/// </summary>
	public static class Manager
	{
		public static IEnumerator CallSetDeviceToken()
		{
			var token = PushToken.DeviceToken;
			if( string.IsNullOrEmpty( token ) ) { yield break; }
			var api = new Network.Api.UserSetDeviceToken();
			api.post_data.device_token = token;
			yield return api.Send();
		}
	}
}
