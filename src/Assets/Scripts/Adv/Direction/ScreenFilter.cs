/*
 * A singleton full-screen NGUI texture on its own UIPanel, used as an overlay whose color,
 * material, render callback and depth other code sets through static properties. Awake registers
 * the instance, ensures a panel at depth 1 and creates a black child texture. Start sizes that
 * texture to the actual screen size. The static setters do nothing, and the getters return null, 0
 * or false, when there is no instance or texture. OnDestroy clears Instance.
 */
using UnityEngine ;

namespace Adv.Direction
{
	[RequireComponent(typeof(UIPanel))]
	public class ScreenFilter : BehaviourBase
	{
		/// <summary>
		/// シングルトン化
		/// </summary>
		/// <value>The instance.</value>
		public static ScreenFilter Instance { get; private set; }
		/// <summary>
		/// マテリアルをまるっと入れ変えます
		/// </summary>
		public static Material Material
		{
			get
			{
				ScreenFilter sf = Instance;
				if(sf != null && sf.texture != null)
				{
					return sf.texture.material;
				}
				return null;
			}

			set
			{
				ScreenFilter sf = Instance;
				if(sf != null && sf.texture != null)
				{
					sf.texture.material = value;
				}
			}
		}
		/// <summary>
		/// 色を変えます
		/// </summary>
		public static Color Color
		{
			set
			{
				ScreenFilter sf = Instance;
				if(sf != null && sf.texture != null)
				{
					sf.texture.color = value;
				}
			}
		}
		/// <summary>
		/// 描画のコールバック
		/// </summary>
		public static UIDrawCall.OnRenderCallback OnRender
		{
			set
			{
				ScreenFilter sf = Instance;
				if(sf != null && sf.texture != null)
				{
					sf.texture.onRender = value;
				}
			}
		}
		/// <summary>
		/// 画面フィルタの表示優先度
		/// </summary>
		public static int PanelDepth
		{
			get
			{
				if (Instance == null || Instance.panel == null) {
					return 0;
				}
				return Instance.panel.depth;
			}

			set
			{
				if (Instance != null && Instance.panel != null) {
					Instance.panel.depth = value;
				}
			}
		}

		public static bool Enabled 
		{
			get {
				if (Instance == null || Instance.texture == null) {
					return false;
				}
				return Instance.texture.enabled;
			}

			set {
				if (Instance != null && Instance.texture != null) {
					Instance.texture.enabled = value;
				}
			}
		}

		public static UITexture Texture
		{
			get
			{
				// Unlike the other accessors, this one requires Instance to exist.
				return Instance.texture;
			}
		}

		private UITexture texture;
		private UIPanel panel;
		
		private void Awake()
		{
			// If several filters wake, the last one becomes Instance.
			Instance = this;

			panel = NGUITools.AddMissingComponent<UIPanel> (gameObject);
			panel.depth = 1;

			// The child is created with UITexture already attached, so AddMissingComponent returns
			// that component.
			GameObject go = new GameObject ("Texture", new System.Type[]{ typeof(UITexture) });
			go.transform.SetParent (transform);
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;

			texture = NGUITools.AddMissingComponent<UITexture> (go);
			texture.color = Color.black;
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			Instance = null;
		}

		private void Start ()
		{
			// 750×1134 is used only when no UI root is current.
			int width = 750;
			int height = 1134;
			if (UI.Root.Current != null) {
				Vector2 vec = UI.Root.Current.GetActualScreenSize ();
				width = Mathf.RoundToInt (vec.x);
				height = Mathf.RoundToInt (vec.y);
			}

			texture.width = width;
			texture.height = height;
		}
	}
}
