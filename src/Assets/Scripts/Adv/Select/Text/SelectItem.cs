/*
 * A single choice row on the select screen. Init picks one of four button variants from the
 * choice's purchase and parameter flags, shows only that variant, and forwards its click to
 * OnClick together with this item's Index. It also records when the clicked animation has
 * finished. For Time selects, Init finds the group-1 position tween and hides the item when it is
 * meant to appear later; In and Out then show the item or tween it away. IsTweenFinished lets
 * callers poll each tween group until its animation is done.
 */
using UnityEngine;

namespace Adv.Select.Text
{
	/// <summary>
	/// セレクトアイテム.
	/// </summary>
	public class SelectItem : UIBase
	{
		/// <summary>
		/// プロパティ：インデックス.
		/// </summary>
		public int Index { get; private set; }

		/// <summary>
		/// プロパティ：クリックされて終わったか.
		/// </summary>
		public bool IsFinishedTween { get; set; }

		/// <summary>
		/// プロパティ：データ.
		/// </summary>
		public SelectData Data { get; private set; }

		/// <summary>
		/// プロパティ：アウト済みかどうか.
		/// </summary>
		public bool IsOut { get; private set; }

		/// <summary>
		/// クリック時のデリゲート.
		/// </summary>
		public System.Action<int> OnClick;

		/// <summary>
		/// ボタンの通常状態.
		/// </summary>
		[SerializeField]
		[ObjectSet("Button_Normal")]
		SelectItemButtonNormal buttonNormal = null;

		/// <summary>
		/// ボタンのダイヤ状態.
		/// </summary>
		[SerializeField]
		[ObjectSet("Button_Diamond")]
		SelectItemButtonNormal buttonDiamond = null;

		/// <summary>
		/// ボタンのパラメータ状態.
		/// </summary>
		[SerializeField]
		[ObjectSet("Button_Parameter")]
		SelectItemButtonNormal buttonParameter = null;

		/// <summary>
		/// ボタンのパラ＋ダイヤ状態.
		/// </summary>
		[SerializeField]
		[ObjectSet("Button_Parameter&Diamond")]
		SelectItemButtonNormal buttonParameterAndDiamond = null;

		/// <summary>
		/// tweenのポジション.
		/// </summary>
		TweenPosition[] tweenPositions = null;

		/// <summary>
		/// tweenのIN用.
		/// </summary>
		TweenPosition tweenInOut = null;

		/// <summary>
		/// 現在表示しているボタン.
		/// </summary>
		SelectItemButtonNormal currentButton = null;

		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="selectType">セレクトのタイプ.</param>
		/// <param name="index">インデックス.</param>
		/// <param name="_data">セットするデータ.</param>
		/// <param name="main">メインクラス.</param>
		public void Init(SelectInfo.SelectType selectType, int index, SelectData _data, Main main)
		{
			this.Index = index;
			this.Data = _data;
			this.IsFinishedTween = false;
			bool isPurchase = false;
			bool isParameter = false;
			if (this.Data != null)
			{
				isPurchase = this.Data.IsPurchase;
				isParameter = this.Data.IsParameter;
			}

			// A parameter gate takes priority over a diamond gate. A choice with both a parameter
			// condition and a purchase condition gets the parameter button when the parameter is
			// sufficient, and the parameter plus diamond button when it is not. isParameter can
			// only be true when Data is non-null, so Data is safe to read here.
			if (isParameter)
			{
				if (this.Data.IsEnoughParameter)
				{
					currentButton = buttonParameter;
				}
				else
				{
					currentButton = buttonParameterAndDiamond;
				}
			}
			else if (isPurchase)
			{
				currentButton = buttonDiamond;
			}
			else
			{
				currentButton = buttonNormal;
			}

			// ボタン
			BehaviourBase.SetActive(buttonNormal, currentButton == buttonNormal);
			BehaviourBase.SetActive(buttonDiamond, currentButton == buttonDiamond);
			BehaviourBase.SetActive(buttonParameter, currentButton == buttonParameter);
			BehaviourBase.SetActive(buttonParameterAndDiamond, currentButton == buttonParameterAndDiamond);
			// Only the chosen variant gets data and delegates. Its click goes through
			// OnClickSelect, so listeners receive this item's Index rather than a bare click.
			currentButton.Init(this.Data, main);
			currentButton.OnClick = OnClickSelect;
			currentButton.OnFinishedClickTween = () =>
			{
				// Reset to false at the start of Init, and set here once the variant's click tween
				// reports that it has finished.
				this.IsFinishedTween = true;
			};

			// アニメーション
			if (this.tweenPositions == null)
			{
				// The components are fetched once and cached, so calling Init again reuses the
				// same array.
				this.tweenPositions = this.gameObject.GetComponents<TweenPosition>();
			}
			if (this.Data != null && selectType == SelectInfo.SelectType.Time)
			{
				this.tweenInOut = null;
				if (this.tweenPositions != null)
				{
					// Group 1 is the tween used for entering and leaving. Array.Find yields null
					// when no tween has that group, and In and Out then just toggle the object.
					this.tweenInOut = System.Array.Find(this.tweenPositions, (p) => { return p.tweenGroup == 1; });
				}
				if (this.tweenInOut != null)
				{
					// An In choice with Time above zero starts hidden. The countdown calls In once
					// the elapsed time reaches cmd.Time. Choices with Time 0 stay visible from the
					// start.
					if (this.Data.cmd.Behaviour == TimeSelectBehaviour.In && this.Data.cmd.Time > 0)
					{
						BehaviourBase.SetActive(this.gameObject, false);
					}
				}
			}
		}

		/// <summary>
		/// コライダーの有効無効を設定する.
		/// </summary>
		/// <param name="flag">このフラグがtrueの場合有効にする.</param>
		public void SetCollidersEnable(bool flag)
		{
			if (this.currentButton != null)
			{
				this.currentButton.SetButtonEnable(flag);
			}
		}

		/// <summary>
		/// アニメーションが終わったかどうか.
		/// </summary>
		/// <param name="tweenGroup">tweenGroup番目のものを判定する.</param>
		/// <returns>このフラグがtrueの場合終わっている.</returns>
		public bool IsTweenFinished(int tweenGroup)
		{
			if (this.tweenPositions == null)
			{
				// With no tweens, or with the object inactive, the item counts as finished, so
				// callers waiting on hidden items do not block.
				return true;
			}
			if (!this.gameObject.activeSelf)
			{
				return true;
			}

			foreach (var t in this.tweenPositions)
			{
				// True as soon as any tween of the requested group is disabled. If no tween
				// belongs to that group, the result is false.
				if (t.tweenGroup == tweenGroup && !t.enabled)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// クリックされたときのアニメーションをさせる.
		/// </summary>
		public void PlayClickedAnimation()
		{
			if (this.currentButton != null)
			{
				this.currentButton.PlayClickedAnimation();
			}
		}

		/// <summary>
		/// インアニメーションをする.
		/// </summary>
		public void In()
		{
			if (this.tweenInOut != null)
			{
				// The configured start delay is cleared, so the tween does not wait when the item
				// is shown on cue.
				this.tweenInOut.delay = 0;
			}

			BehaviourBase.SetActive(this.gameObject, true);
		}

		/// <summary>
		/// アウトアニメーションを用意する.
		/// </summary>
		public void Out()
		{
			if (this.currentButton != null)
			{
				// Click delegates are removed first, so an item that is leaving cannot still be
				// chosen.
				this.currentButton.ClearButtonDelegate();
			}
			if (this.tweenInOut != null)
			{
				this.tweenInOut.delay = 0;
				// The tween plays in reverse back toward its from position, and the object is
				// deactivated when it finishes.
				this.tweenInOut.PlayReverse();
				this.tweenInOut.SetOnFinished(() =>
				{
					BehaviourBase.SetActive(this.gameObject, false);
				});
			}
			else
			{
				BehaviourBase.SetActive(this.gameObject, false);
			}
			// Set at once rather than when the tween ends, so the countdown does not call Out
			// again on later frames.
			this.IsOut = true;
		}

		/// <summary>
		/// tweenの初期座標を現在の座標に設定する.
		/// </summary>
		public void SetTweenPositionXCurrent()
		{
			// Uses the array cached by Init. Every tween's from position is set to where the item
			// currently sits, so later tweens start from the item's present position.
			foreach (TweenPosition p in this.tweenPositions)
			{
				p.from = this.transform.localPosition;
			}
		}

		/// <summary>
		/// ボタンクリック時.
		/// </summary>
		void OnClickSelect()
		{
			if (this.OnClick != null)
				this.OnClick(this.Index);
		}
	}
}
