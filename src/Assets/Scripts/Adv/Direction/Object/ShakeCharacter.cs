/*
 * Shakes the on-screen characters horizontally or vertically for a set time. Start gathers the
 * root object of each frame that is shown and holds a character, filtered by the inherited
 * charaPos, then runs ExecuteShake for the inherited time (1 s if not positive). After that it
 * stops the shake and calls OnFinish. Finish tweens each gathered root back to local zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Adv.Direction.Object
{
	public class ShakeCharacter : Base
	{
		private IEnumerator Start ()
		{
			if (main != null) {
				foreach (CharaFrame frame in main.charaFrames.Values) {
					if (!frame.IsIn) {
						continue;
					}

					if (frame.Chara == null) {
						continue;
					}

					// A center-type charaPos matches a character in any of the three center slots.
					// Invalid matches every slot. Any other value needs an exact match.
					if (charaPos == Character.DisplayPos.Center
					      || charaPos == Character.DisplayPos.CenterLeft
					      || charaPos == Character.DisplayPos.CenterRight) {
						if (frame.CurrentPos != Character.DisplayPos.Center
						      && frame.CurrentPos != Character.DisplayPos.CenterLeft
						      && frame.CurrentPos != Character.DisplayPos.CenterRight) {
							continue;
						}
					} else {
						if (charaPos != Character.DisplayPos.Invalid && charaPos != frame.CurrentPos) {
							continue;
						}
					}

					goCharas.Add (frame.CharaRootObj);
				}
			}

			Coroutine co = StartCoroutine (ExecuteShake ());
			if (time <= 0.0f) {
				time = 1.0f;
			}
			yield return new WaitForSeconds (time);
			StopCoroutine (co);

			OnFinish ();
		}
		
		public override IEnumerator Finish (System.Action callback)
		{
			foreach (GameObject go in goCharas) {
				// Roots are reset to local (0,0,0), not to a recorded position.
				TweenPosition.Begin (go, 0.0f, new Vector3 (0, 0, 0));
			}

			if (callback != null) {
				callback ();
			}

			yield break;
		}

		IEnumerator ExecuteShake ()
		{
			if (main != null) {
				switch (shakeType) {
					case ShakeType.Vertical :
					case ShakeType.Horizontal :
						{
							// The offsets are absolute local positions of ±10, not offsets from
							// where each root started.
							float x = shakeType == ShakeType.Horizontal ? 10 : 0;
							float y = shakeType == ShakeType.Vertical ? 10 : 0;

							while (true) {
								TweenPosition lastTw = null;
								foreach (GameObject go in goCharas) {
									lastTw = TweenPosition.Begin (go , 0.05f, new Vector3 (x, y, 0));
								}

								// All tweens share one duration, so waiting on the last one paces
								// them all. With no characters gathered, the loop yields one frame
								// per pass.
								if (lastTw != null) {
									yield return new WaitWhile (() =>
									{
										return lastTw.enabled;
									});
								} else {
									yield return null;
								}

								x *= -1.0f;
								y *= -1.0f;
							}
						}
				}
			}
		}
		
		public enum ShakeType {
			Vertical,
			Horizontal,
		}
		public ShakeType shakeType;

		private List<GameObject> goCharas = new List<GameObject> ();
	}
}
