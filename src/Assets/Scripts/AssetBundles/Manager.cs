/*
 * Downloads a manifest and bundle files over HTTP, keeps them on disk under persistent data, and
 * opens bundles into memory with tags for unloading them together. Each public call returns an
 * Operation at once and runs a coroutine on the singleton instance that finishes it. _LoadAsset
 * runs _DownloadAsset first, unless useLocal is set and a file exists, then opens the bundle once
 * and reuses it from the loaded table. The MD5 of each file is computed lazily and memoized, and
 * downloads and deletions keep that memo in step with the disk. All state is static and is cleared
 * only when the hosting instance is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace AssetBundles
{
	/// <summary>
	/// Asset bundles from the CDN (Network.ServerConfig.AssetUrl):
	/// "manifest" lists the bundles with their md5, "bundles/<name>" is a bundle file.
	/// Bundles are kept in AssetSavePath and downloaded again only when their md5 differs from the manifest.
	/// </summary>
	public class Manager : BehaviourSingleton<Manager>
	{
		/// <summary>
		/// JsonUtility needs [Serializable] and public fields; hash is the bundle's md5 as hex
		/// text, compared with the file's md5 by IsSameHash.
		/// </summary>
		[Serializable]
		private class BundleInfo
		{
			public string name;
			public string hash;
			public long size;
		}

		/// <summary>
		/// Root object of the manifest JSON; a missing bundles array makes _DownloadManifest report
		/// DownloadFailed.
		/// </summary>
		[Serializable]
		private class ManifestData
		{
			public string version;
			public BundleInfo[] bundles;
		}

		/// <summary>
		/// An open bundle plus every category it was loaded under; UnloadAssetByTag drops the whole
		/// bundle when any one of its tags matches.
		/// </summary>
		private class LoadedBundle
		{
			public AssetBundle bundle;
			public HashSet<string> tags = new HashSet<string>();
		}

		private const string ManifestFileName = "manifest";

		/// <summary>
		/// The first instance to Awake; only that instance clears the shared tables in OnDestroy.
		/// </summary>
		private static Manager host;
		private static Dictionary<string, BundleInfo> manifest;		// null until downloaded
		private static readonly Dictionary<string, LoadedBundle> loaded = new Dictionary<string, LoadedBundle>();
		/// <summary>
		/// md5 per bundle name, so IsSameHash reads each file only once; it must be replaced or
		/// removed whenever a file is written or deleted, or an outdated file would still pass the
		/// hash check.
		/// </summary>
		private static readonly Dictionary<string, string> fileHashes = new Dictionary<string, string>();
		/// <summary>
		/// Names with a fetch in flight; _DownloadAsset waits while its name is here, so two
		/// requests never write the same file at once.
		/// </summary>
		private static readonly HashSet<string> downloading = new HashSet<string>();

		/// <summary>
		/// Ends with "/", so GetFilePath can append a name directly and DeleteCache can cut the
		/// root off a full path by its length.
		/// </summary>
		public static string AssetSavePath { get { return Path.Combine( Application.persistentDataPath, "AssetBundles" ) + "/"; } }

		public static bool IsExistManifest { get { return manifest != null; } }

		protected override void Awake()
		{
			base.Awake();
			// A later instance leaves host as it is, so the statics keep their owner.
			if( host == null ) { host = this; }
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Instances other than host leave the shared state alone.
			if( host != this ) { return; }

			// the host only goes with the whole engine: forget everything
			host = null;
			manifest = null;
			loaded.Clear();
			fileHashes.Clear();
			downloading.Clear();
		}

		#region public

		/// <summary>
		/// The manifest is replaced only when the download, parse and save all succeed; yield the
		/// Operation and then read Error.
		/// </summary>
		public static Operation DownloadManifest()
		{
			var ope = new Operation();
			StartCoroutineByInstance( _DownloadManifest( ope ) );
			return ope;
		}

		/// <summary>
		/// Bundle names of the manifest matching pattern ('*' and '?' wildcards)
		/// </summary>
		public static string[] GetAssetNames( string pattern )
		{
			// Empty when the manifest hasn't been downloaded yet.
			var list = new List<string>();
			if( manifest != null )
			{
				foreach( string name in manifest.Keys )
				{
					if( IsMatch( name, pattern ) ) { list.Add( name ); }
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// The bundle is in the cache (and matches the manifest when the manifest lists it)
		/// </summary>
		public static bool IsExistFile( string assetBundleName )
		{
			if( !File.Exists( GetFilePath( assetBundleName ) ) ) { return false; }

			BundleInfo info;
			// With no manifest, or a name it doesn't list, any cached file counts as valid.
			if( manifest == null || !manifest.TryGetValue( assetBundleName, out info ) ) { return true; }
			return IsSameHash( assetBundleName, info );
		}

		/// <summary>
		/// Downloads the bundle unless the cached file matches the manifest
		/// </summary>
		public static Operation DownloadAsset( string assetBundleName )
		{
			var ope = new Operation();
			StartCoroutineByInstance( _DownloadAsset( assetBundleName, ope ) );
			return ope;
		}

		/// <summary>
		/// Loads an asset of a bundle. useLocal: use the cached file as it is when there is one.
		/// category: tag for UnloadAssetByTag. type: may be null, the asset is made by GetAsset&lt;T&gt;.
		/// </summary>
		public static Operation LoadAsset( string assetBundleName, string assetName, Type type, string category = "", bool useLocal = false )
		{
			var ope = new Operation( assetName );
			StartCoroutineByInstance( _LoadAsset( assetBundleName, assetName, type, category, useLocal, ope ) );
			return ope;
		}

		/// <summary>
		/// Removed from loaded first, so a later LoadAsset opens the file again; Unload(false)
		/// leaves assets already taken out of the bundle alive.
		/// </summary>
		public static void UnloadAsset( string assetBundleName )
		{
			LoadedBundle lb;
			if( loaded.TryGetValue( assetBundleName, out lb ) )
			{
				loaded.Remove( assetBundleName );
				if( lb.bundle != null ) { lb.bundle.Unload( false ); }
			}
		}

		public static void UnloadAssetByTag( string tag )
		{
			// Names are collected first because UnloadAsset removes entries from loaded, which
			// can't happen while it is being enumerated.
			var names = new List<string>();
			foreach( var pair in loaded )
			{
				if( pair.Value.tags.Contains( tag ) ) { names.Add( pair.Key ); }
			}
			foreach( string name in names ) { UnloadAsset( name ); }
		}

		/// <summary>
		/// Deletes the cached bundles whose names match one of the patterns (yieldable)
		/// </summary>
		public static IEnumerator DeleteCache( string[] patterns )
		{
			// The work runs before returning; the returned enumerator ends on its first step, so
			// callers can still yield it.
			string root = AssetSavePath;
			if( patterns != null && Directory.Exists( root ) )
			{
				foreach( string path in Directory.GetFiles( root, "*", SearchOption.AllDirectories ) )
				{
					// Turns the full path into a bundle name, e.g. "<root>sub\a" becomes "sub/a",
					// the same form the manifest and loaded use.
					string name = path.Substring( root.Length ).Replace( '\\', '/' );
					// The manifest file is kept even when a pattern such as "*" matches it.
					if( name == ManifestFileName ) { continue; }

					foreach( string pattern in patterns )
					{
						if( !IsMatch( name, pattern ) ) { continue; }

						// The bundle is unloaded and the hash memo dropped before deleting, so a
						// later download is opened and hashed afresh; break deletes each file only
						// once even when several patterns match it.
						UnloadAsset( name );
						fileHashes.Remove( name );
						try { File.Delete( path ); }
						catch( Exception e ) { Debug.LogWarning( "AssetBundles: can't delete " + path + ": " + e.Message ); }
						break;
					}
				}
			}
			return Done();
		}

		#endregion

		#region coroutines

		private static IEnumerator _DownloadManifest( Operation ope )
		{
			byte[] data = null;
			// The callback stores the body; null means the request failed.
			yield return Download( GetUrl( ManifestFileName ), d => data = d );

			ManifestData md = null;
			if( data != null )
			{
				// A parse exception is logged and leaves md null, which is reported as
				// DownloadFailed.
				try { md = JsonUtility.FromJson<ManifestData>( Encoding.UTF8.GetString( data ) ); }
				catch( Exception e ) { Debug.LogWarning( "AssetBundles: bad manifest: " + e.Message ); }
			}
			if( md == null || md.bundles == null )
			{
				ope.Finish( AssetBundleError.DownloadFailed );
				yield break;
			}

			// Saved before the in-memory manifest is replaced, so a failed save keeps the previous
			// manifest.
			if( !WriteFile( AssetSavePath + ManifestFileName, data ) )
			{
				ope.Finish( AssetBundleError.FileSaveFailed );
				yield break;
			}

			var byName = new Dictionary<string, BundleInfo>();
			foreach( var info in md.bundles )
			{
				// Entries that are null or have no name are skipped; a duplicate name keeps its
				// last entry.
				if( info != null && !string.IsNullOrEmpty( info.name ) ) { byName[info.name] = info; }
			}
			manifest = byName;
			ope.Finish( AssetBundleError.None );
		}

		private static IEnumerator _DownloadAsset( string name, Operation ope )
		{
			// one download of a bundle at a time
			while( downloading.Contains( name ) ) { yield return null; }

			BundleInfo info = null;
			if( manifest != null ) { manifest.TryGetValue( name, out info ); }
			// The download is skipped only when the manifest lists the bundle and the cached
			// file's md5 matches; unlisted bundles are always fetched again.
			if( info != null && File.Exists( GetFilePath( name ) ) && IsSameHash( name, info ) )
			{
				ope.Finish( AssetBundleError.None );
				yield break;
			}

			// Added only after the check above and removed as soon as Download ends, whether it
			// failed or not.
			downloading.Add( name );
			byte[] data = null;
			yield return Download( GetUrl( "bundles/" + name ), d => data = d );
			downloading.Remove( name );

			if( data == null )
			{
				ope.Finish( AssetBundleError.DownloadFailed );
				yield break;
			}

			// the loaded copy is old now
			UnloadAsset( name );

			// A failed write drops the memo, since the file on disk may be partial or still the
			// old one.
			if( !WriteFile( GetFilePath( name ), data ) )
			{
				fileHashes.Remove( name );
				ope.Finish( AssetBundleError.FileSaveFailed );
				yield break;
			}
			// Hashed from the bytes just written, so IsSameHash needs no reread.
			fileHashes[name] = Crypt.MD5.Hash( data );

			// A mismatch is only logged; the Operation still finishes with None.
			if( info != null && !IsSameHash( name, info ) )
			{
				Debug.LogWarning( "AssetBundles: " + name + " differs from the manifest" );
			}
			ope.Finish( AssetBundleError.None );
		}

		private static IEnumerator _LoadAsset( string name, string assetName, Type type, string category, bool useLocal, Operation ope )
		{
			// useLocal skips the download only when a file exists; otherwise _DownloadAsset
			// decides, and it may still skip when the hash matches.
			if( !( useLocal && File.Exists( GetFilePath( name ) ) ) )
			{
				var download = new Operation();
				// Yielding the nested enumerator runs the download as part of this coroutine
				// before the error check.
				yield return _DownloadAsset( name, download );
				if( download.Error != AssetBundleError.None )
				{
					ope.Finish( download.Error );
					yield break;
				}
			}

			LoadedBundle lb;
			// An already open bundle is reused; an entry whose bundle reads as null is opened
			// again and replaced.
			if( !loaded.TryGetValue( name, out lb ) || lb.bundle == null )
			{
				AssetBundle bundle = null;
				try { bundle = AssetBundle.LoadFromFile( GetFilePath( name ) ); }
				catch( Exception e ) { Debug.LogWarning( "AssetBundles: can't load " + name + ": " + e.Message ); }

				if( bundle == null )
				{
					ope.Finish( AssetBundleError.UnknownError );
					yield break;
				}
				lb = new LoadedBundle() { bundle = bundle };
				loaded[name] = lb;
			}

			// The tag is added even if the asset lookup below fails, so UnloadAssetByTag still
			// frees this bundle.
			if( !string.IsNullOrEmpty( category ) ) { lb.tags.Add( category ); }

			if( string.IsNullOrEmpty( assetName ) || !lb.bundle.Contains( assetName ) )
			{
				Debug.LogWarning( "AssetBundles: no asset " + assetName + " in " + name );
				ope.Finish( AssetBundleError.UnknownError );
				yield break;
			}

			Object asset = null;
			// With a null type nothing is loaded here; Operation.GetAsset<T> loads it later from
			// the bundle by assetName.
			if( type != null && ( asset = lb.bundle.LoadAsset( assetName, type ) ) == null )
			{
				Debug.LogWarning( "AssetBundles: can't load " + assetName + " of " + name + " as " + type.Name );
				ope.Finish( AssetBundleError.UnknownError );
				yield break;
			}
			// The bundle is passed along so GetAsset can load the asset when no type was given.
			ope.Finish( AssetBundleError.None, lb.bundle, asset );
		}

		#endregion

		#region helpers (also used by GeneralImage.Manager)

		/// <summary>
		/// GET url; onDone gets the body, or null on failure
		/// </summary>
		internal static IEnumerator Download( string url, Action<byte[]> onDone )
		{
			// GetUrl returns null until the asset url is known.
			if( url == null )
			{
				Debug.LogWarning( "AssetBundles: no asset url" );
				onDone( null );
				yield break;
			}

			UnityWebRequest request = null;
			// A failure to create the request is logged and reported as null, like a network
			// error.
			try { request = UnityWebRequest.Get( url ); }
			catch( Exception e ) { Debug.LogWarning( "AssetBundles: " + url + ": " + e.Message ); }
			if( request == null )
			{
				onDone( null );
				yield break;
			}

			// The using block disposes the request after the body has been read.
			using( request )
			{
				yield return request.SendWebRequest();

				// An HTTP error status also counts as failure, so an error body is never handed on
				// or saved.
				if( request.isNetworkError || request.isHttpError )
				{
					Debug.LogWarning( "AssetBundles: " + url + ": " + request.responseCode + " " + request.error );
					onDone( null );
				}
				else
				{
					// On every path onDone is called once.
					onDone( request.downloadHandler.data );
				}
			}
		}

		/// <summary>
		/// Asset CDN url of path, null when the url isn't known yet
		/// </summary>
		internal static string GetUrl( string path )
		{
			string url = Network.ServerConfig.AssetUrl;
			if( string.IsNullOrEmpty( url ) ) { return null; }
			// A slash is added only when missing, e.g. base "a/b" and path "manifest" give
			// "a/b/manifest", and "a/b/" gives the same.
			return ( url.EndsWith( "/" ) ? url : url + "/" ) + path;
		}

		internal static bool WriteFile( string path, byte[] data )
		{
			try
			{
				// Creates nested folders for names such as "sub/a".
				Directory.CreateDirectory( Path.GetDirectoryName( path ) );
				File.WriteAllBytes( path, data );
				return true;
			}
			catch( Exception e )
			{
				Debug.LogWarning( "AssetBundles: can't save " + path + ": " + e.Message );
				return false;
			}
		}

		internal static bool IsMatch( string name, string pattern )
		{
			// An empty or null pattern matches nothing.
			if( string.IsNullOrEmpty( pattern ) ) { return false; }
			// Only '*' and '?' become wildcards; every other regex character is escaped and
			// matched literally, e.g. "ui_*" becomes "^ui_.*$", which matches "ui_home" but not
			// "xui_home".
			string regex = "^" + Regex.Escape( pattern ).Replace( "\\*", ".*" ).Replace( "\\?", "." ) + "$";
			return Regex.IsMatch( name, regex );
		}

		/// <summary>
		/// An enumerator that ends on its first MoveNext, for methods that do their work at once
		/// but are yielded.
		/// </summary>
		internal static IEnumerator Done() { yield break; }

		private static string GetFilePath( string assetBundleName ) { return AssetSavePath + assetBundleName; }

		private static bool IsSameHash( string name, BundleInfo info )
		{
			string hash;
			// The first check hashes the file and memoizes it; a read failure returns false and
			// memoizes nothing.
			if( !fileHashes.TryGetValue( name, out hash ) )
			{
				try { hash = Crypt.MD5.Hash( File.ReadAllBytes( GetFilePath( name ) ) ); }
				catch( Exception ) { return false; }
				fileHashes[name] = hash;
			}
			// Ignoring case lets upper- and lowercase hex digits match.
			return string.Equals( hash, info.hash, StringComparison.OrdinalIgnoreCase );
		}

		#endregion
	}
}
