/*
 * Builds one chat-style message row for an NGUI SNS screen: a speaker icon, a speech bubble with
 * text and inline images, a photo or stamp, a typing indicator and a read label. Init stores the
 * side, pins the anchor to the matching screen edge, mirrors widgets for the right side and widens
 * the label's overflow width, which LoadImage later reads to cap photo width. Coroutines then fill
 * content (SetMessage, LoadImage, LoadIcon), and OpenWindow or OpenImage reveal it and size the
 * blank spacer row. SetReaded places the read label, and photo taps reach OnClickImage through
 * ClickImage.
 */
using Adv.Message;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Adv
{
	namespace Sns
	{
		public class Item : UIBase
		{
			public Adv.Character.DisplayPos Pos { get; private set; }
			public string ProfileId { get; private set; }
			
			[SerializeField, ObjectSet("blank")] private UIWidget widgetBlank;
			[SerializeField, ObjectSet("anchor")] private Transform transAnchor;
			[SerializeField, ObjectSet("icon_root")] private Transform transIconRoot;
			[SerializeField, ObjectSet("icon")] private UITexture textureIcon;
			[SerializeField, ObjectSet("window")] private UISprite spriteWindow;
			[SerializeField, ObjectSet("label_message")] private UILabel labelMessage;
			[SerializeField, ObjectSet("label_message")] private GeneralImageManager generalImageManager;
			[SerializeField, ObjectSet("photo")] private UITexture texturePhoto;
			[SerializeField, ObjectSet("stamp")] private UITexture textureStamp;
			[SerializeField, ObjectSet("Label_Read")] private UILabel labelRead;
			[SerializeField, ObjectSet("inputting")] private UISprite spriteInputting;

			public System.Action<UITexture> OnClickImage;

			/// <summary>
			/// True only when the read label exists and is active; SetReaded activates it only for
			/// right-side items.
			/// </summary>
			public bool IsReaded
			{
				get
				{
					if (labelRead == null)
						return false;
					return labelRead.gameObject.activeSelf;
				}
			}


			[SerializeField, ObjectSet("image")] private BoxCollider2D colliderImage;

			private Camera uiCamera;

			// Use this for initialization
			void Awake()
			{
				uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
				if (widgetBlank != null && UI.Root.Current != null)
				{
					// The blank spacer spans the full actual screen width; its height and y are
					// set later by OpenWindow or OpenImage.
					widgetBlank.width = Mathf.RoundToInt(UI.Root.Current.GetActualScreenSize().x);
				}

				SetText(labelMessage, string.Empty);
				SetActive(labelRead, false);
			}

			public void Init(Adv.Character.DisplayPos _pos)
			{
				Pos = _pos;

				SetActive(texturePhoto, false);
				SetActive(textureStamp, false);

				if (uiCamera != null)
				{
					var pixelRect = uiCamera.pixelRect;
					// Picks the left or right edge of the camera's pixel rect at its vertical
					// center; only x of the world point is used, so the anchor keeps its own y and
					// z. With a rect of 0..1280, Left gives x 0 and Right gives x 1280.
					var screenPos = new Vector3((Pos == Adv.Character.DisplayPos.Left)? pixelRect.xMin : pixelRect.xMax, (pixelRect.yMax + pixelRect.yMin) * 0.5f);
					var worldPos = uiCamera.ScreenToWorldPoint(screenPos);
					transAnchor.position = new Vector3(worldPos.x, transAnchor.position.y, transAnchor.position.z);
				}
				// Right-side rows mirror each part's local x and pivot it TopRight so it grows
				// leftward; the typing sprite instead pivots Top and is flipped with an x scale of
				// -1.
				if (Pos == Adv.Character.DisplayPos.Right)
				{
					// 右向きにする
					SetPosRight(transIconRoot);
					SetPosRight(spriteWindow);
					spriteWindow.spriteName = "sns_message_base_my";
					SetPosRight(spriteInputting);
					spriteInputting.pivot = UIWidget.Pivot.Top;
					spriteInputting.cachedTransform.localScale = new Vector3(-1, 1, 1);
					SetPosRight(labelMessage);
					SetPosRight(texturePhoto);
					SetPosRight(textureStamp);
					if (labelRead != null)
					{
						labelRead.rawPivot = UIWidget.Pivot.BottomRight;
					}
				}


				if (transIconRoot != null && textureIcon != null && spriteWindow != null && labelMessage != null && UI.Root.Current != null)
				{
					// Font表示エリアの計算
					{
						// Reserved width is twice the icon extent plus both bubble margins plus
						// the icon-to-bubble gap. Example: icon x -60, width 80 gives 100, doubled
						// 200; margins 10+10 give 220; bubble at x -10 adds 50 for 270; on a
						// 1080-wide screen the text may use 810.
						float iconW = Mathf.Abs(transIconRoot.localPosition.x) + (textureIcon.width * 0.5f); // 本人からアイコンまでの距離
						iconW *= 2.0f;
						iconW += Mathf.Abs(spriteWindow.leftAnchor.absolute) + Mathf.Abs(spriteWindow.rightAnchor.absolute); // 本人から枠までの余白
						iconW += Mathf.Abs(transIconRoot.localPosition.x - spriteWindow.transform.localPosition.x);
						iconW = (UI.Root.Current.GetActualScreenSize().x - iconW);
						// Only widens: a larger overflowWidth already set is kept.
						if (labelMessage.overflowWidth < iconW)
						{
							labelMessage.overflowWidth = Mathf.RoundToInt(iconW);
						}
					}
				}
			}

			public void SetAnchorActive(bool flag)
			{
				SetActive(transAnchor, flag);
			}

			/// <summary>
			/// The label's size is only valid after two frames, so the text is set, two frames
			/// pass, then overflow switches to ResizeHeight and the text is set again so the height
			/// follows the wrapped lines before inline images are positioned and created.
			/// </summary>
			public IEnumerator SetMessage(string text, List<KeyValuePair<int,int>> ignoreEncodings)
			{
				if (labelMessage != null)
				{
					labelMessage.ignoreEncodings = ignoreEncodings;
				}
				SetText(labelMessage, text);

				// ここで1フレーム開けないとテキストサイズが取れない
				yield return null;
				yield return null;

				labelMessage.overflowMethod = UILabel.Overflow.ResizeHeight;
				SetText(labelMessage, text);

				// テキスト上に画像を埋め込むために位置調整
				generalImageManager.SetImagePos();
				yield return generalImageManager.CreateGeneralImages(false);

				// 生成された画像の表示
				generalImageManager.SetActiveAllObjects(true);

				// ウィンドウの更新が反映されないため、強制的に更新
				if (spriteWindow != null)
				{
					// Toggling enabled forces the bubble to refresh to the new label size.
					spriteWindow.enabled = false;
					spriteWindow.enabled = true;
					UIRect.AnchorPoint left, right, top, bottom;
					left = spriteWindow.leftAnchor;
					right = spriteWindow.rightAnchor;
					top = spriteWindow.topAnchor;
					bottom = spriteWindow.bottomAnchor;
					// Clearing the anchor targets detaches the bubble from what it followed, so it
					// keeps the size just computed; it is then hidden until OpenWindow shows it.
					bottom.target = null;
					left.target = right.target = top.target = null;
					spriteWindow.gameObject.SetActive(false);
				}
			}

			public void SetImage(ImageType type)
			{
				// For photos the collider is fitted to the widget and clicks go to ClickImage;
				// stamps get no click handler.
				SetActive(spriteWindow, false);
				if (type == ImageType.Photo && colliderImage != null)
				{
					NGUITools.UpdateWidgetCollider(colliderImage, false);
					colliderImage.enabled = true;
					UIEventListener listener = UIEventListener.Get(colliderImage.gameObject);
					listener.onClick = ClickImage;
				}
			}

			public void SetInputting()
			{
				SetActive(texturePhoto, false);
				SetActive(textureStamp, false);
				SetActive(spriteWindow, false);
				SetActive(spriteInputting, true);
			}

			public void SetVisibleInputting(bool flag)
			{
				SetActive(spriteInputting, flag);
			}

			public IEnumerator OpenWindow(System.Action scroll, bool bSamePrev = false)
			{
				// When bSamePrev is true the icon is hidden.
				SetActive(transIconRoot, !bSamePrev);

				SetActive(spriteWindow, true);
				if (widgetBlank != null)
				{
					float windowBottom = spriteWindow.transform.localPosition.y - spriteWindow.height;
					float iconBottom = transIconRoot.localPosition.y - (textureIcon.height / 2);

					float y = 0f;
					int height = 0;
					// The spacer follows whichever of bubble or icon reaches lower, plus 16
					// pixels. Example: bubble y 0, height 120 has bottom -120; icon y -40, height
					// 80 has bottom -80; the bubble is lower, so y is 0 and height is 136.
					if (windowBottom < iconBottom)
					{
						y = spriteWindow.transform.localPosition.y + 0;
						height = spriteWindow.height;
					}
					else
					{
						y = transIconRoot.localPosition.y + (textureIcon.height / 2);
						height = textureIcon.height;
					}
					var pos = widgetBlank.transform.localPosition;
					pos.y = y;
					widgetBlank.transform.localPosition = pos;
					widgetBlank.height = height + 16;
				}

				// Scrolling runs after the spacer has its final height.
				if (scroll != null)
					scroll();

				if (spriteWindow != null)
				{
					// 1 frame 開けないと正しいサイズにならないので、初期値を 0 にしてフレーム開ける
					spriteWindow.transform.localScale = new Vector3(0, 1, 1);
					yield return null;
					// After the one-frame wait at zero x scale, the bubble scales out to full size
					// over 0.1 seconds and the coroutine waits until the tween disables itself.
					var tw = TweenScale.Begin(spriteWindow.gameObject, 0.1f, Vector3.one);
					yield return new WaitWhile(() => tw.enabled);
				}
			}

			public IEnumerator OpenImage(ImageType type, bool bSamePrev = false)
			{
				SetActive(transIconRoot, !bSamePrev);

				UITexture tex = (type == ImageType.Photo)? texturePhoto : textureStamp;
				SetActive(tex, true);
				// The spacer is only resized when the texture has loaded, matching its y and
				// height plus 16 pixels.
				if (widgetBlank != null && tex != null && tex.mainTexture != null)
				{
					// アイコンと位置を合わせるため、高さをだす
					Vector3 pos = widgetBlank.transform.localPosition;
					pos.y = tex.transform.localPosition.y;
					widgetBlank.transform.localPosition = pos;
					widgetBlank.height = tex.height + 16;
				}

				yield break;
			}

			public void SetReaded()
			{
				if (Pos == Adv.Character.DisplayPos.Left)
					return;

				SetActive(labelRead, true);
				SetText(labelRead, SceneAdv.GetLocalize("SNS_READ_0403"));

				if (labelRead != null)
				{
					// 右端に設定
					Transform target = null;
					float x = 0f;
					// The label goes beside the first visible of bubble, photo or stamp, in that
					// order; images get 8 extra pixels leftward. If none is visible the label is
					// hidden.
					if (spriteWindow != null && spriteWindow.gameObject.activeSelf)
					{
						target = spriteWindow.transform;
					}
					else if (texturePhoto != null && texturePhoto.gameObject.activeSelf)
					{
						target = texturePhoto.transform;
						x = 8f;
					}
					else if (textureStamp != null && textureStamp.gameObject.activeSelf)
					{
						target = textureStamp.transform;
						x = 8f;
					}

					if (target != null)
					{
						var pos = target.localPosition;
						var bounds = NGUIMath.CalculateRelativeWidgetBounds(target, false);
						// Bounds are relative to the target, so adding their minimum puts the
						// label at the content's bottom-left corner; the BottomRight pivot from
						// Init makes it sit just outside that corner.
						pos.x += bounds.min.x - x;
						pos.y += bounds.min.y;
						labelRead.transform.localPosition = pos;
					}
					else
					{
						SetActive(labelRead, false);
					}
				}
			}

			public IEnumerator LoadIcon(string profileId)
			{
				// The profile id is kept even when the icon is inactive and no load happens; the
				// load itself is not awaited.
				ProfileId = profileId;
				if (textureIcon == null || !textureIcon.gameObject.activeSelf)
				{
					yield break;
				}
				GeneralImage.Manager.Load(ProfileId, textureIcon, GeneralImage.Manager.LoadType.LoadOnly, string.Empty);
			}

			public IEnumerator LoadImage(ImageType type, string imageId)
			{
				UITexture currentTexture = (type == ImageType.Photo)? texturePhoto : textureStamp;
				if (currentTexture == null)
				{
					yield break;
				}
				// コールバックが流れたかどうか
				bool bFinished = false;
				// The flag is set even when the texture is null, so the wait below always ends
				// once the callback runs.
				GeneralImage.Manager.Load(imageId, (texture) => {
					bFinished = true;
					if (currentTexture && texture != null)
					{
						currentTexture.mainTexture = texture;
						if (type == ImageType.Photo)
						{
							int width = texture.width;
							int height = texture.height;
							// Photos wider than the label's overflow width are scaled down keeping
							// aspect. Example: 1600x1200 with overflow 800 gives ratio 0.75, so
							// 800x600.
							if (width > labelMessage.overflowWidth)
							{
								var ratio = (float)height / width;
								width = labelMessage.overflowWidth;
								height = Mathf.RoundToInt(ratio * width);
							}

							currentTexture.width = width;
							currentTexture.height = height;
						}
					}
				},
				GeneralImage.Manager.LoadType.LoadOnly, string.Empty);

				// コールバックが流れるまで待つ
				yield return new WaitWhile(() => bFinished == false);
				yield break;
			}

			public void SetIconActive(bool flag)
			{
				SetActive(transIconRoot, flag);
			}

			private void SetPosRight(UIWidget w)
			{
				if (w == null)
					return;

				w.rawPivot = UIWidget.Pivot.TopRight;
				SetPosRight(w.cachedTransform);
			}
			/// <summary>
			/// Mirrors the local x around the parent's origin; y and z stay.
			/// </summary>
			private void SetPosRight(Transform trans)
			{
				if (trans == null)
					return;

				var pos = trans.localPosition;
				pos.x *= -1;
				trans.localPosition = pos;
			}

			private void ClickImage(GameObject go)
			{
				if (OnClickImage != null)
				{
					// Always passes the photo texture, whichever object was clicked.
					OnClickImage(texturePhoto);
				}
			}
		}

	}
}
