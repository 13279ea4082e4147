/*
 * Builds the home shelf: a scroll view holding one panel per displayable genre from the home data
 * cache, plus one extra panel for the other, enquete and sns entries. Initialize starts
 * CoSetupGenres, which creates and stacks the panels, waits for them to start, then fills in their
 * books. IsReady stays false until every panel and its books report ready. ResetScrollView is
 * hooked to HomeMain.ResetBookView from Awake until OnDestroy, and ClearView tears the panels down
 * so Initialize can rebuild them.
 */
using System.Collections;
using System.Collections.Generic;

using System.Linq;

using UnityEngine;

namespace Home.Controller
{
	public class BookViewController : UIBase
	{
		/// <summary>
		/// This prefab is used when SystemConfigs.IsScrollTypeEnable is true, and the next one
		/// otherwise, for both genre and other panels.
		/// </summary>
		[SerializeField] private GameObject						genrePanelPrefab					= null;
		[SerializeField] private GameObject						noScrGenrePanelPrefab				= null;

		[SerializeField, ObjectSet("ScrollView_Home")]	private UIScrollView	mScrollView			= null;
		[SerializeField, ObjectSet("ScrollView_Home")]	private UIPanel			mScrollViewPanel	= null;
		[SerializeField, ObjectSet("Table_Listitem_Genre")] private UITable		mTable				= null;

		//--------------------------------------------------
		//画面サイズ
		private int mScreenW = 0;

		//--------------------------
		//指定キーによって作成したオブジェクトリスト
		private List<GenreItem>	mGenreObjList;

		private OtherGenreItem		mOtherGenreObj	= null;

		//--------------------------------------------------
		//ステータスフラグ
		private bool _started		= false;

		private bool _isInitialized	= false;
		public bool IsInitialized	{ get{ return _isInitialized; } }

		//--------------------------------------------------

		private void Awake()
		{
			// When a UI root exists, its actual screen width replaces Screen.width.
			mScreenW = Screen.width;
			
			if(UI.Root.Current != null)
			{
				mScreenW = Mathf.RoundToInt(UI.Root.Current.GetActualScreenSize().x);
			}

			//	Panelの設定をリサイズ
			if(mScrollViewPanel != null)
			{
				Vector4	vec = mScrollViewPanel.baseClipRegion;
				// The z of baseClipRegion is the clip width, so the panel clips to one screen
				// width.
				vec.z		= mScreenW;

				mScrollViewPanel.baseClipRegion = vec;
			}

			_started				= false;
			_isInitialized			= false;
			
			mGenreObjList			= new List<GenreItem>();
			mOtherGenreObj			= null;

			
			HomeMain.ResetBookView += ResetScrollView;
		}

		
		private void Start()
		{
			_started = true;
		}
		protected override void OnDestroy()
		{
			_started				= false;
			_isInitialized			= false;

			HomeMain.ResetBookView -= ResetScrollView;

			base.OnDestroy();
		}
		
		public void Initialize()
		{
			// An inactive object cannot run coroutines, so this returns early and IsInitialized
			// stays false.
			if(gameObject.activeSelf == false)
			{
				return;
			}

			StartCoroutine(CoSetupGenres());

			// This is set once the coroutine has started, not when it ends, which is why IsReady
			// also checks the panels.
			_isInitialized = true;
		}

		public bool IsReady()
		{
			foreach (var g in mGenreObjList)
			{
				if (g == null)
				{
					continue;
				}

				if(g.IsReady() == false)
				{
					return false;
				}

				if (g.IsReadyBookItems() == false)
				{
					return false;
				}
			}

			if(mOtherGenreObj != null)
			{
				if(mOtherGenreObj.IsReady() == false)
				{
					return false;
				}

				if(mOtherGenreObj.IsReadyBooks() == false)
				{
					return false;
				}
			}

			return _started && _isInitialized;
		}

		private IEnumerator CoSetupGenres()
		{
			//	ジャンルの設定
			//	リストに追加
			if (Network.InGamePollingManager.HomeDataChache != null
				&& Network.InGamePollingManager.HomeDataChache.book_list != null)
			{
				// Null genres are dropped and the rest are sorted by asc_order ascending, so
				// orders 3, 1, 2 become 1, 2, 3.
				var genreList = Network.InGamePollingManager.HomeDataChache.book_list.genre.Where(a => a != null).ToList();

				// ジャンルリストをソート
				genreList.Sort((a, b) => a.asc_order - b.asc_order);

				if (genreList != null)
				{
					for (int i = 0; i < genreList.Count; i++)
					{
						if(genreList[i] == null)
						{
							continue;
						}

						if(genreList[i].IsDisplay() == false)
						{
							continue;
						}

						//	ジャンルオブジェクトを作成
						var genre = CreateGenreObject(genreList[i], i + 1);
						AddGenreObject(genre);
					}
				}
			}

			//	ジャンル生成待ち
			while(true)
			{
				bool is_ready = true;
				foreach(var g in mGenreObjList)
				{
					if(g.IsReady() == false)
					{
						is_ready = false;
						break;
					}
				}

				if(is_ready == true)
				{
					break;
				}

				yield return null;
			}

			//	本の設定
			foreach(var g in mGenreObjList)
			{
				g.Initialize();
			}

			//	その他ジャンル設定
			//other,enquate,snsが空かどうかチェック
			var bookList = (Network.InGamePollingManager.HomeDataChache != null) ? Network.InGamePollingManager.HomeDataChache.book_list : null;
			var others   = (bookList != null) ? bookList.other   : null;
			var enquates = (bookList != null) ? bookList.enquete : null;
			var snses    = (bookList != null) ? bookList.sns     : null;
			if ((others   != null && others.Length   > 0) || 
				(enquates != null && enquates.Length > 0) || 
				(snses    != null && snses.Length    > 0))
			{
				var other = CreateOtherGenreObject(enquates, snses, others);
				AddOtherGenreObejct(other);
			}

			//	その他ジャンルが準備できてるか
			while(mOtherGenreObj != null)
			{
				bool is_ready = mOtherGenreObj.IsReady();
				if(is_ready == true)
				{
					break;
				}

				yield return null;
			}

			//	その他の設定
			if(mOtherGenreObj != null)
			{
				mOtherGenreObj.Initialize();
			}

			//ジャンル内の本オブジェクトに
			if(SystemConfigs.IsScrollTypeEnable == false)
			{
				if(mGenreObjList != null)
				{
					foreach (var g in mGenreObjList)
					{
						if (g == null)
						{
							continue;
						}

						g.AdjustPositionFromRawLimit();
					}
				}

				if (mOtherGenreObj != null)
				{
					mOtherGenreObj.AdjustPositionFromRawLimit();
				}
			}

			mScrollView.UpdateScrollbars(true);
		}

		#region Genre

		//--------------------------------------------------
		//	ジャンル系

		/// <summary>
		/// ジャンル生成付きゲームオブジェクト
		/// </summary>
		private GenreItem CreateGenreObject(Network.Api.InfoGetHomeData.Genre genre, int no)
		{
			var obj = (SystemConfigs.IsScrollTypeEnable == true) ? Instantiate(genrePanelPrefab, transform) : Instantiate(noScrGenrePanelPrefab, transform);

			obj.transform.name = "GenreItem_" + no;

			//	GenreDataを設定
			var ctrl = obj.AddComponent<GenreItem>();
			ctrl.SetupGenreData(genre);

			var localPos = ctrl.transform.localPosition;
			// Parks the panel at y = 10000 until AddGenreObject sets its real position.
			localPos.y = 10000.0F;
			ctrl.transform.localPosition = localPos;

			return ctrl;
		}

		private OtherGenreItem CreateOtherGenreObject(Network.Api.InfoGetHomeData.Enquete[] enquate, Network.Api.InfoGetHomeData.Sns[] sns, Network.Api.InfoGetHomeData.Other[] other)
		{
			var obj = (SystemConfigs.IsScrollTypeEnable == true) ? Instantiate(genrePanelPrefab, transform) : Instantiate(noScrGenrePanelPrefab, transform);
			var ctrl = obj.AddComponent<OtherGenreItem>();

			// 文言が違うのでパラメータを分ける
			ctrl.SetupOtherGenreData(enquate, sns, other);

			var localPos = ctrl.transform.localPosition;
			localPos.y = 10000.0F;
			ctrl.transform.localPosition = localPos;
			return ctrl;
		}

		/// <summary>
		/// ジャンルをリストに追加
		/// </summary>
		private void AddGenreObject(GenreItem genre)
		{
			var trans = genre.transform;
			//配置を設定
			trans.SetParent(mTable.transform, false);
			NGUITools.MarkParentAsChanged(trans.gameObject);

			mTable.Reposition();

			//オブジェクトの最後のYの座標-現在のオブジェクトの頂点Y座標
			if (mGenreObjList.Count > 0)
			{
				var bounds = NGUIMath.CalculateRelativeWidgetBounds(trans, false);

				var localPos = trans.localPosition;
				localPos.y = (GetScrollLastY() - bounds.max.y);
				trans.localPosition = localPos;
			}
			else
			{
				var localPos = trans.localPosition;
				localPos.y = 0.0F;
				trans.localPosition = localPos;
			}

		    mGenreObjList.Add(genre);
		}

		private void AddOtherGenreObejct(OtherGenreItem other)
		{
			var trans = other.transform;
			//配置を設定
			trans.SetParent(mTable.transform, false);
			NGUITools.MarkParentAsChanged(trans.gameObject);

			//オブジェクトの最後のYの座標-現在のオブジェクトの頂点Y座標
			if (mGenreObjList.Count > 0)
			{
				var bounds = NGUIMath.CalculateRelativeWidgetBounds(trans, false);

				var localPos = trans.localPosition;
				localPos.y = (GetScrollLastY() - bounds.max.y);
				trans.localPosition = localPos;
			}
			else
			{
				var localPos = trans.localPosition;
				localPos.y = 0.0F;
				trans.localPosition = localPos;
			}

			mOtherGenreObj = other;
		}

		#endregion

		void ResetScrollView()
		{
			if(mScrollView == null)
			{
				return;
			}

			//	PanelController.ResetScrollView()を呼ぶ
			if(mGenreObjList != null)
			{
				foreach (var g in mGenreObjList)
				{
					if (g == null)
					{
						continue;
					}

					if (g.BookPanelCtrl == null)
					{
						continue;
					}

					g.BookPanelCtrl.ResetScrollView();
				}
			}

			//	OtherPanelControllerの更新
			if (mOtherGenreObj != null 
				&& mOtherGenreObj.PanelCtrl != null)
			{
				mOtherGenreObj.PanelCtrl.ResetScrollView();
			}

			//	座標をゼロ化
			mScrollView.SetDragAmount(0.0F, 0.0F, false);
		}
		
		//--------------------------------------------------
		//クリア
		private void ClearGenres()
		{
			//各本を破棄
			foreach (var g in mGenreObjList)
			{
				if (g == null)
				{
					continue;
				}

				// Each panel is detached before Destroy, which only takes effect at frame end, so
				// the following Reposition no longer counts these panels.
				g.transform.parent = null;
				Destroy(g.transform.gameObject);
			}
			mGenreObjList.Clear();

			if (mTable != null)
			{
				mTable.Reposition();
			}
		}

		private void ClearOtherGenre()
		{
			if (mOtherGenreObj == null)
			{
				return;
			}

			var g = mOtherGenreObj;
			g.transform.parent = null;
			Destroy(g.transform.gameObject);

			mOtherGenreObj = null;

			if (mTable != null)
			{
				mTable.Reposition();
			}
		}

		public void ClearView()
		{
			ClearGenres();
			ClearOtherGenre();

			// Only the initialized flag is reset; _started stays true, so a later Initialize can
			// rebuild the view.
			_isInitialized = false;
		}
		
		//オブジェクトの末端のY座標を返す
		private float GetScrollLastY()
		{
			if(mGenreObjList.Count <= 0)
			{
				return 0.0F;
			}

			BehaviourBase lastOne	= mGenreObjList[mGenreObjList.Count - 1];

			//	その他ジャンルがあるので変更
			if(mOtherGenreObj != null)
			{
				lastOne	= mOtherGenreObj;
			}

			var bounds	= NGUIMath.CalculateRelativeWidgetBounds(lastOne.transform, false);

			//	座標を取得
			return lastOne.transform.localPosition.y + bounds.min.y;
		}
	}
}
