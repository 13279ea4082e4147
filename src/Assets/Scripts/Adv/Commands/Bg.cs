/*
 * Switches the background. Reading arguments stores the id and offset in chapter data and resets
 * every character's face to 0. Executing hides all characters, ends direction 25, loads the image,
 * scrolls it, frees unused assets and waits for the fade-in.
 */
using System;
using System.Collections;

namespace Adv.Commands
{
	/// <summary>背景をセットする</summary>
	public class Bg : Base
	{
		private int id = 0;
		[UnityEngine.Range(-100, 100)]
		private int pos = 0;
		private float fadeTime = 0.0f;

		public override void SetCommand(Command cmd)
		{
			id = ArgNextInt(cmd, 0);
			pos = UnityEngine.Mathf.Clamp(ArgNextInt(cmd, 0), -100, 100);
			fadeTime = ArgNextFloat(cmd, 0.0f);

			main.chapterDataManager.BgData.bgId = id;
			main.chapterDataManager.BgData.deltaX = pos;

			foreach (var p in main.chapterDataManager.CharacterData.GetAll())
			{
				p.FaceId = 0;
			}
		}

		public override IEnumerator Exec()
		{
			main.CharaOffAll();
			main.directionManager.End(25);

			foreach (var p in main.charaFrames.Values)
			{
				p.ChangeFace(0, false);
			}

			Adv.Bg bg = main.bg;

			main.chapterDataManager.BgData.bgId = id;
			main.chapterDataManager.BgData.deltaX = pos;

			bg.Load(id);
			yield return new UnityEngine.WaitWhile(() => { return !bg.IsLoadFinished; });

			// The stored offset is scaled to a fraction, so a pos of 50 scrolls to 0.5.
			bg.Scroll(pos / 100.0f, 0.0f);

			System.GC.Collect();
			yield return UnityEngine.Resources.UnloadUnusedAssets();
			System.GC.Collect();

			bg.FadeIn(fadeTime);
			yield return new UnityEngine.WaitWhile(() => { return bg.IsFade; });
		}
	}
}
