/*
 * Starts a chapter on the server and, on success, stores the returned book parameters, book values
 * and global game parameters locally before listeners hear that the request finished. The book id
 * is looked up from the cached home data by chapter id. If that cache is absent it stays -1. The
 * chapter start is then reported to the ad event manager.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Network.Api
{
	public class BookStartChapter : Base
	{
		[Serializable]
		public class PostData : PostBase
		{
			public int	chapter_id;
			public int	is_first;
		}

		[Serializable]
		public class ResponseData : ResponseBase
		{
			/// <summary>
			/// These fields are spelled as the JSON keys, since JsonUtility matches by field name;
			/// renaming them would stop them being filled.
			/// </summary>
			public BookParamerer[] book_paramerer;
			public GameParameter[] game_parameter;
			public BookValue[] book_value;
		}

		[Serializable]
		public class BookParamerer
		{
			public int	id;
			public string	code;
			public string	name;
			public int	value;
		}

		[Serializable]
		public class GameParameter
		{
			public int id;
			public string	code;
			public string	name;
			public int value;
		}

		[Serializable]
		public class BookValue
		{
			public string	key;
			public string	value;
		}

		public PostData post_data = new PostData();
		public ResponseData response_data = new ResponseData();

		public override string	ApiPath{ get{ return "book/startChapter" ; } }
		public override PostBase	Post{ get{ return post_data; } }
		public override ResponseBase	Response{ get{ return response_data; } }

		public override string PostToJson(){ return JsonUtility.ToJson( post_data ); }
		public override void PostFromJson			( string json ){ post_data = JsonUtility.FromJson<PostData>( json ); }
		public override void ResponseFromJson	( string json ){ response_data = JsonUtility.FromJson<ResponseData>( json ); }

		public override void OnFinish( Error error ,long responseCode )
		{
			// Local data is written only when the request succeeded; either way base.OnFinish runs
			// afterwards.
			if( error == Error.None && response_data != null )
			{
				// BookIDを取得
				int bookId = -1;
				InfoGetHomeData.ResponseData home = Network.InGamePollingManager.HomeDataChache;
				if( home != null )
				{
					bookId = home.GetBookIdByChapterId( post_data.chapter_id );
				}

				// Loads the saved book data, overwrites it with the server's parameters and
				// values, clears per-chapter character data, then caches and saves, in that order.
				Adv.Data.Book.Manager book = new Adv.Data.Book.Manager();
				book.Load( bookId );
				book.Overwrite( response_data.book_paramerer ,response_data.book_value );
				book.CustomCharaData.ClearChapterData();
				book.SetCache();
				book.Save();

				Ad.Event.Manager.StartChapter( bookId, post_data.chapter_id );

				// Global parameters are skipped when the response has none, leaving the saved
				// values as they were.
				if( response_data.game_parameter != null )
				{
					Adv.Data.Global.Manager global = new Adv.Data.Global.Manager();
					global.Load();
					global.Overwrite( response_data.game_parameter );
					global.Save();
				}
			}
			base.OnFinish( error ,responseCode );
		}
	}
}
