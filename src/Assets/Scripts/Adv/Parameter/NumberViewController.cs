/*
 * Shows one book parameter as a number with an icon, reading its value from the book data Manager
 * by code. Init must run before UpdateParameter, and ChangeParameter animates the number from an
 * old to a new value over one second, then raises DidChangeValue.
 */
using System.Collections;
using UnityEngine;
using Adv.Data.Book;

namespace Adv.Parameter
{
	public class NumberViewController : UIBase
	{
		public System.Action DidChangeValue;

		[ObjectSet("Label_ParameterNumber")]			[SerializeField] protected UILabel labelNumber;
		[ObjectSet("Icon_Parameter")]					[SerializeField] protected UITexture textureIcon;

		public string ParameterCode
		{
			get;
			private set;
		}
		protected Manager bookDataManager;
		
		protected int currentParameterNum = 0;

		public void InitPrefab()
		{
			if (textureIcon != null)
			{
				// Clears the icon texture ahead of Init, which loads the icon for the parameter
				// code.
				textureIcon.mainTexture = null;
			}
		}

		public virtual void Init(Manager _bookDataManager, string _code)
		{
			bookDataManager = _bookDataManager;
			ParameterCode = _code;

			if (textureIcon != null)
			{
				Loader.LoadParameterIcon(ParameterCode, textureIcon);
			}
		}
		
		public virtual void UpdateParameter()
		{
			currentParameterNum = bookDataManager.GetParameter(ParameterCode);
			SetText(labelNumber, currentParameterNum.ToString());
		}

		public void SetFontColor(Color color)
		{
			if (labelNumber != null)
			{
				labelNumber.color = new Color(color.r, color.g, color.b, labelNumber.color.a);
			}
		}
		
		public void ChangeParameter(int oldValue, int newValue)
		{
			StartCoroutine(_ChangeValue(oldValue, newValue));
		}

		protected virtual IEnumerator _ChangeValue(int oldValue, int newValue)
		{
			TweenFunc tweenStart = TweenFunc.Begin(gameObject, 1f, (float factor) => {
				// The step truncates toward zero: from 10 to 20 at factor 0.55 it shows 15 (10 +
				// 5), and from 20 to 10 at the same factor it also shows 15 (20 - 5).
				int val = oldValue + (int)((newValue - oldValue) * factor);
				SetText(labelNumber, val.ToString());
			});
			// Waits while the tween component stays enabled; DidChangeValue is raised only after
			// that.
			yield return new WaitWhile(() => tweenStart.enabled);
			if (DidChangeValue != null)
			{
				DidChangeValue();
			}
		}
	}
}
