/*
 * Represents one genre shelf: it holds the genre data, sets the genre title from the metadata
 * cache, and creates one BookItem per displayable book through the panel controller on this
 * object. Awake looks up a PanelController or a NoScrollPanelController, and the scroll controller
 * wins if both exist. BookViewController calls SetupGenreData right after adding this component,
 * waits for IsReady, then calls Initialize so every book gets its HOME_VIEW setup.
 * IsReadyBookItems reports when all book tiles have finished.
 */
using System.Collections.Generic;
using Network.Api;

namespace Home.Controller
{
	public class GenreItem : BehaviourBase
	{
		private PanelController			_panelCtrl;
		public PanelController			BookPanelCtrl { get { return _panelCtrl; } }

		private NoScrollPanelController	_noScrollPanelCtrl;
		public NoScrollPanelController	NoScrollPanelCtrl { get { return _noScrollPanelCtrl; } }


		//	本の情報化
		Network.Api.InfoGetHomeData.Genre _genreData;
		public Network.Api.InfoGetHomeData.Genre	GenreData { get{ return _genreData; } }



		private List<BookItem> mBookList;
		
		private void Awake()
		{
			_genreData			= null;

			mBookList	= new List<BookItem>();
			_panelCtrl	= GetComponent<PanelController>();
			_noScrollPanelCtrl	= GetComponent<NoScrollPanelController>();
		}

		private void Start()
		{

		}

		private void Update()
		{

		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		public void Initialize()
		{
			foreach (var b in mBookList)
			{
				b.Initialize(BookItem.eKind.HOME_VIEW);
				b.SetupFromBookData();
			}
		}

		/// <summary>
		/// ゲームデータからジャンルのデータを設定
		/// </summary>
		/// <param name="genre">Genre.</param>
		public void SetupGenreData(Network.Api.InfoGetHomeData.Genre genre)
		{
			// Relies on Awake having already found the panel controllers, which happens inside
			// AddComponent when the object is active.
			_genreData = genre;

			//	マスタで管理する
			var meta = Network.InGamePollingManager.BookMetaChache.GetGenre(genre.id);

			if(_panelCtrl != null)
			{
				if(meta != null)
				{
					_panelCtrl.SetGenreText(meta.name);
				}
			}
			else if(_noScrollPanelCtrl != null)
			{
				// The no-scroll grid works out how many items fit per line from the screen width,
				// preferring the UI root's actual size.
				float w = UnityEngine.Screen.width;

				if(UI.Root.Current != null)
				{
					w = UnityEngine.Mathf.RoundToInt(UI.Root.Current.GetActualScreenSize().x);
				}

				_noScrollPanelCtrl.CalculateGridMaxLine(w);

				if(meta != null)
				{
					_noScrollPanelCtrl.SetGenreText(meta.name);
				}
			}
			
			//本をis_displayで取得するイテレーターを作る
			System.Collections.Generic.IEnumerable<InfoGetHomeData.Book> isDisplayList = System.Linq.Enumerable.Where(genre.book, (a) => a.is_display == 1);
			
			SetupGenreBookData(System.Linq.Enumerable.ToArray(isDisplayList));
		}
		
		/// <summary>
		/// 作り終えたかチェック
		/// </summary>
		public bool IsReady()
		{
			// When neither controller is present, the genre counts as ready at once.
			if(_panelCtrl != null)
			{
				if(_panelCtrl == null)
				{
					return false;
				}

				if(_panelCtrl.Started == false)
				{
					return false;
				}
			}
			else if(_noScrollPanelCtrl != null)
			{
				if(_noScrollPanelCtrl == null)
				{
					return false;
				}

				if(_noScrollPanelCtrl.Started == false)
				{
					return false;
				}
			}

			return true;
		}

		public bool IsReadyBookItems()
		{
			foreach (var b in mBookList)
			{
				if (b.IsReady() == false)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 初期座標をリミットの部分に設定する
		/// </summary>
		public void AdjustPositionFromRawLimit()
		{
			if(_noScrollPanelCtrl != null)
			{
				_noScrollPanelCtrl.AdjustPositionFromRawLimit();
			}
		}

		private UnityEngine.GameObject CreateBook(int no)
		{
			if(_panelCtrl != null)
			{
				var obj =_panelCtrl.CreateItem(no);
				obj.AddComponent<BookItem>();
				return obj;
			}
			else if(_noScrollPanelCtrl != null)
			{
				var obj = _noScrollPanelCtrl.CreateItem(no);
				obj.AddComponent<BookItem>();
				return obj;
			}
			
			return null;
		}

		//--------------------------
		//	ジャンルでもらった本を当てはめる
		private void SetupGenreBookData(InfoGetHomeData.Book[] books)
		{
			//自身のソートを行なう
			System.Collections.Generic.List<InfoGetHomeData.Book> ordered = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(books, (book) => book.asc_order));

			if(ordered == null)
			{
				return;
			}

			for(int i = 0; i < ordered.Count; i++)
			{
				if(ordered[i] == null)
				{
					continue;
				}

				var obj		= CreateBook(i + 1);
				var ctrl	= obj.GetComponent<BookItem>();
				ctrl.BookData = ordered[i];

				// Books are only stored here; their data is applied later in Initialize, after the
				// panel has started.
				mBookList.Add(ctrl);

				if(_panelCtrl != null)
				{
					_panelCtrl.AddItem(obj);
				}
				else if(_noScrollPanelCtrl != null)
				{
					_noScrollPanelCtrl.AddItem(obj);
				}
			}
		}
	}
}
