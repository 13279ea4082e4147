/*
 * Changes a book parameter while the command is read and reports the change in Exec. The value may
 * be "+n" to add, "-n" to subtract or a plain number to set, and an optional argument after it,
 * true by default, controls the balloon. The value before the change is kept in old, so Exec can
 * show the displayed parameter moving from old to its new value.
 */
using UnityEngine;
using System.Collections;
using Adv.Data.Book;

namespace Adv
{
	namespace Commands
	{
		public class SetParameter : Base
		{
			private string				name;			// パラメータ名
			private int					value;			// 数値
			private bool				bBalloon;		// 吹き出しを表示するかどうか
			private ParameterCalcType	calcType;		// 計算方法
			private string				code;
			private int					old;

			public SetParameter()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				name = ArgNext(cmd, string.Empty);
				if (argIndex < cmd.args.Length) {
					string	valueText = cmd.args[argIndex];
					// For "+3" the plus is stripped and 3 is added. For "-2" the sign is kept, so
					// value is -2 and the same addition subtracts: 4 becomes 2. A failed parse
					// sets value to 0.
					if (valueText.StartsWith("+")) {
						calcType = ParameterCalcType.Add;
						int.TryParse(valueText.Remove(0, 1), out value);
						++argIndex;
					} else if (valueText.StartsWith("-")) {
						calcType = ParameterCalcType.Sub;
						int.TryParse(valueText, out value);
						++argIndex;
					} else {
						calcType = ParameterCalcType.Set;
						value = ArgNextInt(cmd, 0);
					}
				}
				bBalloon = ArgNextBool(cmd, true);

				code = name.Substring(1);
				Data.Book.Manager	bookDataManager = main.bookDataManager;
				old = bookDataManager.GetParameter(code);
				switch (calcType)
				{
				case ParameterCalcType.Set:
					bookDataManager.SetParameter(code, value);
					break;

				case ParameterCalcType.Add:
				case ParameterCalcType.Sub:
					int	work = bookDataManager.GetParameter(code);
					work += value;
					bookDataManager.SetParameter(code, work);
					break;
				}
			}

			public override IEnumerator		Exec()
			{
				Data.Book.Manager	bookDataManager = main.bookDataManager;
				// The balloon shows value, which is the delta for + and - and the new total for a
				// plain set. The parameter display is updated only when the code is shown and its
				// value actually changed.
				if (bBalloon) {
					main.StartBalloon(bookDataManager.GetName(code), value);
					if (main.chapterDataManager.ParameterData.IsDisp(code)) {
						int	now = bookDataManager.GetParameter(code);
						if (old != now) {
							main.ParameterIn();
							main.ParameterChange(code, old, now);
						}
					}
				}
				yield break;
			}
		}
	}
}
