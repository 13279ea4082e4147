/*
 * Sends the open-chapter request for post_data.chapter_id and, on success, applies the reply to
 * local state. The server time goes to the key-recovery timer and the notification cache. Each
 * returned item count overwrites the matching diamond, key or no-ad parameter. A fall in diamonds
 * is reported to the ad event manager with the book found for the chapter, and a fall in diamonds
 * or keys updates quest progress. base.OnFinish runs last on every path, so listeners see the
 * updated values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Network.Api
{
	public class BookOpenChapter : Base
	{
		[Serializable]
		public class PostData : PostBase
		{
			public int    chapter_id      ;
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

		public override string	ApiPath{ get{ return "book/openChapter" ; } }
		public override PostBase	Post{ get{ return post_data; } }
		public override ResponseBase	Response{ get{ return response_data; } }

		public override string PostToJson(){ return JsonUtility.ToJson( post_data ); }
		public override void PostFromJson			( string json ){ post_data = JsonUtility.FromJson<PostData>( json ); }
		public override void ResponseFromJson	( string json ){ response_data = JsonUtility.FromJson<ResponseData>( json ); }

		public override void OnFinish( Error error ,long responseCode )
		{
			// On any error no local value is touched, but listeners are still notified.
			if( error != Error.None )
			{
				base.OnFinish( error ,responseCode );
				return;
			}

			if( response_data != null )
			{
				if( response_data.server_time != null )
				{
					Home.KeyRecoveryManager.SetServerTimeParameter( response_data.server_time );
					Notification.Local.Manager.LastKeyRecoveryChache = response_data.server_time;
				}

				if( response_data.item != null )
				{
					if( response_data.item.list != null )
					{
						foreach( List item in response_data.item.list )
						{
							if( item == null )
							{
								continue;
							}

							switch( item.id )
							{
							case (int)ItemId.Diamond:
								{
									// Counts are replaced, not added, so the spend is a
									// difference: if TotalDia reads 50 before and 30 after, 20 is
									// reported as used; an unchanged or higher total reports
									// nothing.
									long before = DiaParam.TotalDia;

									DiaParam.FreeDia = item.free_count;
									DiaParam.PurchaseDia = item.paid_count;

									if( DiaParam.TotalDia < before )
									{
										int bookId = GetBookId();

										// ダイヤを使用した事を記録
										Ad.Event.Manager.UseDiamond( bookId ,post_data.chapter_id ,(int)(before - DiaParam.TotalDia ) );

										// クエストの進捗更新
										QuestManager.UpdateItemQuestProgress( (int)ItemId.Diamond );
									}
								}
								break;

							case (int)ItemId.Key:
								{
									long before = KeyParam.TotalKey;

									KeyParam.FreeKey = item.free_count;
									KeyParam.PurchaseKey = item.paid_count;

									if( KeyParam.TotalKey < before )
									{
										// クエストの進捗更新
										QuestManager.UpdateItemQuestProgress( (int)ItemId.Key );
									}
								}
								break;

							case (int)ItemId.NoAd:
							{
								// Free and paid counts are summed into a single value for SetNoAD.
								NoADParam.SetNoAD( item.free_count + item.paid_count );
							}
							break;

							// Item ids other than diamond, key and no-ad are ignored.
							default:
								break;
							}
						}
					}
				}
			}

			base.OnFinish( error ,responseCode );
		}

		/// <summary>
		/// ChapterIdからBookIdを取得する
		/// </summary>
		/// <returns></returns>
		private int GetBookId()
		{
			// Walks the cached home data genre by genre and returns the id of the first book whose
			// chapter list contains post_data.chapter_id; 0 means no cache or no match.
			InfoGetHomeData.ResponseData homeData = InGamePollingManager.HomeDataChache;
			if( homeData == null || homeData.book_list == null || homeData.book_list.genre == null )
			{
				return 0;
			}

			foreach( InfoGetHomeData.Genre genre in homeData.book_list.genre )
			{
				if( genre.book == null )
				{
					continue;
				}

				foreach( InfoGetHomeData.Book book in genre.book )
				{
					if( book.chapter == null )
					{
						continue;
					}

					if( book.chapter.Any( a => a.id == this.post_data.chapter_id ) )
					{
						return book.id;
					}
				}
			}

			return 0;
		}
	}
}
