/*
 * Tests changing the display language. Start loads the "ui" localization data, waits for its
 * completion callback, then adds to the asset popup the file names found in the localize asset
 * folder. ChangeLocalization reads the language chosen in the other popup and applies it to every
 * UILocalizeExtension under this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UI;
using UnityEngine;

/// <summary>
/// 言語切り替えテスト
/// </summary>
public class Test_Localize : MonoBehaviour
{
	/// <summary>
	/// 言語文字列のリスト
	/// </summary>
	[SerializeField, ObjectSet("PopupList")]
	private UIPopupList mPopupList;

	/// <summary>
	/// asset言語リスト
	/// </summary>
	[SerializeField, ObjectSet("AssetList")]
	private UIPopupList mAssetList;

	/// <summary>
	/// Start
	/// </summary>
	IEnumerator Start()
	{
		bool bFinished = false;
		// The callback sets bFinished, and the next line waits on it, so the file listing runs
		// only after the load completes.
		LocalizeManager.Load("ui", () => { bFinished = true; });
		yield return new WaitWhile(() => !bFinished);

		// Application.dataPath points at the project's Assets folder in the editor. Any path
		// containing ".meta" is dropped.
		var path_arry = Directory.GetFiles(Application.dataPath + "/AssetBundle/localize/", "*.*").Where(a => a.Contains(".meta") == false);

		foreach (var path in path_arry)
		{
			// アセット情報リストにアセットパスから取り出した言語リストを表示
			string[] slipt = new string[1] {"/"};
			// The part after the last '/' is the file name, extension included.
			var lang = path.Split(slipt[0].ToCharArray()).Last();
			mAssetList.AddItem(lang);
		}
	}

	/// <summary>
	/// 言語切り替え
	/// </summary>
    public void ChangeLocalization()
    {
		UILocalizeExtension[] localiseExtensions = this.GetComponentsInChildren<UILocalizeExtension>();
		// Returns early when no UILocalizeExtension is found in the children.
		if (localiseExtensions == null) { return; }
		if(localiseExtensions.Length <= 0) { return; }

		foreach (UILocalizeExtension extension in localiseExtensions)
		{
			var language = mPopupList.value;
			// Both the stored Language and the Localize call get the same value.
			extension.Language = language;
			extension.Localize(language);
		}
	}

	/// <summary>
	/// GUI
	/// </summary>
	private void OnGUI()
	{
	}
}
