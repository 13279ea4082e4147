/*
 * Drives a caller-supplied callback with each tween factor. A zero or negative duration jumps to
 * factor 1 at once and disables the tween.
 */
using UnityEngine;
using System;

public class TweenFunc : UITweener
{
	public Action<float>	OnUpdateFunc;
	
	protected override void OnUpdate(float factor, bool isFinished)
	{ OnUpdateFunc(factor); }
	
	public static TweenFunc Begin(GameObject go, float duration, Action<float> onUpdate)
	{
		TweenFunc tf = Begin<TweenFunc>(go, duration);
		tf.OnUpdateFunc = onUpdate;
		
		if (duration <= 0f)
		{
			tf.Sample(1f, true);
			tf.enabled = false;
		}

		return tf;
	}
}
