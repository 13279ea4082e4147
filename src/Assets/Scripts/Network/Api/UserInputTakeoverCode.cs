using System;
using UnityEngine;
namespace Network.Api
{
	/// <summary>
	/// 引き継ぎ処理
	/// </summary>
	public class UserInputTakeoverCode : Base
	{
		/// <summary> Single only</summary>
		public UserInputTakeoverCode()
		{
		}
		/// <summary> POST Properties. </summary>
		public PostData post_data = new PostData();

		/// <summary> RESPONSE Properties. </summary>
		public ResponseData response_data = new ResponseData();

		/// <summary> POST Data. </summary>
		[Serializable]
		public class PostData : PostBase
		{
			/// <summary>
			/// All fields are sent as JSON through JsonUtility, so unset strings go out as empty
			/// and ints as 0.
			/// </summary>
			public int platform_id;
			public string takeover_code;
			public int takeover_type;
			public string term_id;
			/// <summary>
			/// Optional settings applied with the takeover, as id/value pairs using the enums
			/// below.
			/// </summary>
			public UserConfig[] user_config;

			// user_config[].id / value
			public enum UserConfigId { Notification = 3 }
			/// <summary>
			/// Notification (id 3) is switched off with 0 and on with 1.
			/// </summary>
			public enum UserConfigValue { Disable = 0, Enable = 1 }
		}
		[Serializable]
		public class UserConfig
		{
			public int id;
			public int value;
		}


		/// <summary> RESPONSE Data. </summary>
		[Serializable]
		public class ResponseData : ResponseBase
		{
			/// <summary>
			/// The id of the account taken over. JsonUtility leaves it at 0 when the field is
			/// missing.
			/// </summary>
			public TakeoverUser takeover_user = new TakeoverUser();
		}
		
		[Serializable]
		public class TakeoverUser
		{
			public int id;
		}

		/// <summary> API Path. </summary>
		public override string ApiPath { get { return "user/inputTakeoverCode"; } }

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
			response_data = JsonUtility.FromJson<ResponseData>(json);
		}
	}
}
