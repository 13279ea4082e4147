/*
 * Decides a branch while the command is read. It looks up a parameter and compares it with the
 * third argument, and when the test fails it moves the script to the command's jumpId. Exec is
 * empty, so the jump is already made before any later command runs.
 */
using UnityEngine;
using System.Collections;
using Adv.Data.Book;

namespace Adv
{
	namespace Commands
	{
		public class If : Base
		{
			private string		name;
			private IfCondition	cond;
			private int			compareValue;
			private int			condId;

			public If()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				name = ArgNext(cmd, string.Empty);
				// A condition value matching no case below leaves is_pass false, so the script
				// jumps.
				cond = (IfCondition)ArgNextInt(cmd, 0);
				compareValue = ArgNextInt(cmd, 0);
				condId = cmd.jumpId;

				bool	is_pass = false;
				int		val = GetData();
				switch (cond) {
				// Any non-zero value passes and 0 jumps.
				case IfCondition.None:
					is_pass = val != 0;
					break;
				case IfCondition.Equal:
					is_pass = val == compareValue;
					break;
				case IfCondition.Greater:
					is_pass = val > compareValue;
					break;
				case IfCondition.Less:
					is_pass = val < compareValue;
					break;
				case IfCondition.GEQ:
					is_pass = val >= compareValue;
					break;
				case IfCondition.LEQ:
					is_pass = val <= compareValue;
					break;
				}

				if (!is_pass && main.script != null) {
					main.script.JumpById(condId);
				}
			}

			public override IEnumerator		Exec()
			{
				yield break;
			}

			private int		GetData()
			{
				bool	isGlobal = false;
				string	code = string.Empty;

				// A leading "G" reads global data and drops two characters; any other name drops
				// one, so "Fabc" reads book parameter "abc".
				if (name.StartsWith("G")) {
					code = name.Substring(2);
					isGlobal = true;
				} else {
					code = name.Substring(1);
				}

				// Names starting with "I" bypass both stores. The rest must parse as an item id:
				// Key and Diamond return those totals, and anything else gives 0.
				if (name.StartsWith("I")) {
					int	itemId = 0;
					if (!int.TryParse(code, out itemId)) {
						return 0;
					}
					switch (itemId) {
					case (int)Network.ItemId.Key:	return (int)KeyParam.TotalKey;
					case (int)Network.ItemId.Diamond:	return (int)DiaParam.TotalDia;
					default:
						break;
					}
					return 0;
				}

				if (isGlobal) {
					return main.globalDataManager.GetParameter(code);
				} else {
					return main.bookDataManager.GetParameter(code);
				}
			}
		}
	}
}
