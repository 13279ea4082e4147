/*
 * Describes the book/getFirstGenre call, which posts only the common fields and reads back a list
 * of genres plus a book and chapter to resume. ResponseFromJson replaces the pre-created response
 * object with one built from the reply.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Network.Api
{
	public class BookGetFirstGenre : Base
	{
		[Serializable]
		public class PostData : PostBase
		{
		}

		[Serializable]
		public class ResponseData : ResponseBase
		{
			public FirstGenre first_genre = new FirstGenre();
		}

		[Serializable]
		public class FirstGenre
		{
			// ゲストデータがあれば続きの作品
			public int	book_id;
			public int	chapter_id;
			public List[]	list;
		}

		[Serializable]
		public class List
		{
			public string	genre_name;
			public string	image;
			public int	book_id;
			public int	chapter_id;
		}

		public PostData post_data = new PostData();
		/// <summary>
		/// Created up front so that readers find an empty response rather than null before any
		/// reply arrives.
		/// </summary>
		public ResponseData response_data = new ResponseData();

		public override string	ApiPath{ get{ return "book/getFirstGenre" ; } }
		public override PostBase	Post{ get{ return post_data; } }
		public override ResponseBase	Response{ get{ return response_data; } }

		public override string PostToJson(){ return JsonUtility.ToJson( post_data ); }
		public override void PostFromJson			( string json ){ post_data = JsonUtility.FromJson<PostData>( json ); }
		public override void ResponseFromJson	( string json ){ response_data = JsonUtility.FromJson<ResponseData>( json ); }
	}
}
