/*
 * Runs an image choice. Init lays out one image item per option, shows the diamond count when an
 * unpaid purchase option is present, and keeps the decide buttons unclickable. Start waits until
 * every item is ready, enables the buttons, waits for a decision, calls Main.DecideSelect and
 * waits for the click tween. Toggling an item prepares the diamond or normal decide button.
 * Clicking that button runs OnClickDecide, which may open a diamond purchase modal before Decide
 * records the choice and fires DidDecide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Adv.Select.Image
{
  public class SelectController
  {
    protected Main main;
    protected System.Action DidDecide;
    protected SelectInfo info;
    protected SelectView view;
    protected List<SelectItem> items = new List<SelectItem>();

    /// <summary>
    /// Stays -1 until an item is toggled on. Decide copies it to info.SelectedIndex.
    /// </summary>
    protected int currentSelectedIndex = -1;
    protected bool bDecide;

    /// <summary>
    /// Set by the click tween's onFinished handler, and Start waits on it after the decision.
    /// </summary>
    bool bFinishedClickTween;

    SelectButton currentSelectButton;

    /// <summary>
    /// Shared by every controller and item. Character items hold it while a portrait loads, so
    /// loads run one at a time. Init resets it to false.
    /// </summary>
    public static bool IsLoading
    {
      get;
      set;
    }
    
    public virtual void Init(Main _main, SelectInfo _info, SelectView _view)
    {
      main = _main;
      info = _info;
      view = _view;

      IsLoading = false;

      if(view.labelText != null)
      {
        UIBase.SetText( view.labelText, info.Text);

        if( main.skinParameter != null)
        {
          view.labelText.color = main.skinParameter.imageSelectText;
        }
      }

            // 表示するアイテムのみセットする
            bool bPaid = false;
            // The root at Datas.Count - 1 holds that many items, so four options use root 3 and
            // anchors 0 to 3. bPaid becomes true if any placed option is a purchase not yet paid.
            int index = info.Datas.Count - 1;
            for( int i = 0; i < view.choiseRoot.Length; i++)
            {
                ChoiseRoot cho = GetChoiseRoot(i);

                if( cho == null)
                {
                    continue;
                }

                if( i != index)
                {
                    BehaviourBase.SetActive( cho, false);
                    continue;
                }

                BehaviourBase.SetActive( cho, true);

                for( int j = 0; j < cho.goAnchors.Length; j++)
                {
                    GameObject goAnchor = cho.goAnchors[j];
                    if( goAnchor == null)
                    {
                        continue;
                    }

                    if( j >= info.Datas.Count)
                    {
                        break;
                    }

                    SelectData data = info.Datas[j];

                    if( data.IsPurchase && !data.IsPaid)
                    {
                        bPaid |= data.IsPurchase;
                    }

                    MakeItem( j, data, goAnchor);
                }
            }

            // The diamond total is shown only when an unpaid purchase option is on screen.
            BehaviourBase.SetActive( view.goHaveDiamond, bPaid);
      if( bPaid)
      {
        UIBase.SetText( view.labelDiamond, DiaParam.TotalDia.ToString());

        if( _main != null && _main.skinParameter != null)
        {
          _main.skinParameter.SetHaveDiamondFontColor( view.labelDiamond);
        }
      }

            // 各アイコンを読み込んでから、選択可能にする
            SetDecideButtonColliderEnabled( false);
        }
        
        /// <summary>
        /// Items are awaited in list order, so the decide buttons stay disabled until the last one
        /// is ready. The final wait is skipped when the current button has no click tween.
        /// </summary>
        public virtual IEnumerator Start()
        {
            foreach( var i in items)
            {
                yield return new WaitWhile( () => { return !i.IsReady;});
            }
            // 各アイコンを読み込んでいる間に、選択したら処理が始まる可能性がある
            SetDecideButtonColliderEnabled(true);
            yield return new WaitWhile( () => { return !bDecide;});

            yield return main.DecideSelect();

            yield return new WaitWhile( () => { return !bFinishedClickTween && currentSelectButton.tweenClicked != null;});
        }

        /// <summary>
        /// Toggles the colliders on both decide buttons and skips a missing button or collider.
        /// </summary>
        void SetDecideButtonColliderEnabled( bool enable)
        {
            SelectButton[] colBtns = new SelectButton[]{ view.buttonDiamond, view.buttonNormal};
            foreach( var colBtn in colBtns)
            {
                if( colBtn == null)
                {
                    continue;
                }

                var col = colBtn.GetComponent<Collider2D>();
                if( col == null)
                {
                    continue;
                }

                col.enabled = enable;
            }
        }
    
    protected virtual ChoiseRoot GetChoiseRoot( int index)
    {
        return view.choiseRoot[index];
    }


    protected virtual void MakeItem( int index, SelectData data, GameObject goRoot)
    {
      var item = BehaviourBase.Instantiate<SelectItem>( view.listItemImagePrefab, goRoot.transform);
      item.Init( index, data);
      item.OnChange = OnChangeToggle;
      items.Add( item);
    }

    /// <summary>
    /// The toggle fires on deselect too, so only an item turning on is handled, and nothing changes
    /// after a decision. Purchase options use the diamond button and all others use the normal one.
    /// </summary>
    protected void OnChangeToggle( SelectItem item)
    {
      if( bDecide)
      {
        return;
      }

      if( !item.IsSelect)
      {
        return;
      }

      currentSelectedIndex = item.Index;

      BehaviourBase.SetActive( view.goDecision, true);

      bool bIsPurchase = item.Data.IsPurchase;
      BehaviourBase.SetActive( view.buttonDiamond, bIsPurchase);
      BehaviourBase.SetActive( view.buttonNormal, !bIsPurchase);

      currentSelectButton = null;
      if( bIsPurchase)
      {
        currentSelectButton = view.buttonDiamond;

        // A paid option shows a checkmark. An unpaid one shows the cost from its first purchase
        // condition, or an empty label if it has no such condition.
        if ( item.Data.IsPaid)
        {
          BehaviourBase.SetActive( currentSelectButton.goIconCheckmark, true);
          BehaviourBase.SetActive( currentSelectButton.labelDiamond, false);
        }
        else
        {
          BehaviourBase.SetActive( currentSelectButton.goIconCheckmark, false);
          BehaviourBase.SetActive( currentSelectButton.labelDiamond, true);

          SelectConditionData condData = item.Data.conditions.Find( (a) => { return a.IsPurchase;});
          UIBase.SetText( currentSelectButton.labelDiamond, condData != null ? condData.num.ToString() : string.Empty);
        }
      }
      else
      {
        currentSelectButton = view.buttonNormal;
      }

      if( currentSelectButton == null)
      {
        return;
      }

      if( main != null)
      {
        // フォント色に関しては、表示アイテムが解放されているかどうかで判断する
        int index = -1;
        // The color index comes from the first parameter condition whose code ParameterData knows.
        // It stays -1 when no code is found or the data is missing. labelTexts[0] and [1] receive
        // the colors.
        if( main.chapterDataManager != null && main.chapterDataManager.ParameterData !=null)
        {
          foreach( var condData in item.Data.conditions)
          {
            if( !condData.IsParameter)
            {
              continue;
            }

            index = main.chapterDataManager.ParameterData.GetIndex( condData.Code);
            if( index >= 0)
            {
              break;
            }
          }
        }

        if( main.skinParameter != null)
        {
          main.skinParameter.SetSelectFontColor( bIsPurchase, index, currentSelectButton.labelTexts[0], currentSelectButton.labelTexts[1]);
        }
      }
      
      foreach( var text in currentSelectButton.labelTexts)
      {
        UIBase.SetText( text, item.Data.cmd.Text);
      }

      UIBase.SetButtonListener( currentSelectButton.button, OnClickDecide, false);
      UIBase.SetButtonSE( currentSelectButton.button, uiConfigParam.SE_ButtonTable.SelectOK);

      // The animation and tween are disabled here and enabled only in Decide, so they play only on
      // confirmation. EventDelegate.Set replaces the earlier finished handler instead of adding
      // another.
      if( currentSelectButton.playAnimation != null)
      {
        currentSelectButton.playAnimation.enabled = false;
      }

      if( currentSelectButton.tweenClicked != null)
      {
        currentSelectButton.tweenClicked.enabled = false;
        EventDelegate.Set( currentSelectButton.tweenClicked.onFinished, () => { bFinishedClickTween = true;});
      }
    }
    
    /// <summary>
    /// Item colliders are turned off first. The purchase modal opens only for an unpaid purchase
    /// option with insufficient parameters whose cost exceeds the diamond total, for example a cost
    /// of 50 with 30 held. With 50 or more held, the choice is decided at once.
    /// </summary>
    protected virtual void OnClickDecide()
    {
      if( bDecide)
      {
        return;
      }

      foreach( var item in items)
      {
        item.SetEnableCollider( false);
      }

      SelectItem selectItem = items.Find( (a) => { return currentSelectedIndex == a.Index;});

      if( selectItem != null)
      {
        if( !selectItem.Data.IsEnoughParameter && selectItem.Data.IsPurchase && !selectItem.Data.IsPaid)
        {
          // ダイヤ確認モーダル開く
          var condData = selectItem.Data.conditions.Find( (a) => { return a.IsPurchase;});

          if( condData != null)
          {
            if( DiaParam.TotalDia < condData.num)
            {
              // While the modal is open, the decide button forwards clicks to the modal. On close,
              // the choice is decided only if it was confirmed and the total now covers the cost.
              // Otherwise the item colliders and the decide listener are restored.
              main.OpenBuyDiamondModal( condData.num, (isDecide) => {
                if( DiaParam.TotalDia >= condData.num && isDecide)
                {
                  Decide();
                }
                else
                {
                  // 復帰
                  foreach( var item in items)
                  {
                    item.SetEnableCollider( true);
                  }
                  UIBase.SetButtonListener( currentSelectButton.button, OnClickDecide, false);
                }
              },
              (modal) => {
                UIBase.SetButtonListener( currentSelectButton.button, modal.OnClickItem, false);
              });
              return;
            }
          }
        }
      }

      Decide();
    }

    /// <summary>
    /// Locks every item and moves each unselected one 30 depth units back so the chosen item draws
    /// on top. For example, with index 2 chosen, items 0 and 1 get ChangeDepth(true).
    /// </summary>
    protected void Decide()
    {
      bDecide = true;
      info.SelectedIndex = currentSelectedIndex;
      
      if( currentSelectButton != null)
      {
        if( currentSelectButton.playAnimation != null)
        {
          currentSelectButton.playAnimation.enabled = true;
          currentSelectButton.playAnimation.Play( true, false);
        }

        if( currentSelectButton.tweenClicked != null)
        {
          currentSelectButton.tweenClicked.enabled = true;
          currentSelectButton.tweenClicked.Play( true);
        }
      }

      // 表示アイテムの描画順を変更
      foreach( var item in items)
      {
        item.SetEnableCollider( false);
        item.ChangeDepth( item.Index != currentSelectedIndex);
      }

      if( DidDecide != null)
      {
        DidDecide();
      }
    }

  }

}
