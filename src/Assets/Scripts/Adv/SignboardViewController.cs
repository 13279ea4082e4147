/*
 * Shows a signboard text for a fixed time. Init sets the label and collects the modal's position
 * tweens. Start then builds any general images, plays tween group 1, waits five seconds, plays
 * group 2, and destroys the object. Start uses the tweens gathered by Init, so Init has to run
 * before Start.
 */
using UnityEngine;
using System.Collections;

namespace Adv
{
	/// <summary>
	/// 看板.
	/// </summary>
	public class SignboardViewController : UIBase
	{
		/// <summary>
		/// テキストのラベル.
		/// </summary>
		[SerializeField]
		[ObjectSet("Label_Text")]
		UILabel label = null;

		/// <summary>
		/// 画像管理クラス.
		/// </summary>
		[SerializeField]
		[ObjectSet("Label_Text")]
		Message.GeneralImageManager generalImageManager = null;

		/// <summary>
		/// モーダル.
		/// </summary>
		[SerializeField]
		[ObjectSet("Modal")]
		GameObject goModal = null;

		/// <summary>
		/// 表示/非表示モーション.
		/// </summary>
		TweenPosition[] tweens = null;

		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="text">テキスト.</param>
		public void Init(string text)
		{
			SetText(this.label, text);
			this.tweens = BehaviourBase.GetComponents<TweenPosition>(this.goModal, true);
		}

		IEnumerator Start()
		{
			if (this.tweens != null)
			{
				foreach (TweenPosition t in this.tweens)
				{
					// The tweens are disabled first, so none runs before its group is played on
					// cue.
					t.enabled = false;
				}
			}

			if (this.generalImageManager != null)
			{
				this.generalImageManager.SetImagePos();
				// Images are created and positioned before the board slides in, so they appear
				// with it.
				yield return this.generalImageManager.CreateGeneralImages(false);
				this.generalImageManager.SetActiveAllObjects(true);
			}
			yield return PlayTweensAndWait(this.tweens, 1);
			yield return new WaitForSeconds(5f);
			yield return PlayTweensAndWait(this.tweens, 2);
			Object.Destroy(this.gameObject);
			yield break;
		}
	}
}
