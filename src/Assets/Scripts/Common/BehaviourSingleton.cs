/*
 * Gives one shared component per type. Instance returns the registered one, or else one found in
 * the scene. Failing both, it adds the component to a new GameObject named after the type and kept
 * across scene loads. Awake registers only the first to wake, and OnDestroy clears the slot only
 * for that registered one.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// シーンに一つの MonoBehaviour。無ければ GameObject ごと作る
/// </summary>
public class BehaviourSingleton<T> : BehaviourBase where T : BehaviourSingleton<T>
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if( instance == null )
			{
				instance = FindObjectOfType<T>();
				if( instance == null )
				{
					var go = new GameObject( typeof( T ).Name );
					DontDestroyOnLoad( go );
					instance = go.AddComponent<T>();
				}
			}
			return instance;
		}
	}

	public static bool IsExist { get { return instance != null; } }

	public static Coroutine StartCoroutineByInstance( IEnumerator routine )
	{
		return Instance.StartCoroutine( routine );
	}

	protected override void Awake()
	{
		if( instance == null ) { instance = (T)this; }
	}

	protected override void OnDestroy()
	{
		if( instance == this ) { instance = null; }
	}
}
