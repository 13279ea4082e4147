/*
 * Holds one login call: the request fields sent to "user/login" and the response layout they come
 * back in. PostToJson serializes post_data with JsonUtility, and ResponseFromJson swaps in a newly
 * parsed response_data. OnFinish then spreads that response across the app. On success it stores
 * it in the static LastResponse and applies item counts to the diamond, key and no-ad parameters.
 * It also passes server time to the timers and hands messages, configs, URLs, push and user data
 * to other managers. ResponseFromJson has to run before OnFinish, or OnFinish works on the empty
 * instance created with the object.
 */
using System;
using UnityEngine;

namespace Network.Api
{
	/// <summary>
	/// ログイン
	/// </summary>
	public class UserLogin : Base
	{
		/// <summary>
		/// 直近のレスポンス結果を取得
		/// </summary>
		public static ResponseData LastResponse
		{
			// Static, so every UserLogin instance shares it; it is set only by an error-free
			// OnFinish, so a failed login leaves the previous success in place, and it is null
			// before the first one.
			get; private set;
		}
		
		/// <summary> Single only</summary>
		public UserLogin()
		{
		}
		/// <summary> POST Properties. </summary>
		public PostData post_data = new PostData();

		/// <summary> RESPONSE Properties. </summary>
		public ResponseData response_data = new ResponseData();

		
		[Serializable]
		public class Tutorial
		{
			public TutorialList[] list;

			public TutorialList Get(TutorialType type)
			{ 
				// Returns the first entry whose type equals the enum's integer value, or null when
				// none match; list must not be null, since Array.Find throws on a null array.
				return Array.Find(list, (entry) => { return entry.type == (int)type; } );
			}
		}

		/// <summary> POST Data. </summary>
		[Serializable]
		public class PostData : PostBase
		{
			public string auth_code;
			public string term_id;
			public string tracker_name;
			public string country_code;
			public int platform_id;
			public Config[] config;
		}
		[Serializable]
		public class Config
		{
			public int id;
			public int value;
		}


		/// <summary> RESPONSE Data. </summary>
		[Serializable]
		public class ResponseData : ResponseBase
		{
			public Player player = new Player();
			public UserConfig user_config = new UserConfig();
			public Item item = new Item();
			public Tutorial tutorial = new Tutorial();
			public ServerMessage server_message = new ServerMessage();
			public ServerUrl server_url = new ServerUrl();
			public Push push = new Push();
			public User user = new User();
			public Session session = new Session();
		}

		[Serializable]
		public class Player
		{
			public int is_created;
			public int is_genre_selected;
			public int id;
		}

		[Serializable]
		public class UserConfig
		{
			public UserConfigList[] list;
		}
		[Serializable]
		public class UserConfigList
		{
			public int id;
			public int value;
		}

		[Serializable]
		public class Item
		{
			public ItemList[] list;
		}
		[Serializable]
		public class ItemList
		{
			public int id;
			public int paid_count;
			public int free_count;
		}


		[Serializable]
		public class TutorialList
		{
			public int type;
			public int status;
			public Text[] text;
		}
		[Serializable]
		public class Text
		{
			public int page;
			public string title;
			public string message;
		}

		[Serializable]
		public class ServerMessage
		{
			public ServerMessageList[] list;
		}
		[Serializable]
		public class ServerMessageList
		{
			public int type;
			public string message;
		}

		[Serializable]
		public class ServerUrl
		{
			public ServerUrlList[] list;
		}
		[Serializable]
		public class ServerUrlList
		{
			public int type;
			public string url;
		}

		[Serializable]
		public class Push
		{
			public PushList[] list;
		}
		[Serializable]
		public class PushList
		{
			public int id;
			public int type;
			public int value;
			public string message;
			public string title;
		}
		[Serializable]
		public class User
		{
			public string create;
			public DateTime Create { get { return StrToDateTime(create); } set { create = DateTimeToStr(value); } }
		}

		[Serializable]
		public class Session
		{
			public string id;
		}

		/// <summary>
		/// レスポンス後処理.
		/// </summary>
		public override void OnFinish(Error error, long responseCode)
		{
			if (error == Error.None)
			{
				// Assigned before the null check below, so a null response_data also clears
				// LastResponse.
				LastResponse = response_data;
				if (response_data != null)
				{
					{
						//ログボ設定
						if (response_data.item != null && response_data.item.list != null)
						{
							// Null entries are skipped and unmatched ids fall through the switch,
							// as KeyRecoveryCount does; for NoAd, free_count 1 and paid_count 2
							// pass 3 to SetNoAD.
							foreach (ItemList item in response_data.item.list)
							{
								if (item == null) { continue; }
								switch (item.id)
								{
									case (int)ItemId.Diamond: DiaParam.SetDiaParameters(item.free_count, item.paid_count); break;
									case (int)ItemId.Key: KeyParam.SetKeyParameters(item.free_count, item.paid_count); break;
									case (int)ItemId.NoAd: NoADParam.SetNoAD(item.free_count + item.paid_count); break;
									case (int)ItemId.KeyRecoveryCount: break;
								}
							}
						}
					}
					// Only the game timer is guarded here; KeyRecoveryManager below receives
					// server_time even when it is null.
					if (response_data.server_time != null)
					{
						//タイマーサーバー時間設定
						GameTimer.SettingServerBaseTime(response_data.server_time.base_time);
					}
					//サーバー時間設定
					Home.KeyRecoveryManager.SetServerTimeParameter(response_data.server_time);

					Network.Messages.Set(response_data);
					UserConfigs.Setup(response_data.user_config);
					UrlConfigs.Setup(response_data.server_url);
					// Caches the push, user and server-time sections on the local notification
					// manager.
					Notification.Local.Manager.LastPushChache = response_data.push;
					Notification.Local.Manager.LastUserChache = response_data.user;
					Notification.Local.Manager.LastKeyRecoveryChache = response_data.server_time;
				}
			}
			// Runs last on both success and error, after any local state has been updated.
			base.OnFinish(error, responseCode);
		}

		/// <summary> API Path. </summary>
		public override string ApiPath { get { return "user/login"; } }

		/// <summary>  Post ｸﾗｽﾌﾟﾛﾊﾟﾃｨ</summary>
		public override PostBase Post { get { return post_data; } }

		/// <summary>  Response ｸﾗｽﾌﾟﾛﾊﾟﾃｨ</summary>
		public override ResponseBase Response { get { return response_data; } }

		/// <summary>
		/// JSON変換
		/// </summary>
		public override string PostToJson()
		{
			return JsonUtility.ToJson(post_data);
		}

		/// <summary>
		/// Json を PostData にキャストする
		/// </summary>
		public override void PostFromJson(string json)
		{
			post_data = JsonUtility.FromJson<PostData>(json);
		}

		/// <summary>
		/// Json を ResponseData にキャストする
		/// </summary>
		public override void ResponseFromJson(string json)
		{
			// Replaces the instance, so a reference taken earlier through Response still points to
			// the old object.
			response_data = JsonUtility.FromJson<ResponseData>(json);
		}
	}
}
