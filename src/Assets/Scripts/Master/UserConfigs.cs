/*
 * Applies server-sent user config entries to cached settings. Each entry's id selects which
 * setting its value updates. Setup only overwrites settings that appear in the list, so earlier
 * values persist otherwise.
 */
using Network;
using static Network.Api.UserLogin;

public class UserConfigs : Singleton<UserConfigs>
{
	// ユーザーコンフィグ値
	private LanguageId _languageId;
	private int _jpyMode=0;
	private bool _isExistUser;

	public static LanguageId LanguageId { get { return Instance._languageId; } }
	public static void SetJPYMode(bool flag){Instance._jpyMode =flag ? 1 : 0;}
	public static bool IsJPYMode(){return Instance._jpyMode == 1;}

	public static bool IsExistUser { get { return Instance._isExistUser; } }

	public static void Setup(UserConfig user_configs)
	{
        if (user_configs == null)
        {
            return;
        }
        if (user_configs.list == null)
        {
            return;
        }

		foreach (var config in user_configs.list)
		{
            if (config == null)
            {
                continue;
            }

			// Ids outside these four cases are ignored.
			switch ((ConfigTypeId)config.id)
			{
			case ConfigTypeId.Language:
				// The raw value is cast straight to LanguageId without a range check.
				Instance._languageId = (LanguageId)config.value;
				break;
			case ConfigTypeId.JpyMode:
				// Values other than 1 make IsJPYMode false.
				Instance._jpyMode = config.value;
				break;
			case ConfigTypeId.PushFlag:
                // The server flag is applied only when the device-side notification setting is not
                // enabled. It is then saved immediately to UserData.
                if( !Notification.Manager.IsDeviceSettingEnabled )
                {
                    UserData.IsNotification = config.value != 0 ? true : false;
                    // 保存
                    UserData.Instance.Save();
                }
				break;
			case ConfigTypeId.ExistingUserFlag:
				// Any nonzero value marks an existing user.
				Instance._isExistUser=config.value != 0;
				break;
			}
		}
	}
}
