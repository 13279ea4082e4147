/*
 * Describes the book/endChapter call. It posts the chapter id, the book parameters and the
 * key/value pairs, and reads back item counts. When Manager finishes the call it runs OnFinish,
 * which copies the counts into the diamond and key parameters on success and then hands on to the
 * base.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Network.Api
{
	public class BookEndChapter : Base
	{
		[Serializable]
		public class PostData : PostBase
		{
			public int	chapter_id;
			public BookParameter[]	book_parameter;
			public BookValue[]	book_value;
		}

		[Serializable]
		public class BookParameter
		{
			public int	id;
			public int	value;
		}

		// book/startChapter の book_value で戻ってくる
		[Serializable]
		public class BookValue
		{
			public string	key;
			public string	value;
		}

		[Serializable]
		public class ResponseData : ResponseBase
		{
			public Item item = new Item();
		}

		[Serializable]
		public class Item
		{
			public List[] list;
		}

		[Serializable]
		public class List
		{
			public int id;
			public int paid_count;
			public int free_count;
		}

		public PostData post_data = new PostData();
		public ResponseData response_data = new ResponseData();

		public override string	ApiPath{ get{ return "book/endChapter" ; } }
		public override PostBase	Post{ get{ return post_data; } }
		public override ResponseBase	Response{ get{ return response_data; } }

		public override string PostToJson(){ return JsonUtility.ToJson( post_data ); }
		public override void PostFromJson			( string json ){ post_data = JsonUtility.FromJson<PostData>( json ); }
		public override void ResponseFromJson	( string json ){ response_data = JsonUtility.FromJson<ResponseData>( json ); }

		public override void OnFinish( Error error ,long responseCode )
		{
			// 作品クリアで貰ったアイテムを反映
			if( error == Error.None && response_data != null && response_data.item != null && response_data.item.list != null )
			{
				foreach( List item in response_data.item.list )
				{
					if( item == null ) { continue; }
					switch( item.id )
					{
					// Ids other than Diamond and Key, such as NoAd, are skipped here. Counts are
					// passed with the free count first and the paid count second.
					case (int)ItemId.Diamond:	DiaParam.SetDiaParameters( item.free_count ,item.paid_count );	break;
					case (int)ItemId.Key:		KeyParam.SetKeyParameters( item.free_count ,item.paid_count );	break;
					}
				}
			}
			// Runs on every outcome, including failure and Canceled, and only after any item
			// counts have been applied.
			base.OnFinish( error ,responseCode );
		}
	}
}
