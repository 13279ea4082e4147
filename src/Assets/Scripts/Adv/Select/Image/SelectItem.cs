/*
 * Base image option item. Init sets the frame sprite by whether the option is a purchase, forwards
 * toggle changes to OnChange, and loads the option's general image asynchronously. IsReady is set
 * when the texture arrives. Controllers read Index, Data and IsSelect, and call SetEnableCollider
 * and ChangeDepth.
 */
using UnityEngine;

namespace Adv.Select.Image
{
  public class SelectItem : UIBase
  {
    public System.Action<SelectItem> OnChange;

    [SerializeField, ObjectSet("base")] protected UISprite spriteBase;
    [SerializeField, ObjectSet("object")] UITexture textureObject;
    [SerializeField, ObjectSet("Toggle")] protected UIToggle toggle;

    public int Index { get; protected set; }
    public SelectData Data { get; protected set; }
    public bool IsSelect
    {
      get
      {
        if( toggle == null)
        {
          return false;
        }

        return toggle.value;
      }
    }

    public bool IsReady { get; protected set; }

    bool bDepthBacked;
    public virtual void Init( int index, SelectData _data)
    {
      this.Index = index;
      this.Data = _data;

      IsReady = false;
      SetSpriteName( spriteBase, Data.IsPurchase ? "adv_button_image_frame_diamond" : "adv_button_image_frame");

      EventDelegate.Set( toggle.onChange, OnChangeToggle);

      if( textureObject != null)
      {
        textureObject.mainTexture = null;

        GeneralImage.Manager.Load( Data.cmd.GeneralImageId, (tex) => {
          textureObject.mainTexture = tex;
          IsReady = true;
        }, GeneralImage.Manager.LoadType.LoadOnly, string.Empty, false);
      }
    }

    public void SetEnableCollider( bool flag)
    {
      if( toggle != null)
      {
        var col = toggle.GetComponent<Collider2D>();
        SetEnable( col, flag);
      }
    }

    /// <summary>
    /// Shifts every child widget, inactive ones included, by -30 or +30, so a widget at depth 10
    /// goes to -20 and later back to 10. bDepthBacked makes a repeat call with the same value do
    /// nothing, so a first ChangeDepth(false) is a no-op.
    /// </summary>
    public void ChangeDepth( bool bBack)
    {
      if( bDepthBacked == bBack)
      {
        return;
      }

      bDepthBacked = bBack;
      int depthValue = bBack ? -30 : 30;
      var widgets = GetComponentsInChildren<UIWidget>( true);
      foreach( var w in widgets)
      {
        w.depth += depthValue;
      }
    }

    protected void OnChangeToggle()
    {
      if( OnChange != null)
      {
        OnChange( this);
      }
    }
  }
}
