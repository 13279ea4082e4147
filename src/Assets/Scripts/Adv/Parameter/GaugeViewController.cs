/*
 * Extends the number display with a fixed maximum label and a progress bar that follows the
 * current value. Init sets the maximum, and both the plain update and the animated change keep the
 * bar at the value divided by that maximum.
 */
using System.Collections;
using UnityEngine;
using Adv.Data.Book;

namespace Adv.Parameter
{
	public class GaugeViewController : NumberViewController
	{
		[ObjectSet("Label_ParameterNumberMax")]			[SerializeField] private UILabel labelNumberMax;
		[ObjectSet("slash")]							[SerializeField] private UILabel labelSlash;
		[ObjectSet("Progress Bar")] 					[SerializeField] private UISlider slider;

		private int parameterMaxNum = 0;

		public override void Init(Manager bookDataManager, string code)
		{
			base.Init(bookDataManager, code);
			// The maximum is fixed at 99 whatever the code, so a value of 33 puts the bar at about
			// 0.33.
			parameterMaxNum = 99;
			SetText(labelNumberMax, parameterMaxNum.ToString());
		}

		public override void UpdateParameter()
		{
			base.UpdateParameter();
			slider.value = (float)currentParameterNum / parameterMaxNum;
		}

		public void SetFontOutline(Color color)
		{
			if (labelNumber != null)
			{
				// Only the outline's RGB comes from color; each label keeps its own outline alpha.
				labelNumber.effectColor = new Color(color.r, color.g, color.b, labelNumber.effectColor.a);
			}
			if (labelNumberMax != null)
			{
				labelNumberMax.effectColor = new Color(color.r, color.g, color.b, labelNumberMax.effectColor.a);
			}
			if (labelSlash != null)
			{
				labelSlash.effectColor = new Color(color.r, color.g, color.b, labelSlash.effectColor.a);
			}
		}

		protected override IEnumerator _ChangeValue(int oldValue, int newValue)
		{
			TweenFunc tweenStart = TweenFunc.Begin(gameObject, 1f, (float factor) => {
				int val = oldValue + (int)((newValue - oldValue) * factor);
				SetText(labelNumber, val.ToString());
				// Bar and number move together on each tween step, using the same truncated
				// intermediate value as the base class.
				slider.value = (float)val / parameterMaxNum;
			});
			yield return new WaitWhile(() => tweenStart.enabled);
			if (DidChangeValue != null)
			{
				DidChangeValue();
			}
		}
	}
}
