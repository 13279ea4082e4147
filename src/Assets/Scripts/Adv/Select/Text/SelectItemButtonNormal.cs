/*
 * The basic choice button. Init writes the choice text to both the off and on labels, colours them
 * through the skin, and registers the click listener and select sound. The click animation and
 * click tween stay disabled until PlayClickedAnimation enables and plays them. The end of the
 * tween is routed to OnFinishedClickTween. bButtonEnabled gates SetButtonEnable, so a button that
 * a subclass has switched off keeps its collider untouched.
 */
using UnityEngine;

namespace Adv.Select.Text
{
	/// <summary>
	/// セレクトアイテムボタンの通常.
	/// </summary>
	public class SelectItemButtonNormal : UIBase
	{
		/// <summary>
		/// クリック時のデリゲート.
		/// </summary>
		public System.Action OnClick;

		/// <summary>
		/// クリック後のアニメ終了時のデリゲート.
		/// </summary>
		public System.Action OnFinishedClickTween;

		/// <summary>
		/// 表示ラベル.
		/// </summary>
		[SerializeField]
		[ObjectSet("Label_Text_OFF", "Label_Text_ON")]
		protected UILabel[] labelTexts = null;

		/// <summary>
		/// このオブジェクト.
		/// </summary>
		[SerializeField]
		[ObjectSet("")]
		protected UIButton button = null;

		/// <summary>
		/// クリック時のtween.
		/// </summary>
		[SerializeField]
		[ObjectSet("")]
		protected UIPlayTween tweenClicked = null;

		/// <summary>
		/// ボタンのcollider.
		/// </summary>
		[SerializeField]
		[ObjectSet("")]
		protected BoxCollider2D buttonCollider = null;

		/// <summary>
		/// アニメーティッド.
		/// </summary>
		[SerializeField]
		[ObjectSet("")]
		protected UIPlayAnimation animClicked = null;

		/// <summary>
		/// ボタンが有効かどうか.
		/// </summary>
		protected bool bButtonEnabled;

		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="data">セットするデータ.</param>
		public virtual void Init(SelectData data, Main _main)
		{
			if (this.labelTexts != null)
			{
				// With null data, every label receives an empty string.
				var text = (data != null) ? data.cmd.Text : string.Empty;
				foreach (UILabel label in this.labelTexts)
				{
					SetText(label, text);
				}
			}
			// Returns without colouring when the data is null or the skin parameter is missing.
			this.SetFontColor(data, _main);

			SetButtonListener(this.button, OnClickSelect, false);
			SetButtonSE(this.button, uiConfigParam.SE_ButtonTable.SelectOK);

			if (this.animClicked != null)
			{
				this.animClicked.enabled = false;
			}
			if (this.tweenClicked != null)
			{
				this.tweenClicked.enabled = false;
				// EventDelegate.Set replaces the existing onFinished delegates, so repeated Init
				// calls do not stack callbacks.
				EventDelegate.Set(this.tweenClicked.onFinished, OnFinishedTween);
			}

			// Reset to true on every Init. Subclasses may clear it after calling base.Init.
			this.bButtonEnabled = true;
		}

		/// <summary>
		/// クリックされたときのアニメーションをさせる.
		/// </summary>
		public void PlayClickedAnimation()
		{
			if (this.animClicked != null)
			{
				this.animClicked.enabled = true;
				this.animClicked.Play(true, false);
			}
			if (this.tweenClicked != null)
			{
				this.tweenClicked.enabled = true;
				this.tweenClicked.Play(true);
			}
		}

		/// <summary>
		/// ボタンのデリゲートを消す.
		/// </summary>
		public void ClearButtonDelegate()
		{
			if (this.button != null)
			{
				// Removes every click delegate, including the listener registered in Init.
				this.button.onClick.Clear();
			}
		}

		/// <summary>
		/// コライダーの有効無効を設定する.
		/// </summary>
		/// <param name="flag">このフラグがtrueの場合有効にする.</param>
		public void SetButtonEnable(bool flag)
		{
			// While bButtonEnabled is false, requests are ignored and the collider keeps its
			// current state.
			if (this.bButtonEnabled)
			{
				if (this.buttonCollider != null)
				{
					this.buttonCollider.enabled = flag;
				}
			}
		}

		/// <summary>
		/// ボタンクリック時.
		/// </summary>
		void OnClickSelect()
		{
			if (this.OnClick != null)
				this.OnClick();
		}

		/// <summary>
		/// クリック後のアニメが終わったとき.
		/// </summary>
		void OnFinishedTween()
		{
			if (this.OnFinishedClickTween != null)
				this.OnFinishedClickTween();
		}

		/// <summary>
		/// フォントの色をセットする.
		/// </summary>
		/// <param name="data">SelectData.</param>
		/// <param name="main">Main.</param>
		protected void SetFontColor(SelectData data, Main main)
		{
			if (main.skinParameter == null || data == null) return;
			bool isPurchase = data.IsPurchase;
			Adv.Data.Chapter.DispParameter dispParameter = main.chapterDataManager.ParameterData;
			// Stays -1 unless a parameter condition maps to a display parameter. The loop stops at
			// the first condition whose code gives an index of 0 or more.
			int index = -1;
			if (dispParameter != null)
			{
				foreach (var cond in data.conditions)
				{
					if (!cond.IsParameter) continue;
					index = dispParameter.GetIndex(cond.Code);
					if (index >= 0)
						break;
				}
			}
			// The purchase colour is used only when the choice needs diamonds and its parameter is
			// insufficient. Otherwise the index picks the parameter or normal colours.
			// labelTexts[0] and labelTexts[1] are the off and on labels.
			main.skinParameter.SetSelectFontColor(data.IsPurchase && !data.IsEnoughParameter, index, this.labelTexts[0], this.labelTexts[1]);
		}
	}
}
