/*
 * Fills a widget's text or sprite from LocalizeManager, by asset name and key. Start loads the
 * asset, takes the key from the label's own text when none is set, waits for the load callback,
 * then applies the entry. OnEnable re-applies only after Start has finished. The value setter
 * routes a string to an input's default text, to a plain label, or to a sprite name on a sprite
 * widget.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 移行時用
/// </summary>
[RequireComponent(typeof(UIWidget))]
[DisallowMultipleComponent]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Localize (BOK)")]
public class UILocalizeExtension : MonoBehaviour
{
    [SerializeField]
    private string mAssetName;
    [SerializeField]
    private int mSelectedIndex;
    [SerializeField]
    private string mKey;

    private bool			mStarted;
    private string			mLanguage;
    
    public string Language
    {
        get { return mLanguage; }
        set { mLanguage = value; }
    }

    /// <summary>
    /// 文字列を直接指定したい場合
    /// </summary>
    public string value
    {
        set
        {
            // A null or empty string is ignored, so a missing entry leaves the current content in
            // place.
            if (!string.IsNullOrEmpty(value))
            {
                UIWidget w = GetComponent<UIWidget>();

                UILabel lbl = w as UILabel;
                UISprite sp = w as UISprite;

                if (lbl != null)
                {
                    UIInput input = NGUITools.FindInParents<UIInput>(lbl.gameObject);

                    // When the label is the one shown by a parent input, the placeholder is set
                    // rather than the text.
                    if (input != null && input.label == lbl)
                    {
                        input.defaultText = value;
                    }
                    else
                    {
                        lbl.text = value;
                    }
                }
                else if (sp != null)
                {
                    UIButton btn = NGUITools.FindInParents<UIButton>(sp.gameObject);

                    // When the button tints this sprite, its normal sprite is updated too, so
                    // state changes do not bring back the old sprite.
                    if (btn != null && btn.tweenTarget == sp.gameObject)
                    {
                        btn.normalSprite = value;
                    }

                    sp.spriteName = value;
                    // Resizes the widget to the new sprite's native size.
                    sp.MakePixelPerfect();
                }
            }
        }
    }
    
    void OnEnable()
    {
        if (mStarted)
        { OnLocalize();}
    }

    System.Collections.IEnumerator Start()
    {
        // Without an asset name mStarted stays false, so this component never localizes, not even
        // in OnEnable.
        if (string.IsNullOrEmpty(mAssetName))
        {
            string path = GetHierarchyPath(this.transform);
            yield break;
        }

        if (string.IsNullOrEmpty(mKey))
        {
            UILabel lbl = GetComponent<UILabel>();

            if (lbl != null)
            {
                // The authored label text becomes the key: a label reading TITLE is looked up
                // under the key TITLE.
                mKey = lbl.text;
            }
        }

        if (string.IsNullOrEmpty(mKey))
        {
            string path = GetHierarchyPath(this.transform);
            yield break;
        }

        bool bFinished = false;
        LocalizeManager.Load(mAssetName, ()=> 
        {
            bFinished = true;
        });

        // If the load callback never fires, the component never starts or localizes.
        yield return new WaitWhile(() => { return !bFinished; });
        
        // The stored language is not passed by OnLocalize(), which uses the manager's default
        // lookup.
        mLanguage = Application.systemLanguage.ToString();
        mStarted = true;
        OnLocalize();
    }

    private void OnValidate()
    {
        // Re-applies after inspector edits, but only in play mode.
        if (!Application.isPlaying)
        {
            return;
        }

        OnLocalize();
    }

    /// <summary>
    /// 指定された言語でローカライズする
    /// </summary>
    public void Localize(string language)
    {
        OnLocalize(language);
    }

    /// <summary>
    /// 設定されている言語でローカライズするとき
    /// </summary>
    void OnLocalize()
    {
        if (!string.IsNullOrEmpty(mKey))
        {
            this.value = LocalizeManager.Get(mAssetName, mKey);
        }
    }
    
    /// <summary>
    /// 指定された言語でローカライズしたいとき
    /// </summary>
    /// <param name="language"></param>
    void OnLocalize(string language)
    {
        if (!string.IsNullOrEmpty(mKey))
        {
            this.value = LocalizeManager.Get(mAssetName, mKey, language);
        }
    }

    /// <summary>
    /// Builds a slash-separated path from the root down, such as Root/Panel/Label.
    /// </summary>
    private string GetHierarchyPath(Transform self)
    {
        string path = self.gameObject.name;

        for (Transform parent = self.parent; parent != null; parent = parent.parent)
        {
            path = parent.name + "/" + path;
        }

        return path;
    }
}
