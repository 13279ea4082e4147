/*
 * Extends the basic button for choices gated by a parameter, diamonds or both. After base Init, it
 * shows a check mark if the choice is already paid, or the diamond cost if not. It then shows the
 * first parameter requirement with its icon and swaps in the base sprites for the display
 * parameter at index 1. When the reader's parameter is below the requirement, the icon and number
 * turn grey, and the button is disabled outright if diamonds cannot cover it.
 */
using UnityEngine;

namespace Adv.Select.Text
{
	/// <summary>
	/// セレクトアイテムボタンのパラメータ＋ダイヤモード.
	/// </summary>
	public class SelectItemButtonParameterAndDiamond : SelectItemButtonNormal
	{
		/// <summary>
		/// アイコン.
		/// </summary>
		[SerializeField]
		[ObjectSet("Icon_Parameter")]
		UITexture textureIcon = null;

		/// <summary>
		/// パラメータの数.
		/// </summary>
		[SerializeField]
		[ObjectSet("Label_ParameterNumber")]
		UILabel labelParameterNumber = null;

		/// <summary>
		/// パラメータをまかない場合(普段).
		/// </summary>
		[SerializeField]
		[ObjectSet("base_off")]
		UISprite spriteBaseOff = null;

		/// <summary>
		/// パラメータをまかないモード(選ばれている場合).
		/// </summary>
		[SerializeField]
		[ObjectSet("base_on")]
		UISprite spriteBaseOn = null;

		/// <summary>
		/// ダイヤアイコンの親.
		/// </summary>
		[SerializeField]
		[ObjectSet("Icon_Diamond")]
		protected GameObject goDiamondIcon = null;

		/// <summary>
		/// チェックアイコンの親.
		/// </summary>
		[SerializeField]
		[ObjectSet("Icon_Checkmark")]
		protected GameObject goCheckmarkIcon = null;

		/// <summary>
		/// ダイヤの数.
		/// </summary>
		[SerializeField]
		[ObjectSet("Label_DiamondNumber")]
		protected UILabel labelDiamondNumber = null;

		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="data">セットするデータ.</param>
		public override void Init(SelectData data, Main main)
		{
			base.Init(data, main);

			var bPurchase = data.IsPurchase;
			if (bPurchase)
			{
				// The first purchase condition; its num is the diamond cost shown on the label.
				SelectConditionData condData = data.conditions.Find((a) =>{ return a.IsPurchase; });
				if (condData != null)
				{
					if (data.IsPaid)
					{
						SetActive(this.goCheckmarkIcon, true);
						SetActive(this.labelDiamondNumber, false);
					}
					else
					{
						SetActive(this.goCheckmarkIcon, false);
						SetActive(this.labelDiamondNumber, true);
						SetText(this.labelDiamondNumber, condData.num.ToString());
					}
				}
			}

			// Only the first parameter condition is displayed.
			var parameterData = data.conditions.Find((a) => { return a.IsParameter; });
			if (parameterData != null)
			{
				SetText(labelParameterNumber, parameterData.num.ToString());

				var param = parameterData.Code;
				{
					if (this.textureIcon != null)
					{
						// The texture is cleared before loading, so the previous icon is not shown
						// with the new requirement.
						this.textureIcon.mainTexture = null;
						Loader.LoadParameterIcon(param, this.textureIcon);
					}

					// Only display parameter index 1 gets its own sprites, chosen by whether the
					// parameter is sufficient. Other indices keep the sprites set in the prefab.
					if (main.chapterDataManager.ParameterData.GetIndex(param) == 1)
					{
						if (!data.IsEnoughParameter)
						{
							SetSpriteName(this.spriteBaseOff, "adv_button_text_parameter_02_diamond_off");
							SetSpriteName(this.spriteBaseOn, "adv_button_text_parameter_02_diamond_on");
						}
						else
						{
							SetSpriteName(this.spriteBaseOff, "adv_button_text_parameter_02_off");
							SetSpriteName(this.spriteBaseOn, "adv_button_text_parameter_02_on");
							if (this.button != null)
								this.button.disabledSprite = "adv_button_text_parameter_02_disabled";
						}
					}

					Color c = Color.white;
					// Example: the reader has 3 and the choice needs 5, so the icon and number
					// turn grey (176/255 per channel). A purchasable choice stays clickable
					// because diamonds can cover the shortfall.
					if (main.bookDataManager.GetParameter(param) < parameterData.num)
					{
						if (!bPurchase)
						{
							if (this.button != null)
							{
								this.button.isEnabled = false;
								// Cleared so that a later SetButtonEnable(true) cannot re-enable
								// this button's collider.
								this.bButtonEnabled = false;
							}
						}
						c = new Color(176f/255f, 176f/255f, 176f/255f);
					}

					if (this.textureIcon != null)
						this.textureIcon.color = c;
					if (labelParameterNumber != null)
						labelParameterNumber.color = c;
				}
			}
		}
	}
}
