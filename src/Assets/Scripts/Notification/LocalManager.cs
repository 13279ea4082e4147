/*
 * Static slots for a UserLogin.Push, a UserLogin.User and a server time, assigned from outside;
 * Init sets all three back to null.
 */
using Network.Api;

namespace Notification.Local
{
	/// <summary>
	/// ローカル通知に使うログイン時の情報を覚えておく（端末への登録は端末側）
	/// </summary>
	public static class Manager
	{
		public static UserLogin.Push LastPushChache { get; set; }
		public static UserLogin.User LastUserChache { get; set; }
		public static Base.ResponseBase.ServerTime LastKeyRecoveryChache { get; set; }

		public static void Init()
		{
			LastPushChache = null;
			LastUserChache = null;
			LastKeyRecoveryChache = null;
		}
	}
}
