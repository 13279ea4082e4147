/*
 * Builds and runs the home screen's banner carousel. Initialize clears old items and creates one
 * BannerItem per non-null banner from the home data cache, in asc_order. It then waits until Start
 * has also run, sizes and lays out the wrap content, and centres page 0. After that, Update
 * advances one page every CHANGE_BANNER_TIME seconds, wrapping from the last banner back to the
 * first, and the page lights follow mNowBanner. Touching any banner resets the timer through
 * InitializeTimer, and a tap opens the chapter start modal for the banner's id once both caches
 * know that book.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Network.Api;

namespace Home.Controller
{
    /// <summary>
    /// バナー表示加工クラス
    /// </summary>
    public class BannerViewController : UIBase
    {
        /// <summary>
        /// バナープレハブ
        /// </summary>
        public GameObject mBannerPrefab = null;

        /// <summary>
        /// ホームスクロールビュー
        /// </summary>
        [SerializeField, ObjectSet("ScrollView_Home")]
        private UIScrollView mHomeScrollView = null;

        /// <summary>
        /// スクロールビュー
        /// </summary>
        [SerializeField, ObjectSet("Scroll_View_Banner")]
        private UIScrollView mScrollView = null;

        /// <summary>
        /// バナー用グリッド
        /// </summary>
        [SerializeField, ObjectSet("Grid_ListItem_HomeBanner")]
        private GameObject mHomeBanner = null;
        /// <summary>
        /// 中央揃えするパネル
        /// </summary>
        [SerializeField, ObjectSet("Grid_ListItem_HomeBanner")]
        private UICenterOnChild mCenter = null;

        [SerializeField, ObjectSet("Grid_ListItem_HomeBanner")]
        private UIWrapContent mWrapContent = null;

        /// <summary>
        /// バナー用テーブル
        /// </summary>
        private UITable mParentTable = null;

        /// <summary>
        /// バナーList
        /// </summary>
        private List<BannerItem> mBannerList;

        /// <summary>
        /// バナー配列の数
        /// </summary>
        private int _bannerCnt = 0;
        /// <summary>
        /// Set only when banner creation ends; SetPage, EndPage and ChangeBannerScaling use it as
        /// the page count alongside indexes into mBannerList.
        /// </summary>
        public int BannerCnt
        {
            get { return _bannerCnt; }
        }

        [SerializeField, ObjectSet("01_Grid_Page_Dot")]
        private PageLightController mPageLightCtrl;

        /// <summary>
        /// 今のバナー
        /// </summary>
        private int mNowBanner;

        /// <summary>
        /// バナーを切り替える時間
        /// </summary>
        private float mNowChangeBannerTime;
        /// <summary>
        /// バナーを切り替えるにかかる時間
        /// </summary>
        private const float CHANGE_BANNER_TIME = 5;

        /// <summary>
        /// スタートしたか
        /// </summary>
        private bool _started = false;

        /// <summary>
        /// スタートしたか
        /// </summary>
        public bool Started
        {
            get { return _started; }
        }

        /// <summary>
        /// 初期化済みか
        /// </summary>
        private bool _initialized = false;

        /// <summary>
        /// 初期化済みか
        /// </summary>
        public bool Initialized
        {
            get { return _initialized; }
        }

        /// <summary>
        /// The static ResetBannerView subscription made here is removed in OnDestroy; without that,
        /// the event would keep calling into a destroyed view.
        /// </summary>
        private void Awake()
        {
            _bannerCnt = 0;
            mNowBanner = 0;
            mNowChangeBannerTime = 0;
            _started = false;
            _initialized = false;
            mBannerList = new List<BannerItem>();
            this.transform.localPosition = Vector3.zero;

            // バナーを起動時の位置に戻す。画面サイズ変更時用。
            HomeMain.ResetBannerView += ResetScrollView;
        }

        /// <summary>
        /// Places the wrap content according to screen aspect (height / width). 1920x1080 gives
        /// 1.78, which matches no band, so y is kept; 16:10 gives 1.6 and y = -190; 1024x768 gives
        /// 1.33 and y = -231. Setting _started here is half of IsReady, which the setup coroutine
        /// waits on.
        /// </summary>
        private void Start()
        {
            // テーブルのコンポーネントを持ってくる
            mParentTable = transform.parent.GetComponentInParent<UITable>();

            // 画面比率によって大きさ調整
            float ratio = (float)Screen.height / (float)Screen.width;

            // 比率別座標調整
            float pos_y = mWrapContent.transform.localPosition.y;
            if (ratio > 1.5f && ratio <= 1.6f)
            {
                pos_y = -190;
            }
            else if (ratio > 1.35f && ratio <= 1.5f)
            {
                pos_y = -200;
            }
            else if (ratio <= 1.35f)
            {
                pos_y = -231;
            }

            Vector3 pos = new Vector3(mWrapContent.transform.localPosition.x, mWrapContent.transform.localPosition.y, mWrapContent.transform.localPosition.z);
            pos.y = pos_y;

            mWrapContent.transform.localPosition = pos;


            // With a threshold of 1, a drag of more than one unit past the centre moves to the
            // adjacent page.
            mCenter.nextPageThreshold = 1f;

            _started = true;
        }

        private void Update()
        {
            // スタート前なら何もしない
            if (!_started)
            {
                return;
            }

            // 初期化前なら何もしない
            if (!_initialized)
            {
                return;
            }

            // 二つ未満だったら何もしない
            if (mBannerList.Count <= 1)
            {
                return;
            }

            // タイマー更新
            mNowChangeBannerTime += Time.deltaTime;

            // スクロールが開始されていたら
            if (mNowChangeBannerTime > CHANGE_BANNER_TIME)
            {
                //更新する
                mNowBanner++;

                // The timer has passed 5 seconds and mNowBanner has just been advanced. With 3
                // banners on page 2 it becomes 3, and SetPage wraps it to 0 and resets the timer.
                // The spring strength is capped at 20 so the move animates, undoing the 10000 that
                // ResetScrollView sets.
                if (mCenter.springStrength > 20)
                {
                    mCenter.springStrength = 20;
                }

                //ページ更新
                SetPage(mNowBanner);
            }

            // Page lights are refreshed every frame from mNowBanner, so page changes made by
            // swipes through DragBanner also show up here.
            mPageLightCtrl.SetPage(mNowBanner);
        }

        protected override void OnDestroy()
        {
            HomeMain.ResetBannerView -= ResetScrollView;

            base.OnDestroy();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // StartCoroutine runs CoSetupBannerView up to its WaitUntil right away, and
            // ClearAllBanners clears _initialized during that run. Setting the flag afterwards is
            // what lets the wait end; placed before StartCoroutine, the flag would stay false.
            StartCoroutine(CoSetupBannerView());

            _initialized = true;
        }

        /// <summary>
        /// 処理の準備が完了しているか
        /// </summary>
        /// <returns></returns>
        public bool IsReady()
        {
            return _started && _initialized;
        }

        /// <summary>
        /// バナーを全て削除する
        /// </summary>
        public void ClearAllBanners()
        {
            // For each item, its parent object is detached from its own parent and destroyed
            // together with the item, and the page lights are cleared to match. _initialized is
            // cleared so Update stops rotating until setup finishes again.
            if(mBannerList == null)
            {
                return;
            }

            foreach (BannerItem item in mBannerList)
            {
                // 親を持ってくる
                Transform parent = item.transform.parent;

                // 親子関係をなくす
                parent.transform.parent = null;

                // 子を非アクティブ
                item.transform.gameObject.SetActive(false);

                // 子を非アクティブ
                parent.transform.gameObject.SetActive(false);

                // 破棄する
                GameObject.Destroy(parent.transform.gameObject);
            }

            mBannerList.Clear();

            mPageLightCtrl.ClearAllPageLights();

            _initialized = false;
        }

        /// <summary>
        /// Shifts the banner scroll view by minus its world x, with y and z left at zero, so its
        /// world x ends at 0. It then raises the spring strength so the centring is near instant,
        /// and centres page 0.
        /// </summary>
        public void ResetScrollView()
        {
            if (mScrollView == null)
            {
                return;
            }

            Vector3 newPos = Vector3.zero;
            newPos.x = mScrollView.transform.position.x;

            mScrollView.MoveAbsolute(newPos * -1);

            mCenter.springStrength = 10000;

            SetPage(0);
        }

        /// <summary>
        /// バナー関連の登録
        /// </summary>
        private System.Collections.IEnumerator CoSetupBannerView()
        {
            // 追加済みのバナーを全削除
            ClearAllBanners();

            // バナー作成
            if (Network.InGamePollingManager.HomeDataChache != null &&
                Network.InGamePollingManager.HomeDataChache.book_list != null)
            {
                // Null entries are dropped here, so the index i passed to CreateBunner, and used
                // in item names, counts only non-null banners.
                List<InfoGetHomeData.Banner> banner_list = Network.InGamePollingManager.HomeDataChache.book_list.banner.Where(a => a != null)
                    .ToList();

                if (banner_list != null)
                {
                    // 順番指定
                    banner_list.Sort((a, b) =>
                    {
                        // Sorts by ascending asc_order; List.Sort is not stable, so banners with
                        // equal asc_order may end up in any relative order.
                        return a.asc_order - b.asc_order;
                    });

                    for (int i = 0; i < banner_list.Count; ++i)
                    {
                        if (banner_list[i] == null)
                        {
                            continue;
                        }

                        // バナー生成
                        BannerItem banner = CreateBunner(mHomeScrollView, i, banner_list[i]);
                        mBannerList.Add(banner);
                    }
                }
            }

            _bannerCnt = mBannerList.Count;

            mPageLightCtrl.CreateLights(_bannerCnt, 1);

            // Also waits for Start, because Start sets mParentTable and the wrap content position
            // used below.
            yield return new WaitUntil(IsReady);

            // テーブルの再配置を行う
            mParentTable.Reposition();

            // In the ad design, item spacing follows screen aspect: 630 for ratios in (1.5, 1.6],
            // 670 for (1.35, 1.5], 754 at or below 1.35, and the prefab's itemSize otherwise.
            // Neighbour scaling is done later in SetPage.
            if (SystemConfigs.IsChangedAdDesign)
            {
                // 画面比率によって大きさ調整
                float ratio = (float)Screen.height / (float)Screen.width;
                int pos_x = mWrapContent.itemSize;
                // 比率別座標調整

                if (ratio > 1.5f && ratio <= 1.6f)
                {
                    pos_x = 630;
                }
                else if (ratio > 1.35f && ratio <= 1.5f)
                {
                    pos_x = 670;
                }
                else if (ratio <= 1.35f)
                {
                    pos_x = 754;
                }

                if (mBannerList != null && mBannerList.Count > 0)
                {
                    mWrapContent.itemSize = pos_x;
                }

                // Children are ordered by their zero-padded names, so the carousel order follows
                // the sorted banner list.
                mWrapContent.SortAlphabetically();
                mWrapContent.WrapContent();
            }
            else
            {
                // スクリーンサイズに大きさを合わせる
                foreach (BannerItem bunner in mBannerList)
                {
                    // Each banner is stretched to the screen width, and the first banner's rounded
                    // width then becomes the spacing; a 750.4-wide screen gives itemSize 750.
                    bunner.FitScreenSizeTexture();
                }

                if (mBannerList != null && mBannerList.Count > 0)
                {
                    mWrapContent.itemSize = mBannerList[0].Width;
                    mWrapContent.SortAlphabetically();
                    mWrapContent.WrapContent();
                }
            }

            // The view and the page-light row are recentred horizontally; the lights keep their
            // own y.
            Vector3 banner_view_pos = Vector3.zero;

            this.gameObject.transform.localPosition = banner_view_pos;

            Vector3 page_view_pos = new Vector3(0, mPageLightCtrl.gameObject.transform.localPosition.y, 0);

            mPageLightCtrl.gameObject.transform.localPosition = page_view_pos;

            // バナーのドラッグを有効化する
            mCenter.onCenter = DragBanner;
            // From this point on, whenever the centred child changes, DragBanner brings mNowBanner
            // in line with it.
            SetPage(0);

            // Set again because ClearAllBanners cleared it at the start of this coroutine.
            _initialized = true;
        }

        /// <summary>
        /// バナー生成
        /// </summary>
        private BannerItem CreateBunner(UIScrollView book_view, int no, InfoGetHomeData.Banner bunner)
        {
            // 親の下に子を生成
            GameObject newObj = NGUITools.AddChild(mHomeBanner, mBannerPrefab);
            newObj.SetActive(true);

            // スケール調整
            newObj.transform.localScale = Vector3.one;
            newObj.name = no.ToString("D2"); // SortAlphabetically で並ぶので桁を揃える

            // Viewを持ってくる
            UIDragScrollView[] dragScrollViews = newObj.GetComponentsInChildren<UIDragScrollView>();
            // 持ってきたViewを対応先に代入
            dragScrollViews[0].scrollView = book_view;
            // The prefab needs at least two UIDragScrollView components: the first forwards drags
            // to the home page scroll view, the second to the banner carousel.
            dragScrollViews[1].scrollView = mScrollView;

            // Viewを持ってくる
            if(Network.InGamePollingManager.HomeDataChache.book_list.banner.Count(a => a != null) <= 1)
            {
                // With only one non-null banner, the carousel drag is turned off, so the lone
                // banner cannot be swiped sideways while dragging the home view still works.
                dragScrollViews[1].enabled = false;
            }

            BannerItem item = newObj.GetComponentInChildren<BannerItem>();
            // Touching this banner will reset this view's auto-change timer, and a tap is routed
            // back to BannerClick_Callback.
            item.SetInitTimer(InitializeTimer);
            item.SetupBannerInfo(bunner);

            // バナータッチ時の処理を登録
            item.OnClickBanner = BannerClick_Callback;

            return item;
        }

        /// <summary>
        /// バナードラッグ
        /// </summary>
        /// <param name="obj"></param>
        private void DragBanner(GameObject obj)
        {
            if (obj == null)
            {
                return;
            }

            // Item names are zero-padded indices, so "03" parses to 3. Replace leaves such names
            // unchanged, and a name that fails to parse gives page 0.
            int no = 0;

            // 名前からバナーの現在位置を取得
            int.TryParse(obj.name.Replace("Banner", string.Empty), out no);

            // 変更がなければ返す
            if (no == mNowBanner)
            {
                return;
            }

            if (mCenter.springStrength > 20)
            {
                mCenter.springStrength = 20;
            }

            // 位置を変える
            SetPage(no);
        }

        /// <summary>
        /// ページの位置が変わったとき
        /// </summary>
        /// <param name="no"></param>
        private void SetPage(int no)
        {
            // Out-of-range pages wrap: no >= _bannerCnt goes to 0 and no < 0 goes to the last
            // page, so -1 with 4 banners becomes 3. The timer is reset in every case, and it is
            // the item's parent object that gets centred.
            if(mBannerList == null || mBannerList.Count <= 0)
            {
                return;
            }

            // 最後より後ろの位置だったら
            if (no >= _bannerCnt)
            {
                StartPage();
            }
            // パネルより0が下だったら
            else if (no < 0)
            {
                EndPage();
            }
            // 正常だったら
            else
            {
                mNowBanner = no;
            }

            // タイマー初期化する
            mNowChangeBannerTime = 0;

            if (SystemConfigs.IsChangedAdDesign)
            {
                ChangeBannerScaling();
            }

            // バナーの遠勢を持ってくる
            GameObject nextBannerObj = mBannerList[mNowBanner].transform.parent.gameObject;

            // 中央合わせ
            mCenter.CenterOn(nextBannerObj.transform);
        }

        /// <summary>
        /// スケーリング変更（広告デザイン用）
        /// </summary>
        private void ChangeBannerScaling()
        {
            // 画面比率によって大きさ調整
            float ratio = (float)Screen.height / (float)Screen.width;

            // These defaults apply to aspects above 1.6; lower bands use larger scales, so 1.33
            // gives 1.03 for the centre banner and 0.9 for its neighbours.
            float scaling_big = 0.7695f;
            float scaling_samll = 0.672f;

            if (ratio > 1.5f && ratio <= 1.6f)
            {
                scaling_big = 0.86f;
                scaling_samll = 0.75f;
            }
            else if (ratio > 1.35f && ratio <= 1.5f)
            {
                scaling_big = 0.92f;
                scaling_samll = 0.8f;
            }
            else if (ratio <= 1.35f)
            {
                scaling_big = 1.03f;
                scaling_samll = 0.9f;
            }

            // Only the centre banner and its wrapped neighbours are rescaled; all others keep
            // their earlier scale. With 4 banners on page 0, banner 0 gets the big scale and
            // banners 3 and 1 the small one. With 2 banners the other index is 2 - mNowBanner - 1,
            // so 0 when on page 1.
            if (BannerCnt == 1)
            {
                // 大きくする
                mBannerList[mNowBanner].transform.parent.gameObject.transform.localScale = new Vector3(scaling_big, scaling_big);
            }
            else if (BannerCnt == 2)
            {
                // 大きくする
                mBannerList[mNowBanner].transform.parent.gameObject.transform.localScale = new Vector3(scaling_big, scaling_big);
                // 小さくする
                mBannerList[BannerCnt - mNowBanner - 1].transform.parent.gameObject.transform.localScale = new Vector3(scaling_samll, scaling_samll);
            }
            else
            {
                // 大きくする
                mBannerList[mNowBanner].transform.parent.gameObject.transform.localScale = new Vector3(scaling_big, scaling_big);

                if (mNowBanner == 0)
                {
                    mBannerList[BannerCnt - 1].transform.parent.gameObject.transform.localScale = new Vector3(scaling_samll, scaling_samll);
                    mBannerList[mNowBanner + 1].transform.parent.gameObject.transform.localScale = new Vector3(scaling_samll, scaling_samll);
                }
                else if (mNowBanner == BannerCnt - 1)
                {
                    mBannerList[mNowBanner - 1].transform.parent.gameObject.transform.localScale = new Vector3(scaling_samll, scaling_samll);
                    mBannerList[0].transform.parent.gameObject.transform.localScale = new Vector3(scaling_samll, scaling_samll);
                }
                else
                {
                    mBannerList[mNowBanner + 1].transform.parent.gameObject.transform.localScale = new Vector3(scaling_samll, scaling_samll);
                    mBannerList[mNowBanner - 1].transform.parent.gameObject.transform.localScale = new Vector3(scaling_samll, scaling_samll);
                }
            }
        }

        /// <summary>
        /// タイマー初期化
        /// </summary>
        private void InitializeTimer()
        {
            // タイマー初期化
            mNowChangeBannerTime = 0;
        }

        /// <summary>
        /// 初期ページにする処理
        /// </summary>
        private void StartPage()
        {
            mNowBanner = 0;
            mNowChangeBannerTime = 0;
        }

        /// <summary>
        /// 終了ページにする処理
        /// </summary>
        private void EndPage()
        {
            mNowBanner = _bannerCnt - 1;
            mNowChangeBannerTime = 0;
        }

        /// <summary>
        /// バナーをタップした時の処理
        /// </summary>
        /// <param name="banner"></param>
        private void BannerClick_Callback(Network.Api.InfoGetHomeData.Banner banner)
        {
            // 🐞本データが未発行の場合の対策
            if (!Network.InGamePollingManager.HomeDataChache.IsExistBook(banner.id))
            {
                return;
            }
            // 🐞本データが未発行の場合の対策
            if (!Network.InGamePollingManager.BookMetaChache.IsExistBookMeta(banner.id))
            {
                return;
            }

            // Reached only when both caches know banner.id, which is used as a book id here and in
            // the modal setup.
            StartCoroutine(CoEnterModal(banner));
        }

        /// <summary>
        /// 画面モーダル表示
        /// </summary>
        /// <param name="banner"></param>
        /// <returns></returns>
        private IEnumerator CoEnterModal(InfoGetHomeData.Banner banner)
        {
            var modal = Home.Modal.ModalManager.GetChapterStartModal();
            // The modal is set up only after it reports ready, and In runs last, so the modal
            // opens already filled in for this book.
            yield return new WaitWhile(() => { return !modal.IsReady(); });

            modal.SetupFromBookId(banner.id);
            yield return modal.In();
        }
    }
}
