/*
 * Exercises an Adv.Sns.ViewController by playing a fixed, endlessly repeating sequence of text and
 * image posts, waiting for each Add call to finish before the next one. The view receives
 * IsSelecting as a callback that reports the OnGUI toggle. OnGUI can also start the view's
 * ReturnAdv or ReturnSns coroutines at any point while the sequence is running.
 */
using System.Collections;
using System.Collections.Generic;
using Adv.Sns;
using UnityEngine;

public class Test_AdvSns : BehaviourBase
{
	[SerializeField, ObjectSet("View_Sns")]
	private Adv.Sns.ViewController snsView;

	private bool bSelect;

	IEnumerator Start()
	{
		// IsSelecting is passed as a delegate, so the view reads the current bSelect each time it
		// calls it, not a fixed value.
		snsView.Init(null, string.Empty, "sns_profile_00001", "sns_bg_00002", IsSelecting);

		// The loop never exits, so the sequence restarts until the component stops.
		while (true)
		{
			yield return snsView.AddText("sns_profile_00002", string.Empty, "ああああああああああああああああ", true);
			yield return snsView.AddText("sns_profile_00001", string.Empty, "いいいいいいいいいい", true);
			yield return snsView.AddText("sns_profile_00001", string.Empty, "うううううううううううううううう", true);
			yield return snsView.AddText("sns_profile_00001", string.Empty, "えええええええええええええええ", true);
			yield return snsView.AddText("sns_profile_00002", string.Empty, "おっけー\n[img id=1]\n[img id=1]\n[img id=1]", true);
			yield return snsView.AddText("sns_profile_00001", string.Empty, "次は写真です。タップで拡大します。", true);
			yield return snsView.AddImage("sns_profile_00002", string.Empty, "0004", ImageType.Photo, true);
			yield return snsView.AddImage("sns_profile_00001", string.Empty, "0003", ImageType.Stamp, true);

			// From here, several posts pass false as the last argument, then SetReadedAll is
			// called before a post passes true again.
			yield return snsView.AddText("sns_profile_00002", string.Empty, "つぎは既読OFF", false);
			yield return snsView.AddText("sns_profile_00001", string.Empty, "OFFです", false);
			yield return snsView.AddText("sns_profile_00001", string.Empty, "次でONになる", false);

			yield return snsView.AddImage("sns_profile_00002", string.Empty, "0002", ImageType.Stamp, true);
			yield return snsView.AddText("sns_profile_00002", string.Empty, "既読ONコマンドテスト", false);
			yield return snsView.AddText("sns_profile_00001", string.Empty, "OFFです", false);
			yield return snsView.AddText("sns_profile_00001", string.Empty, "次でONになる", false);

			snsView.SetReadedAll();
			yield return snsView.AddText("sns_profile_00001", string.Empty, "ONになった", true);
		}
	}

	void OnGUI()
	{
		if (GUILayout.Button("Advに戻る"))
		{
			// These run as separate coroutines alongside Start's loop.
			StartCoroutine(snsView.ReturnAdv());
		}

		if (GUILayout.Button("SNSに戻る"))
		{
			// Passes the toggle's value at the moment of the click.
			StartCoroutine(snsView.ReturnSns(bSelect));
		}

		bSelect = GUILayout.Toggle(bSelect, "選択中?");
	}

	private bool IsSelecting()
	{
		return bSelect;
	}
}
