using System.Collections;

/// <summary>
/// シーンのルート。シーンを離れる前に SceneManager が WillUnload を待つ
/// </summary>
public class SceneBase : BehaviourBase
{
	public virtual IEnumerator WillUnload()
	{
		yield break;
	}
}
