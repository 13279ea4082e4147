/*
 * A UITexture that takes its texture, center position, size and UV rect from a TextureExtData.
 * Awake applies the data set in the inspector. SetFromAssetBundle loads data from an asset bundle
 * and applies it, keeping IsLoadFinished and AssetError for callers who poll. FitToScreenHeight
 * scales a given object so the texture's height matches the UI root's height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;

namespace UI
{
    public class TextureExt : UITexture
    {
        // AssetBundleに格納された TextureExtDataクラスを持って、
        // 画像と大きさ、位置を設定できるようにする
        public TextureExtData data;

        /// <summary>
        /// TextureExtDataの読み込み完了フラグ
        /// </summary>
        public bool IsLoadFinished { get; private set; }

        /// <summary>
        /// TextureExtDataの読み込みエラーの態様
        /// </summary>
        public AssetBundleError AssetError { get; private set; }

        /// <summary>
        /// TextureExtDataの読み込みがエラーになったか
        /// </summary>
        public bool IsError { get { return (AssetError != AssetBundleError.None); } }

        protected override void Awake()
        {
            base.Awake();
            Set(data);
        }
        
        /// <summary>
        /// (Editor以外用)AssetBundleの TextureExtDataを読み込んで設定する
        /// </summary>
        public IEnumerator SetFromAssetBundle(string assetBundleName, string assetName)
        {
            // フラグを管理する
            IsLoadFinished = false;
            // Flags are reset first, so a caller polling sees the load as still running.
            AssetError = AssetBundleError.None;
            
            var operation = AssetBundles.Manager.LoadAsset(assetBundleName, assetName, typeof(TextureExtData));
            yield return operation;
            // The error is recorded, but Set still runs with whatever GetAsset returns. A null
            // result clears the data and the texture.
            if (operation.Error != AssetBundleError.None)
            { AssetError = operation.Error; }

            // 画像化を行う
            Set(operation.GetAsset<TextureExtData>());

            // フラグを管理する
            IsLoadFinished = true;

            yield break;
        }

        public void Set(TextureExtData _data)
        {
            // Null clears the data and texture but leaves position and size as they were.
            if (_data == null)
            {
                data = null;
                mainTexture = null;
                return;
            }

            data = _data;
            mainTexture = data.Texture;
            
            // 中心座標設定
            Vector3 center = transform.localPosition;
            center.x = data.X;
            center.y = data.Y;
            transform.localPosition = center;
            
            width = data.TextureWidth;
            height = data.TextureHeight;
            uvRect = data.UvRect;
        }

        /// <summary>
        /// 表示用の親 GameObject を大きさを自動で調整する
        /// </summary>
        /// <param name="go"></param>
        public void FitToScreenHeight(GameObject go)
        {
            // 1334 is used when no Root exists.
            int dstHeight = 1334;
            // Root C# を使用していれば、そこから高さを持ってくる
            if (Root.Current != null)
            {dstHeight = Root.Current.manualHeight; }

            int srcHeight = height;
            // TextureExtData形式であれば、より正確な高さを設定する
            if (data != null)
            { srcHeight = data.TextureHeight; }

            // 高さスケール設定
            float scale = dstHeight / (float)srcHeight;
            go.transform.localScale = Vector3.one * scale;
        }
    }
}
