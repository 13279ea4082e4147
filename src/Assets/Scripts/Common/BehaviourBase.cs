/*
 * Base for the project's MonoBehaviours. Awake and OnDestroy are empty virtual hooks that
 * subclasses override and call through base, as BehaviourSingleton does. The static helpers return
 * quietly, or give null or an empty array, when their target is null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プロジェクト共通の MonoBehaviour 基底（null 安全なヘルパー）
/// </summary>
public class BehaviourBase : MonoBehaviour
{
	protected virtual void Awake() { }
	protected virtual void OnDestroy() { }

	public static void SetActive( GameObject go, bool flag )
	{
		// SetActive runs only when activeSelf differs, so repeated calls with the same flag do
		// nothing.
		if( go != null && go.activeSelf != flag ) { go.SetActive( flag ); }
	}

	public static void SetActive( Component component, bool flag )
	{
		if( component != null ) { SetActive( component.gameObject, flag ); }
	}

	public static void SetEnable( Behaviour behaviour, bool flag )
	{
		if( behaviour != null ) { behaviour.enabled = flag; }
	}

	public static void SetEnable( Collider collider, bool flag )
	{
		if( collider != null ) { collider.enabled = flag; }
	}

	public static void SetEnable( Collider2D collider, bool flag )
	{
		if( collider != null ) { collider.enabled = flag; }
	}

	/// <summary>
	/// prefab を parent の下に複製し、複製の T を返す
	/// </summary>
	public static T Instantiate<T>( GameObject prefab, Transform parent ) where T : Component
	{
		if( prefab == null ) { return null; }
		// The copy is made with worldPositionStays false, so it keeps the prefab's local transform
		// under parent. It remains in the scene even when its root lacks the component and null
		// comes back.
		var go = Object.Instantiate( prefab, parent, false );
		return go.GetComponent<T>();
	}

	public static T[] GetComponents<T>( GameObject go, bool includeInactive ) where T : Component
	{
		return go != null ? go.GetComponentsInChildren<T>( includeInactive ) : new T[0];
	}

	public static T[] GetComponentsInChildren<T>( GameObject go ) where T : Component
	{
		return GetComponents<T>( go, true );
	}
}
