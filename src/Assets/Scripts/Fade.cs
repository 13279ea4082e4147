/*
 * Shows a full-screen colour overlay and animates its alpha for fade-out and fade-in. The overlay
 * is created lazily, once. A static call first stops any running fade coroutine, so only the
 * newest fade sets the busy flag.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(UI.Root))]
[RequireComponent(typeof(UIPanel))]
public class Fade : BehaviourSingleton<Fade>
{
	[SerializeField]
	Texture2D tex;

	UITexture texture;
	GameObject go;
	Coroutine co;
	bool bExecute = false;

	Color fadeColor = Color.black;

	/// <summary>
	/// True from the start of a fade until its alpha tween is no longer enabled.
	/// </summary>
	public static bool IsExecute
	{
		get { return Instance.bExecute; }
	}

	/// <summary>
	/// Takes effect at the next Out call, which tints the overlay with it.
	/// </summary>
	public static Color Color
	{
		set
		{
			Instance.fadeColor = value;
		}
	}

	/// <summary>
	/// Fades the overlay to alpha 0 over the given seconds, revealing the scene.
	/// </summary>
	public static void In(float time)
	{
		Fade instance = BehaviourSingleton<Fade>.Instance;
		instance.Init();
		if (instance.co != null)
			instance.StopCoroutine(instance.co);
		instance.co = instance.StartCoroutine(instance._In(time));
	}


	/// <summary>
	/// Fades the overlay to full opacity in the current fade colour.
	/// </summary>
	public static void Out(float time)
	{
		Fade instance = BehaviourSingleton<Fade>.Instance;
		instance.Init();
		if (instance.co != null)
			instance.StopCoroutine(instance.co);
		instance.co = instance.StartCoroutine(instance._Out(time, instance.fadeColor));
	}

	/// <summary>
	/// The go check makes creation happen only on the first fade; later calls reuse the texture.
	/// </summary>
	void Init()
	{
		if (go != null)
		{
			return;
		}

		{
			var panel = gameObject.GetComponent<UIPanel>();
			if (panel != null)
			{
				// Depth 100 places this panel above panels of lower depth.
				panel.depth = 100;
			}
		}

		int width = Screen.width;
		int height = Screen.height;

		// The UI root's actual screen size is used when one exists; otherwise the raw screen size
		// is used.
		if (UI.Root.Current != null)
		{
			var screenSize = UI.Root.Current.GetActualScreenSize();
			width = Mathf.RoundToInt(screenSize.x);
			height = Mathf.RoundToInt(screenSize.y);
		}

		go = new GameObject("texture", typeof(UITexture));
		go.transform.SetParent(transform, false);
		go.transform.localPosition = new Vector3(0, 0, 0);
		texture = go.GetComponent<UITexture>();

		if (tex == null)
		{
			// A white texture takes the fade colour unchanged when tinted.
			tex = Texture2D.whiteTexture;
		}

		texture.mainTexture = tex;
		texture.width = width;
		texture.height = height;
		texture.depth = 0;
		texture.alpha = 0;
	}

	IEnumerator _In(float time)
	{
		bExecute = true;
		var tween = TweenAlpha.Begin(go, time, 0, 0);
		yield return new WaitWhile(() => tween.enabled);
		bExecute = false;
	}

	IEnumerator _Out(float time, Color col)
	{
		bExecute = true;
		// The current alpha is kept when the colour is applied, so a fade-out interrupting a
		// fade-in continues from the visible level instead of jumping.
		col.a = texture.alpha;
		texture.color = col;
		var tween = TweenAlpha.Begin(go, time, 1, 0);
		yield return new WaitWhile(() => tween.enabled);
		bExecute = false;
	}
}
