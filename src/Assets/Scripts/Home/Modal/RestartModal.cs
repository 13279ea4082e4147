/*
 * Shows a confirmation dialog that lets the player restart the current chapter of a book, paying
 * keys when the chapter costs them, or restart the whole book. SetupRestartModal reads cached home
 * and meta data for a book and the chapter's read state. From these it decides whether the chapter
 * button is enabled, whether the plain or key-cost button is shown, and which number it carries.
 * _In fills the fixed texts and wires the buttons. A restart click runs a coroutine that sends the
 * request, resets the cached save data, fires the matching listener and closes through Out, whose
 * _Out fires the exit listener last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Network.Api;
using Network;
using GeneralImage;
using Common.Modal;



namespace Home.Modal
{

	/// <summary>
	/// Special func relative modal.<br />
	/// Restart confirmation modal.<br />
	/// </summary>
	public class RestartModal : ModalBase
	{
		[SerializeField, ObjectSet( "set" )]
		private UIPanel		mRootPanel			= null;

		[SerializeField, ObjectSet( "Modal/Button_RestartChapter" )]
		private UIButton	mRestartChapterBtn	= null;

		[SerializeField, ObjectSet( "Modal/Button_RestartChapter_Key" )]
		private UIButton	mRestartChapterKeyBtn	= null;

		[SerializeField, ObjectSet( "Modal/Button_RestartBook" )]
		private UIButton	mRestartBookBtn		= null;

		[SerializeField, ObjectSet( "Modal/Button_Cancel" )]
		private UIButton	mCancelBtn			= null;


		[SerializeField, ObjectSet( "Modal/Label_Title" )]
		private UILabel		mTitleLbl			= null;

		[SerializeField, ObjectSet( "Modal/Label_Text" )]
		private UILabel		mTextLbl			= null;

		[SerializeField, ObjectSet( "Modal/Button_RestartChapter_Key/Label_CostNumber" )]
		private UILabel		mKeyCostLbl			= null;

		[SerializeField, ObjectSet( "Base_Title" )]
		private UISprite	spriteTitle			= null;


		//  Button text.
		[SerializeField, ObjectSet( "Modal/Button_RestartChapter/base_on/Label_RestartChapter" )]
		private UILabel		mRestartChapterBtnOnLbl	= null;

		[SerializeField, ObjectSet( "Modal/Button_RestartChapter/base_off/Label_RestartChapter" )]
		private UILabel		mRestartChapterBtnOffLbl = null;		

		[SerializeField, ObjectSet( "Modal/Button_RestartChapter_Key/base_on/Label_RestartChapter_Key" )]
		private UILabel		mRestartChapterKeyBtnOnLbl	= null;

		[SerializeField, ObjectSet( "Modal/Button_RestartChapter_Key/base_off/Label_RestartChapter_Key" )]
		private UILabel		mRestartChapterKeyBtnOffLbl = null;		


		[SerializeField, ObjectSet( "Modal/Button_RestartBook/base_on/Label_RestartBook " )]
		private UILabel		mRestartBookBtnOnLbl	= null;

		[SerializeField, ObjectSet( "Modal/Button_RestartBook/base_off/Label_RestartBook " )]
		private UILabel		mRestartBookBtnOffLbl	= null;


		[SerializeField, ObjectSet( "Modal/Button_Cancel/base_on/Label_Cancel" )]
		private UILabel		mCancelBtnOnLbl		= null;

		[SerializeField, ObjectSet( "Modal/Button_Cancel/base_off/Label_Cancel" )]
		private UILabel		mCancelBtnOffLbl		= null;


		[SerializeField, ObjectSet( "Modal/Button_RestartBook/base_on" )]
		private	GameObject	mRestartBookBtnOn	= null;

		[SerializeField, ObjectSet( "Screen_cover_anime/Screen_cover" )]
		private UIButton	mFadeButton			= null;



		/// <summary>
		/// Every UITweener under this object, inactive ones included, gathered once in Awake and
		/// played on both opening and closing.
		/// </summary>
		private UITweener[]			mTweens			= null;
		/// <summary>
		/// Set in Awake and cleared in OnDestroy only by the same instance, so destroying an older
		/// modal never unsets a newer one.
		/// </summary>
		private static RestartModal	_instance		= null;

		/// <summary>
		/// Hold the book and its current chapter chosen by SetupRestartModal; both restart
		/// coroutines replace them with the reset save data.
		/// </summary>
		private InfoGetHomeData.Book	_bookData		= null;
		private InfoGetHomeData.Chapter	_chapterData	= null;

		/// <summary>
		/// The chapter and book listeners run after a restart finishes and before the modal closes;
		/// the exit listener runs at the end of every close.
		/// </summary>
		private Action		_onChapterRestartFinishedListener	= null;
		private Action		_onBookRestartFinishedListener	= null;
		private Action		_onExitFinishedListener	= null;

		/// <summary>
		/// Given the title label and its base sprite in Awake, and re-applied with Fix whenever the
		/// title text changes.
		/// </summary>
		private TitleFixer	fixer	= new TitleFixer();



		#region public properties

		public static RestartModal Instance
		{
			get{ return _instance; }
		}

		public InfoGetHomeData.Book BookData
		{
			get{ return _bookData; }
		}

		public InfoGetHomeData.Chapter ChapterData
		{
			get{ return _chapterData; }
		}

		#endregion


		#region protected properties

		protected override string ViewName
		{
			get { return "リスタート確認モーダル"; }
		}

		#endregion



		#region event handlers

		/// <summary>
		/// Registers the instance, clears book data left from earlier and keeps the root panel
		/// hidden until _In shows it.
		/// </summary>
		private void Awake()
		{
			_instance		= this;
			isStarted		= false;
			_bookData		= null;
			_chapterData	= null;

			// Passing true includes inactive children, so tweens on hidden parts are also played.
			mTweens	= GetComponentsInChildren<UITweener>( true );

			SetActive( mRootPanel, false );
			fixer.Init( mTitleLbl, spriteTitle );
		}


		private void Start()
		{
			isStarted		= true;
		}


		protected override void OnDestroy()
		{
			base.OnDestroy();

			_onChapterRestartFinishedListener	= null;
			_onBookRestartFinishedListener		= null;
			_onExitFinishedListener				= null;

			if( _instance == this )
			{
				_instance	= null;
			}
		}

		#endregion



		/// <summary>
		/// Setup the restart modal.
		/// </summary>
		/// <param name="book_id">Load book ID.</param>
		public void SetupRestartModal( int book_id )
		{
			// Get book data
			_bookData		= InGamePollingManager.HomeDataChache.GetBook( book_id );
			// With no cached book, or no current chapter, it returns before touching the buttons,
			// so they keep whatever state they already had.
			if( _bookData == null )
			{
				return;
			}

			// Get current chapter
			_chapterData	= _bookData.GetCurrentChapter();
			if( _chapterData == null )
			{
				return;
			}

			bool	is_last_chapter = false;
			if( _chapterData != null )
			{
				// 読書済みか
				// book_metaから対象のchapterを取得する
				InfoGetMetaData.Chapter	chapterMeta	= InGamePollingManager.BookMetaChache.GetChapter( _chapterData.id );

				// For a chapter already read: if the book is marked coming soon and has fewer
				// chapters than the meta maximum, no newer chapter exists yet, so the button is
				// locked and the shown number is shifted by one below. Otherwise it stays
				// unlocked. Example: 3 chapters of a maximum of 10 while coming soon gives a
				// locked button.
				if( _chapterData.IsAlreadyRead() )
				{
					//終わりの章かどうかを調べる
					//終わりの章で、まだ次が作られていない場合は再スタートは無し
					InfoGetMetaData.Book	bookMeta = InGamePollingManager.BookMetaChache.GetBook( _bookData.id );
					if(
						_bookData.IsComingSoon() &&
						( _bookData.chapter.Length < bookMeta.max_chapter )
					)
					{
						// Whether a chapter is a key chapter only decides which of the two buttons
						// is locked or unlocked; which button is visible is decided later from the
						// key cost.
						if( chapterMeta.IsKey() )
						{
							SetKeyLockButton();
						}
						else
						{
							SetLockButton();
						}

						is_last_chapter	= true;
					}
					else
					{
						if( chapterMeta.IsKey() )
						{
							SetKeyUnlockButton();
						}
						else
						{
							SetUnlockButton();
						}
					}
				}
				// 読書中の場合は使用可能
				else if( _chapterData.IsReading() )
				{
					if( chapterMeta.IsKey() )
					{
						SetKeyUnlockButton();
					}
					else
					{
						SetUnlockButton();
					}
				}
				// それ以降のchapterの場合は使用不可
				else
				{
					if( chapterMeta.IsKey() )
					{
						SetKeyLockButton();
					}
					else
					{
						SetLockButton();
					}
				}

				// 再スタート対象の章データからカギの本数をチェック
				int	key_cost	= chapterMeta.GetKeyCostCount();
				// A positive key cost shows the key button with its cost, labelled with the
				// chapter order.
				if( key_cost > 0 )
				{
					SetKeyButtonActive( true );
					SetKeyCost( key_cost );

					//ボタンテキスト
					SetKeyChapterBtnText( _chapterData.order );
				}
				else
				{
					// Without a key cost only the plain button is shown. Its number is the chapter
					// order, or the order plus one for a locked last chapter, so order 4 shows
					// either 4 or 5.
					SetKeyButtonActive( false );

					// 章の順番を取得
					int		restart_chap_no	= is_last_chapter ?
											( _chapterData.order + 1 ) :
											( _chapterData.order );

					//ボタンテキスト
					SetChapterBtnText( restart_chap_no );
				}
			}
		}


		/// <summary>章リスタート完了時のコールバックを設定</summary>
		public void SetChapterRestartFinishedListener( Action cb )
		{
			_onChapterRestartFinishedListener	= cb;
		}
		/// <summary>全章リスタート完了時のコールバックを設定</summary>
		public void SetBookRestartFinishedListener( Action cb )
		{
			_onBookRestartFinishedListener		= cb;
		}

		/// <summary>
		/// Like the two setters above, this stores one listener and replaces any earlier one; _Out
		/// calls it after the closing tweens end.
		/// </summary>
		public void SetExitFinishedListener( Action cb )
		{
			_onExitFinishedListener	= cb;
		}



		#region ModalBase impliments

		/// <summary>Starts to appear motion of modal.</summary>
		protected override IEnumerator _In()
		{
			// Widgets stay untouched until the base class reports ready; only then is the panel
			// revealed.
			yield return new WaitWhile( () => { return !IsReady(); } );

			SetActive( mRootPanel, true );

			// Fix runs right after the title text is replaced.
			mTitleLbl.text	= SceneHome.GetLocalize( "MODAL_TITLE_0302" );
			fixer.Fix();

			//リスタートだけは統一
			string	localized_word	= SceneHome.GetLocalize( "BUT_RESTART_BOOK" );
			mRestartBookBtnOnLbl.text	= localized_word;
			mRestartBookBtnOffLbl.text	= localized_word;

			localized_word	= SceneHome.GetLocalize( "CANCEL" );
			mCancelBtnOnLbl.text		= localized_word;
			mCancelBtnOffLbl.text		= localized_word;

			//ボタンイベントセット
			SetButtonListener( mRestartChapterBtn,		OnClick_RestartChapterButton	);
			SetButtonListener( mRestartChapterKeyBtn,	OnClick_RestartChapterKeyButton	);
			SetButtonListener( mRestartBookBtn,			OnClick_RestartBookButton		);
			SetButtonListener( mFadeButton,				OnClickFadeButton				);
			SetButtonListener( mCancelBtn,				OnClick_CancelButton			);

			SetButtonSE( mFadeButton, 0 );


			Sound.Manager.PlayModalSE();

			if( mTweens!= null )
			{
				yield return PlayTweensAndWait( mTweens, 1 );
			}
		}


		/// <summary>Starts to disappear motion of modal.</summary>
		protected override IEnumerator _Out()
		{
			Sound.Manager.PlayModalSE();

			// Closing replays the tweens with argument 2 rather than 1 and waits for them, so the
			// exit listener runs only after the motion ends.
			if( mTweens!= null )
			{
				yield return PlayTweensAndWait( mTweens, 2 );
			}


			//コールバック
			if( _onExitFinishedListener != null )
			{
				_onExitFinishedListener();
			}
		}

		#endregion


		#region sub routines

		//-- Interfaces --

		/// <summary>Setup the KYE button.</summary>
		/// <param name="active">If set to <c>true</c> active.</param>
		private void SetKeyButtonActive( bool active )
		{
			// Exactly one of the two chapter buttons is visible at a time.
			if( active )
			{
				SetActive( mRestartChapterKeyBtn, true	);
				SetActive( mRestartChapterBtn,	false	);
			}
			else
			{
				SetActive( mRestartChapterBtn,	true	);
				SetActive( mRestartChapterKeyBtn, false	);
			}
		}


		/// <summary>章ボタンのテキストを設定</summary>
		private void SetChapterBtnText( int chap_no )
		{
			// Returns unchanged if either label is missing; otherwise both the on and off labels
			// get the localized text formatted with the chapter number.
			if( mRestartChapterBtnOnLbl == null )
			{
				return;
			}
			if( mRestartChapterBtnOffLbl == null)
			{
				return;
			}

			string	restart_chap_str	= SceneHome.GetLocalize( "BUT_RESTART_CHAPTER" );
			mRestartChapterBtnOnLbl.text	= string.Format( restart_chap_str, chap_no );
			mRestartChapterBtnOffLbl.text	= string.Format( restart_chap_str, chap_no );
		}


		/// <summary>章ボタンのテキストを設定</summary>
		private void SetKeyChapterBtnText( int chap_no )
		{
			// Same as SetChapterBtnText, but for the labels of the key button.
			if( mRestartChapterKeyBtnOnLbl == null )
			{
				return;
			}
			if( mRestartChapterKeyBtnOffLbl == null)
			{
				return;
			}

			string	restart_chap_str	= SceneHome.GetLocalize( "BUT_RESTART_CHAPTER" );
			mRestartChapterKeyBtnOnLbl.text		= string.Format( restart_chap_str, chap_no );
			mRestartChapterKeyBtnOffLbl.text	= string.Format( restart_chap_str, chap_no );
		}


		/// <summary>カギの必要本数を設定</summary>
		private void SetKeyCost( long key_cost )
		{
			if( mKeyCostLbl == null )
			{
				return;
			}

			// Clamped to the range 0 to 999, so a cost of 1200 shows 999 and a negative cost shows
			// 0.
			mKeyCostLbl.text	= Mathf.Clamp( key_cost, 0, 999 ).ToString();
		}


		//ロックボタンを表示
		private void SetLockButton()
		{
			// All four lock and unlock helpers write the same two-line message; they differ only
			// in which button they disable or enable and whether its off label turns gray or
			// black.
			System.Text.StringBuilder	buffer	= new System.Text.StringBuilder();
			buffer.AppendLine( SceneHome.GetLocalize( "MODAL_MSG_0302"		) );
			buffer.AppendLine( SceneHome.GetLocalize( "MODAL_MSG_0302_3"	) );
			mTextLbl.text						= buffer.ToString();

			mRestartChapterBtnOffLbl.color		= Color.gray;
			mRestartChapterBtn.isEnabled		= false;
		}


		//再スタートアウンロックボタンを表示
		private void SetUnlockButton()
		{
			System.Text.StringBuilder	buffer	= new System.Text.StringBuilder();
			buffer.AppendLine( SceneHome.GetLocalize( "MODAL_MSG_0302"		) );
			buffer.AppendLine( SceneHome.GetLocalize( "MODAL_MSG_0302_3"	) );
			mTextLbl.text						= buffer.ToString();

			mRestartChapterBtnOffLbl.color		= Color.black;
			mRestartChapterBtn.isEnabled		= true;
		}


		//ロックボタンを表示
		private void SetKeyLockButton()
		{
			System.Text.StringBuilder	buffer	= new System.Text.StringBuilder();
			buffer.AppendLine( SceneHome.GetLocalize( "MODAL_MSG_0302"		) );
			buffer.AppendLine( SceneHome.GetLocalize( "MODAL_MSG_0302_3"	) );
			mTextLbl.text						= buffer.ToString();

			mRestartChapterKeyBtnOffLbl.color	= Color.gray;
			mRestartChapterKeyBtn.isEnabled		= false;
		}


		//再スタートアウンロックボタンを表示
		private void SetKeyUnlockButton()
		{
			System.Text.StringBuilder	buffer	= new System.Text.StringBuilder();

			buffer.AppendLine( SceneHome.GetLocalize( "MODAL_MSG_0302"		) );
			buffer.AppendLine( SceneHome.GetLocalize( "MODAL_MSG_0302_3"	) );
			mTextLbl.text						= buffer.ToString();

			mRestartChapterKeyBtnOffLbl.color	= Color.black;
			mRestartChapterKeyBtn.isEnabled		= true;
		}


		/// <summary>必要なカギが足りているかどうか</summary>
		private bool IsEnoughKeys()
		{
			// Without a current chapter there is nothing to pay for, so the check reports not
			// enough.
			if( _chapterData == null )
			{
				return false;
			}

			// book_metaから対象のchapterを取得する
			InfoGetMetaData.Chapter	chapterMeta	= InGamePollingManager.BookMetaChache.GetChapter( _chapterData.id );

			int	key_cost	= chapterMeta.GetKeyCostCount();
			// Equal counts are enough: a cost of 3 with 3 keys held passes, a cost of 4 with 3
			// held does not.
			if( key_cost > KeyParam.TotalKey )
			{
				return false;
			}

			return true;
		}


		/// <summary>コルーチン（章リスタート）</summary>
		private IEnumerator CoRestartChaper()
		{
			// 章のリスタートをリクエスト
			int	chapter_id	= _chapterData.id;
			// The restart request is sent without waiting for it; the coroutine continues at once.
			Home.Book.Manager.Instance.RequestRestartChapter( chapter_id );

			// 対象の章のメタデータを取得する
			InfoGetMetaData.Chapter chap_meta	= InGamePollingManager.BookMetaChache.GetChapter( _chapterData.id );

			// 鍵つきかどうかを確認
			if( chap_meta.IsKey() )
			{
				// For a key chapter the loading indicator covers the open request, and the cached
				// chapter is marked paid once that request returns.
				Common.Loading.Manager.On( false );

				// 開放をリクエスト
				yield return Home.Book.Manager.Instance.RequestOpenChapter( _chapterData.id );
				_chapterData.paid_flag	= 1;

				Common.Loading.Manager.Off();
			}

			// ADVシーンのデータを削除
			SceneAdv.ClearChapterData( _chapterData.id );

			// セーブデータを更新
			_bookData		= InGamePollingManager.HomeDataChache.GetBook( _bookData.id ).ResetChapter( _chapterData.id );
			// _bookData has just been replaced by the book returned from ResetChapter; the current
			// chapter is re-read from it, so later calls see the reset state.
			_chapterData	= _bookData.GetCurrentChapter();

			// シーン側のコールバック
			if( _onChapterRestartFinishedListener != null )
			{
				_onChapterRestartFinishedListener();
			}

			// The scene listener above runs before Out, so the exit listener called from _Out
			// fires after it.
			yield return Out();
		}


		/// <summary>コルーチン（全章リスタート）</summary>
		private IEnumerator CoRestartBook()
		{
			//確認モーダルを開く
			bool	confirm_ok	= false;
			// The confirmation modal gets two callbacks. One clears the flag and reverses the
			// pressed animation that OnClick_RestartBookButton started on the book button; the
			// other sets the flag and plays that animation.
			Common.Modal.Object	confirm_modal	= ModalManager.OpenRestartCheckModal (
										delegate(){
											confirm_ok	= false;

											PushedBtnReverseAnimation( mRestartBookBtnOn );
										},
										delegate(){
											confirm_ok	= true;

											PushedBtnAnimation( mRestartBookBtnOn );
										}
									);
			// Blocks until the confirmation modal closes; confirm_ok then holds the choice that
			// was made.
			yield return new WaitWhile( () => { return confirm_modal.IsOpen; } );

			//判定
			if( !confirm_ok )
			{
				// On refusal nothing is sent and this modal stays open.
				yield break;
			}

			// 全章のリセットをリクエスト
			Home.Book.Manager.Instance.RequestRestartBook( _bookData.id );

			// ADVシーンのデータを削除
			SceneAdv.ClearBookData( _bookData.id );
			
			//通知モーダルを開く
			Common.Modal.Object	notify_modal	= ModalManager.OpenRestartNotifyModal(
											delegate(){
												// The notice's callback reverses the alpha tween on
												// the book button's on-state object.
												TweenAlpha	ta	= mRestartBookBtnOn.GetComponent<TweenAlpha>();
												ta.PlayReverse();
											}
										);
			// Local data is updated only after the notice has closed.
			yield return new WaitWhile( () => { return notify_modal.IsOpen; } );

			// セーブデータを更新
			_bookData		= InGamePollingManager.HomeDataChache.GetBook( _bookData.id ).ResetAllChapter();
			// All chapters are reset in the cache, then each key chapter that has meta data is
			// marked unpaid again; chapters without meta are skipped.
			_chapterData	= _bookData.GetCurrentChapter();
			foreach( InfoGetHomeData.Chapter chap_data in _bookData.chapter )
			{
				// カギつきの章は未購入に戻す
				InfoGetMetaData.Chapter	chap_meta	= InGamePollingManager.BookMetaChache.GetChapter( chap_data.id );
				if( chap_meta == null )
				{
					continue;
				}

				if( chap_meta.IsKey() )
				{
					chap_data.paid_flag		= 0;
				}
			}

			// リスタート後の処理
			if( _onBookRestartFinishedListener != null )
			{
				_onBookRestartFinishedListener();
			}

			yield return Out();
		}


		/// <summary>Opens shop modal.</summary>
		private	IEnumerator	CoOpenShopModal( ShopType type, long short_cnt )
		{
			// Sets up the shortage modal for the given shop type and missing count, waits until it
			// is ready, then opens it.
			Shop.ShopItemShortage	modal	= ModalManager.GetItemShortageModal();
			modal.Settings = new Shop.ShopItemShortage.Option
			{
				isAdv		= false,
				shopType	= type,
				needCount	= short_cnt
			};

			// 用意が出来たら開く
			yield return new WaitWhile( () => { return !modal.IsReady(); } );
			yield return modal.In();
		}

		#endregion


		#region click event handlers

		/// <summary>OnClick restart-chapter button.</summary>
		private void OnClick_RestartChapterButton()
		{
			// A plain chapter restart starts without any key check.
			StartCoroutine( CoRestartChaper() );
		}

		private void OnClick_RestartChapterKeyButton()
		{
			// A key chapter restart runs only if enough keys are held; otherwise the shop opens
			// with the shortfall, so a cost of 5 with 2 held asks for 3.
			if( IsEnoughKeys() )
			{
				StartCoroutine( CoRestartChaper() );
			}
			else
			{
				// book_metaから対象のchapterを取得する
				InfoGetMetaData.Chapter	chapterMeta	= InGamePollingManager.BookMetaChache.GetChapter( _chapterData.id );

				if( chapterMeta != null )
				{
					long	key_cost	= chapterMeta.GetKeyCostCount();
					long	short_cnt	= key_cost - KeyParam.TotalKey;

					StartCoroutine( CoOpenShopModal( Network.ShopType.Key, short_cnt ) );
				}
			}
		}


		/// <summary>OnClick restart-book button.</summary>
		private void OnClick_RestartBookButton()
		{
			// The pressed animation starts here and is then reversed or kept by the confirmation
			// callbacks in CoRestartBook.
			StartCoroutine( CoRestartBook() );

			PushedBtnAnimation(mRestartBookBtnOn);				
		}


		/// <summary>OnClick cancel button.</summary>
		private void OnClick_CancelButton()
		{
			// Cancel and the fade cover only close the modal, so neither restart listener fires,
			// only the exit listener.
			StartCoroutine( Out() );
		}


		/// <summary>
		/// Raises the click fade button event.
		/// </summary>
		private void OnClickFadeButton()
		{
			StartCoroutine( Out() );
		}

		#endregion
	}
}
