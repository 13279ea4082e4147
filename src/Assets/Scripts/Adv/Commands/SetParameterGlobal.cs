/*
 * Uses the same value syntax as the book version (+n adds, -n subtracts, a plain number sets) on a
 * global parameter whose code is the name minus its first two characters. Exec only shows a
 * balloon with the global name and the argument value; no earlier value is kept.
 */
using UnityEngine;
using System.Collections;
using Adv.Data.Global;

namespace Adv
{
	namespace Commands
	{
		public class SetParameterGlobal : Base
		{
			private string				name;			// パラメータ名
			private int					value;			// 数値
			private bool				bBalloon;		// 吹き出しを表示するかどうか
			private ParameterCalcType	calcType;		// 計算方法

			public SetParameterGlobal()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				name = ArgNext(cmd, string.Empty);
				if (argIndex < cmd.args.Length) {
					string	valueText = cmd.args[argIndex];
					if (valueText.StartsWith("+")) {
						calcType = ParameterCalcType.Add;
						int.TryParse(valueText.Remove(0, 1), out value);
						++argIndex;
					} else if (valueText.StartsWith("-")) {
						calcType = ParameterCalcType.Sub;
						// The minus sign stays in the parsed number, so "-4" gives -4 and Add and
						// Sub share the addition below.
						int.TryParse(valueText, out value);
						++argIndex;
					} else {
						calcType = ParameterCalcType.Set;
						value = ArgNextInt(cmd, 0);
					}
				}
				bBalloon = ArgNextBool(cmd, true);

				string	code = name.Substring(2);
				Data.Global.Manager	globalDataManager = main.globalDataManager;
				switch (calcType)
				{
				case ParameterCalcType.Set:
					globalDataManager.SetParameter(code, value);
					break;

				case ParameterCalcType.Add:
				case ParameterCalcType.Sub:
					int	work = globalDataManager.GetParameter(code);
					work += value;
					globalDataManager.SetParameter(code, work);
					break;
				}
			}

			public override IEnumerator		Exec()
			{
				Data.Global.Manager	globalDataManager = main.globalDataManager;
				if (bBalloon) {
					main.StartBalloon(globalDataManager.GetName(name.Substring(2)), value);
				}
				yield break;
			}
		}
	}
}
