/*
 * Runs a text choice over a fixed list of item views. Init binds one item per option, hides the
 * unused items, and shows diamond holdings when any option still needs payment. Start waits for
 * each item's entry tween and for a click, then lets Main decide and waits for the chosen item's
 * tween. OnClickItem sets bClick and SelectedIndex, possibly after a diamond purchase modal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Adv.Select.Text
{
  public class SelectController
  {
    protected Main main;
    protected SelectInfo info;
    protected SelectView view;

    protected bool bClick;

    /// <summary>
    /// Created once and shared, and used to find an option's purchase condition.
    /// </summary>
    static readonly System.Predicate<SelectConditionData> predIsPurchase = (a) => { return a.IsPurchase;};

    public virtual void Init(Main _main, SelectInfo _info, SelectView _view)
    {
      main = _main;
      info = _info;
      view = _view;

      BehaviourBase.SetActive( view.transTimeLimit, false);

      bool bPaid = false;

      // Options beyond the item count are dropped. Null data leaves its item untouched, and empty
      // text hides it.
      for( int i = 0; i < info.Datas.Count; i++)
      {
        if( i >= view.items.Length)
        {
          break;
        }

        var data = info.Datas[i];
        if( data == null || data.cmd == null)
        {
          continue;
        }

        if( string.IsNullOrEmpty( data.cmd.Text))
        {
          // 文章が無ければ 有料アイテムも無い
          BehaviourBase.SetActive( view.items[i], false);
          continue;
        }

        // Among unpaid options, a parameter option counts toward bPaid only when its parameter is
        // insufficient, and its purchase flag is then not checked. A non-parameter purchase option
        // always counts.
        if( !data.IsPaid)
        {
          if( data.IsParameter)
          {
            bPaid |= !data.IsEnoughParameter;
          }
          else if( data.IsPurchase)
          {
            bPaid = true;
          }
        }

        var item = view.items[i];
        if( item != null)
        {
          item.Init( info.Type, i, data, main);
          item.OnClick = OnClickItem;
        }
      }
      
      // 余ってる部分を隠しておく
      for( int i = info.Datas.Count; i < view.items.Length; i++)
      {
        BehaviourBase.SetActive( view.items[i], false);
      }

      BehaviourBase.SetActive( view.goHaveDiamond, bPaid);
      if( bPaid)
      {
        UIBase.SetText( view.labelDiamond, DiaParam.TotalDia.ToString());

        if( _main != null && _main.skinParameter != null)
        {
          _main.skinParameter.SetHaveDiamondFontColor( view.labelDiamond);
        }
      }

      // -1 means no choice yet. Start decides only for an index inside the items array.
      info.SelectedIndex = -1;
    }
    
    public virtual IEnumerator Start()
    {
      if( info == null || view == null)
      {
          yield break;
      }
      yield return WaitInTween();

      yield return new WaitWhile( () => { return !bClick;});

      if( 0 <= info.SelectedIndex && info.SelectedIndex < view.items.Length)
      {
        yield return main.DecideSelect();

        SelectItem item = view.items[info.SelectedIndex];
        if( item != null)
        {
          yield return new WaitWhile( () => { return !item.IsFinishedTween;});
        }
      }
    }

    public IEnumerator WaitInTween()
    {
        foreach( var i in view.items)
        {
            yield return new WaitWhile(()=> { return !i.IsTweenFinished( 1);});
        }
    }
    
    /// <summary>
    /// All colliders go off first. On a diamond shortfall only this item's colliders come back, and
    /// while the modal is open a click on the item goes to the modal. On close, success selects the
    /// item and plays its animation. Otherwise every collider and the normal click handler are
    /// restored. When Data is null, the item is selected without the animation.
    /// </summary>
    protected virtual void OnClickItem( int index)
    {
      if( bClick)
      {
        return;
      }

      SetButtonColliderEnable( false);

      var item = view.items[index];
      if( item.Data != null)
      {
        if( !item.Data.IsEnoughParameter && item.Data.IsPurchase && !item.Data.IsPaid)
        {
          if( item.Data.conditions != null)
          {
            // ダイヤ確認モーダル開く
            var condData = item.Data.conditions.Find( predIsPurchase);

            if( condData != null)
            {
              if( DiaParam.TotalDia < condData.num)
              {
                item.SetCollidersEnable( true);

                main.OpenBuyDiamondModal( condData.num, (isDecide) => {
                  if( DiaParam.TotalDia >= condData.num && isDecide)
                  {
                    item.PlayClickedAnimation();
                    bClick = true;
                    info.SelectedIndex = index;
                  }
                  else
                  {
                    // 復帰
                    SetButtonColliderEnable( true);

                    item.OnClick = OnClickItem;
                  }
                },
                (modal) => {
                  item.OnClick = (_)=> { modal.OnClickItem();};
                });
                return;
              }
            }
          }
        }

        item.PlayClickedAnimation();
      }

      bClick = true;
      info.SelectedIndex = index;
    }

    protected void SetButtonColliderEnable( bool flag)
    {
      foreach( var item in view.items)
      {
        if( item != null)
        {
          item.SetCollidersEnable( flag);
        }
      }
    }
  }
}
