/*
 * Draws one character layer as an NGUI texture widget with its own material, which uses an
 * alpha-mask shader. Load sets the slot, id, draw depth and z, hides the widget, fetches the asset
 * through Loader, and reports the result in IsError and IsLoadFinished. Fade shows or hides the
 * widget, either at once or with a TweenAlpha, and IsFade stays true while a tween runs. Two
 * render hooks registered in Awake bind the mask and alpha textures to the material. They also
 * write the mask UVs into the quad's second UV channel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CharaPartType = Adv.Character.CharaPartType;

namespace Adv.Character
{
	public class CharacterPart : BehaviourBase
	{
		/// <summary>
		/// Shader property ids are looked up on the first Load, with 0 meaning not yet looked up.
		/// They are shared by all parts.
		/// </summary>
		static int maskNameId;
		static int alphaTexNameId;

		[HideInInspector] [SerializeField] UI.TextureExt texture;
		public UI.TextureExt Texture { get { return texture; } }

		[HideInInspector] [SerializeField] CharaPartType partType;
		public CharaPartType PartType { get { return partType; } }

		[HideInInspector] [SerializeField] int partId;
		public int Id { get { return partId; } }

		public bool IsLoadFinished { get; private set; }
		public bool IsError { get; private set; }
		public bool IsFade { get; private set; }

		Material mat;

		[HideInInspector] [SerializeField] Texture2D maskTexture;

		[HideInInspector] [SerializeField] Vector4 maskUV;
		[HideInInspector] [SerializeField] public Vector3 initialCharaPosition;

		void Awake()
		{
			// Each part gets its own material so mask bindings do not affect other parts.
			// OnDestroy destroys it.
			mat = new Material(Shader.Find("Unlit/AlphaMaskTexture"));
			texture = NGUITools.AddMissingComponent<UI.TextureExt>(gameObject);
			texture.material = mat;
			texture.onRender = OnRender;
			texture.geometry.onCustomWrite = OnCustomWrite;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Destroy(mat);
			mat = null;
		}

		public IEnumerator Load(int charaId, int baseId, CharaPartType type, int _partId)
		{
			if (maskNameId == 0)
			{
				maskNameId = Shader.PropertyToID("_Mask");
			}

			if (alphaTexNameId == 0)
			{
				alphaTexNameId = Shader.PropertyToID("_AlphaTex");
			}

			partType = type;
			partId = _partId;

			IsLoadFinished = false;

			// Recreates the widget if it is missing, for example when the object was created
			// without going through Awake's setup.
			if (texture == null)
			{
				texture = NGUITools.AddMissingComponent<UI.TextureExt>(gameObject);
			}

			texture.depth = Utility.GetCharaDepth(partType);
			// The part stays hidden and fully transparent until Fade(true) shows it.
			texture.alpha = 0.0f;
			texture.enabled = false;
			IsError = false;

			Vector3 pos;
			pos = transform.localPosition;
			pos.z = Utility.GetCharaZ(partType);
			transform.localPosition = pos;

			var ope = Loader.LoadCharaParts(charaId, partType, baseId, partId);
			yield return ope;
			if (ope.Error != AssetBundles.AssetBundleError.None)
			{
				// A failed load keeps the previous texture data. IsLoadFinished is set in both
				// cases.
				IsError = true;
			}
			else
			{
				texture.Set(ope.GetAsset<UI.TextureExtData>());
			}

			IsLoadFinished = true;
		}

		public void Fade(bool bOn, float duration, EventDelegate.Callback OnFinished)
		{
			if (texture == null)
			{
				return;
			}

			float endValue = bOn ? 1.0f : 0.0f;

			if (bOn)
			{
				texture.enabled = true;
			}

			// A zero or negative duration sets the final alpha right away and calls OnFinished
			// before returning.
			if (duration <= 0.0f)
			{
				texture.alpha = endValue;
				if (!bOn)
				{
					texture.enabled = false;
				}
				if (OnFinished != null)
				{
					OnFinished();
				}
				return;
			}

			// IsFade stays true until the tween's finish callback clears it. Character waits on
			// this flag.
			IsFade = true;
			TweenAlpha tween = TweenAlpha.Begin(gameObject, duration, endValue, 0f);
			tween.SetOnFinished(delegate ()
			{
				IsFade = false;
				if (!bOn && texture != null)
				{
					texture.enabled = false;
				}
				if (OnFinished != null)
				{
					OnFinished();
				}
			});
		}

		public void SetMaskTexture(Texture2D mask)
		{
			// Only stored here. The value is used at the next render and geometry write.
			maskTexture = mask;
		}

		public void SetColor(Color col)
		{
			if (texture != null)
			{
				// Keeps the current alpha, so a tint change does not disturb a fade in progress.
				col.a = texture.color.a;
				texture.color = col;
			}
		}

		void OnRender(Material mat)
		{
			mat.SetTexture(maskNameId, maskTexture);
			mat.SetTexture(alphaTexNameId, texture.data.TextureAlpha);
		}

		/// <summary>
		/// Writes mask UVs for the quad's four corners in the order (x,y), (x,w), (z,w), (z,y).
		/// Without a mask or texture data, the last computed UVs are reused.
		/// </summary>
		void OnCustomWrite(List<Vector3> v, List<Vector2> u, List<Color> c, List<Vector3> n, List<Vector4> t, List<Vector4> u2)
		{
			if (u2 != null)
			{
				if (maskTexture != null && texture.data != null)
				{
					// Static position, but moves with parents
					Vector3 dif = transform.parent.parent.localPosition + transform.parent.localPosition - initialCharaPosition;
					float halfWidth = texture.width * 0.5f;
					float halfHeight = texture.height * 0.5f;
					float mhw = maskTexture.width * 0.5f;
					float mhh = maskTexture.height * 0.5f;
					float invWidth = 1.0f / maskTexture.width;
					float invHeight = 1.0f / maskTexture.height;

					// For a 200x400 texture, a 1024x1024 mask, data X=Y=0 and no movement:
					// x=(0-100+512)/1024≈0.40, z≈0.60, y=(0-200+512)/1024≈0.30 and w≈0.70. The
					// quad therefore maps onto the centre of the mask.
					maskUV.x = (dif.x + texture.data.X - halfWidth + mhw) * invWidth;
					maskUV.y = (dif.y + texture.data.Y - halfHeight + mhh) * invHeight;
					maskUV.z = (dif.x + texture.data.X + halfWidth + mhw) * invWidth;
					maskUV.w = (dif.y + texture.data.Y + halfHeight + mhh) * invHeight;
				}

				u2[u2.Count - 4] = new Vector2(maskUV.x, maskUV.y);
				u2[u2.Count - 3] = new Vector2(maskUV.x, maskUV.w);
				u2[u2.Count - 2] = new Vector2(maskUV.z, maskUV.w);
				u2[u2.Count - 1] = new Vector2(maskUV.z, maskUV.y);
			}
		}
	}
}
