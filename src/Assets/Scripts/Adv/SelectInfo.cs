using System.Collections.Generic;

namespace Adv
{
	/// <summary>
	/// セレクト用設定クラス.
	/// </summary>
	public class SelectInfo
	{
		#region LocalType
		/// <summary>
		/// タイプ.
		/// </summary>
		public enum SelectType
		{
			/// <summary>
			/// テキスト.
			/// </summary>
			Text,

			/// <summary>
			/// 画像.
			/// </summary>
			Image,

			/// <summary>
			/// 時間制限.
			/// </summary>
			Time,

			/// <summary>
			/// 感情.
			/// </summary>
			Emotion,

			/// <summary>
			/// カスタムキャラ：名前.
			/// </summary>
			CharaBase,

			/// <summary>
			/// カスタムキャラ：髪形変更.
			/// </summary>
			CharaHair,

			/// <summary>
			/// カスタムキャラ：衣装変更.
			/// </summary>
			CharaOutfit,

			/// <summary>
			/// カスタムキャラ：髪形と衣装の変更どちらか.
			/// </summary>
			CharaHairAndOutfit,
		}
		#endregion

		/// <summary>
		/// プロパティ：セレクトのタイプ.
		/// </summary>
		public SelectType Type { get; set; }

		/// <summary>
		/// プロパティ:選択される数.
		/// </summary>
		public int ChoiceNumber { get; set; }

		/// <summary>
		/// プロパティ：制限時間(秒).
		/// </summary>
		public int LimitSeconds { get; set; }

		/// <summary>
		/// プロパティ：選択中のインデックス.
		/// </summary>
		public int SelectedIndex { get; set; }

		/// <summary>
		/// プロパティ：選択肢の文字.
		/// </summary>
		public List<SelectData> Datas { get; set; }

		/// <summary>
		/// プロパティ：現在のシーンにおけるセレクトの条件.
		/// </summary>
		public List<SelectConditionData> CurrentConditions { get; set; }

		/// <summary>
		/// プロパティ：表示する名称.
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// プロパティ：キャラクターID.
		/// </summary>
		public string CustomCharaId { get; set; }

		/// <summary>
		/// プロパティ：チュートリアルでスキップしてもいいか.
		/// </summary>
		public bool IsTutorialSkip { get; set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public SelectInfo()
		{
			// Created here so that AddCondition, AddSelectData and Clear can be used on a new
			// instance without null checks.
			this.Datas = new List<SelectData>();
			this.CurrentConditions = new List<SelectConditionData>();
		}

		/// <summary>
		/// 選択肢のデータを追加する.
		/// </summary>
		/// <param name="cmd">セレクトのコマンド.</param>
		/// <param name="main">メインクラス.</param>
		public void AddSelectData(Adv.Commands.ISelect cmd, Main main)
		{
			// The conditions are copied into a new list because CurrentConditions is cleared right
			// after. Without the copy, this choice would lose its conditions.
			SelectData data = new SelectData
			{
				cmd = cmd,
				main = main,
				conditions = new List<SelectConditionData>(this.CurrentConditions),
			};
			this.Datas.Add(data);
			this.CurrentConditions.Clear();
		}

		/// <summary>
		/// 選択肢の解放条件となる内容を追加する.
		/// </summary>
		/// <param name="name">条件名.</param>
		/// <param name="num">条件の数値.</param>
		public void AddCondition(string name, int num)
		{
			// Conditions gate the next choice added, so call this before AddSelectData for that
			// choice. Duplicates are kept.
			this.CurrentConditions.Add(new SelectConditionData{name = name, num = num});
		}

		/// <summary>
		/// 全ての選択肢をクリアする.
		/// </summary>
		public void Clear()
		{
			this.LimitSeconds = 0;
			// -1 means no choice is selected. Until Clear runs, SelectedIndex keeps the default 0.
			this.SelectedIndex = -1;
			this.Datas.Clear();
			this.CurrentConditions.Clear();
		}
	}
}
