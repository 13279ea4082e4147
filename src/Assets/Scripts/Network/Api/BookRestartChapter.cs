/*
 * Request for book/restartChapter, which adds chapter_id and choice_word_ids to the shared post
 * fields. JsonUtility serializes them by public field name. The response adds no fields of its
 * own, and with no OnFinish override, finishing only records the error, HTTP code and IsFinished
 * and calls OnRequestFinish.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Network.Api
{
	public class BookRestartChapter : Base
	{
		[Serializable]
		public class PostData : PostBase
		{
			public int	chapter_id;
			public string	choice_word_ids   ;
		}

		[Serializable]
		public class ResponseData : ResponseBase
		{
		}

		public PostData post_data = new PostData();
		public ResponseData response_data = new ResponseData();

		public override string	ApiPath{ get{ return "book/restartChapter" ; } }
		public override PostBase	Post{ get{ return post_data; } }
		public override ResponseBase	Response{ get{ return response_data; } }

		public override string PostToJson(){ return JsonUtility.ToJson( post_data ); }
		public override void PostFromJson			( string json ){ post_data = JsonUtility.FromJson<PostData>( json ); }
		public override void ResponseFromJson	( string json ){ response_data = JsonUtility.FromJson<ResponseData>( json ); }
	}
}
