/*
 * Builds the home screen's bookshelf view from cached home data and a list of recommendations.
 * Initialize starts CoSetupItems, which clears both grids and fills the favorite grid with
 * promoted books, then with the remaining bookshelf entries. It fills the recommend grid with the
 * passed recommendations, then waits until every created BookItem reports ready before setting
 * each one up. Column counts come from the screen width measured in Awake, and the grid offsets
 * follow from those counts. While enabled, the view is ChapterStartModal's bookshelf update
 * handler, which refetches recommendations and rebuilds everything; the HomeMain reset event only
 * scrolls back to the start.
 */
using Network;
using Network.Api;
using Common;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Home.Modal;

namespace Home.Controller
{
    public class MyBookshelfViewController : UIBase
    {
        [SerializeField]
        GameObject mBookPrefab;

        [SerializeField, ObjectSet("ScrollView_MyBookshelf")]
        UIScrollView mScrollView;

        [SerializeField, ObjectSet("ScrollView_MyBookshelf")]
        UIPanel mScrollViewPanel;

        [SerializeField, ObjectSet("ScrollView_MyBookshelf/Table/02_Table/00_Favorite")]
        GameObject mFavoriteObj;

        [SerializeField, ObjectSet("ScrollView_MyBookshelf/Table/02_Table/00_Favorite")]
        UITable mFavoriteTable;

        [SerializeField, ObjectSet("ScrollView_MyBookshelf/Table/02_Table/00_Favorite/00_ANCHOR/Grid_ListItem_Book")]
        UIGrid mFavoriteGrid;

        [SerializeField, ObjectSet("ScrollView_MyBookshelf/Table/02_Table/01_RecommendArea")]
        GameObject mRecommendObj;

        [SerializeField, ObjectSet("ScrollView_MyBookshelf/Table/02_Table/01_RecommendArea/Grid_ListItem_Book")]
        UIGrid mRecommendGrid;

        [SerializeField, ObjectSet("ScrollView_MyBookshelf/Table/02_Table/01_RecommendArea/Label_Recommend")]
        UILabel mRecommendLbl;

        [SerializeField, ObjectSet("ScrollView_MyBookshelf/Table/02_Table")]
        UITable mTable;

        /// <summary>
        /// Width used for the clip region and for column counts; it is set once in Awake, so later
        /// screen size changes are not picked up here.
        /// </summary>
        float mScreenW;

        /// <summary>
        /// Components of the items currently in each grid; CoSetupItems polls and sets up exactly
        /// these, and the clear methods empty them.
        /// </summary>
        List<BookItem> mFavoriteList;
        List<BookItem> mRecommendList;

        /// <summary> 起動が完了したか </summary>
        private bool _started;

        /// <summary> 初期化済みか </summary>
        public bool Initialized { get { return _isInitialized; } }

        /// <summary>
        /// Set true as soon as Initialize starts the setup coroutine, before any item is ready;
        /// reset by ClearView and by the update coroutine.
        /// </summary>
        private bool _isInitialized;

        void Awake()
        {
            mFavoriteList = new List<BookItem>();
            mRecommendList = new List<BookItem>();
            // HomeMain.ResetBookView is a static event, so the handler is removed again in
            // OnDestroy, or the event would keep calling into a destroyed view.
            HomeMain.ResetBookView += ResetScrollView;
            mScreenW = Screen.width;
            // When a UI root exists, its actual size, rounded, replaces the raw pixel width, e.g.
            // 749.6 becomes 750.
            if (UI.Root.Current != null)
            {
                mScreenW = Mathf.RoundToInt(UI.Root.Current.GetActualScreenSize().x);
            }
            if (mScrollViewPanel != null)
            {
                // Only the clip width (z) is changed, so the visible area matches that width; the
                // center and height keep their scene values.
                Vector4 baseClipRegion = mScrollViewPanel.baseClipRegion;
                baseClipRegion.z = mScreenW;
                mScrollViewPanel.baseClipRegion = baseClipRegion;
            }

            mRecommendLbl.text = SceneHome.GetLocalize("LABEL_0407_RECOMMENDATION");
            _started = false;
            _isInitialized = false;
        }

        void Start()
        {
            _started = true;
        }

        protected override void OnDestroy()
        {
            HomeMain.ResetBookView -= ResetScrollView;

            // 更新イベント削除
            ChapterStartModal.MyBookshelfUpdateEvent = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Plain assignment, not +=, so this view replaces any handler set elsewhere, and OnDisable
        /// and OnDestroy clear the slot no matter who set it.
        /// </summary>
        private void OnEnable()
        {
            // 更新イベント登録
            ChapterStartModal.MyBookshelfUpdateEvent = UpdateMyBookshelfViewEvent;
        }
        private void OnDisable()
        {
            // 更新イベント削除
            ChapterStartModal.MyBookshelfUpdateEvent = null;
        }

        /// <summary>
        /// Does nothing while this GameObject itself is inactive (activeSelf), leaving the grids as
        /// they were. Unity runs the coroutine at least up to its first yield right away, so the
        /// grids are filled before this returns; only the readiness wait and the item setup may
        /// move to later frames.
        /// </summary>
        public void Initialize(InfoGetRecommends.Recommend[] recommends)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            StartCoroutine(CoSetupItems(recommends));

            _isInitialized = true;
        }

        /// <summary>
        /// 起動が終わっているか.起動が終わらないと制御できないものを使う時に使用する
        /// </summary>
        /// <returns></returns>
        public bool IsReady()
        {
            return _started;
        }

        IEnumerator CoSetupItems(InfoGetRecommends.Recommend[] recommends)
        {
            ClearFavoriteGrid();
            ClearRecommendGrid();
            SetActive(mFavoriteObj, true);
            // Raises the column count while one more cell still fits. Example: width 750,
            // cellWidth 240, starting at 1: 2×240=480 fits, giving 2; 3×240=720 fits, giving 3;
            // 4×240=960 does not, so it stays 3. It never lowers the value, so a larger starting
            // count is kept.
            while (mScreenW >= (mFavoriteGrid.maxPerLine + 1) * mFavoriteGrid.cellWidth)
            {
                mFavoriteGrid.maxPerLine++;
            }

            // Promoted (pr) entries come first, ordered by asc_order; null entries and entries
            // whose book is not in the cache are skipped.
            InfoGetHomeData.Pr[] prs = InGamePollingManager.HomeDataChache.book_list.pr;

            if (prs != null)
            {

                List<InfoGetHomeData.Pr> sortedPrs = prs.OrderBy(pr => pr.asc_order).ToList();

                for (int i = 0; i < sortedPrs.Count; i++)
                {
                    if (sortedPrs[i] == null) { continue; }

                    InfoGetHomeData.Book book = InGamePollingManager.HomeDataChache.GetBook(sortedPrs[i].id);
                    if (book == null) { continue; }

                    GameObject bookObj = CreateBook();
                    BookItem bookCtrl = bookObj.GetComponent<BookItem>();
                    bookCtrl.BookData = book;

                    AddFavoriteBook(bookObj);
                }
            }

            //bookshelfsから表示中のprを引いて表示
            IEnumerable<InfoGetHomeData.MyBookshelf> bookshelfs = (InGamePollingManager.HomeDataChache.book_list.my_bookshelf == null) ? null : InGamePollingManager.HomeDataChache.book_list.my_bookshelf.Where(bookshelf => { return prs == null || !prs.Any(pr => pr != null && pr.id == bookshelf.id); });

            // bookshelfs is null only when my_bookshelf is null; otherwise its Where runs lazily
            // during the sort below, and a book already added as promoted is left out, so it is
            // not shown twice.
            if (bookshelfs != null)
            {

                List<InfoGetHomeData.MyBookshelf> sortedBookShelfs = bookshelfs.OrderBy(bookshelf => bookshelf.asc_order).ToList();

                for (int i = 0; i < sortedBookShelfs.Count; i++)
                {
                    if (sortedBookShelfs[i] == null) { continue; }

                    InfoGetHomeData.Book book = InGamePollingManager.HomeDataChache.GetBook(sortedBookShelfs[i].id);
                    if (book == null) { continue; }

                    GameObject bookObj = CreateBook();
                    BookItem bookCtrl = bookObj.GetComponent<BookItem>();
                    bookCtrl.BookData = book;

                    AddFavoriteBook(bookObj);
                }
            }

            // mTable is repositioned only after both grids are filled, so it sees their final
            // sizes.
            mFavoriteTable.Reposition();

            while (mScreenW >= (mRecommendGrid.maxPerLine + 1) * mRecommendGrid.cellWidth)
            {
                mRecommendGrid.maxPerLine++;
            }

            // A null recommends array leaves the recommend grid empty while the label set in Awake
            // stays.
            if (recommends != null)
            {
                foreach (InfoGetRecommends.Recommend recommend in recommends.OrderBy(recommend => recommend.asc_order))
                {
                    if (recommend == null) { continue; }

                    InfoGetHomeData.Book book = InGamePollingManager.HomeDataChache.GetBook(recommend.id);
                    if (book == null) { continue; }

                    GameObject bookObj = CreateBook();
                    BookItem bookCtrl = bookObj.GetComponent<BookItem>();
                    bookCtrl.BookData = book;

                    AddRecommendBook(bookObj);
                }
            }

            mRecommendGrid.Reposition();
            mTable.Reposition();

            // Polls once per frame until every favorite item reports ready; an empty list passes
            // at once. BookItem.Initialize and SetupFromBookData are only called after this, so
            // setup never runs on an item that is not ready.
            while (true)
            {
                bool is_ready = true;
                foreach (BookItem bookCtrl in mFavoriteList)
                {
                    if (!bookCtrl.IsReady())
                    {
                        is_ready = false;
                        break;
                    }
                }

                if (is_ready)
                {
                    break;
                }

                yield return null;
            }

            foreach (BookItem bookCtrl in mFavoriteList)
            {
                bookCtrl.Initialize(BookItem.eKind.MYBOOKSHELF_VIEW);
                bookCtrl.SetupFromBookData();
            }

            // The same wait for the recommend items, which starts only after the favorites were
            // set up.
            while (true)
            {
                bool is_ready = true;
                foreach (BookItem bookCtrl in mRecommendList)
                {
                    if (!bookCtrl.IsReady())
                    {
                        is_ready = false;
                        break;
                    }
                }

                if (is_ready)
                {
                    break;
                }

                yield return null;
            }

            foreach (BookItem bookCtrl in mRecommendList)
            {
                bookCtrl.Initialize(BookItem.eKind.MYBOOKSHELF_VIEW);
                bookCtrl.SetupFromBookData();
            }

            // Fixed x offsets exist only for 3 and 4 columns; any other count leaves all three
            // transforms where they were. The recommend block below runs afterwards, and both
            // blocks set mTable to x 0.
            if (mFavoriteGrid.maxPerLine == 3)
            {
                mTable.transform.localPosition = new Vector3(0.0f, mTable.transform.localPosition.y, mTable.transform.localPosition.z);
                mFavoriteObj.transform.localPosition = new Vector3(0.0f, mFavoriteObj.transform.localPosition.y, mFavoriteObj.transform.localPosition.z);
                mFavoriteGrid.transform.localPosition = new Vector3(-240, mFavoriteGrid.transform.localPosition.y, mFavoriteGrid.transform.localPosition.z);
            }
            else if (mFavoriteGrid.maxPerLine == 4)
            {
                mTable.transform.localPosition = new Vector3(0.0f, mTable.transform.localPosition.y, mTable.transform.localPosition.z);
                mFavoriteObj.transform.localPosition = new Vector3(0.0f, mFavoriteObj.transform.localPosition.y, mFavoriteObj.transform.localPosition.z);
                mFavoriteGrid.transform.localPosition = new Vector3(-360, mFavoriteGrid.transform.localPosition.y, mFavoriteGrid.transform.localPosition.z);
            }

            if (mRecommendGrid.maxPerLine == 3)
            {
                mTable.transform.localPosition = new Vector3(0.0f, mTable.transform.localPosition.y, mTable.transform.localPosition.z);
                mRecommendObj.transform.localPosition = new Vector3(0.0f, mRecommendObj.transform.localPosition.y, mRecommendObj.transform.localPosition.z);
                mRecommendGrid.transform.localPosition = new Vector3(-240, mRecommendGrid.transform.localPosition.y, mRecommendGrid.transform.localPosition.z);
            }
            else if (mRecommendGrid.maxPerLine == 4)
            {
                mTable.transform.localPosition = new Vector3(0.0f, mTable.transform.localPosition.y, mTable.transform.localPosition.z);
                mRecommendObj.transform.localPosition = new Vector3(0.0f, mRecommendObj.transform.localPosition.y, mRecommendObj.transform.localPosition.z);
                mRecommendGrid.transform.localPosition = new Vector3(-360, mRecommendGrid.transform.localPosition.y, mRecommendGrid.transform.localPosition.z);
            }

            // After layout, the scrollbars are refreshed and the view is dragged back to its
            // start.
            mScrollView.UpdateScrollbars(true);
            ResetScrollView();
        }

        GameObject CreateBook()
        {
            // Created under this view at local y 10000 and given a new BookItem; it stays there
            // until the target grid's Reposition lays it out.
            GameObject book = Instantiate(mBookPrefab, this.transform);

            book.AddComponent<BookItem>();
            Transform obj_transform = book.transform;
            obj_transform.localPosition = new Vector3(obj_transform.localPosition.x, 10000f, obj_transform.localPosition.z);

            return book;
        }

        void AddFavoriteBook(GameObject obj)
        {
            Transform item_transform = obj.transform;
            // worldPositionStays false keeps the local offsets; MarkParentAsChanged lets NGUI
            // widgets pick up the new parent panel before the grid repositions.
            item_transform.SetParent(mFavoriteGrid.transform, false);
            NGUITools.MarkParentAsChanged(item_transform.gameObject);

            mFavoriteGrid.Reposition();

            BookItem bookCtrl = obj.GetComponent<BookItem>();
            mFavoriteList.Add(bookCtrl);
        }

        void AddRecommendBook(GameObject obj)
        {
            Transform item_transform = obj.transform;
            item_transform.SetParent(mRecommendGrid.transform, false);
            NGUITools.MarkParentAsChanged(item_transform.gameObject);

            mRecommendGrid.Reposition();

            BookItem bookCtrl = obj.GetComponent<BookItem>();
            mRecommendList.Add(bookCtrl);
        }

        /// <summary>
        /// Handler for HomeMain.ResetBookView and the last step of setup; drag amount (0,0) scrolls
        /// back to the start, and nothing happens without a scroll view.
        /// </summary>
        void ResetScrollView()
        {
            if (mScrollView == null) { return; }
            mScrollView.SetDragAmount(0, 0, false);
        }

        /// <summary>
        /// Each child is removed from the grid and detached before Destroy, because Destroy only
        /// takes effect at the end of the frame and the Reposition calls that follow must not lay
        /// out the dying items. This also hides the favorite section, which CoSetupItems shows
        /// again.
        /// </summary>
        void ClearFavoriteGrid()
        {
            if (mFavoriteGrid == null) { return; }
            List<Transform> children = mFavoriteGrid.GetChildList();

            foreach (Transform tr in children)
            {
                mFavoriteGrid.RemoveChild(tr);
                tr.parent = null;
                GameObject.Destroy(tr.gameObject);
            }

            if (mFavoriteList != null) { mFavoriteList.Clear(); }
            if (mFavoriteGrid != null) { mFavoriteGrid.Reposition(); }
            if (mTable != null) { mTable.Reposition(); }
            SetActive(mFavoriteObj, false);
        }

        /// <summary>
        /// Unlike the favorite clear, this leaves the recommend area visible and does not
        /// reposition its own grid.
        /// </summary>
        void ClearRecommendGrid()
        {
            if (mRecommendGrid == null) { return; }
            List<Transform> children = mRecommendGrid.GetChildList();

            foreach (Transform tr in children)
            {
                mRecommendGrid.RemoveChild(tr);
                tr.parent = null;
                GameObject.Destroy(tr.gameObject);
            }

            if (mRecommendList != null) { mRecommendList.Clear(); }
            if (mTable != null) { mTable.Reposition(); }
        }

        /// <summary>
        /// 本棚を更新させる時に古い本棚が見えないようにクリアする
        /// </summary>
        public void ClearView()
        {
            // mFavoriteObj stays hidden until the next Initialize.
            ClearFavoriteGrid();
            ClearRecommendGrid();

            _isInitialized = false;
        }

        // ブック更新イベント
        private void UpdateMyBookshelfViewEvent()
        {
            // The coroutine runs on this view, so it stops if the view is disabled or destroyed
            // while the request is in flight.
            StartCoroutine(CoUpdateMyBookshelfView());
        }
        // ブック更新イベントコルーチン
        private IEnumerator CoUpdateMyBookshelfView()
        {
            // ロード開始
            Common.Loading.Manager.On(false);

            // Stays empty on any API error or missing list; the rebuild then shows favorites from
            // cached data and no recommendations.
            List<InfoGetRecommends.Recommend> recommends = new List<InfoGetRecommends.Recommend>();
            InfoGetRecommends api = new InfoGetRecommends();
            yield return api.Send();
            if (api.Error == Network.Api.Error.None)
            {
                if (api.response_data.book_list != null && api.response_data.book_list.recommend != null)
                {
                    recommends = api.response_data.book_list.recommend.OrderBy(recommend => recommend.asc_order).ToList();
                }
            }

            // The old grids are cleared even if Initialize then returns early because the object
            // is inactive, which leaves the view empty.
            ClearFavoriteGrid();
            ClearRecommendGrid();

            _isInitialized = false;

            // Initialize sorts by asc_order again, so the ordering done above does not change the
            // result.
            Initialize(recommends.ToArray());

            // ロード終了
            Common.Loading.Manager.Off();
        }
    }

}
