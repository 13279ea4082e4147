/*
 * Holds serialized layout data for a texture: center x and y, width, height, main and alpha
 * textures, and UV rect. Read-only properties expose them, and TextureExt.Set reads the position,
 * size, main texture and UV rect.
 */
using UnityEngine;

namespace UI
{
    /// <summary>
    /// UITexture用の大きさと中心座標を持ったScriptableObjectクラス
    /// </summary>
    public class TextureExtData : ScriptableObject
    {
        // serveの Resolutionの設定に応じて座標と大きさを設定する
        [SerializeField]
        private int x;
        [SerializeField]
        private int y;
        [SerializeField]
        private int textureWidth;
        [SerializeField]
        private int textureHeight;
        [SerializeField]
        private Texture2D texture;

        [SerializeField]
        private Texture2D textureAlpha;

        /// <summary>
        /// Copied straight into UITexture.uvRect by TextureExt.Set.
        /// </summary>
        [SerializeField]
        private Rect uvRect;

        //
        // プロパティ
        //

        public int X { get { return x; } }
        public int Y { get { return y; } }
        public int TextureWidth { get { return textureWidth; } }
        public int TextureHeight { get { return textureHeight; } }
        public Texture2D Texture { get { return texture; } }
        public Texture2D TextureAlpha { get { return textureAlpha; } }
        public Rect UvRect { get { return uvRect; } }
    }
}
