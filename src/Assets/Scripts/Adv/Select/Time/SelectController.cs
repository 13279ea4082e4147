/*
 * Adds a countdown to the text select. Init also shows the time limit object. Start waits for the
 * items' in-tweens, starts StartTimer on the view so it runs alongside the base select loop, then
 * runs base Start. StartTimer updates the slider, shows and hides items at their scheduled times,
 * and on timeout picks a default choice. OnClickItem sets bPause to freeze the countdown while a
 * click is handled, and may open the diamond purchase modal before committing. bClick, shared by
 * both paths, marks the selection as done and stops the timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Adv.Select.Time
{
	/// <summary>
	/// タイム時間制限付きの選択肢コントローラー.
	/// </summary>
	public class SelectController : Adv.Select.Text.SelectController
	{
		/// <summary>
		/// 選択時一時停止するためのフラグ.
		/// </summary>
		bool bPause = false;

		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="_main">メインクラス.</param>
		/// <param name="_info">セレクトデータ.</param>
		/// <param name="_view">ビュー.</param>
		public override void Init(Main _main, SelectInfo _info, Text.SelectView _view)
		{
			base.Init(_main, _info, _view);
			//	タイマー用のロジック
			BehaviourBase.SetActive(this.view.transTimeLimit, true);
		}

		/// <summary>
		/// 選択肢の開始.
		/// </summary>
		public override IEnumerator Start()
		{
			// Nothing runs without both the select data and the view.
			if (this.info == null || this.view == null)
				yield break;

			yield return this.WaitInTween();

			this.view.StartCoroutine(this.StartTimer());

			yield return base.Start();
		}

		/// <summary>
		/// セレクトボタン選択時.
		/// </summary>
		/// <param name="index">選択されたインデックス.</param>
		protected override void OnClickItem(int index)
		{
			// bClick blocks a second selection once one has been made, whether by click or by
			// timeout.
			if (this.bClick) return;
			this.bPause = true;
			this.SetButtonColliderEnable(false);
			var item = this.view.items[index];
			if (item.Data != null)
			{
				// The modal opens only for an unpaid diamond choice whose parameter is
				// insufficient and whose cost exceeds the current diamond balance.
				if (!item.Data.IsEnoughParameter && item.Data.IsPurchase && !item.Data.IsPaid && item.Data.conditions != null)
				{
					SelectConditionData cond = item.Data.conditions.Find((a) => { return a.IsPurchase; });
					if (cond != null && DiaParam.TotalDia < cond.num)
					{
						this.main.OpenBuyDiamondModal(cond.num, (bool isDecide) =>
						{
							// The choice is committed only if the modal was confirmed and the
							// balance now covers the cost. Otherwise colliders are re-enabled and
							// the original handler is restored.
							if (DiaParam.TotalDia >= cond.num && isDecide)
							{
								this.bPause = false;
								this.bClick = true;
								this.info.SelectedIndex = index;
								foreach (var i in this.view.items)
								{
									if (i.Data != null)
										i.SetTweenPositionXCurrent();
								}
							}
							else
							{
								this.SetButtonColliderEnable(true);
								item.OnClick = this.OnClickItem;
							}
						}, (Adv.Modal.BuyDiamond modal) =>
						{
							// While the modal is open, clicking the same item is forwarded to the
							// modal instead of selecting it.
							item.OnClick = (i) =>
							{
								modal.OnClickItem();
							};
						});
						return;
					}
				}

				item.PlayClickedAnimation();
			}
			// Commits the choice, which stops the timer on its next frame. Every item with data
			// then re-anchors its tweens at its current position.
			this.bPause = false;
			this.bClick = true;
			this.info.SelectedIndex = index;
			foreach (var i in this.view.items)
			{
				if (i.Data != null)
					i.SetTweenPositionXCurrent();
			}
		}

		/// <summary>
		/// カウントダウンのためのタイマー.
		/// </summary>
		IEnumerator StartTimer()
		{
			UISlider slider = this.view.sliderTimer;
			// left counts down from the limit. For example, with a 10 s limit and 2.5 s left, the
			// slider shows 0.25.
			float left = this.info.LimitSeconds;
			float time;
			while (left > 0f)
			{
				if (this.bClick)
				{
					// Stops the same sound effect as on timeout before the coroutine exits.
					Sound.Manager.StopSE(9);
					yield break;
				}
				if (slider != null)
				{
					slider.value = left / this.info.LimitSeconds;
				}
				yield return null;

				// Frames spent paused do not count down.
				while (bPause)
				{
					yield return null;
				}

				left -= UnityEngine.Time.deltaTime;
				// Elapsed time is compared with each choice's cmd.Time. With a 10 s limit, an In
				// choice with Time 3 appears once 3 s have passed.
				time = this.info.LimitSeconds - left;
				foreach (Adv.Select.Text.SelectItem item in this.view.items)
				{
					if (item.Data == null)
						continue;
					var cmd = item.Data.cmd;
					if (time >= cmd.Time)
					{
						if (cmd.Behaviour == TimeSelectBehaviour.In && !item.gameObject.activeSelf)
						{
							item.In();
						}
						else if (cmd.Behaviour == TimeSelectBehaviour.Out && !item.IsOut)
						{
							// IsOut keeps each Out choice from being sent out more than once.
							item.Out();
						}
					}
				}
			}

			Sound.Manager.StopSE(9);
			// Timeout: marks the selection done and clears the index before choosing a default.
			bClick = true;
			this.info.SelectedIndex = -1;
			// The first non-null choice with empty text decides the default. The choice selected
			// is another one that shares its label. For example, with A "Go" and B "" both on
			// label L1, A at index 0 is selected. The loop stops after that first empty choice,
			// whether a match was found or not.
			for (int i = 0; i < this.info.Datas.Count; ++i)
			{
				var data = this.info.Datas[i];
				if (data == null || !string.IsNullOrEmpty(data.cmd.Text))
					continue;

				SelectData ret = this.info.Datas.Find((a) => 
				{ 
					return (a != data && a.cmd.Label == data.cmd.Label);
				});
				if (ret != null)
					this.info.SelectedIndex = this.info.Datas.IndexOf(ret);
				break;
			}

			if (this.info.SelectedIndex < 0)
			{
				// Fallback: a random choice among those that need no diamonds and have text.
				// Random.Range excludes items.Count.
				List<SelectData> items = this.info.Datas.FindAll( (a) => 
				{ 
					return (!a.IsPurchase && !string.IsNullOrEmpty(a.cmd.Text));
				});
				if (items.Count > 0)
				{
					this.info.SelectedIndex = this.info.Datas.IndexOf(items[Random.Range(0, items.Count)]);
				}
			}

			// The index is checked against the view's buttons before the click animation plays,
			// since the data list can be longer than the button list.
			if (this.info.SelectedIndex >= 0 && this.info.SelectedIndex < this.view.items.Length)
			{
				this.view.items[this.info.SelectedIndex].PlayClickedAnimation();
			}

			yield break;
		}
	}
}
