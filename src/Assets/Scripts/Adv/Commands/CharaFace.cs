/*
 * Sets a character's face and blush. Both are stored in chapter data while the arguments are read.
 * On execution, the frame for that id, if present, changes face once any part change already
 * running has finished.
 */
using System.Collections;

namespace Adv.Commands
{
	/// <summary>キャラ、顔をセットする</summary>
	public class CharaFace : Base
	{
		private string id = null;
		private int faceId = 0;
		private bool blush = false;

		public override void SetCommand(Command cmd)
		{
			id = ArgNext(cmd, string.Empty);
			faceId = ArgNextInt(cmd, 0);
			blush = ArgNextBool(cmd, false);

			Adv.Data.Chapter.Character.Data d = main.chapterDataManager.CharacterData.Get(id);
			d.FaceId = faceId;
			d.IsBlush = blush;
		}

		public override IEnumerator Exec()
		{
			if (main.charaFrames.ContainsKey(id))
			{
				CharaFrame f = main.charaFrames[id];
				f.ChangeFace(faceId, blush);
			}
			yield break;
		}
	}
}
