/*
 * Gives the background a handheld-camera look. The background is scaled to 1.2 and jittered toward
 * a random point every 0.2 s with motion blur on, while a label shows elapsed time. Finish
 * restores scale and position and turns the blur off.
 */
using System.Collections;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Adv.Direction.Object
{
	public class Video : Base
	{
		private void Start ()
		{
			if (main != null && main.bg != null) {
				main.bg.transform.localScale = new Vector3 (1.2f, 1.2f, 1f);
				initialPos = main.bg.Root.localPosition;
			}

			StartCoroutine (TimeCountup ());
			StartCoroutine (Shake ());
		}

		public override IEnumerator Finish (System.Action callback)
		{
			if (main != null && main.bg != null) {
				main.bg.transform.localScale = Vector3.one;
				TweenPosition.Begin (main.bg.Root.gameObject, 0.0f, initialPos);
			}

			if (MotionBlur.Instance != null) {
				MotionBlur.Instance.enabled = false;
			}

			if (callback != null) {
				callback ();
			}

			yield break;
		}

		IEnumerator TimeCountup ()
		{
			float currentSec = 0.0f;
			// The counter keeps running only while labelTime is assigned.
			while (labelTime != null) {
				// Seconds are truncated before formatting; after 65.9 s the label reads 00:01:05.
				System.TimeSpan ts = new System.TimeSpan (0, 0, (int)currentSec);
				UIBase.SetText (labelTime, ts.ToString ());
				currentSec += Time.deltaTime;
				yield return null;
			}
		}

		IEnumerator Shake ()
		{
			if (main != null && main.bg != null) {
				BehaviourBase.SetActive (main.bg.BackObject, true);

				if (MotionBlur.Instance != null) {
					MotionBlur.Instance.enabled = true;
				}

				while (true) {
					// Integer Random.Range excludes the maximum, so offsets run from -25 to 24.
					float x = initialPos.x + Random.Range (-25, 25);
					float y = initialPos.y + Random.Range (-25, 25);

					TweenPosition tw = TweenPosition.Begin (main.bg.Root.gameObject, 0.2f, new Vector3(x, y, 0));
					yield return new WaitWhile (() =>
					{
						return tw.enabled;
					});
				}
			}
		}

		[SerializeField, ObjectSet("Label_Time")] private UILabel labelTime;
		private Vector3 initialPos;
	}
}
