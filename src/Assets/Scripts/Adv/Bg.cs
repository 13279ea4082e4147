/*
 * Shows a background image that can be faded in and scrolled sideways. Awake makes a hidden "back"
 * object and a "root" child carrying the UITexture. Load runs a coroutine that fetches the image
 * through Loader and leaves it at alpha 0. FadeIn then tweens root's alpha, and Scroll tweens
 * root's x position.
 */
using System.Collections;
using UnityEngine;

namespace Adv
{
	/// <summary>
	/// 背景. Loader で読んだ画像を横にスクロールできる
	/// </summary>
	public class Bg : BehaviourBase
	{
		// 背景の幅のうち、スクロールで動かせる片側の量
		const float ScrollWidth = 375f;

		Transform root;
		GameObject goBack;
		UITexture texture;
		TweenPosition tweenScroll;
		TweenAlpha tweenFade;
		int loadingId = -1;

		public Transform Root { get { return root; } }

		public GameObject BackObject { get { return goBack; } }

		public bool IsLoadFinished { get; private set; }

		public bool IsFade { get { return tweenFade != null && tweenFade.enabled; } }

		public bool IsScrolling { get { return tweenScroll != null && tweenScroll.enabled; } }

		public float Width { get { return texture.mainTexture != null ? texture.mainTexture.width : 0f; } }

		public float Height { get { return texture.mainTexture != null ? texture.mainTexture.height : 0f; } }

		protected override void Awake()
		{
			goBack = new GameObject("back");
			goBack.transform.SetParent(transform, false);
			goBack.SetActive(false);
			root = new GameObject("root").transform;
			root.SetParent(transform, false);
			texture = root.gameObject.AddComponent<UITexture>();
			IsLoadFinished = true;
		}

		public void Load(int bgId)
		{
			IsLoadFinished = false;
			loadingId = bgId;
			StartCoroutine(_Load(bgId));
		}

		IEnumerator _Load(int bgId)
		{
			AssetBundles.Operation ope = Loader.LoadBg(bgId);
			yield return ope;
			// Only the latest Load applies. If Load(2) is called while Load(1) is still waiting,
			// Load(1)'s result is dropped and IsLoadFinished stays false until Load(2) ends.
			if (loadingId != bgId)
			{
				yield break;
			}
			if (ope.Error == AssetBundles.AssetBundleError.None)
			{
				texture.mainTexture = ope.GetAsset<Texture2D>();
			}
			// Alpha goes to 0 even on error, so the texture stays hidden until FadeIn is called.
			texture.alpha = 0f;
			IsLoadFinished = true;
		}

		public void FadeIn(float time = 0f)
		{
			tweenFade = TweenAlpha.Begin(root.gameObject, time, 1f);
		}

		// pos: -100..100, speed: 0 ですぐ
		public void Scroll(int pos, int speed)
		{
			// For pos 50, x = -0.5 * 375 = -187.5. A pos of 200 is clamped to 100, giving -375.
			// Positive pos moves root left.
			float x = -Mathf.Clamp(pos, -100, 100) / 100f * ScrollWidth;
			// A speed of 2 gives 0.25 s. Negative speeds use their magnitude.
			float time = speed == 0 ? 0f : 0.5f / Mathf.Abs(speed);
			tweenScroll = TweenPosition.Begin(root.gameObject, time, new Vector3(x, root.localPosition.y, root.localPosition.z));
		}

		// rate: -1..1
		public void Scroll(float rate, float speed)
		{
			// A rate of 0.5 becomes pos 50. Speed is rounded, so 0.4 becomes 0 and the scroll is
			// instant.
			Scroll(Mathf.RoundToInt(rate * 100f), Mathf.RoundToInt(speed));
		}

		public IEnumerator Capture(string path)
		{
			yield return new WaitForEndOfFrame();
			// Nothing is written when no Texture2D is loaded.
			Texture2D tex = texture.mainTexture as Texture2D;
			if (tex != null)
			{
				System.IO.File.WriteAllBytes(path, tex.EncodeToPNG());
			}
		}
	}
}
