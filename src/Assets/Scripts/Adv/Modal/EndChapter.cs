/*
 * Modal shown at the end of a chapter, offering to replay it or go on. Awake sets default texts
 * and fits the title. Init reads the chapter's key cost and whether it is the book's last chapter
 * from the cached book metadata, then picks the free or key-cost replay button and wires the
 * buttons to OnClickRestart and OnClickContinue. When a replay costs more keys than the player
 * holds, a shortage modal opens instead of the callback. Out clears the listeners, plays the
 * closing tweens and destroys the modal.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Adv.Modal
{
	/// <summary>
	/// 章最後に表示されるモーダル
	/// </summary>
	public class EndChapter : UIBase
	{
		/// <summary>
		/// アイテム不足モーダルのプレハブ.
		/// </summary>
		[SerializeField]
		GameObject modalItemShortagePrefab = null;
		/// <summary>
		/// タイトル.
		/// </summary>
		/// <value>タイトル</value>
		[SerializeField]
		[ObjectSet("Label_Title")]
		private UILabel labelTitle = null;

		/// <summary>
		/// テキスト.
		/// </summary>
		/// <value>テキスト</value>
		[SerializeField]
		[ObjectSet("Label_Text")]
		private UILabel labelText = null;

		/// <summary>
		/// かかるキーの数.
		/// </summary>
		/// <value>The label cost.</value>
		[SerializeField]
		[ObjectSet("Label_CostNumber")]
		private UILabel labelCost = null;

		/// <summary>
		/// Title base sprite that TitleFixer adjusts to fit the title label.
		/// </summary>
		[SerializeField]
		[ObjectSet("Base_Title")]
		private UISprite spriteTitle = null;

		/// <summary>
		/// もう１回この章を遊ぶボタン.
		/// </summary>
		/// <value>もう１回この章を遊ぶボタン</value>
		[SerializeField]
		[ObjectSet("Button_RestartChapter")]
		private Common.Modal.Button buttonRestartChapter = null;

		/// <summary>
		/// もう１回この章を遊ぶボタン.
		/// </summary>
		/// <value>もう１回この章を遊ぶボタン</value>
		[SerializeField]
		[ObjectSet("Button_RestartChapter_Key")]
		private Common.Modal.Button buttonRestartChapterKey = null;

		/// <summary>
		/// 次の章へ進むボタン
		/// </summary>
		/// <value>次の章へ進むボタン</value>
		[SerializeField]
		[ObjectSet("Button_Continue")]
		private Common.Modal.Button buttonContinue = null;

		/// <summary>
		/// モーダル本体
		/// </summary>
		[SerializeField]
		[ObjectSet("Modal")]
		private GameObject goModal = null;

		/// <summary>
		/// 閉じるときに再生するTween
		/// </summary>
		UITweener[] tweens;

		/// <summary>
		/// タイトル表示の調整
		/// </summary>
		Common.Modal.TitleFixer fixer = new Common.Modal.TitleFixer();

		/// <summary>
		/// 初期化
		/// </summary>
		void Awake()
		{
			Fabric.Crashlytics.Crashlytics.PushView( "章終わりモーダル", true );

			// The fixer gets the title label and sprite first; Fix runs after the title and button
			// texts are set so it works on them.
			fixer.Init( labelTitle, spriteTitle);
			// とりあえず初期状態に全て作る
			SetText( labelTitle, SceneAdv.GetLocalize( "MODAL_TITLE_0502" ) );
			SetText( labelText, string.Empty );

			// もう１回遊ぶボタンの文言を設定
			buttonRestartChapter.SetText(SceneAdv.GetLocalize("BUT_RESTART_0502"));
			buttonRestartChapterKey.SetText(SceneAdv.GetLocalize("BUT_RESTART_0502"));

			fixer.Fix();
			// 次に空文字を入力
			buttonContinue.SetText( string.Empty );

			// Only tweens under the modal body are gathered for the closing animation.
			tweens = GetComponents<UITweener>(goModal, true);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="main">メインロジック</param>
		/// <param name="bookId">書籍ID</param>
		/// <param name="chapterId">章ID</param>
		public void Init( Main main, int bookId, int chapterId )
		{
			int cost = 0;
			bool isLast = false;
			// Without cached metadata the cost stays 0 and the chapter counts as not last, so the
			// free replay button and next-chapter texts are used.
			if( Network.InGamePollingManager.BookMetaChache != null )
			{
				var chapter = Network.InGamePollingManager.BookMetaChache.GetChapter( chapterId );
				if (chapter != null)
				{
					cost = chapter.GetKeyCostCount();
				}

				isLast = Network.InGamePollingManager.BookMetaChache.IsLastChapter( bookId, chapterId );
			}

			// コストの表示
			if( cost > 0 )
			{
				// A positive cost is shown and the key-cost replay button replaces the free one.
				SetText( labelCost, cost.ToString() );
				SetActive( buttonRestartChapter, false );
				SetActive( buttonRestartChapterKey, true );

			}
			else
			{
				SetActive( buttonRestartChapter, true );
				SetActive( buttonRestartChapterKey, false );
			}

			// つづきボタン
			buttonContinue.SetText( SceneAdv.GetLocalize( isLast ? "BUT_FINISH_0502" : "BUT_NEXT_CHAPTER_0502" ) );
			// 最終章の場合は文言を切り替える
			SetText( labelText, SceneAdv.GetLocalize( isLast ? "MODAL_TEXT_0502_2" : "MODAL_TEXT_0502" ) );
			SetText( labelTitle, SceneAdv.GetLocalize( isLast ? "MODAL_TITLE_0502_2" : "MODAL_TITLE_0502" ) );

			// Only the visible replay button gets a listener.
			Common.Modal.Button restart = cost > 0 ? buttonRestartChapterKey : buttonRestartChapter;
			if( restart != null )
			{
				restart.SetButtonListener( () =>
				{
					// The key count is read when the button is pressed, not when Init ran, so keys
					// gained in the meantime count.
					if( cost > 0 )
					{
						// キー不足時
						if( KeyParam.TotalKey < cost )
						{
							// The shortage modal is created under this modal's transform.
							Shop.ShopItemShortage item = Instantiate<Shop.ShopItemShortage>( modalItemShortagePrefab, transform );
							item.OnFinish = () =>
							{
								// Resets the pressed state of the replay button once the shortage
								// modal finishes.
								buttonRestartChapterKey.SetToggle( false );
							};
							item.OnClickKeyPlus = () =>
							{
								main.OpenShop( Shop.ShopMain.eTabType.PATH, null );
							};
							item.OnClickDiamondPlus = () =>
							{
								main.OpenShop( Shop.ShopMain.eTabType.DIA, null );
							};
							// Shortfall worked out in long; for example, a cost of 5 with 2 keys
							// asks for 3 more.
							long lack = (long)cost - KeyParam.TotalKey;
							item.Settings = new Shop.ShopItemShortage.Option()
							{
								isAdv = true,
								shopType = Network.ShopType.Key,
								needCount = lack,
							};
							StartCoroutine( item.In() );
							// Returning here means OnClickRestart is not called while keys are
							// short.
							return;
						}
					}
					if( OnClickRestart != null )
					{
						OnClickRestart();
					}
				}, false );
			}

			if( buttonContinue != null )
			{
				buttonContinue.SetButtonListener( () =>
				{
					if( OnClickContinue != null )
					{
						OnClickContinue();
					}
				}, true );
			}
		}

		public System.Action OnClickRestart;
		public System.Action OnClickContinue;

		/// <summary>
		/// モーダル終了アニメーション
		/// </summary>
		/// <returns></returns>
		public IEnumerator Out()
		{
			if( buttonRestartChapterKey != null )
			{
				// Listeners are removed before the tweens so no button acts during closing.
				buttonRestartChapterKey.SetButtonListener( null, false );
			}

			if( buttonRestartChapter != null )
			{
				buttonRestartChapter.SetButtonListener( null, false );
			}

			if( buttonContinue != null )
			{
				buttonContinue.SetButtonListener( null, false );
			}

			if (tweens != null)
			{
				yield return PlayTweensAndWait(tweens, 2);
			}

			Destroy( transform.gameObject );

			// Pops the crash-report view pushed in Awake.
			Fabric.Crashlytics.Crashlytics.PopView();
		}
	}
}
