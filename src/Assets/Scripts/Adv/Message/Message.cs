/*
 * Drives one adventure message window: speaker name, message text, window size and the typed
 * reveal of the text. StartMessage substitutes names and line breaks, puts the label's original
 * color tag in front of the text, and has GeneralImageManager locate inline images. It then works
 * out a taller window if the text needs one, picks the window sprite and starts _StartMessage.
 * That coroutine resizes the window, waits for the images, runs the TypewriterEffect and finally
 * sets IsTextFinished. Callers yield on WaitMessage to handle taps and wait for the reader; it
 * uses the Main passed to Init, so Init must come first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Adv.Message
{
	public class Message : UIBase
	{
		// 窓下部Y座標
		const int WindowBottomY = -49;

		/// <summary>
		/// 名前の下地
		/// </summary>
		[SerializeField]
		[ObjectSet("Base_Name")]
		private GameObject goBaseName = null;

		/// <summary>
		/// ウィンドウ.
		/// </summary>
		/// <value>ウィンドウ</value>
		[SerializeField]
		[ObjectSet("window")]
		protected UISprite spriteWindow = null;
		/// <summary>
		/// メッセージラベル.
		/// </summary>
		/// <value>メッセージラベル</value>
		[SerializeField]
		[ObjectSet("label_message")]
		protected UILabel labelMessage = null;
		/// <summary>
		/// 名前ラベル.
		/// </summary>
		/// <value>名前ラベル</value>
		[SerializeField]
		[ObjectSet("label_name")]
		protected UILabel labelName = null;
		/// <summary>
		/// 親パネル.
		/// </summary>
		/// <value>親パネル</value>
		[SerializeField]
		[ObjectSet("set")]
		protected UIPanel panel = null;

		// 開いたときの窓の高さ
		int defaultWindowHeight;
		/// <summary>
		/// Windowの高さを変えるしきい値
		/// </summary>
		protected int WindowScaleThresholdHeight = 78;

		// テキスト内にある汎用画像読み込みを管理するクラス
		private Adv.Message.GeneralImageManager generalImageManager;

		// 文字送り
		private TypewriterEffect typeWriterEffect;

		// メインロジック
		private Main main = null;

		/// <summary>
		/// テキスト.
		/// </summary>
		/// <value>テキスト</value>
		public string Text { get; private set; }

		/// <summary>
		/// テキストの表示完了.
		/// </summary>
		/// <value> テキストの表示完了</value>
		public bool IsTextFinished { get; private set; }

		/// <summary>
		/// 次の選択肢文字列を表示中.
		/// </summary>
		public bool IsNextSelect { get; set; }

		/// <summary>
		/// Color tag built in Awake from the label's inspector color, in the form "[rrggbb]". It is
		/// put in front of every message so the text keeps that color while the label itself is
		/// white.
		/// </summary>
		string defaultColorCodeMessage;

		/// <summary>
		/// Gets or sets the depth.
		/// </summary>
		/// <value>The depth.</value>
		public int PanelDepth
		{
			get
			{
				// Without a panel the depth reads as 0 and writes are ignored.
				if (panel != null)
				{
					return panel.depth;
				}
				return 0;
			}
			set
			{
				if (panel != null)
				{
					panel.depth = value;
				}
			}
		}

		/// <summary>
		/// Awake
		/// </summary>
		private void Awake()
		{
			SetText(labelMessage, string.Empty);
			SetText(labelName, string.Empty);

			if (spriteWindow != null)
			{
				// The window height at load is the smallest height used; StartMessage only grows
				// it from here.
				defaultWindowHeight = spriteWindow.height;
			}

			if (labelMessage != null)
			{
				//汎用画像表示クラスを付加
				generalImageManager = labelMessage.gameObject.AddComponent<Adv.Message.GeneralImageManager>();
				typeWriterEffect = labelMessage.gameObject.GetComponent<TypewriterEffect>();
				// The typewriter stays off until _StartMessage has finished resizing the window.
				SetEnable(typeWriterEffect, false);

				defaultColorCodeMessage = "[" + NGUIText.EncodeColor(labelMessage.color) + "]";
				// With the label white, the tag put in front of the text alone decides the text
				// color.
				labelMessage.color = Color.white;
			}
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="_main">_main</param>
		public void Init(Main _main)
		{
			main = _main;
		}

		/// <summary>
		/// メッセージ開始.
		/// </summary>
		/// <param name="name">名前</param>
		/// <param name="text">テキスト</param>
		/// <param name="pos">表示位置</param>
		/// <param name="frameType">フレームの種類</param>
		public virtual void StartMessage( string name, string text, Adv.Character.DisplayPos pos, FrameType frameType )
		{
			IsTextFinished = false;
			SetActive(goBaseName, !string.IsNullOrEmpty(name));
			// Escaped "\n" sequences in script data become real line breaks.
			name = name.Replace("\\n", "\n");
			text = text.Replace("\\n", "\n");

			if( typeWriterEffect != null )
			{
				typeWriterEffect.keepFullDimensions = false;
			}

			List<KeyValuePair<int, int>> ignoreEncodings = new List<KeyValuePair<int, int>>();

			if (main != null)
			{
				name = main.ReplaceName(name);
				// ReplaceNameAll fills ignoreEncodings with character ranges, which are later
				// handed to the label.
				text = main.ReplaceNameAll(text, ignoreEncodings);
			}

			Text = text;

			int windowHeight = defaultWindowHeight;

			SetText(labelName, name);

			if (labelMessage != null)
			{
				// テキストの置換位置にタグ入力分と同じ位置となるように設定
				int tagLength = defaultColorCodeMessage.Length;
				// The ranges were measured on the bare text, so each is shifted by the length of
				// the tag put in front; with an 8-character tag, a range (3,10) becomes (11,18).
				if (tagLength > 0)
				{
					List<KeyValuePair<int, int>> shiftIgnoreEncodings = new List<KeyValuePair<int, int>>();
					foreach(var pair in ignoreEncodings)
					{
						shiftIgnoreEncodings.Add(new KeyValuePair<int, int>(pair.Key + tagLength, pair.Value + tagLength));
					}
					ignoreEncodings = shiftIgnoreEncodings;
				}
				labelMessage.ignoreEncodings = ignoreEncodings;

				// The text is set before SetImagePos so that image placement and
				// labelMessage.height both reflect the new message.
				SetText(labelMessage, defaultColorCodeMessage + Text);

				// メッセージエリアの高さを取得
				this.generalImageManager.SetImagePos();
				// Text taller than the threshold grows the window by the excess; for example, a
				// default of 100 with a label height of 120 and threshold 78 gives 142.
				if (labelMessage.height > WindowScaleThresholdHeight)
				{
					windowHeight += labelMessage.height - WindowScaleThresholdHeight;
				}

				// とがき以外で次に選択肢がある場合はすぐさま上に移動する
				if ( pos != Adv.Character.DisplayPos.Togaki )
				{
					// With a choice coming next, the window is raised at once using the height it
					// is about to have, not its current height.
					if (IsNextSelect)
					{
						MoveForSelect(true, windowHeight);
					}
				}

				// Any frame type other than Normal uses the "think" sprites.
				string type = (frameType == FrameType.Normal) ? "normal" : "think";

				// Other positions, Togaki included, keep the sprite the window already has.
				switch (pos)
				{
				case Adv.Character.DisplayPos.Left:
				case Adv.Character.DisplayPos.CenterLeft:
					SetSpriteName(spriteWindow, "adv_message_" + type + "_l");
					break;
				case Adv.Character.DisplayPos.Right:
				case Adv.Character.DisplayPos.CenterRight:
					SetSpriteName(spriteWindow, "adv_message_" + type + "_r");
					break;
				}
			}

			// StartMessage returns at once; the visible change happens in _StartMessage, so
			// callers wait through WaitMessage or IsTextFinished.
			StartCoroutine(_StartMessage(windowHeight, pos));
		}

		/// <summary>
		/// 文字送り待ち
		/// </summary>
		/// <param name="bImmediage">文字送りを飛ばすか</param>
		/// <returns>コルーチンのイテレーター</returns>
		public IEnumerator WaitMessage(bool bImmediage = false)
		{
			// 文字送り開始待ち
			yield return new WaitWhile(() => { return !typeWriterEffect.isActive && !IsTextFinished; } );

			// Clicks made before typing began are discarded so they do not skip the text.
			main.IsClick = false;

			while (typeWriterEffect.isActive)
			{
				// A click, or the immediate flag, either releases a pause at a tap-wait point or
				// calls FinishOrTapWait to move typing on.
				if (main.IsClick || bImmediage)
				{
					if (typeWriterEffect.IsTapWait)
					{
						typeWriterEffect.IsTapWait = false;
					}
					else
					{
						typeWriterEffect.FinishOrTapWait();
					}
				}
				yield return null;
			}

			// IsTextFinished is set by _StartMessage after its own typing loop ends, so this also
			// waits for that coroutine.
			yield return new WaitUntil(() => IsTextFinished);

			// When choices follow, the reader is not asked to tap.
			if (!IsNextSelect)
			{
				float time = 0;
				main.IsClick = false;

				// タップされるまで待つ
				while (!main.IsClick && !bImmediage)
				{
					yield return null;
					// Paused frames add nothing to the timer, so the tap hint appears after ten
					// unpaused seconds.
					if (main.IsPause)
					{
						continue;
					}

					if (main != null)
					{
						time += Time.deltaTime;
						if (time > 10.0f && !main.IsVisibleTapRequest)
						{
							main.EnableTapRequest();
						}
					}
				}
			}

			if (main != null)
			{
				// The hint is hidden whether or not it was shown.
				main.DisableTapRequest();
			}

			// On request, every camera renders once into a new screen-sized render texture with a
			// 16-bit depth buffer, and each camera's own target is restored afterwards. The result
			// is handed to the loading manager.
			if (Common.Loading.Manager.AdvEndCaptureReq)
			{
				var capture = new RenderTexture(Screen.width, Screen.height, 16);
				var cameraCount = Camera.allCamerasCount;
				for (var i = 0; i < cameraCount; ++i)
				{
					var camera = Camera.allCameras[i];
					RenderTexture oldTexture = camera.targetTexture;
					camera.targetTexture = capture;
					camera.Render();
					camera.targetTexture = oldTexture;
				}
				Common.Loading.Manager.AdvEndTexture = capture;
			}
		}

		/// <summary>
		/// 選択肢表示用に移動.
		/// </summary>
		/// <param name="bImmediate">True...すぐに移動.</param>
		/// <param name="height">高さ. -1なら自動.</param>
		public void MoveForSelect(bool bImmediate = false, int height = -1)
		{
			if (spriteWindow == null)
			{
				return;
			}

			StartCoroutine(_MoveForSelect(bImmediate, height));
		}

		/// <summary>
		/// 選択肢表示用の移動コルーチン.
		/// </summary>
		/// <param name="bImmediate">True...すぐに移動.</param>
		/// <param name="height">高さ.</param>
		/// <returns></returns>
		private IEnumerator _MoveForSelect(bool bImmediate, int height)
		{
			// Tween中だったら待つ
			TweenHeight tw = spriteWindow.GetComponent<TweenHeight>();
			if (tw != null)
			{
				// Waits for a running height tween so the measurement uses the final height.
				yield return new WaitWhile(() => tw.enabled);
			}

			// A negative height means the window's current height is used.
			if (height < 0)
			{
				height = spriteWindow.height;
			}
			Vector3 p = transform.localPosition;

			// 移動量
			float sub = p.y - (height * 0.5f) - WindowBottomY;
			// Example: a window at y 0 with height 142 gives 0 - 71 + 49 = -22, so it moves up to
			// y 22 and its bottom sits at -49; a value of zero or more means no move.
			if (sub < 0)
			{
				p.y -= sub;

				if (bImmediate)
				{
					transform.localPosition = p;
				}
				else
				{
					TweenPosition.Begin(gameObject, 0.1f, p);
				}
			}
		}

		/// <summary>
		/// メッセージ開始状態移行処理コルーチン.
		/// </summary>
		/// <param name="windowHeight">ウィンドウの高さ.</param>
		/// <param name="pos">位置.</param>
		/// <returns></returns>
		private IEnumerator _StartMessage(int windowHeight, Adv.Character.DisplayPos pos)
		{
			// The label stays hidden while the window resizes, so no text appears before typing
			// starts.
			SetEnable(labelMessage, false);

			// Images are created while the window resizes; the wait on IsCreateFinished below
			// joins the two.
			StartCoroutine(this.generalImageManager.CreateGeneralImages());

			// とがき 且つ 特例表示(複数行、または特定文字使用)時は位置をずらす 
			if (pos == Adv.Character.DisplayPos.Togaki && Common.Modal.TitleFixer.IsSpriteExtended(labelName))
			{
				// For an extended title the window moves up 36, its height gains 18, and the
				// label's top edge drops 36 to stay under the title.
				int offset = 36;
				windowHeight += offset / 2;
				Vector3 pw = spriteWindow.transform.localPosition;
				pw.y += offset;
				spriteWindow.transform.localPosition = pw;
				labelMessage.topAnchor.absolute -= offset;
			}
			// The window never tweens below its opening height.
			if (spriteWindow != null && windowHeight >= defaultWindowHeight)
			{
				if (spriteWindow.height != windowHeight)
				{
					TweenHeight tween = TweenHeight.Begin(spriteWindow, 0.25f, windowHeight);
					if (pos == Adv.Character.DisplayPos.Togaki && labelName != null)
					{
						// とがきの位置を合わせる.
						Vector3 pn = labelName.transform.localPosition;
						// The name label moves by half the height change over the same 0.25
						// seconds, keeping it in line with the growing window.
						pn.y += (windowHeight - spriteWindow.height) * 0.5f;
						TweenPosition.Begin(labelName.gameObject, 0.25f, pn);
					}
					yield return new WaitWhile(() => tween.enabled);
				}
			}

			yield return new WaitUntil(() => generalImageManager.IsCreateFinished);

			SetEnable(typeWriterEffect, true);
			// Typing restarts from the first character for the new text.
			typeWriterEffect.ResetToBeginning();
			yield return null;
			SetEnable(labelMessage, true);

			// 文字送り中はループ
			while (typeWriterEffect.isActive)
			{
				yield return null;
			}

			// WaitMessage waits on this flag.
			IsTextFinished = true;
		}
	}
}
