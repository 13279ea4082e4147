/*
 * Scrolls the background, clamping the offset to -100..100 and the speed to -2..2. The offset is
 * stored in chapter data when the arguments are read, and execution waits until scrolling stops.
 */
using System;
using System.Collections;

namespace Adv.Commands
{
	/// <summary>背景をスクロールする</summary>
	public class BgScroll : Base
	{
		[UnityEngine.Range(-100, 100)]
		private int pos = 0;
		[UnityEngine.Range(-2, 2)]
		private int speed = 0;

		public override void SetCommand(Command cmd)
		{
			pos = UnityEngine.Mathf.Clamp(ArgNextInt(cmd, 0), -100, 100);
			speed = UnityEngine.Mathf.Clamp(ArgNextInt(cmd, 0), -2, 2);
			
			main.chapterDataManager.BgData.deltaX = pos;
		}

		public override IEnumerator Exec()
		{
			Adv.Bg bg = main.bg;

			bg.Scroll(pos, speed);
			yield return new UnityEngine.WaitWhile(() => { return bg.IsScrolling; });
		}
	}
}
