/*
 * Keeps per-player settings in one lazily loaded instance saved under a hashed folder. Static
 * properties read and write the instance fields, so the first property access creates the instance
 * and loads it. Some setters also push the new value straight to the sound or notification
 * systems. Dates are stored as ticks and the language as an int, so every field stays a plain
 * serializable value.
 */
using System;
using System.IO;

using UnityEngine;
using Crypt;

[System.Serializable]
public class UserData : LocalSaveData, ISerializationCallbackReceiver
{
	protected override string TDESKEY
	{
		get {
			// ID作成コード（IDTool_Data）に設定したキーと同じもの
			return "YOUR_TDES_KEY";
		}
	}

	protected override string SavePath
	{
		get
		{
			// The path is rebuilt on every read from the current player ID, giving
			// persistentDataPath/<hash of ID>/<hash of "settings_data">, so each player ID gets
			// its own folder.
			_savePath = Path.Combine(Application.persistentDataPath, MD5.Hash(Network.Manager.PlayerId.ToString()));
			_savePath = Path.Combine(_savePath, MD5.Hash("settings_data"));
			return _savePath;
		}
	}

	private string _savePath;
	private static UserData _instance;
	public static UserData Instance
	{
		get
		{
			if (_instance == null)
			{
				// Load runs once, on first access, before any field is read.
				_instance = new UserData();
				_instance.Load();
			}
			return _instance;
		}
	}

	public bool _notification = true;
	public static bool IsNotification
	{
		get
		{
			// When the device-level setting is enabled, the notification manager's value wins and
			// the stored flag is ignored.
			return Notification.Manager.IsDeviceSettingEnabled ? Notification.Manager.IsEnabled : Instance._notification;
		}
		set
		{
			// While the device setting is enabled, assignments are dropped, so the stored flag
			// changes only when the app controls notifications itself.
			if(!Notification.Manager.IsDeviceSettingEnabled)
			{
				Instance._notification = value;

				if(TapjoyUnity.Tapjoy.IsConnected)
				{
					TapjoyUnity.Tapjoy.SetPushNotificationDisabled(!Instance._notification);
				}
			}
		}
	}

	public int _language;
	public static Network.LanguageId Language
	{
		get
		{
			// The value is kept as an int for serialization and cast back here. An out-of-range
			// int passes through unchecked.
			return (Network.LanguageId)Instance._language;
		}
		set
		{
			Instance._language = (int)value;
		}
	}

	public bool _facebookSignIn;
	public static bool IsFacebookSignIn
	{
		get
		{
			return Instance._facebookSignIn;
		}
		set
		{
			Instance._facebookSignIn = value;
		}
	}

	public bool _twitterSignIn;
	public static bool IsTwitterSignIn
	{
		get
		{
			return Instance._twitterSignIn;
		}
		set
		{
			Instance._twitterSignIn = value;
		}
	}

	public bool _instagramSignIn;
	public static bool IsInstagramSignIn
	{
		get
		{
			return Instance._instagramSignIn;
		}
		set
		{
			Instance._instagramSignIn = value;
		}
	}

	public bool _pinterestSignIn;
	public static bool IsPinterestignIn
	{
		get
		{
			return Instance._pinterestSignIn;
		}
		set
		{
			Instance._pinterestSignIn = value;
		}
	}

	public bool _bSoundOn = true;
	public static bool IsSoundOn
	{
		get
		{
			return Instance._bSoundOn;
		}
		set
		{
			Instance._bSoundOn = value;
			// Muting takes effect as soon as the value is set, not only when settings are next
			// loaded.
			Sound.Manager.IsMute = !Instance._bSoundOn;
		}
	}

	public long _lastReviewTime;
	public static DateTime LastReviewTime
	{
		get {
			// A field that was never set holds 0 ticks, which reads back as DateTime.MinValue.
			return new DateTime(Instance._lastReviewTime);
		}
		set {
			Instance._lastReviewTime = value.Ticks;
		}
	}

	public long _lastSnsTime;
	public static DateTime LastSnsTime
	{
		get {
			return new DateTime(Instance._lastSnsTime);
		}
		set {
			Instance._lastSnsTime = value.Ticks;
		}
	}

	public long _lastEnqueteTime;
	public static DateTime LastEnqueteTime
	{
		get {
			return new DateTime(Instance._lastEnqueteTime);
		}
		set {
			Instance._lastEnqueteTime = value.Ticks;
		}
	}

	/// <summary>
	/// Returns true only when Language was changed. With languages enabled, a stored value that is
	/// already a defined LanguageId is kept. Otherwise Japanese system language gives Japanese and
	/// every other language gives English. With languages disabled, the value is forced to English.
	/// </summary>
	public static bool SetDefaultLanguageIfNeed()
	{
		if(AppSettings.IsEnableLanguage)
		{
			//既にセットされている
			if(Enum.IsDefined(typeof(Network.LanguageId), Instance._language))
			{
				return false;
			}
		
			switch(Application.systemLanguage)
			{
				case SystemLanguage.Japanese:
					Language = Network.LanguageId.Japanese;
					break;

				default:
					Language = Network.LanguageId.English;
					break;
			}
		}
		else
		{
			if(Language == Network.LanguageId.English)
			{
				return false;
			}

			Language = Network.LanguageId.English;
		}

		return true;
	}

	/// <summary>
	/// Both serialization callbacks do nothing, so fields are serialized as they stand.
	/// </summary>
	public void OnBeforeSerialize() { }
	public void OnAfterDeserialize() { }
}
