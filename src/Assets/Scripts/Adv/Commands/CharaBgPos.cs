/*
 * Records a relative offset and speed for one display position and marks that entry valid, all
 * while the arguments are read; executing does nothing. Values are clamped, so an offset of 150 is
 * stored as 100.
 */
using System;
using System.Collections;

namespace Adv.Commands
{
	/// <summary>背景の中の複数キャラの相対的な位置設定</summary>
	public class CharaBgPos : Base
	{
		private Adv.Character.DisplayPos kind = 0;
		[UnityEngine.Range(-100, 100)]
		private int pos = 0;
		[UnityEngine.Range(-2, 2)]
		private int speed = 0;

		public override void SetCommand(Command cmd)
		{
			kind = (Adv.Character.DisplayPos)ArgNextInt(cmd, 0);
			pos = UnityEngine.Mathf.Clamp(ArgNextInt(cmd, 0), -100, 100);
			speed = UnityEngine.Mathf.Clamp(ArgNextInt(cmd, 0), -2, 2);

			var cp = main.chapterDataManager.BgData.GetCharaPos(kind);
			cp.IsValid = true;
			cp.Pos = pos;
			cp.Speed = speed;
		}

		public override IEnumerator Exec()
		{
			yield break;
		}
	}
}
