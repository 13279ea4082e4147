/*
 * Places and shows images embedded in a UILabel's text. SetImagePos reads the label's processed
 * text and finds the placeholder characters NGUI recorded in NGUIText.textImages. It stores each
 * placeholder's center in a dictionary keyed by its character index. CreateGeneralImages then
 * loads each texture one after another and builds a UITexture child at that center, setting
 * IsCreateFinished when done. Images start hidden unless asked otherwise and appear as the sibling
 * TypewriterEffect types past their index, or all at once when it finishes; Clear destroys them
 * before positions are worked out again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Adv.Message
{
	/// <summary>
	/// テキスト内の汎用画像情報管理クラス
	/// </summary>
	[RequireComponent (typeof (UILabel))]
	public class GeneralImageManager : BehaviourBase
	{
		/// <summary>
		/// テキスト内の汎用画像情報管理クラス.
		/// </summary>
		protected class GeneralImageData
		{
			/// <summary>
			/// コンストラクタ.
			/// </summary>
			public GeneralImageData()
			{
			}

			/// <summary>
			/// 汎用画像の管理IDを取得.
			/// </summary>
			public int textIndex;
			/// <summary>
			/// [汎用画像ID]を取得.
			/// </summary>
			public string generalImageId;
			/// <summary>
			/// 画像の表示座標を取得.
			/// </summary>
			public Vector2 pos;
			/// <summary>
			/// [GameObject]を取得.
			/// </summary>
			public GameObject go;

			/// <summary>
			/// 汎用画像の管理IDが有効か.
			/// </summary>
			public bool IsValid
			{
				get
				{
					// A negative index marks the entry as unusable, so CreateGeneralImages skips
					// it.
					return textIndex >= 0;
				}
			}
		}

		/// <summary>
		/// 作成が終わったか.
		/// </summary>
		public bool IsCreateFinished { get; private set; }

		/// <summary>
		/// UILabel.
		/// </summary>
		UILabel label;
		/// <summary>
		/// TypewriterEffect.
		/// </summary>
		TypewriterEffect typeWriterEffect;

		/// <summary>
		/// 画像情報リスト.
		/// </summary>
		Dictionary<int, GeneralImageData> generalImages = new Dictionary<int, GeneralImageData>();

		/// <summary>
		/// 汎用画像(Prefab)リスト.
		/// </summary>
		List<GameObject> goGeneralImages = new List<GameObject>();

		//==============================================================================
		// 関数(public)
		//==============================================================================

		/// <summary>
		/// Awake.
		/// </summary>
		void Awake()
		{
			label = GetComponent<UILabel>();
			typeWriterEffect = gameObject.GetComponent<TypewriterEffect>();
			if (typeWriterEffect != null)
			{
				// Subscribing here lets any image still hidden appear as soon as typing ends,
				// including when typing is cut short.
				EventDelegate.Add(typeWriterEffect.onFinished, OnFinishedTypeWriterEffect);
			}
		}

		/// <summary>
		/// 画像の座標を指定.
		/// </summary>
		public void SetImagePos()
		{
			// Clearing first drops the previous text's entries and destroys its image objects, so
			// a new text never shows images left over from the last one.
			Clear();

			if (label == null)
			{
				return;
			}

			string text = label.processedText;

			List<Vector3> verts = new List<Vector3>();
			List<int> indices = new List<int>();

			// 文字数からプレースホルダーを除いた実際の字数を求める.
			label.UpdateNGUIText();
			// indices receives the character indices that were actually printed, and verts
			// receives two corners per printed character in the same order.
			NGUIText.PrintExactCharacterPositions(text, verts, indices);

			label.ApplyOffset(verts, 0);

			// UpdateNGUITextで設定されるため、再破棄.
			NGUIText.bitmapFont = null;
			NGUIText.dynamicFont = null;

			List<TextImage> textImages = NGUIText.textImages;
			for (int i = 0; i < textImages.Count; ++i)
			{
				// プレースホルダー位置から実際の字数上での位置に合わせる.
				TextImage textImage = textImages[i];
				// Finds where the placeholder's character index sits among the printed characters;
				// a placeholder that was not printed gets no image.
				int iIndex = indices.IndexOf(textImage.textIndex);
				if (iIndex < 0)
				{
					continue;
				}

				GeneralImageData generalImageData = new GeneralImageData();
				generalImageData.textIndex = textImage.textIndex;
				generalImageData.generalImageId = textImage.generalImageId;

				// 左下と右上の平均から中心を求める.
				Vector3 v0 = verts[iIndex * 2];
				// Example: if the placeholder's index 12 sits at position 3 in indices, verts[6]
				// and verts[7] are its corners, and corners (0,0) and (20,24) give the center
				// (10,12).
				Vector3 v1 = verts[iIndex * 2 + 1];
				Vector3 vCenter = (v0 + v1) * 0.5f;

				generalImageData.pos = vCenter;
				// Entries are keyed by character index, so a second placeholder at the same index
				// replaces the first.
				generalImages[generalImageData.textIndex] = (generalImageData);
			}
		}

		/// <summary>
		/// 汎用画像を生成.
		/// </summary>
		/// <param name="bActive">bActive.</param>
		/// <returns></returns>
		public IEnumerator CreateGeneralImages(bool bActive = false)
		{
			// Message._StartMessage polls this flag, so it must read false until every entry below
			// has been handled.
			IsCreateFinished = false;

			foreach (var pic in generalImages.Values)
			{
				if (!pic.IsValid)
				{
					continue;
				}

				var bFinished = false;
				Texture2D tex = null;
				GeneralImage.Manager.Load
				(
					pic.generalImageId,
					texture =>
					{
						bFinished = true;
						tex = texture;
					},
					GeneralImage.Manager.LoadType.LoadOrDownload
				);

				// Textures load one at a time; the loop resumes only after the load callback sets
				// bFinished.
				yield return new WaitWhile(() => !bFinished);

				// A failed load leaves pic.go null, which SetActiveAllObjects and Update then
				// skip.
				if (tex == null)
				{
					continue;
				}

				GameObject go = new GameObject
				(
					"GeneralImage_" + pic.textIndex,
					new System.Type[]
					{
						typeof(UITexture),
					}
				);

				go.transform.SetParent(transform, false);
				// 画像表示はプレースホルダーの中心に合わせる(絵文字の表示の仕方も合わせる).
				go.transform.localPosition = new Vector3(pic.pos.x, pic.pos.y);
				go.transform.localScale = Vector3.one;

				UITexture ui = go.GetComponent<UITexture>();
				ui.mainTexture = tex;
				// The image is a square one font size wide, drawn one depth above the label so it
				// covers the placeholder.
				ui.width = label.fontSize;
				ui.height = label.fontSize;
				ui.depth = label.depth + 1;

				pic.go = go;
				// Kept in a separate list so DestroyAllGeneralImage can remove every created
				// object even after the dictionary is cleared.
				goGeneralImages.Add(go);

				// Hidden by default so the typewriter can reveal it; passing true makes it visible
				// at once.
				go.SetActive(bActive);
			}

			IsCreateFinished = true;
		}

		/// <summary>
		/// 全削除.
		/// </summary>
		public void Clear()
		{
			generalImages.Clear();
			DestroyAllGeneralImage();
		}

		/// <summary>
		/// 生成した画像を全て消去.
		/// </summary>
		public void DestroyAllGeneralImage()
		{
			foreach (GameObject go in goGeneralImages)
			{
				Destroy(go);
			}

			goGeneralImages.Clear();
		}

		/// <summary>
		/// 画像表示を設定.
		/// </summary>
		/// <param name="flag">True...表示.</param>
		public void SetActiveAllObjects(bool flag)
		{
			foreach (var pic in generalImages.Values)
			{
				if (pic.go == null || pic.go.activeSelf == flag)
				{
					continue;
				}
				pic.go.SetActive(flag);
			}
		}

		/// <summary>
		/// Update.
		/// </summary>
		void Update()
		{
			// Nothing is revealed here while typing is inactive; the reveal at the end is done by
			// OnFinishedTypeWriterEffect.
			if (typeWriterEffect == null || !typeWriterEffect.isActive)
			{
				return;
			}

			// 文字送りに合わせて画像を表示
			for (var i = 0; i < typeWriterEffect.CurrentOffset; ++i)
			{
				// Each index below CurrentOffset is checked, so an image shows once typing has
				// reached its placeholder; with CurrentOffset 5, images at indices 0 to 4 are
				// shown.
				if (!generalImages.ContainsKey(i))
				{
					continue;
				}

				GeneralImageData generalImage = generalImages[i];
				if (generalImage.go == null || generalImage.go.activeSelf)
				{
					continue;
				}
				generalImage.go.SetActive(true);
			}
		}

		//==============================================================================
		// イベント(private)
		//==============================================================================

		/// <summary>
		/// 文字送り終了時イベントコール.
		/// </summary>
		private void OnFinishedTypeWriterEffect()
		{
			// While the label is disabled its images stay hidden along with its text.
			if(label==null || !label.enabled )
			{
				return;
			}

			SetActiveAllObjects( true );
		}
	}
}
