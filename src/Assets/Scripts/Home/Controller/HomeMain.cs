/*
 * Runs the home screen: it switches between the home book view and the bookshelf view, turns on
 * one of two banner layouts, and passes header and footer button presses on as static events for
 * the shop, settings and help screens. Initialize picks the starting view from
 * SceneHome.Option.Mode. Both open paths close the overlay screens, reset the scroll views and
 * clear cached views when polling has flagged new data, then set the header title and store the
 * new mode. Update refreshes the key recovery display every frame once Start has run. IsReady and
 * IsReadyBookshelf report whether each view's parts have finished loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Network;
using Network.Api;
using Home.Modal;
using Home.SaveData.Home;

namespace Home.Controller
{

	public class HomeMain : BehaviourBase
	{
		/// <summary>
		/// The banner fields come in pairs, a standard one and a pattern B one for each view.
		/// SystemConfigs.IsChangedAdDesign decides which of each pair is active, checked for
		/// readiness, cleared and initialized.
		/// </summary>
		[SerializeField, ObjectSet("set/panel/Header")]
		private HomeHeaderController mHeaderCtrl;
		[SerializeField, ObjectSet("set/panel/Footer")]
		private HomeFooterController mFooterCtrl;
		[SerializeField, ObjectSet("set/ScrollView_Home")]
		private BookViewController mBookViewCtrl;
		[SerializeField, ObjectSet("set/ScrollView_MyBookshelf")]
		private MyBookshelfViewController mMyBookshelfCtrl;
		[SerializeField, ObjectSet("set/ScrollView_Home/Table_Listitem_Genre/00_Banner")]
		private BannerViewController mHomeBannerViewCtrl;
		[SerializeField, ObjectSet("set/ScrollView_MyBookshelf/Table/00_Banner")]
		private BannerViewController mMyBookshelfBannerViewCtrl;
		[SerializeField, ObjectSet("set/ScrollView_Home/Table_Listitem_Genre/00_Banner_Pattern_B")]
		private BannerViewController mHomeBannerViewCtrlTypeB;
		[SerializeField, ObjectSet("set/ScrollView_MyBookshelf/Table/00_Banner_Pattern_B")]
		private BannerViewController mMyBookshelfBannerViewCtrlTypeB;

		/// <summary>
		/// Stays false until Start runs, so Update does nothing before then.
		/// </summary>
		private bool _started = false;
		
		public bool Started
		{
			get { return _started; }
		}

		/// <summary>
		/// These static events are raised only through null-checked wrappers, so when nothing has
		/// subscribed, opening or closing a screen does nothing.
		/// </summary>
		public static event Action ResetBannerView;
		public static event Action ResetBookView;
		public static event Action<Shop.ShopMain.eTabType> OpenShopView;
		public static event Action CloseShopView;
		public static event Action OpenSettingView;
		public static event Action CloseSettingView;
		public static event Action OpenHelpView;
		public static event Action CloseHelpView;


		private void Awake()
		{
		
		}


		private void Start()
		{
			_started = true;
		}

		private void Update()
		{
			if( !_started ) return;

			// Read every frame, so the header countdown follows KeyRecoveryManager with no
			// separate timer.
			double time = KeyRecoveryManager.RecoveryTime;
			ShowKeyRecoveryTime( time );
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		private void OnEnable()
		{
			// Each subscription here has a matching removal in OnDisable, so a disabled or
			// destroyed instance gets no static callbacks and re-enabling adds no duplicate
			// handlers.
			HomeHeaderController.QuestBtn_Callback += this.OpenQuest;
			HomeHeaderController.KeyBtn_Callback += OpenPathShop;
			HomeHeaderController.DiaBtn_Callback += OpenDiaShop;
			HomeFooterController.HomeButton_Event += OpenHome;
			HomeFooterController.BookshelfButton_Event += OpenBookshelf;
			HomeFooterController.HelpButton_Event += OpenHelp;
			HomeFooterController.SettingButton_Event += OpenSetting;
		}

		private void OnDisable()
		{
			HomeHeaderController.QuestBtn_Callback -= this.OpenQuest;
			HomeHeaderController.KeyBtn_Callback -= OpenPathShop;
			HomeHeaderController.DiaBtn_Callback -= OpenDiaShop;
			HomeFooterController.HomeButton_Event -= OpenHome;
			HomeFooterController.BookshelfButton_Event -= OpenBookshelf;
			HomeFooterController.HelpButton_Event -= OpenHelp;
			HomeFooterController.SettingButton_Event -= OpenSetting;
		}

		public void Initialize()
		{
			// Only one banner of each pair is left active, so the hidden design never shows or
			// loads.
			if (SystemConfigs.IsChangedAdDesign)
			{
				// 通常の広告表示部の非アクティブ
				SetActive(mHomeBannerViewCtrl, false);
				SetActive(mMyBookshelfBannerViewCtrl, false);
				// 見た目違う方の広告表示部のアクティブ
				SetActive(mHomeBannerViewCtrlTypeB, true);
				SetActive(mMyBookshelfBannerViewCtrlTypeB, true);
			}
			else
			{
				// 見た目違う方の広告表示部の非アクティブ
				SetActive(mHomeBannerViewCtrlTypeB, false);
				SetActive(mMyBookshelfBannerViewCtrlTypeB, false);
				// 通常の広告表示部のアクティブ
				SetActive(mHomeBannerViewCtrl, true);
				SetActive(mMyBookshelfBannerViewCtrl, true);
			}
			
			if( mFooterCtrl != null ) mFooterCtrl.Initialize();
			if( mHeaderCtrl != null ) mHeaderCtrl.Initialize();


			// A mode other than these two leaves both views as they were.
			switch( SceneHome.Option.Mode )
			{
				case SceneHome.SceneOption.eMode.HOME:
					OpenHome(false);
					break;
				case SceneHome.SceneOption.eMode.MY_BOOKSHLEF:
					OpenBookshelf();
					break;
			}
		}

		public bool IsReady()
		{
			// A missing (null) part counts as ready. Only the banner variant that matches the
			// current ad design is checked.
			if( mFooterCtrl != null && !mFooterCtrl.IsReady() ) return false;
			if( mHeaderCtrl != null && !mHeaderCtrl.IsReady() ) return false;
			if( mBookViewCtrl != null && !mBookViewCtrl.IsReady() ) return false;
			
			if ( SystemConfigs.IsChangedAdDesign )
			{
				if ( mHomeBannerViewCtrlTypeB != null && !mHomeBannerViewCtrlTypeB.IsReady() ) return false;
			}
			else
			{
				if ( mHomeBannerViewCtrl != null && !mHomeBannerViewCtrl.IsReady() ) return false;
			}
			
			return true;
		}

		public bool IsReadyBookshelf()
		{
			if( mFooterCtrl != null && !mFooterCtrl.IsReady() ) return false;
			if( mHeaderCtrl != null && !mHeaderCtrl.IsReady() ) return false;
			if( mMyBookshelfCtrl != null && !mMyBookshelfCtrl.IsReady() ) return false;
			
			if ( SystemConfigs.IsChangedAdDesign )
			{
				if ( mMyBookshelfBannerViewCtrlTypeB != null && !mMyBookshelfBannerViewCtrlTypeB.IsReady() ) return false;
			}
			else
			{
				if ( mMyBookshelfBannerViewCtrl != null && !mMyBookshelfBannerViewCtrl.IsReady() ) return false;
			}
			
			return true;
		}

		private void ShowKeyRecoveryTime( double time )
		{
			bool active = true;

			// Either condition hides the recovery display. For example, if KeyRecoveryMax is 5 and
			// TotalKey is 5, it is hidden even while time is above 0. The time text is still set
			// in every case.
			if( time <= 0 ) active = false;
			if( KeyParam.TotalKey >= SystemConfigs.KeyRecoveryMax ) active = false;

			HomeHeaderController.SetRecoveryActive( active );
			HomeHeaderController.SetRecoveryTimeTxt( time );
		}

		private void ResetBannerScrollView()
		{
			if( ResetBannerView != null ) ResetBannerView();
		}

		private void ResetBookScrollView()
		{
			if( ResetBookView != null ) ResetBookView();
		}

		/// <summary>
		/// キャッシュ更新時に各viewのデータをクリア
		/// </summary>
		private void UpdateViewsFromChachedData()
		{
			// Both polling flags are reset after the views are cleared, so each cache update
			// clears the views only once, on the next open of either view.
			if (Network.InGamePollingManager.IsHomeChacheUpdated || Network.InGamePollingManager.IsBookMetaChachedUpdated)
			{
				if (SystemConfigs.IsChangedAdDesign)
				{
					if (mHomeBannerViewCtrlTypeB != null)
					{
						mHomeBannerViewCtrlTypeB.ClearAllBanners();
					}
					if (mMyBookshelfBannerViewCtrlTypeB != null)
					{
						mMyBookshelfBannerViewCtrlTypeB.ClearAllBanners();
					}
				}
				else
				{
					if (mHomeBannerViewCtrl != null)
					{
						mHomeBannerViewCtrl.ClearAllBanners();
					}
					if (mMyBookshelfBannerViewCtrl != null)
					{
						mMyBookshelfBannerViewCtrl.ClearAllBanners();
					}
				}
			
				if (mBookViewCtrl != null)
				{
					mBookViewCtrl.ClearView();
				}
			
				if (mMyBookshelfCtrl != null)
				{
					mMyBookshelfCtrl.ClearView();
				}

				InGamePollingManager.IsHomeChacheUpdated = false;
				InGamePollingManager.IsBookMetaChachedUpdated = false;
			}
		}

		public void OpenHome( bool is_quest_enter )
		{
			// Only the home book view stays active, and SetActive is called only when the state
			// actually changes.
			if( !mBookViewCtrl.gameObject.activeSelf ) SetActive( mBookViewCtrl, true );
			if( mMyBookshelfCtrl.gameObject.activeSelf ) SetActive( mMyBookshelfCtrl, false );

			CloseShop();
			CloseSetting();
			CloseHelp();
			// The banner and book scroll views are reset before cached data is cleared and before
			// the lazy Initialize calls below.
			ResetBannerScrollView();
			ResetBookScrollView();

			UpdateViewsFromChachedData();

			if (SystemConfigs.IsChangedAdDesign)
			{
				if( !mHomeBannerViewCtrlTypeB.Initialized ) mHomeBannerViewCtrlTypeB.Initialize();
			}
			else
			{
				if( !mHomeBannerViewCtrl.Initialized ) mHomeBannerViewCtrl.Initialize();
			}
			if( !mBookViewCtrl.IsInitialized ) mBookViewCtrl.Initialize();

			// Runs as a coroutine, so the quest modal can appear after the home view has already
			// been set up.
			if( is_quest_enter ) StartCoroutine( this.EnterQuestModal() );

			HomeHeaderController.SetTitle( HomeHeaderController.eTitle.HOME );
			SceneHome.Option.Mode = SceneHome.SceneOption.eMode.HOME;
		}


		private IEnumerator EnterQuestModal()
		{
			bool enabled = true;

			// クエストモーダル前回表示時刻取得
			DateTime now = GameTimer.Now;
			DateTime open_time;
			// The last open time is stored as text. If it is missing or cannot be parsed, the
			// repop delay is skipped and the modal may show.
			if ( DateTime.TryParse(Home.SaveData.Home.Manager.GetOpenQuestModalLastTime(), out open_time) )
			{
				// For example, with a QuestRepopTime of 3600 and a last open at 10:00, the modal
				// is suppressed until 11:00 by GameTimer.Now.
				open_time = open_time.AddSeconds( SystemConfigs.QuestRepopTime );
				if( now < open_time )
				{
					enabled = false;
				}
			}

			List<InfoGetHomeData.Quest> quests = InGamePollingManager.HomeDataChache.GetUnAchievedQusetList();
			// With no unachieved quests the modal is skipped, so the last open time is not updated
			// either.
			if ( quests == null || quests.Count <= 0 )
			{
				enabled = false;
			}

			if( enabled )
			{
				QuestModal modal = ModalManager.GetQuestModal();
				modal.QuestData = quests;
				yield return modal.In();

				// Saved only after modal.In() has finished, which starts the repop delay from the
				// time this display ended.
				Home.SaveData.Home.Manager.SetOpenQuestModalLastTime( GameTimer.Now.ToString() );
				Home.SaveData.Home.Manager.Save();
			}
		}

		public void OpenBookshelf()
		{
			if( !mMyBookshelfCtrl.gameObject.activeSelf ) SetActive( mMyBookshelfCtrl, true );
			if( mBookViewCtrl.gameObject.activeSelf ) SetActive( mBookViewCtrl, false );

			// The views are swapped right away. The rest waits for the recommendation request
			// inside the coroutine.
			StartCoroutine( CoOpenBookShelf());
		}

		IEnumerator CoOpenBookShelf()
		{
			Common.Loading.Manager.On( false );

			// Starts empty, so if the request fails or returns no list, the bookshelf is
			// initialized with an empty array instead of null.
			List<InfoGetRecommends.Recommend> recommends = new List<InfoGetRecommends.Recommend>();

			var api = new InfoGetRecommends();
			yield return api.Send();
			if( api.Error == Network.Api.Error.None && api.response_data.book_list != null && api.response_data.book_list.recommend != null )
			{
				// Sorted ascending by asc_order. For example, orders 3, 1, 2 become 1, 2, 3.
				recommends = api.response_data.book_list.recommend.OrderBy( recommend => recommend.asc_order ).ToList();
			}
			
			CloseShop();
			CloseSetting();
			CloseHelp();
			ResetBannerScrollView();
			ResetBookScrollView();

			UpdateViewsFromChachedData();
			
			if (SystemConfigs.IsChangedAdDesign)
			{
				if( !mMyBookshelfBannerViewCtrlTypeB.Initialized ) mMyBookshelfBannerViewCtrlTypeB.Initialize();
			}
			else
			{
				if( !mMyBookshelfBannerViewCtrl.Initialized ) mMyBookshelfBannerViewCtrl.Initialize();
			}
			if( mMyBookshelfCtrl != null ) mMyBookshelfCtrl.Initialize( recommends.ToArray() );

			HomeHeaderController.SetTitle( HomeHeaderController.eTitle.MYBOOKSHELF );
			SceneHome.Option.Mode = SceneHome.SceneOption.eMode.MY_BOOKSHLEF;
			
			// Closes the loading overlay that was opened at the start of this coroutine.
			Common.Loading.Manager.Off();
		}

		/// <summary>
		/// Hides both content views and leaves the header, footer and banners as they are.
		/// </summary>
		public void HomeViewInactive()
		{
			if( mBookViewCtrl.gameObject.activeSelf ) SetActive( mBookViewCtrl, false );
			if( mMyBookshelfCtrl.gameObject.activeSelf ) SetActive( mMyBookshelfCtrl, false );
		}

		private void OpenDiaShop()
		{
			// The tab to open is fixed by which header button was pressed: the dia button opens
			// DIA and the key button opens PATH.
			if( OpenShopView != null ) OpenShopView( Shop.ShopMain.eTabType.DIA );
		}

		private void OpenPathShop()
		{
			if( OpenShopView != null ) OpenShopView( Shop.ShopMain.eTabType.PATH );
		}

		private void CloseShop()
		{
			if( CloseShopView != null ) CloseShopView();
		}

		private void OpenSetting()
		{
			if( OpenSettingView != null ) OpenSettingView();
		}

		private void CloseSetting()
		{
			if( CloseSettingView != null ) CloseSettingView();
		}

		private void OpenHelp()
		{
			if( OpenHelpView != null ) OpenHelpView();
		}

		private void CloseHelp()
		{
			if( CloseHelpView != null ) CloseHelpView();
		}

		private void OpenQuest()
		{
			// Unlike EnterQuestModal, this button path ignores the repop delay and records no open
			// time. When there are no unachieved quests it shows the no-quest modal instead.
			List<InfoGetHomeData.Quest> quests = InGamePollingManager.HomeDataChache.GetUnAchievedQusetList();
			if ( quests != null && quests.Count > 0 ) {
				QuestModal modal = ModalManager.GetQuestModal();
				modal.QuestData = quests;
				StartCoroutine( modal.In() );
			} else {
				ModalManager.OpenNonQuestModal();
			}
		}
	}
}
