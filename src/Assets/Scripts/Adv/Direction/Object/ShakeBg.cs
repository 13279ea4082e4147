/*
 * Shakes the main scene's background for a set time in one of four patterns: a back-and-forth
 * vertical or horizontal swing, a random jitter, or a pulsing beat of tilt and scale. Start
 * records the background root's local position, runs ExecuteShake as a coroutine, waits the
 * inherited time, stops the coroutine and calls OnFinish. Finish undoes the effect. For Beat it
 * first removes the temporary BeatRoot parent. It then snaps the root back to the recorded
 * position, hides BackObject and turns MotionBlur off. initialPos and goBeatRoot are shared
 * between ExecuteShake and Finish, and initialPos is only filled in Start.
 */
using System.Collections;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Adv.Direction.Object
{
	public class ShakeBg : Base
	{
		private IEnumerator Start ()
		{
			if (main != null && main.bg != null) {
				initialPos = main.bg.Root.localPosition;
			}
			Coroutine co = StartCoroutine (ExecuteShake ());
			// A zero or negative time falls back to one second; the shake coroutine is already
			// running by then.
			if (time <= 0.0f) {
				time = 1.0f;
			}
			yield return new WaitForSeconds (time);
			// Every ExecuteShake branch loops forever, so this stop is the only thing that ends
			// the shake.
			StopCoroutine (co);
			OnFinish ();
		}
		
		public override IEnumerator Finish (System.Action callback)
		{
			if (main != null && main.bg != null) {
				if (shakeType == ShakeType.Beat) {
					// Zero-duration tweens set identity scale and rotation first, so reparenting
					// with world position kept does not carry the beat's tilt or enlargement into
					// Root.
					TweenScale.Begin (goBeatRoot, 0.0f, Vector3.one);
					TweenRotation.Begin (goBeatRoot, 0.0f, Quaternion.Euler (0.0f, 0.0f, 0.0f));
					main.bg.Root.SetParent (main.bg.transform, true);
					Destroy (goBeatRoot);
					goBeatRoot = null;
				}

				TweenPosition.Begin (main.bg.Root.gameObject, 0.0f, initialPos);
				BehaviourBase.SetActive (main.bg.BackObject, false);
			}

			if (MotionBlur.Instance != null) {
				MotionBlur.Instance.enabled = false;
			}

			if (callback != null) {
				callback ();
			}
			yield break;
		}

		IEnumerator ExecuteShake ()
		{
			if (main != null && main.bg != null) {
				BehaviourBase.SetActive (main.bg.BackObject, true);

				switch (shakeType) {
					case ShakeType.Vertical :
					case ShakeType.Horizontal :	{
						// For Horizontal x starts at 50 and y at 0. The sign flips after each 0.05
						// s tween, so Root alternates between initialPos.x + 50 and initialPos.x -
						// 50.
						float x = shakeType == ShakeType.Horizontal ? 50 : 0;
						float y = shakeType == ShakeType.Vertical ? 50 : 0;
						while (true) {
							TweenPosition tw = TweenPosition.Begin (main.bg.Root.gameObject, 0.05f, new Vector3 (initialPos.x + x, initialPos.y + y, 0));
							// The wait ends when the tween disables itself on completion, so each
							// swing runs its full 0.05 s before the next begins.
							yield return new WaitWhile (() =>
							{
								return tw.enabled;
							});

							x *= -1.0f;
							y *= -1.0f;
						}
					}

					case ShakeType.HandShake :{
						if (MotionBlur.Instance != null) {
							MotionBlur.Instance.enabled = true;
						}

						while (true) {
							// The integer overload of Random.Range excludes its maximum, so each
							// offset is a whole number from -50 to 49.
							float x = initialPos.x + Random.Range (-50, 50);
							float y = initialPos.y + Random.Range (-50, 50);

							TweenPosition tw = TweenPosition.Begin (main.bg.Root.gameObject, 0.1f, new Vector3(x, y, 0));
							yield return new WaitWhile (() =>
							{
								return tw.enabled;
							});
						}
					}

					case ShakeType.Beat : {
						if(MotionBlur.Instance != null){
							MotionBlur.Instance.enabled = true;
						}

						// An intermediate object at the background's origin serves as the pivot
						// for rotation and scale; Root is reparented under it with its world
						// position kept.
						goBeatRoot = new GameObject ("BeatRoot");
						goBeatRoot.transform.SetParent (main.bg.transform, false);
						goBeatRoot.transform.localPosition = Vector3.zero;
						goBeatRoot.transform.localEulerAngles = Vector3.zero;
						goBeatRoot.transform.localScale = Vector3.one;
						main.bg.Root.SetParent (goBeatRoot.transform, true);

						// One cycle snaps the tilt to -2° and tweens for 0.1 s to 2.5° and scale
						// 1.05. It settles back in 0.05 s and pauses 0.25 s. A smaller 1.02 beat
						// and settle follow, then a 0.5 s pause, about 1.05 s in all.
						while (true) {
							goBeatRoot.transform.localEulerAngles = new Vector3 (0, 0, -2);
							float rot = 2.5f;
							float sca = 1.05f;
							TweenRotation r = TweenRotation.Begin (goBeatRoot, 0.1f, Quaternion.Euler(0, 0, rot));
							r.quaternionLerp = true;
							TweenScale tw = TweenScale.Begin (goBeatRoot, 0.1f, new Vector3(sca, sca, 0));
							// Only the scale tween is awaited; the rotation tween has the same
							// duration.
							yield return new WaitWhile (() =>
							{
								return tw.enabled;
							});

							rot = 0f;
							sca = 1f;
							r = TweenRotation.Begin (goBeatRoot, 0.05f, Quaternion.Euler(0, 0, rot));
							r.quaternionLerp = true;
							tw = TweenScale.Begin (goBeatRoot, 0.05f, new Vector3(sca, sca, 0));
							yield return new WaitWhile (() =>
							{
								return tw.enabled;
							});

							yield return new WaitForSeconds (0.25f);

							rot = 2.5f;
							sca = 1.02f;
							r = TweenRotation.Begin (goBeatRoot, 0.1f, Quaternion.Euler(0, 0, rot));
							r.quaternionLerp = true;
							tw = TweenScale.Begin (goBeatRoot, 0.1f, new Vector3(sca, sca, 0));
							yield return new WaitWhile (() =>
							{
								return tw.enabled;
							});

							rot = 0f;
							sca = 1f;
							r = TweenRotation.Begin (goBeatRoot, 0.05f, Quaternion.Euler(0, 0, rot));
							r.quaternionLerp = true;
							tw = TweenScale.Begin (goBeatRoot, 0.05f, new Vector3(sca, sca, 0));
							yield return new WaitWhile (() =>
							{
								return tw.enabled;
							});

							yield return new WaitForSeconds (0.5f);
						}
					}
				}
			}
		}

		public enum ShakeType {
			Vertical,
			Horizontal,
			Beat,
			HandShake,
		}
		public ShakeType shakeType;

		private Vector3 initialPos;

		/// <summary>
		/// Exists only while a Beat shake is running; Finish destroys it and sets it back to null.
		/// </summary>
		private GameObject goBeatRoot;
	}
}
