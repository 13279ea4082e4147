/*
 * Runs a feeling choice. Init picks the layout root that matches the option count and puts one
 * feeling button on each of its anchors. Start waits for the entry tween, waits for a click, lets
 * Main decide the selection, then plays the exit tween. The click handler and Start share the
 * bClick flag, and Init must run before Start so the tweens and buttons exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Adv.Select.Image;

namespace Adv.Select.Feeling
{
    public class SelectController
    {
        Main main;
        SelectInfo info;
        SelectView view;

        bool bClick;

        TweenPosition tweenIn;
        TweenPosition tweenOut;

        public SelectController()
        {
        }
        
        public void Init(Main _main, SelectInfo _info, SelectView _view)
        {
            main = _main;
            info = _info;
            view = _view;

            // Tweens are told apart by tweenGroup: group 1 is the entry animation and group 2 the
            // exit one. If several tweens share a group, the last one found wins.
            foreach( var item in BehaviourBase.GetComponents<TweenPosition>( view.goChoiseButton, true))
            {
                if( item.tweenGroup == 1)
                {
                    // 小物タップ表示アニメーション
                    tweenIn = item;
                }
                else if( item.tweenGroup == 2)
                {
                    // 小物タップしない方で非表示アニメーション
                    tweenOut = item;
                }
            }


            // 表示するアイテムのみセットする
            int index = info.Datas.Count - 1;
            // Root i is laid out for i + 1 buttons, so only the root at Datas.Count - 1 is shown.
            // With three options, root 2 is active and anchors 0 to 2 get buttons. An empty list
            // hides every root.
            for( int i = 0; i < view.choiseRoot.Length; i++)
            {
                ChoiseRoot cho = view.choiseRoot[i];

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

                    // Options beyond the root's anchor count are not shown, and a null anchor
                    // skips its option.
                    if( j >= info.Datas.Count)
                    {
                        break;
                    }

                    SelectData data = info.Datas[j];


                    MakeItem( j, data, goAnchor);
                }
            }
        }
        
        public IEnumerator Start()
        {
            if( tweenIn != null)
            {
                yield return new WaitWhile( () => { return tweenIn.enabled;});
            }

            // The reset drops a click made while the entry tween was playing, though SelectedIndex
            // keeps the value that click stored.
            bClick = false;
            yield return new WaitWhile( () => { return !bClick;});


            yield return main.DecideSelect();

            if( tweenOut != null)
            {
                tweenOut.PlayForward();
                yield return new WaitWhile( () => { return tweenOut.enabled;});
            }
        }

        void MakeItem( int index, SelectData data, GameObject goRoot)
        {
            var item = BehaviourBase.Instantiate<SelectItem>( view.listItemFeelingButtonPrefab, goRoot.transform);
            item.Init( index, data);
            item.OnClick = OnClick;
        }

        void OnClick( SelectItem item)
        {
            info.SelectedIndex = item.Index;


            bClick = true;
        }
    }
}
