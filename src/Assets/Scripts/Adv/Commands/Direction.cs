/*
 * Starts a screen direction by id, with time, color, a background-only flag, blur size and target
 * position. When waiting is asked for (the default) and the direction is one-shot, execution
 * blocks until it stops running.
 */
using System.Collections;

namespace Adv.Commands
{
	/// <summary>演出を設定する</summary>
	public class Direction : Base
	{
		private int id = 0;
		private bool bWait;
		private float time = 0.0f;
		private UnityEngine.Color color;
		private bool bBgOnly = false;
		private float blurSize = 0.0f;
		private Adv.Character.DisplayPos pos = 0;

		public override void SetCommand(Command cmd)
		{
			id = ArgNextInt(cmd, 0);
			bWait = ArgNextBool(cmd, true);
			time = ArgNextFloat(cmd, -1.0f);
			string code = ArgNext(cmd, string.Empty);
			// Codes of five characters or fewer leave color at its default of all zeros.
			if (code.Length > 5) color = NGUIText.ParseColor(code, 0);
			bBgOnly = ArgNextBool(cmd, false);
			blurSize = ArgNextFloat(cmd, 3.0f);
			pos = (Adv.Character.DisplayPos)ArgNextInt(cmd, (int)Adv.Character.DisplayPos.All);
		}

		public override IEnumerator Exec()
		{
			var dm = main.directionManager;
			dm.Start(id, time, color, bBgOnly, blurSize, pos);

			if (bWait && dm.IsOneShot(id))
			{
				yield return new UnityEngine.WaitWhile(() => { return dm.IsExecute(id); });
			}
		}
	}
}
