using UnityEngine;

namespace Adv.Select.Text
{
	/// <summary>
	/// セレクト画面のView.
	/// </summary>
	public class SelectView : UIBase
	{
		/// <summary>
		/// ダイヤの数を表示するラベル.
		/// </summary>
		[ObjectSet("Have_Diamond/Label_DiamondNumber")]
		public UILabel labelDiamond = null;

		/// <summary>
		/// 所有しているダイヤを表示するオブジェクト.
		/// </summary>
		[ObjectSet("Have_Diamond")]
		public GameObject goHaveDiamond = null;

		/// <summary>
		/// セレクト.
		/// </summary>
		[ObjectSet("button_1", "button_2", "button_3")]
		public SelectItem[] items = null;

		/// <summary>
		/// 制限時間オブジェクトのトランスフォーム.
		/// </summary>
		[ObjectSet("TimeLimit")]
		public Transform transTimeLimit = null;

		/// <summary>
		/// 選択文灰色↓.
		/// </summary>
		[ObjectSet("panel_cover")]
		public UIPanel panel = null;

		/// <summary>
		/// 制限時間のスライダー.
		/// </summary>
		[ObjectSet("Progress Bar")]
		public UISlider sliderTimer;

		/// <summary>
		/// 更新.
		/// </summary>
		void Update()
		{
			// Rewritten every frame so the label follows any change to the total diamond count
			// while the select screen is open.
			SetText(this.labelDiamond, DiaParam.TotalDia.ToString());
		}
	}
}
