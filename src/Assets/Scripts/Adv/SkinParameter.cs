using UnityEngine;

namespace Adv
{
	/// <summary>
	/// スキンで用意する色を定義するデータコンテナ.
	/// </summary>
	public class SkinParameter : ScriptableObject
	{
		/// <summary>
		/// パラメータのアウトライン色1.
		/// </summary>
		public Color parameterOutlineColor1;

		/// <summary>
		/// パラメータのアウトライン色2.
		/// </summary>
		public Color parameterOutlineColor2;

		/// <summary>
		/// パラメータの値が足りている場合の色(OFF).
		/// </summary>
		public Color parameterSelectBefore1;

		/// <summary>
		/// パラメータの値が足りている場合の色(ON).
		/// </summary>
		public Color parameterSelectAfter1;

		/// <summary>
		/// パラメータの値が足りていない場合の色(OFF).
		/// </summary>
		public Color parameterSelectBefore2;

		/// <summary>
		/// パラメータの値が足りていない場合の色(ON).
		/// </summary>
		public Color parameterSelectAfter2;

		/// <summary>
		/// 選択肢の通常色(OFF).
		/// </summary>
		public Color selectNormalBefore;

		/// <summary>
		/// 選択肢の通常色(ON).
		/// </summary>
		public Color selectNormalAfter;

		/// <summary>
		/// 選択肢のダイヤ色(OFF).
		/// </summary>
		public Color selectDiamondBefore;

		/// <summary>
		/// 選択肢のダイヤ色(ON).
		/// </summary>
		public Color selectDiamondAfter;

		/// <summary>
		/// ダイヤ所持のラベル.
		/// </summary>
		public Color haveDiamond;

		public Color imageSelectText;

		/// <summary>
		/// セレクトの色を設定する.
		/// </summary>
		/// <param name="bPurchase">ダイヤで購入する選択肢かどうか.</param>
		/// <param name="parameterIndex">パラメータのインデックス.</param>
		/// <param name="labelOff">オフラベル.</param>
		/// <param name="labelOn">オンラベル.</param>
		public void SetSelectFontColor(bool bPurchase, int parameterIndex, UILabel labelOff, UILabel labelOn)
		{
			Color before = Color.white;
			Color after = Color.white;
			// A purchase takes priority over any parameter index. Indexes 0 and 1 have their own
			// colours, and any other index, such as -1, falls back to the normal colours.
			if (bPurchase)
			{
				before = this.selectDiamondBefore;
				after = this.selectDiamondAfter;
			}
			else if (parameterIndex == 0)
			{
				before = this.parameterSelectBefore1;
				after = this.parameterSelectAfter1;
			}
			else if (parameterIndex == 1)
			{
				before = this.parameterSelectBefore2;
				after = this.parameterSelectAfter2;
			}
			else
			{
				before = this.selectNormalBefore;
				after = this.selectNormalAfter;
			}
			if (labelOff != null)
			{
				// The label's current alpha is kept, so only the RGB changes and any fade already
				// applied is not overwritten.
				before.a = labelOff.color.a;
				labelOff.color = before;
			}
			if (labelOn != null)
			{
				after.a = labelOn.color.a;
				labelOn.color = after;
			}
		}

		/// <summary>
		/// ダイヤ所持ラベルの色を設定する.
		/// </summary>
		/// <param name="label">ラベル.</param>
		public void SetHaveDiamondFontColor(UILabel label)
		{
			Color before = this.haveDiamond;
			// label must not be null here, unlike the labels in SetSelectFontColor. The label's
			// alpha is kept.
			before.a = label.color.a;
			label.color = before;
		}
	}
}
