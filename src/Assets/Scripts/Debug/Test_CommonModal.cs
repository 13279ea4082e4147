/*
 * Shows common modal dialogs one after another in a coroutine, waiting while each is open before
 * moving on. For the two-button dialogs, the OK and NO callbacks set a local flag that is read
 * after the dialog closes to choose which result dialog follows. The last part opens three dialogs
 * at once and waits only on the first before opening a final one.
 */
using System.Collections;
using Common.Modal;
using UnityEngine;

/// <summary>
/// Common Modal テスト
/// </summary>
public class Test_CommonModal : MonoBehaviour {
	// Use this for initialization
	IEnumerator Start () {
		// OK ボタンのみ(以降のモーダルはClose時に処理を書くためもう出さない)
		{
			var obj = Common.Modal.Manager.OpenOneButton("1ボタン", "1ボタンモーダルです", "OK");
			yield return new WaitWhile(() => obj.IsOpen);
		}

		// OK/NO スプライト
		{
			// Starts as false, so the NO result is shown unless the OK callback has run.
			bool bOk = false;
			{
				var obj = Common.Modal.Manager.OpenYesNoSprite("2ボタン", "ボタンはスプライト表示です", 
					() => { bOk = true; },		// OK
					() => { bOk = false; });	// NO
				yield return new WaitWhile(() => obj.IsOpen);
			}
			if (bOk)
			{
				var obj = Common.Modal.Manager.OpenOneButton("結果", "OKが押されました", "OK");
				yield return new WaitWhile(() => obj.IsOpen);
			}
			else
			{
				var obj = Common.Modal.Manager.OpenOneButton("結果", "NOが押されました", "OK");
				yield return new WaitWhile(() => obj.IsOpen);
			}
		}
		// OK/NO ラベル表示
		{
			bool bOk = false;
			{
				var obj = Common.Modal.Manager.OpenYesNoText("2ボタン", "ボタンはテキスト表示です", "OKボタン",
					() => { bOk = true; },		// OK
					"NOボタン",
					() => { bOk = false; });	// NO
				yield return new WaitWhile(() => obj.IsOpen);
			}
			if (bOk)
			{
				var obj = Common.Modal.Manager.OpenOneButton("結果", "OKボタンが押されました", "OK");
				yield return new WaitWhile(() => obj.IsOpen);
			}
			else
			{
				var obj = Common.Modal.Manager.OpenOneButton("結果", "NOボタンが押されました", "OK");
				yield return new WaitWhile(() => obj.IsOpen);
			}
		}

		// 複数表示
		{
			// Only the first dialog's handle is kept, so the wait ends when that one closes,
			// whatever the state of the other two.
			var obj = Common.Modal.Manager.OpenOneButton("1つめ", "1つめ", "");
			Common.Modal.Manager.OpenOneButton("2つめ", "2つめ", "");
			Common.Modal.Manager.OpenOneButton("3つめ", "3つめ", "");
			yield return new WaitWhile(() => obj.IsOpen);
		}
		// Not awaited; the coroutine ends straight after opening it.
		Common.Modal.Manager.OpenOneButton("おわり", "おわり", "");
	}
}
