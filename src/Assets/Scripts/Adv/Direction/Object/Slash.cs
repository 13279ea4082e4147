/*
 * Plays a slash animation on the UI layer and calls OnFinish once, when the animation stops or is
 * absent.
 */
using UnityEngine;

namespace Adv.Direction.Object
{
	public class Slash : Base {
		#region MONOBEHAVIOUR_METHOD

		private void Awake()
		{
			BOKLayer.ChangeLayer (gameObject, BOKLayer.Kind.UI);
		}

		private void Update ()
		{
			if (bFinished == false) {
				if (anm == null || !anm.isPlaying) {
					OnFinish ();
					bFinished = true;
				}
			}
		}

		#endregion


		[SerializeField, ObjectSet("anime")] private Animation anm;
		/// <summary>
		/// Keeps Update from calling OnFinish again on later frames.
		/// </summary>
		private bool bFinished;
	}
}
