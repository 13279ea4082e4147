using System.Collections;
using UnityEngine;

namespace AssetBundles
{
	public enum AssetBundleError
	{
		None = 0,		// also compared with 0 by callers
		DownloadFailed,
		FileSaveFailed,
		UnknownError,
	}

	/// <summary>
	/// Asset bundle work in progress: yield it, then read Error / GetAsset
	/// </summary>
	public class Operation : IEnumerator
	{
		private AssetBundle bundle;
		private string assetName;
		private Object asset;

		public bool IsDone { get; private set; }
		public AssetBundleError Error { get; private set; }

		internal Operation( string _assetName = null )
		{
			assetName = _assetName;
		}

		protected Operation( AssetBundleError error )
		{
			Finish( error );
		}

		internal void Finish( AssetBundleError error, AssetBundle _bundle = null, Object _asset = null )
		{
			Error = error;
			bundle = _bundle;
			asset = _asset;
			IsDone = true;
		}

		/// <summary>
		/// The loaded asset as T (made here when LoadAsset had no type); null on error
		/// </summary>
		public T GetAsset<T>() where T : Object
		{
			T loaded = asset as T;
			if( loaded != null ) { return loaded; }
			if( Error != AssetBundleError.None || bundle == null || string.IsNullOrEmpty( assetName ) ) { return null; }

			loaded = bundle.LoadAsset<T>( assetName );
			asset = loaded;
			return loaded;
		}

		// coroutine
		public object Current { get { return null; } }
		public bool MoveNext() { return !IsDone; }
		public void Reset() { }
	}

	/// <summary>
	/// An operation that failed before starting
	/// </summary>
	public class LoadOperationError : Operation
	{
		public LoadOperationError( AssetBundleError error ) : base( error ) { }
	}
}
