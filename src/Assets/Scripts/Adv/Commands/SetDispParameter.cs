/*
 * Assigns a parameter code to one slot of the chapter's displayed-parameter list while the command
 * is read. Exec does nothing.
 */
using UnityEngine;
using System.Collections;
using Adv.Data.Chapter;

namespace Adv
{
	namespace Commands
	{
		public class SetDispParameter : Base
		{
			private int		order;			// 表示順序(番号(1~))
			private string	parameterName;	// パラメータ名(ローカル：book_key_type)
			private string	color;

			public SetDispParameter()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				// 表示順序
				order = Mathf.Clamp(ArgNextInt(cmd, 0), 1, DispParameter.DataNum);
				// パラメータ名(ローカル：book_key_type)
				parameterName = ArgNext(cmd, string.Empty);
				string	code;
				// The code is the parameter name without its first character.
				code	= parameterName.Substring(1);
				DispParameter	paramData = main.chapterDataManager.ParameterData;
				// 内部配列へのインデックスとはその順序-1である.
				order -= 1;
				// インデックスを取得
				DispParameter.Data	data = paramData.Get(order);
				// order was clamped to 1..DataNum before the -1, so with DataNum 5 an order of 9
				// becomes index 4. If Get returns null, the code is not stored.
				if (data != null) {
					data.code = code;
				}
			}

			public override IEnumerator		Exec()
			{
				yield break;
			}
		}
	}
}
