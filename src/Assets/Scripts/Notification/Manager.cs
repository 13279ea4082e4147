/*
 * IsDeviceSettingEnabled is true only on the iPhone player, IsEnabled reads the _notification
 * field of UserData.Instance, and IsiOS7 is always false. GoToAppSetting calls a static Java
 * method through AndroidJavaClass, which the using block disposes.
 */
using UnityEngine;

namespace Notification
{
	/// <summary>
	/// 端末の通知設定。Android では端末側の設定を読めないので、アプリの設定（UserData）を使う
	/// </summary>
	public static class Manager
	{
		public static bool IsDeviceSettingEnabled { get { return Application.platform == RuntimePlatform.IPhonePlayer; } }
		public static bool IsEnabled { get { return UserData.Instance._notification; } }
		public static bool IsiOS7 { get { return false; } }

		public static void Init()
		{
			Debug.Log( "Notification: " + ( UserData.IsNotification ? "on" : "off" ) );
		}

		public static void GoToAppSetting()
		{
			using( AndroidJavaClass jclass = new AndroidJavaClass( "com.now.boklib.MainActivity" ) )
			{
				jclass.CallStatic( "GoToAppSetting" );
			}
		}
	}
}
