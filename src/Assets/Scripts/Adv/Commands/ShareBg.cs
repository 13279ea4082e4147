/*
 * Captures the background to bg.png in the persistent data path, waits for the capture, and shares
 * the file as a PNG only if it exists. Each run writes to the same path.
 */
using UnityEngine;
using System.Collections;
using Adv.Data.Book;

namespace Adv
{
	namespace Commands
	{
		public class ShareBg : Base
		{
			public ShareBg()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
			}

			public override IEnumerator		Exec()
			{
				string	path = System.IO.Path.Combine(Application.persistentDataPath, "bg.png");
				yield return main.bg.Capture(path);
				if (System.IO.File.Exists(path)) {
					Share.Image(path, string.Empty, "image/png");
					yield return null;
				}
			}
		}
	}
}
