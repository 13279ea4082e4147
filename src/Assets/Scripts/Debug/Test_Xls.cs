using UnityEngine;

/// <summary>
/// XLSプロトタイプ
/// </summary>
public class Test_Xls : BehaviourBase
{
#region UI assignments

	/// <summary>
	/// テキスト
	/// </summary>
	[SerializeField, ObjectSet("Text")]
	UnityEngine.UI.Text text = null;

#endregion UI assignments
}
