/*
 * Modal asking the player to buy an item, showing the price, the current diamonds and a warning
 * text with inline images. Init fills the labels and wires the buttons. The item button closes the
 * modal at once when the player has enough diamonds, and otherwise starts a store purchase and
 * closes on success. Closing goes through Out, which reports true via OnFinish, or through the
 * cancel button's tween callback, which reports false; both destroy the object and pop the
 * crash-report view pushed in Init.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Adv.Modal
{
	/// <summary>
	/// 購入してもらうためのダイアログ
	/// </summary>
	public class BuyDiamond : UIBase
	{
		/// <summary>
		/// Receives true when the item path closes the modal and false on cancel.
		/// </summary>
		public Action<bool> OnFinish;

		// 購入を促す文言
		[SerializeField]
		[ObjectSet("Label_WarningWord")]
		private UILabel labelWarning = null;
		// 購入額
		[SerializeField]
		[ObjectSet("Label_Price")]
		private UILabel labelPrice = null;
		// 所持ダイヤ
		[SerializeField]
		[ObjectSet("Label_DiamondNumber")]
		private UILabel labelDiamondNumber = null;
		// ダイヤ購入ボタン
		[SerializeField]
		[ObjectSet("Button_BuyDiamond")]
		private UIButton buttonBuyDiamond = null;
		// ●●を購入ボタン
		[SerializeField]
		[ObjectSet("Button_ShopItem")]
		private UIButton buttonShopItem = null;
		// 無料表示ボタン.
		[SerializeField]
		[ObjectSet("Button_Free")]
		Common.Modal.Button buttonFree = null;
		// ボタン　キャンセル
		[SerializeField]
		[ObjectSet("Button_Cancel")]
		private Common.Modal.Button buttonCancel = null;
		// ●●を購入ボタンに表示するshopItemの画像
		[SerializeField]
		[ObjectSet("Texture_ShopItemImage")]
		private UITexture textureItemImage = null;
		/// <summary>
		/// 購入を促す文言内の汎用画像を表示するために付加
		/// </summary>
		[SerializeField]
		[ObjectSet("Label_WarningWord")]
		private Adv.Message.GeneralImageManager generalImageManager;

		// アウト
		UITweener[] tweenOuts;

		string productId;
		Main main;
		/// <summary>
		/// Diamond count that lets the item be bought without a paid purchase.
		/// </summary>
		int needDiamondCount;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="_main">メインロジック</param>
		/// <param name="_productId">商品ID</param>
		/// <param name="price">価格</param>
		/// <param name="textureItem">アイテム画像</param>
		/// <param name="_needDiamondCount">ショップで買い物する際に必要なダイヤの数</param>
		public void Init( Main _main, string _productId, string price, Texture2D textureItem, int _needDiamondCount )
		{
			Fabric.Crashlytics.Crashlytics.PushView( "ダイヤ購入モーダル", true );
			main = _main;
			productId = _productId;
			needDiamondCount = _needDiamondCount;

			// Tweens gathered here play in Out before the modal is destroyed.
			tweenOuts = GetComponents<UITweener>( transform.gameObject, true );

			// 汎用画像を持つUILabelに、テキストを用意
			SetText( labelWarning, SceneAdv.GetLocalize( "MODAL_TEXT_0220" ) );
			// 価格
			SetText( labelPrice, price );
			// 所持ダイヤ
			SetText( labelDiamondNumber, DiaParam.TotalDia.ToString() );

			// 無料表示ボタン
			if ( buttonFree != null )
			{
				buttonFree.SetText( SceneAdv.GetLocalize( "BUT_FREE_0220" ) );
				buttonFree.SetButtonListener
				(
					() =>
					{
						StartCoroutine( ShowShopFree() );
					}
				);
			}

			// ボタン　キャンセル
			if ( buttonCancel != null )
			{
				buttonCancel.SetText( SceneAdv.GetLocalize( "BUT_CANCEL_0220" ) );
				// Cancel only clears the other buttons here; the closing is done in the
				// tween-finished callback below.
				buttonCancel.SetButtonListener( OnClickCancel, true );
				buttonCancel.SetPlayTweenFinished( () =>
				{
					if (OnFinish != null)
					{
						OnFinish(false);
					}

					Destroy(gameObject);
					Fabric.Crashlytics.Crashlytics.PopView();
				} );
			}

			// ダイヤ購入ボタン
			SetButtonListener(buttonBuyDiamond, () =>
			{
				// ショップを開いてダイヤタブを出す
				main.OpenShop(Shop.ShopMain.eTabType.DIA, null);
			});

			// ●●を買う
			SetButtonListener( buttonShopItem, OnClickItem );

			// ●●の画像セット
			if ( textureItemImage != null )
			{
				textureItemImage.mainTexture = textureItem;
			}

			// 中央に画像のせる.
			if( generalImageManager != null )
			{
				// Positions are read after the warning text is set; true creates the images
				// visible instead of waiting for a typewriter.
				generalImageManager.SetImagePos();
				StartCoroutine( generalImageManager.CreateGeneralImages( true ) );
			}
		}
		
		/// <summary>
		/// アイテム購入ボタン押下
		/// </summary>
		public void OnClickItem()
		{
			// 持っているダイヤモンドが購入に必要な値段を超えているかどうか
			if( DiaParam.TotalDia >= needDiamondCount )
			{
				// ダイヤ足りていたらそのまま購入処理に移動
				StartCoroutine( Out( true ) );
				return;
			}

			// 足りなかったら購入処理に移動
			// 支払いを起動
			Shop.PurchaseManager.PurchaseStart
			(
				productId,
				( result, purchase ) =>
				{
					// Only success closes the modal; other results leave it open.
					if (result == Shop.eResult.SUCCESS)
					{
						// 支払い成功
						StartCoroutine(Out(true));
					}
				}
			);
		}

		/// <summary>
		/// キャンセル.
		/// </summary>
		private void OnClickCancel()
		{
			SetButtonListener(buttonBuyDiamond, null);
			SetButtonListener(buttonShopItem, null);

			if ( buttonFree != null )
			{
				buttonFree.SetButtonListener( null );
			}
		}

		/// <summary>
		/// ショップを表示する.
		/// </summary>
		private IEnumerator ShowShopFree()
		{
			Collider2D col = buttonShopItem.GetComponent<Collider2D>();

			// ショップ表示中はアイテム購入ボタンを無効にする
			if( col != null )
			{
				// The item button's collider is off while the shop is open, and the shop's close
				// callback turns it back on.
				col.enabled = false;
			}
			main.OpenShop( Shop.ShopMain.eTabType.FREE, () =>
			{
				if( col != null )
				{
					col.enabled = true;
				}
			} );

			// 無料ボタンを元に戻す.
			if ( buttonFree != null )
			{
				buttonFree.SetToggle( false );
			}

			yield break;
		}

		/// <summary>
		/// モーダルを閉じる.
		/// </summary>
		/// <param name="bDecide">True...決定</param>
		IEnumerator Out(bool bDecide)
		{
			// ボタン無効.
			SetButtonListener( buttonBuyDiamond, null );
			// Listeners are removed first so no button can fire while the closing tweens play.
			SetButtonListener( buttonShopItem, null );
			if ( buttonFree != null )
			{
				buttonFree.SetButtonListener( null );
			}
			if ( buttonCancel != null )
			{
				buttonCancel.SetButtonListener( null );
			}

			if (tweenOuts != null)
			{
				yield return PlayTweensAndWait(tweenOuts, 2);
			}

			if( OnFinish != null )
			{
				OnFinish( bDecide );
			}

			Destroy( transform.gameObject );

			Fabric.Crashlytics.Crashlytics.PopView();
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		void Update()
		{
			// ダイヤ所持数を再描画
			SetText( labelDiamondNumber, DiaParam.TotalDia.ToString() );
		}
	}
}
