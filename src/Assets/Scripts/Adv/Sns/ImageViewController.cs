/*
 * A full-screen image viewer. Awake hides the panel by setting its alpha to 0. StartView copies
 * the texture and sizes it to the screen width, or to the screen height if it would be too tall.
 * It then fades in, waits for a tap on the background or an OnClickBack call, runs onFinish, and
 * fades out. IsVisible reports any panel alpha above zero.
 */
using UnityEngine;
using System.Collections;

namespace Adv.Sns
{
	/// <summary>
	/// Sns画像コントローラー.
	/// </summary>
	public class ImageViewController : BehaviourBase
	{
		/// <summary>
		/// 画像表示用パネル.
		/// </summary>
		[SerializeField]
		[ObjectSet("root")]
		UIPanel panel = null;

		/// <summary>
		/// 画像.
		/// </summary>
		[SerializeField]
		[ObjectSet("image")]
		UITexture image = null;

		/// <summary>
		/// イベント.
		/// </summary>
		[SerializeField]
		[ObjectSet("bg")]
		UIEventListener eventListener = null;

		/// <summary>
		/// コライダー.
		/// </summary>
		[SerializeField]
		[ObjectSet("bg")]
		BoxCollider2D colliderBg = null;

		/// <summary>
		/// 前戻りフラグ.
		/// </summary>
		bool bBack;

		/// <summary>
		/// プロパティ：表示中かどうか.
		/// </summary>
		public bool IsVisible
		{
			get { return (this.panel != null && this.panel.alpha > 0f); }
		}

		/// <summary>
		/// 起動.
		/// </summary>
		void Awake()
		{
			this.panel.alpha = 0f;
		}

		/// <summary>
		/// 表示を開始する.
		/// </summary>
		/// <param name="tex">表示する画像.</param>
		/// <param name="onFinish">終了時の処理.</param>
		public void StartView(UITexture tex, System.Action onFinish)
		{
			this.StartCoroutine(this._Start(tex, onFinish));
		}

		/// <summary>
		/// 表示を開始する.
		/// </summary>
		/// <param name="tex">表示する画像.</param>
		/// <param name="onFinish">終了時の処理.</param>
		IEnumerator _Start(UITexture tex, System.Action onFinish)
		{
			int texW = tex.mainTexture.width;
			int texH = tex.mainTexture.height;

			int screenW = Screen.width;
			int screenH = Screen.height;
			if (UI.Root.Current != null)
			{
				// The UI root's size, when available, replaces the raw pixel size.
				Vector2 size = UI.Root.Current.GetActualScreenSize();
				screenW = Mathf.RoundToInt(size.x);
				screenH = Mathf.RoundToInt(size.y);
			}

			// Scaled to the screen width first. Example: a 1000x2000 texture on a 750x1334 screen
			// gives height 1500, which exceeds 1334. Width becomes 750*1334/1500 = 667 and height
			// becomes 1334.
			texH = Mathf.RoundToInt(texH * screenW / (float)texW);
			if (texH > screenH)
			{
				texW = Mathf.RoundToInt(screenW * screenH / (float)texH);
				texH = screenH;
			}
			else
			{
				texW = screenW;
			}
			
			if (this.colliderBg != null)
			{
				// The collider covers the whole screen, so a tap anywhere on the background closes
				// the view.
				this.colliderBg.size = new Vector2(screenW, screenH);
			}

			image.mainTexture = tex.mainTexture;
			image.width = texW;
			image.height = texH;

			// Fades the panel to alpha 1 over 0.25 s; the loop waits until the tween disables
			// itself.
			TweenAlpha tween = TweenAlpha.Begin(this.panel.gameObject, 0.25f, 1.0f, 0.0f);
			yield return new WaitWhile(() => tween.enabled);

			if (this.eventListener != null)
				this.eventListener.onClick = (_) => { this.bBack = true; };
			// Cleared after the fade-in, so a back request made earlier does not close the view at
			// once.
			this.bBack = false;
			yield return new WaitWhile(() => !this.bBack);

			// onFinish runs before the fade-out starts, not after it.
			if (onFinish != null)
				onFinish();

			tween = TweenAlpha.Begin(this.panel.gameObject, 0.25f, 0.0f, 0.0f);
			yield return new WaitWhile(() => tween.enabled);
			yield break;
		}

		/// <summary>
		/// 戻るときのコールバック.
		/// </summary>
		public void OnClickBack()
		{
			this.bBack = true;
		}
	}
}
