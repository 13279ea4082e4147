using System;
using UnityEngine;
namespace Network.Api
{
	/// <summary>
	/// 相手の引き継ぎコードから データ取得
	/// </summary>
	public class UserGetTakeoverCodeOther : Base
	{
		/// <summary> Single only</summary>
		public UserGetTakeoverCodeOther()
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
			/// The code and its int type are sent together, the same pairing UserUpdateTakeoverCode
			/// uses.
			/// </summary>
			public string takeover_code;
			public int takeover_type;
		}
		/// <summary> RESPONSE Data. </summary>
		[Serializable]
		public class ResponseData : ResponseBase
		{
			/// <summary>
			/// Each of the three objects is initialized so that it is non-null before a reply is
			/// parsed.
			/// </summary>
			public TakeoverStatus takeover_status = new TakeoverStatus();
			public MyLogin my_login = new MyLogin();
			public OtherLogin other_login = new OtherLogin();
		}

		[Serializable]
		public class TakeoverStatus
		{
			public int status;
		}
		[Serializable]
		public class MyLogin
		{
			/// <summary>
			/// The wire values are strings. Last and First parse them on every read, so whatever
			/// StrToDateTime does with an empty or malformed value happens at property access, not
			/// inside FromJson.
			/// </summary>
			public string last;
			public string first;
			/// <summary>
			/// JsonUtility serializes fields only, so this property never appears in the JSON. The
			/// setter writes the formatted string back into last.
			/// </summary>
			public DateTime Last { get { return StrToDateTime(last); } set { last = DateTimeToStr(value); } }
			public DateTime First { get { return StrToDateTime(first); } set { first = DateTimeToStr(value); } }
		}
		[Serializable]
		public class OtherLogin
		{
			/// <summary>
			/// Same layout as MyLogin. The two separate types sit under the distinct keys my_login
			/// and other_login.
			/// </summary>
			public string last;
			public string first;
			public DateTime Last{ get { return StrToDateTime(last); } set { last = DateTimeToStr(value); } }
			public DateTime First { get { return StrToDateTime(first); } set { first = DateTimeToStr(value); } }
		}

		/// <summary> API Path. </summary>
		public override string ApiPath { get { return "user/getTakeoverCodeOther"; } }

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
			// Replaces response_data, so references to the previous login objects go stale.
			response_data = JsonUtility.FromJson<ResponseData>(json);
		}
	}
}
