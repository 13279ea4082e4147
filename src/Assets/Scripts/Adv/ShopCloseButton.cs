/*
 * A full-screen close button for the select shop. Awake caches every child tweener, including
 * inactive ones, and forwards clicks to OnClick. End plays tween group 2, waits for it to finish,
 * then destroys the button.
 */
using UnityEngine;
using System.Collections;

namespace Adv
{
	/// <summary>
	/// セレクトショップの閉じるボタン.
	/// </summary>
	public class ShopCloseButton : UIBase
	{
		/// <summary>
		/// クリックされたときのコールバック.
		/// </summary>
		public System.Action OnClick;

		/// <summary>
		/// ボタンのパネル.
		/// </summary>
		[SerializeField]
		[ObjectSet("Screen_cover")]
		UIButton button = null;

		UITweener[] tweens;

		/// <summary>
		/// 有効化時.
		/// </summary>
		void Awake()
		{
			this.tweens = this.GetComponentsInChildren<UITweener>(true);
			if (this.button != null)
				this.button.defaultColor = Color.white;
			// The lambda reads OnClick when clicked, so a handler assigned after Awake is still
			// called.
			SetButtonListener(this.button, () =>
			{
				if (this.OnClick != null)
					this.OnClick();
			}, true);
		}

		/// <summary>
		/// 終了する.
		/// </summary>
		public IEnumerator End()
		{
			yield return PlayTweensAndWait(this.tweens, 2);
			Object.Destroy(this.gameObject);
			yield break;
		}
	}
}
