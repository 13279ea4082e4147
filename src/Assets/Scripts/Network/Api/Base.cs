/*
 * Defines the common shape of every server API request, which subclasses specialize by overriding
 * ApiPath, Post, Response and the JSON hooks. The post body carries player, session, version,
 * local time and checksum fields. The response carries API status, store URLs and server time.
 * Send clears IsFinished, passes the request to Manager.AddQueue and returns an Operation for a
 * Unity coroutine to yield on. OnFinish records the error and HTTP code, marks the request
 * finished and then invokes OnRequestFinish, which ends the Operation's wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Network.Api
{
	public class Base
	{
		[Serializable]
		public class PostBase
		{
			public int	player_id      ;
			public string	session_id   ;
			public int version_id;
			public string	local_time;
			public string	check_sum;
		}

		[Serializable]
		public class ResponseBase
		{
			[Serializable]
			public class ApiStatus
			{
				public int api_status;

				/// <summary>
				/// True when the numeric status from the server equals the given AppStatus value,
				/// compared as an int.
				/// </summary>
				public bool Is( AppStatus status ) { return api_status == (int)status; }
			}
			public ApiStatus api_status = new ApiStatus();

			[Serializable]
			public class StoreUrl
			{
				[Serializable]
				public class List
				{
					public int platform_id;
					public string url;
				}
				public List[] list;
			}
			public StoreUrl store_url = new StoreUrl();

			// サーバー時間
			[Serializable]
			public class ServerTime
			{
				public string	base_time;
				public string	full_time;

				/// <summary>
				/// Both properties parse again on each read; an unparsable or null string yields
				/// the current local time instead of throwing.
				/// </summary>
				public DateTime BaseTime { get { return Base.StrToDateTime( base_time ); } }
				public DateTime FullTime { get { return Base.StrToDateTime( full_time ); } }
			}
			public ServerTime server_time = new ServerTime();
		}

		public Action<Base> OnRequestFinish;

		public virtual string ApiPath { get{ return string.Empty; } }
		public virtual PostBase Post { get{ return null; } }
		public virtual ResponseBase Response { get{ return null; } }
		public bool	IsDisplayModalIfFailed{ get; set; }

		public Error Error			{ get; private set; }
		public long HttpResponseCode	{ get; private set; }
		public bool IsFinished	{ get; private set; }

		public virtual string PostToJson(){ return string.Empty; }
		public virtual void PostFromJson			( string json ){ }
		public virtual void ResponseFromJson	( string json ){ }

		public virtual void OnFinish( Error error ,long responseCode )
		{
			// IsFinished is set before the callback runs, so a handler or a polled Operation
			// already sees the request as done.
			IsFinished = true;

			Error = error;
			HttpResponseCode = responseCode;

			if( OnRequestFinish != null )
			{
				OnRequestFinish( this );
			}
		}

		public static DateTime StrToDateTime( string str )
		{
			DateTime time;
			if( DateTime.TryParse( str ,out time ) == false )
			{
				time = DateTime.Now;
			}
			return time;
		}

		public static string DateTimeToStr( DateTime time )
		{
			// Gives a four-digit year, month, day, 24-hour time and a UTC offset such as +09:00.
			return time.ToString( "yyyy-MM-dd HH:mm:ss zzz" );
		}

		public virtual Operation Send()
		{
			IsFinished = false;

			Manager.AddQueue( this );

			return new Base.Operation( this );
		}

		/// <summary>
		/// MoveNext returns true until the request's IsFinished flag is set, so Unity keeps
		/// stepping it once per frame; Current is always null.
		/// </summary>
		public class Operation : IEnumerator
		{
			Api.Base api;

			public Operation( Api.Base _api )
			{
				api = _api;
			}

			// Enumeratorの実装
			public object Current { get { return null; } }

			/// <summary>
			/// 処理が終了したか
			/// </summary>
			public bool IsDone { get { return api != null && api.IsFinished; } }

			/// <summary>
			/// Unityコルーチンを動かす
			/// </summary>
			/// <returns></returns>
			public bool MoveNext() { return api == null || api.IsFinished == false; }

			public void Reset() { }
		}
	}
}
