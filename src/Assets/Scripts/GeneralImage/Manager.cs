using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using AssetBundles;

namespace GeneralImage
{
	/// <summary>
	/// Server images by id (<asset url>images/<id>, or the id itself when it is an url),
	/// kept in memory and in ImageSavePath. The downloads run here, a few at a time.
	/// </summary>
	public class Manager : BehaviourSingleton<Manager>
	{
		public enum LoadType
		{
			LoadOnly,			// memory or file, never the server
			LoadOrDownload,		// memory, file, then the server
		}

		private class Request
		{
			public string id;
			public bool bDownload;
			public bool bForce;		// skip memory and file
			public List<Action<Texture2D>> onLoaded = new List<Action<Texture2D>>();
			public List<Action<AssetBundleError>> onError = new List<Action<AssetBundleError>>();
		}

		private const int MaxRunning = 3;

		private static Manager host;
		private static readonly Dictionary<string, Texture2D> cache = new Dictionary<string, Texture2D>();
		private static readonly List<Request> queue = new List<Request>();
		private static readonly List<Request> running = new List<Request>();

		public static string ImageSavePath { get { return Path.Combine( Application.persistentDataPath, "GeneralImage" ) + "/"; } }

		protected override void Awake()
		{
			base.Awake();
			if( host == null ) { host = this; }
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if( host != this ) { return; }

			host = null;
			cache.Clear();
			queue.Clear();
			running.Clear();
		}

		#region public

		/// <summary>
		/// onLoaded gets the texture, or null when there is none. bPriority: ahead of the queued downloads.
		/// </summary>
		public static void Load( string id, Action<Texture2D> onLoaded, LoadType type = LoadType.LoadOrDownload, string tag = "", bool bPriority = false )
		{
			Texture2D tex;
			if( !string.IsNullOrEmpty( id ) && cache.TryGetValue( id, out tex ) && tex != null )
			{
				Call( onLoaded, tex );
				return;
			}
			AddRequest( id, type == LoadType.LoadOrDownload, false, bPriority, onLoaded, null );
		}

		/// <summary>
		/// Sets the texture's mainTexture once loaded
		/// </summary>
		public static void Load( string id, UITexture texture, LoadType type = LoadType.LoadOrDownload, string tag = "", bool bPriority = false )
		{
			Load( id, ( Texture2D tex ) =>
			{
				if( texture != null && tex != null ) { texture.mainTexture = tex; }
			}, type, tag, bPriority );
		}

		/// <summary>
		/// Downloads again from the server; onError comes before onLoaded(null) on failure
		/// </summary>
		public static void Download( string id, Action<Texture2D> onLoaded, Action<AssetBundleError> onError )
		{
			AddRequest( id, true, true, false, onLoaded, onError );
		}

		public static bool IsExistFile( string id )
		{
			return !string.IsNullOrEmpty( id ) && File.Exists( GetFilePath( id ) );
		}

		/// <summary>
		/// Forgets the textures in memory (yieldable)
		/// </summary>
		public static IEnumerator ClearCacheAll()
		{
			cache.Clear();
			return AssetBundles.Manager.Done();
		}

		/// <summary>
		/// Forgets the textures in memory but keep (yieldable)
		/// </summary>
		public static IEnumerator ClearCacheWithout( Texture keep )
		{
			var ids = new List<string>();
			foreach( var pair in cache )
			{
				if( keep == null || pair.Value != keep ) { ids.Add( pair.Key ); }
			}
			foreach( string id in ids ) { cache.Remove( id ); }
			return AssetBundles.Manager.Done();
		}

		/// <summary>
		/// Deletes the saved files of the images (yieldable)
		/// </summary>
		public static IEnumerator DeleteCache( string[] ids )
		{
			if( ids != null )
			{
				foreach( string id in ids )
				{
					if( string.IsNullOrEmpty( id ) ) { continue; }
					cache.Remove( id );
					try { File.Delete( GetFilePath( id ) ); }
					catch( Exception e ) { Debug.LogWarning( "GeneralImage: can't delete " + id + ": " + e.Message ); }
				}
			}
			return AssetBundles.Manager.Done();
		}

		#endregion

		#region queue

		private static void AddRequest( string id, bool bDownload, bool bForce, bool bPriority, Action<Texture2D> onLoaded, Action<AssetBundleError> onError )
		{
			// same image already asked for in the same way: wait for it
			Request req = queue.Find( r => r.id == id && r.bDownload == bDownload && r.bForce == bForce );
			if( req == null ) { req = running.Find( r => r.id == id && r.bDownload == bDownload && r.bForce == bForce ); }

			if( req == null )
			{
				req = new Request() { id = id, bDownload = bDownload, bForce = bForce };
				if( bPriority ) { queue.Insert( 0, req ); }
				else { queue.Add( req ); }
			}
			else if( bPriority && queue.Remove( req ) )
			{
				queue.Insert( 0, req );
			}

			if( onLoaded != null ) { req.onLoaded.Add( onLoaded ); }
			if( onError != null ) { req.onError.Add( onError ); }

			Next();
		}

		private static void Next()
		{
			while( running.Count < MaxRunning && queue.Count > 0 )
			{
				Request req = queue[0];
				queue.RemoveAt( 0 );
				running.Add( req );
				StartCoroutineByInstance( Process( req ) );
			}
		}

		private static IEnumerator Process( Request req )
		{
			// answers come at least one frame later, like a download
			yield return null;

			Texture2D tex = null;
			AssetBundleError error = AssetBundleError.None;

			if( string.IsNullOrEmpty( req.id ) )
			{
				error = AssetBundleError.UnknownError;
			}
			else
			{
				if( !req.bForce )
				{
					cache.TryGetValue( req.id, out tex );
					if( tex == null ) { tex = LoadFile( req.id ); }
				}

				if( tex == null && req.bDownload )
				{
					byte[] data = null;
					yield return AssetBundles.Manager.Download( GetUrl( req.id ), d => data = d );

					if( data == null )
					{
						error = AssetBundleError.DownloadFailed;
					}
					else if( ( tex = MakeTexture( req.id, data ) ) == null )
					{
						error = AssetBundleError.DownloadFailed;
					}
					else if( !AssetBundles.Manager.WriteFile( GetFilePath( req.id ), data ) )
					{
						error = AssetBundleError.FileSaveFailed;
					}
				}
			}

			if( tex != null ) { cache[req.id] = tex; }

			running.Remove( req );
			Next();

			if( error != AssetBundleError.None )
			{
				foreach( var cb in req.onError ) { Call( cb, error ); }
			}
			foreach( var cb in req.onLoaded ) { Call( cb, tex ); }
		}

		#endregion

		#region helpers

		private static Texture2D LoadFile( string id )
		{
			string path = GetFilePath( id );
			if( !File.Exists( path ) ) { return null; }

			try { return MakeTexture( id, File.ReadAllBytes( path ) ); }
			catch( Exception e )
			{
				Debug.LogWarning( "GeneralImage: can't read " + path + ": " + e.Message );
				return null;
			}
		}

		private static Texture2D MakeTexture( string id, byte[] data )
		{
			var tex = new Texture2D( 2, 2 );
			if( !tex.LoadImage( data ) )
			{
				Debug.LogWarning( "GeneralImage: " + id + " is not an image" );
				return null;
			}
			tex.name = id;
			return tex;
		}

		private static bool IsUrl( string id )
		{
			return id.StartsWith( "http://", StringComparison.OrdinalIgnoreCase ) || id.StartsWith( "https://", StringComparison.OrdinalIgnoreCase );
		}

		private static string GetUrl( string id )
		{
			return IsUrl( id ) ? id : AssetBundles.Manager.GetUrl( "images/" + Uri.EscapeDataString( id ) );
		}

		// plain ids name their file, urls and odd ids go by their md5
		private static string GetFilePath( string id )
		{
			bool plain = !IsUrl( id ) && Regex.IsMatch( id, "^[A-Za-z0-9_.-]+$" ) && id != "." && id != "..";
			return ImageSavePath + ( plain ? id : Crypt.MD5.Hash( id ) );
		}

		private static void Call<T>( Action<T> callback, T value )
		{
			if( callback == null ) { return; }
			try { callback( value ); }
			catch( Exception e ) { Debug.LogException( e ); }
		}

		#endregion
	}
}
