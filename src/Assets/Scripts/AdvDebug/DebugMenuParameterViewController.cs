using UnityEngine;

namespace AdvDebug
{
	/// <summary>
	/// デバッグメニューが持つ ADV パラメーター表示
	/// </summary>
	public class ParameterViewController : UIBase
	{
	}
}
