/*
 * Drives one book tile on a shelf. It holds the book's home data and fills the tile's
 * BookController with the title, thumbnail and badges from the metadata cache. When the tile is
 * tapped it opens the chapter-start modal. The controller is looked up in Start, so Initialize
 * must come after Start to register the click callback, and BookData must be set before
 * SetupFromBookData. The kind passed to Initialize decides whether the PR badge can show.
 */
using System.Collections;
using System.Linq;

namespace Home.Controller
{
	public class BookItem : BehaviourBase
	{
		public enum eKind
		{
			HOME_VIEW,		// ホーム本棚
			MYBOOKSHELF_VIEW,	// マイ本棚
		}

		private BookController mBookCtrl;

		/// <summary>
		/// ブックデータ
		/// </summary>
		private Network.Api.InfoGetHomeData.Book _bookData;
		public Network.Api.InfoGetHomeData.Book BookData
		{
			get { return _bookData; }
			set { _bookData = value; }
		}
		private eKind _kind;

		private void Awake()
		{
			_bookData = null;
		}

		private void Start()
		{
			mBookCtrl = GetComponent<BookController>();
		}

		protected override void OnDestroy()
		{
			if (mBookCtrl != null)
			{
				mBookCtrl.UnregistOnClickEvent();
			}

			base.OnDestroy();
		}

		/// <summary>
		/// mBookCtrl is only assigned in Start, so a call before Start leaves the callback
		/// unregistered; the kind is stored either way.
		/// </summary>
		public void Initialize(eKind kind)
		{
			if(mBookCtrl != null)
			{
				mBookCtrl.RegistOnClickEvent(BookClick_Callback);
				mBookCtrl.Initialize();
			}

			_kind = kind;
		}

		public bool IsReady()
		{
			// 作り終えたかどうかをチェック
			if(mBookCtrl == null)
			{
				return false;
			}

			if(mBookCtrl.IsReady() == false)
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// データセットアップ
		/// </summary>
		public void SetupFromBookData()
		{
			if(_bookData == null)
			{
				return;
			}

			// 本棚マスタキャッシュを取得
			var bookMetaData = Network.InGamePollingManager.BookMetaChache.GetBook(_bookData.id);

			//	タイトル
			mBookCtrl.SetTitleText(bookMetaData.name);



			//	new
			mBookCtrl.SetNewIcon(_bookData.IsNew());


			//	ダイヤ判定
			bool is_dia = false;

			// The diamond badge turns on when any chapter's cached metadata has a cost whose
			// IsDiamond is true. Null chapters and uncached chapters are skipped, and the break
			// leaves only the cost loop.
			foreach (var chapter in _bookData.chapter)
			{
				if (chapter == null)
				{
					continue;
				}

				var chapterMeta = Network.InGamePollingManager.BookMetaChache.GetChapter(chapter.id);
				if (chapterMeta == null)
				{
					continue;
				}

				foreach (var cost in chapterMeta.cost)
				{
					if (cost == null)
					{
						continue;
					}

					if (cost.IsDiamond())
					{
						is_dia = true;
						break;
					}
				}
			}

			mBookCtrl.SetDiaIcon(is_dia);

			//	ブーストガシャアイコンを出す
			mBookCtrl.SetBoostIcon(IsShowBoost());


			//--------------------------------------------------------
			//	出版前
			var comingSoon = _bookData.IsComingSoonBook();
			var comingSoonChapter = BookData.IsComingSoonChapter();
			// For a book with a coming-soon chapter, the complete badge is left in whatever state
			// it already has.
			if (comingSoonChapter == false)
			{
				//	完読
				mBookCtrl.SetCompleteIcon(_bookData.IsComplete());
			}
			mBookCtrl.SetComingSoonIcon(comingSoon);
			mBookCtrl.SetBookGrayout(comingSoon);
			//--------------------------------------------------------

		    //	PRマーク
		    if (_kind == eKind.HOME_VIEW)
			{
                mBookCtrl.SetPrIcon(false);
		    }
			else if (_kind == eKind.MYBOOKSHELF_VIEW)
			{
				//	pr_list
				var pr_list = Network.InGamePollingManager.HomeDataChache.book_list.pr;

				// In the my-bookshelf view, the PR badge shows when the book's id is in the home
				// cache's PR list.
				var pr = pr_list.FirstOrDefault(a => a.id == _bookData.id);

				bool isPr = pr == null ? false : true;
				mBookCtrl.SetPrIcon(isPr);
		    }
			
			//	サムネイル
			mBookCtrl.LoadTexture(bookMetaData.thumbnail);
		}

		#region ENTER BOOK

		private void BookClick_Callback()
		{
			StartCoroutine(CoEnterModal());
		}

		private IEnumerator CoEnterModal()
		{
			Modal.ChapterStartModal modal = Modal.ModalManager.GetChapterStartModal();
			// Polls each frame until the modal is ready. The New badge is cleared only after the
			// modal's In coroutine finishes.
			yield return new UnityEngine.WaitWhile(() => !modal.IsReady());

			modal.SetupFromBookId(_bookData.id);
			
			yield return modal.In();

			mBookCtrl.SetNewIcon(false);
		}

		#endregion

		/// <summary>
		/// ブースト
		/// 
		/// 条件が揃っているかチェック
		/// </summary>
		/// <returns>The boost.</returns>
		bool IsShowBoost()
		{
			// Boost shows only when Release <= Now < Close and the book is flagged. With Release
			// 100, Close 200 and Now 200, it is hidden because Close <= Now.
			var boostData = Network.InGamePollingManager.HomeDataChache.boost;

			if (boostData == null)
			{
				return false;
			}

			if (boostData.Release > GameTimer.Now)
			{
				return false;
			}

			if (boostData.Close <= GameTimer.Now)
			{
				return false;
			}

			if(_bookData == null)
			{
				return false;
			}

			if(_bookData.IsBoost() == false)
			{
				return false;
			}

			return true;
		}
	}
}
