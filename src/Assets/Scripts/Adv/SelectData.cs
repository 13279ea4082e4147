using System.Collections.Generic;

namespace Adv
{
	/// <summary>
	/// セレクトの条件データ.
	/// </summary>
	public class SelectConditionData
	{
		/// <summary>
		/// 名前.
		/// </summary>
		public string name;

		/// <summary>
		/// 条件の値.
		/// </summary>
		public int num;

		/// <summary>
		/// プロパティ：購入条件かどうか.
		/// </summary>
		public bool IsPurchase
		{
			// Matches only the exact name "I2".
			get { return this.name == ("I" + 2.ToString()); }
		}

		/// <summary>
		/// プロパティ：特殊パラメーターの条件かどうか.
		/// </summary>
		public bool IsParameter
		{
			// name must not be null, or StartsWith throws.
			get { return this.name.StartsWith("P") || this.name.StartsWith("GP"); }
		}

		/// <summary>
		/// プロパティ：値のコード.
		/// </summary>
		public string Code
		{
			// Any name starting with "G" loses two characters, any other name loses one. For
			// example, "P3" becomes "3" and "GP3" also becomes "3".
			get { return this.name.Substring(this.name.StartsWith("G") ? 2 : 1); }
		}
	}

	/// <summary>
	/// 1つのセレクト用データ.
	/// </summary>
	public class SelectData
	{
		/// <summary>
		/// プロパティ：Adv.Commands.ISelect.
		/// </summary>
		public Adv.Commands.ISelect cmd;

		/// <summary>
		/// プロパティ：Main.
		/// </summary>
		public Main main;

		/// <summary>
		/// プロパティ：条件.
		/// </summary>
		public List<SelectConditionData> conditions = new List<SelectConditionData>();

		/// <summary>
		/// プロパティ：ダイヤで買う必要があるか.
		/// </summary>
		public bool IsPurchase
		{
			get
			{
				if (this.conditions != null)
				{
					foreach (var cond in this.conditions)
					{
						if (cond.IsPurchase)
							return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// プロパティ：パラメータで解放する必要があるか.
		/// </summary>
		public bool IsParameter
		{
			get
			{
				if (this.conditions != null)
				{
					foreach (var cond in this.conditions)
					{
						// True for any condition that is not a purchase, even one whose name
						// starts with neither "P" nor "GP".
						if (!cond.IsPurchase)
							return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// プロパティ：課金済みかどうか.
		/// </summary>
		public bool IsPaid
		{
			// Needs main and cmd to be set, as AddSelectData does.
			get { return this.main.IsSelectPaid(this.cmd.ChoiceNumber, this.cmd.ChoiceWordNumber); }
		}

		/// <summary>
		/// プロパティ：パラメータが足りているかどうか.
		/// </summary>
		public bool IsEnoughParameter
		{
			get
			{
				if (this.conditions != null)
				{
					foreach (var cond in this.conditions)
					{
						// A single non-purchase condition that is met is enough, and the remaining
						// conditions are not checked.
						if (!cond.IsPurchase && this.main.GetParameter(cond.name) >= cond.num)
							return true;
					}
				}
				return false;
			}
		}
	}
}
