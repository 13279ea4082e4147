using System;
using UnityEngine;
namespace Network.Api
{
	/// <summary>
	/// チュートリアル終了
	/// </summary>
	public class UserEndTutorial : Base
	{
		/// <summary> Single only</summary>
		public UserEndTutorial()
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
			/// Sent as a JSON number under "tutorial_type". Nothing here restricts its range.
			/// </summary>
			public int tutorial_type;
		}
		/// <summary> RESPONSE Data. </summary>
		[Serializable]
		public class ResponseData : ResponseBase
		{

		}

		/// <summary> API Path. </summary>
		public override string ApiPath { get { return "user/endTutorial"; } }

		/// <summary>  Post ｸﾗｽﾌﾟﾛﾊﾟﾃｨ</summary>
		public override PostBase Post { get { return post_data; } }

		/// <summary>  Response ｸﾗｽﾌﾟﾛﾊﾟﾃｨ</summary>
		public override ResponseBase Response { get { return response_data; } }

		/// <summary>
		/// JSON変換
		/// </summary>
		public override string PostToJson()
		{
			// ToJson writes public fields only, so tutorial_type is the only key this class adds.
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
			// ResponseData is empty, so only ResponseBase's fields are read.
			response_data = JsonUtility.FromJson<ResponseData>(json);
		}
	}
}
