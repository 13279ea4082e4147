/*
 * Removes characters by display position, with All as the default. Reading marks the matching
 * chapter records as out. Executing clears the message, plays the exit tween on each shown frame
 * that matches and waits for the last one.
 */
using System.Collections;

namespace Adv.Commands
{
	/// <summary>キャラを消す</summary>
	public class CharaOff : Base
	{
		private Adv.Character.DisplayPos pos;

		public override void SetCommand(Command cmd)
		{
			pos = (Adv.Character.DisplayPos)ArgNextInt(cmd, (int)Adv.Character.DisplayPos.All);

			foreach (var d in main.chapterDataManager.CharacterData.Get(pos))
			{
				d.IsIn = false;
			}
		}

		public override IEnumerator Exec()
		{
			main.DeleteMessage();

			CharaFrame lastOut = null;
			foreach (var p in main.charaFrames.Values)
			{
				if (!p.IsIn) continue;

				// Left and Right match only that exact slot, and Center also takes CenterLeft and
				// CenterRight. Any other value, such as All, falls through and removes every shown
				// frame.
				switch(pos)
				{
					case Adv.Character.DisplayPos.Left:
						if (p.CurrentPos != Adv.Character.DisplayPos.Left) continue;
						break;
					case Adv.Character.DisplayPos.Right:
						if (p.CurrentPos != Adv.Character.DisplayPos.Right) continue;
						break;
					case Adv.Character.DisplayPos.Center:
						if (p.CurrentPos != Adv.Character.DisplayPos.Center && p.CurrentPos != Adv.Character.DisplayPos.CenterLeft && p.CurrentPos != Adv.Character.DisplayPos.CenterRight) continue;
						break;
				}

				p.Out();
				lastOut = p;
			}

			// Each Out uses the same 0.1 s tween and all of them start in this pass, so waiting on
			// the last frame covers them all.
			if (lastOut != null)
			{
				yield return new UnityEngine.WaitWhile(() => { return lastOut.IsScaling; });
			}
		}
	}
}
