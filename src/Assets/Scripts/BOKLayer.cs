/*
 * Sets the layer of a GameObject and all its descendants, inactive ones included.
 */
using UnityEngine;

// レイヤーの切り替え
public static class BOKLayer
{
	public enum Kind
	{
		UI = 5,
	}

	// 子も含めてレイヤーを変える
	public static void ChangeLayer( GameObject go, Kind kind )
	{
		if( go == null ) { return; }
		foreach( var t in go.GetComponentsInChildren<Transform>( true ) )
		{
			t.gameObject.layer = (int)kind;
		}
	}
}
