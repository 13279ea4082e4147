/*
 * Both directions always return new collections, never null, even for null input.
 */
using System.Collections.Generic;

namespace Json
{
	/// <summary>
	/// JsonUtility は辞書を扱えないので、キーと値のリストに変換する
	/// </summary>
	public static class Utility
	{
		public static void DictionaryToList<K, V>( Dictionary<K, V> dic, out List<K> keys, out List<V> values )
		{
			keys = new List<K>();
			values = new List<V>();
			if( dic == null ) { return; }
			foreach( var kvp in dic )
			{
				keys.Add( kvp.Key );
				values.Add( kvp.Value );
			}
		}

		public static Dictionary<K, V> ListToDictionary<K, V>( List<K> keys, List<V> values )
		{
			var dic = new Dictionary<K, V>();
			if( keys == null || values == null ) { return dic; }
			// Pairs by index up to the shorter list, and a repeated key keeps its last value: keys
			// [a, b, a] with values [1, 2, 3] give {a: 3, b: 2}.
			for( int i = 0; i < keys.Count && i < values.Count; i++ ) { dic[keys[i]] = values[i]; }
			return dic;
		}
	}
}
