/*
 * Lists the player's open quests. _In waits for readiness, shows the panel, builds one QuestItem
 * row per entry in QuestData, plays the opening tweens, and then lays out the grids and refreshes
 * the scroll view. Fewer than five quests go into a fixed grid, and the modal's height steps up
 * with the count. Five or more go into a scroll view. Each row gets ResetQusetInfo as its expiry
 * callback. That callback rebuilds the list from the cached home data, or, when no unachieved
 * quests remain, opens a separate no-quest modal and closes this one once that modal has closed.
 */
namespace Home.Modal
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using static Network.Api.InfoGetHomeData;
    using Common.Modal;
    using UnityEngine;

    public class QuestModal : ModalBase
    {
        /// <summary>
        /// Cloned once per quest. The clone must carry a QuestItem, and a QuestListItem for that
        /// QuestItem to fill.
        /// </summary>
        [SerializeField]
        private GameObject missionItemPrefab = null;


        [SerializeField, ObjectSet("set")]
        private UIPanel mRootPanel = null;
        [SerializeField, ObjectSet("set/Modal")]
        private GameObject mModalObj = null;
         [SerializeField, ObjectSet("set/Modal")]
         private UISprite mModalSprite = null;
        [SerializeField, ObjectSet("set/Modal/Grid")]
        private UIGrid mGrid = null;

        [SerializeField, ObjectSet("set/Modal/Scroll_set")]
        private GameObject mScrollObj = null;
        [SerializeField, ObjectSet("set/Modal/Scroll_set/Scroll Bar")]
        private UIScrollBar mScrollBar = null;
        [SerializeField, ObjectSet("set/Modal/Scroll_set/drag")]
        private UIDragScrollView mDrag = null;
        [SerializeField, ObjectSet("set/Modal/Scroll_set/ScrollView")]
        private UIScrollView mScrollView = null;
        [SerializeField, ObjectSet("set/Modal/Scroll_set/ScrollView/Grid_ScrollView")]
        private UIGrid mScrollViewGrid = null;


        [SerializeField, ObjectSet("set/Screen_cover_anime")]
        private GameObject mFadeObj = null;
        [SerializeField, ObjectSet("set/Screen_cover_anime/Screen_cover")]
        private UIButton mFadeButton = null;

        [SerializeField, ObjectSet("Label_Title")]
        private UILabel labelTitle = null;
        [SerializeField, ObjectSet("Base_Title")]
        private UISprite spriteTitle;

        private UITweener[] mTweens;

        /// <summary>
        /// Holds every row made by AddItem or AddScrollItem, in the order they were added. Clear
        /// destroys these rows and empties the list.
        /// </summary>
        private List<QuestItem> mQuestList = null;

        public List<Quest> QuestData { get; set; }

        /// <summary>
        /// Lets ProcessNonQuest open the no-quest modal only once, even when several rows expire
        /// together.
        /// </summary>
        private bool isNonQuestModalOpen;

        /// <summary>
        /// Modal heights for one to four rows. Each extra row adds 240: 380, 620, 860 and 1100.
        /// </summary>
        private readonly int MODAL_HEIGHT_ONE = 380;
        private readonly int MODAL_HEIGHT_TWO = 620;
        private readonly int MODAL_HEIGHT_THREE = 860;
        private readonly int MODAL_HEIGHT_FOUR = 1100;

        TitleFixer fixer = new TitleFixer();


        protected override string ViewName { get { return "クエスト確認モーダル"; } }
        
        void Awake ()
        {
            isStarted = false;
            isNonQuestModalOpen = false;
            mQuestList = new List<QuestItem>();
            mTweens = GetComponentsInChildren<UITweener>();
            SetActive(mRootPanel, false);

            fixer.Init(labelTitle, spriteTitle);
        }
        
        void Start ()
        {
            isStarted = true;

            UIBase.SetText(labelTitle, SceneHome.GetLocalize("MODAL_TITLE_0602_QUEST"));
            fixer.Fix();
        }

        protected override void OnDestroy()
        {
            // Drops the static header callback when this modal is destroyed.
            Home.Controller.HomeHeaderController.CloseBtn_Callback = null;
            base.OnDestroy();
        }

        public void ResetQusetInfo()
        {
            // Reads the cached home data, not QuestData, so QuestData stays as it was.
            var quests = Network.InGamePollingManager.HomeDataChache.GetUnAchievedQusetList();
            if (quests != null && quests.Count > 0)
            {
                // The old rows are destroyed before the new set is built. Without Clear, the new
                // rows would be added next to the existing ones in both the list and the grid.
                Clear();
                StartCoroutine(CoSetupMissionItems(quests.ToArray()));
            }
            else
            {
                StartCoroutine(ProcessNonQuest());
            }
        }

        protected override System.Collections.IEnumerator _In ()
        {
            yield return new WaitWhile(() => !IsReady());
            SetActive(mRootPanel, true);
            SetButtonListener(mFadeButton, OnClick_Fade, false);	
            SetButtonSE(mFadeButton, 0);

            // Rows are built before the tweens play, so the modal opens with its content already
            // in place.
            yield return CoSetupMissionItems(QuestData.ToArray());

            SetButtonListener(mFadeButton, OnClick_Fade, false);	
            SetButtonSE(mFadeButton, 0);

            Sound.Manager.PlayModalSE();

            if ( mTweens != null )
            {
                yield return PlayTweensAndWait(mTweens, 1);
            }
            // Once the tweens are done, both grids are laid out again and the scroll view's
            // position and scrollbars are brought in line with the new rows.
            mScrollViewGrid.Reposition();
            mGrid.Reposition();

            mScrollView.UpdatePosition();
            mScrollView.UpdateScrollbars();
        }

        protected override System.Collections.IEnumerator _Out ()
        {
            Sound.Manager.PlayModalSE();
            if (mTweens != null )
            {
                yield return PlayTweensAndWait(mTweens, 2);
            }
        }

        private void Clear()
        {
            foreach (var item in mQuestList)
            {
                if (item == null)
                {
                    continue;
                }
                // Unity's Destroy only takes effect at the end of the frame. Detaching the row
                // first takes it out of the grid at once, so the Reposition below lays out without
                // it.
                item.transform.parent = null;
                Destroy(item.transform.gameObject);
            }

            mQuestList.Clear();
            
            if (mGrid != null)
            {
                mGrid.Reposition();
            }
        }
        
        private IEnumerator CoSetupMissionItems(Quest[] quests)
        {
            int margin = 0;
            // An extended title sprite makes the modal 36 taller and moves the grid down to y =
            // -38. For example, two quests with an extended title give a height of 620 + 36 = 656.
            bool is_title_extended = fixer.IsSpriteExtended();
            if (is_title_extended)
            {
                margin = 36;
                var pos = mGrid.transform.localPosition;
                mGrid.transform.localPosition = new Vector3(pos.x, -38f, pos.z);
            }

            // クエスト数に応じてモーダルの高さを変える
            if (quests.Length <= 1)
            {
                // Zero or one quest uses the one-row height. Five or more quests match no branch
                // and leave the height unchanged, since they are shown in the scroll view.
                ChangeModalHeight(MODAL_HEIGHT_ONE + margin);
            }
            else if (quests.Length == 2) 
            {
                ChangeModalHeight(MODAL_HEIGHT_TWO + margin);
            }
            else if (quests.Length == 3)
            {
                ChangeModalHeight(MODAL_HEIGHT_THREE + margin);
            }
            else if (quests.Length == 4)
            {
                ChangeModalHeight(MODAL_HEIGHT_FOUR + margin);
            }
            
            if (quests != null)
            {
                // Rows are sorted by ascending asc_order. OrderBy is a stable sort, so quests with
                // equal values keep their incoming order.
                quests = quests.OrderBy(q => q.asc_order).ToArray();

                if (quests.Length < 5)
                {
                    // クエストの数が5未満の場合はGridで表示
                    SetActive(mGrid, true);
                    SetActive(mScrollObj, false);

                    foreach (var quest in quests)
                    {
                        QuestItem item = CreateMissionItem(quest);
                        // When any row's deadline passes, ResetQusetInfo is called and the whole
                        // list is rebuilt.
                        item.OnUpdateEvent = ResetQusetInfo;
                        AddItem(item);
                    }
                }
                else
                {
                    // クエストの数が5以上の場合はScrollviewで表示
                    SetActive(mScrollObj, true);
                    SetActive(mGrid, false);

                    foreach (var quest in quests)
                    {
                        QuestItem item = CreateMissionItem(quest);
                        item.OnUpdateEvent = ResetQusetInfo;
                        AddScrollItem(item);
                    }
                }
            }

            // Waits frame by frame until every row's Start has run. An empty list passes at once.
            while (true)
            {
                if (IsStartedItems())
                {
                    break;
                }

                yield return null;
            }

            foreach (var item in mQuestList)
            {
                if (item == null)
                {
                    continue;
                }

                // Rows are filled only after all of them have run Awake and Start. This is also
                // where each row picks up its expiry callback.
                item.Initialize();
            }
        }

        private IEnumerator ProcessNonQuest()
        {
            if (isNonQuestModalOpen)
            {
                yield break;
            }

            isNonQuestModalOpen = true;

            // Waits while the no-quest modal is open, then closes this modal. The flag is cleared
            // only after that, so calls made in the meantime return at once.
            var nonQuestModal = ModalManager.OpenNonQuestModal();

            yield return new WaitWhile(() => nonQuestModal.IsOpen);
            StartCoroutine(Out());

            isNonQuestModalOpen = false;
        }

        private void ChangeModalHeight(int height)
        {
            // One height sets three things: the drag area widget, the scroll panel's clip height,
            // and the modal background sprite. A height of 620, for example, gives a clip height
            // of 550.
            var dragView = mDrag.GetComponent<UIWidget>();
            dragView.height = height;

            var panel = mScrollView.GetComponent<UIPanel>();
            // 何故かリストの高さが70大きくなってしまうので-70
            panel.baseClipRegion = new Vector4(panel.baseClipRegion.x, panel.baseClipRegion.y, panel.baseClipRegion.z, (height - 70));
            
            mModalSprite.height = height;
        }

        private QuestItem CreateMissionItem(Quest quest_data)
        {
            var itemObj = Instantiate(missionItemPrefab, transform);
            var ctrl = itemObj.GetComponent<QuestItem>();
            ctrl.QuestData = quest_data;
            var t = ctrl.transform;
            // Each new row starts at y = 10000 until AddItem or AddScrollItem moves it under a
            // grid and Reposition gives it its slot.
            t.localPosition = new Vector3(t.localPosition.x, 10000f, t.localPosition.z);
            return ctrl;
        }

        private void AddItem(QuestItem item)
        {
            Transform t = item.transform;
            // With worldPositionStays false the row keeps its local transform under the grid.
            // MarkParentAsChanged lets the row's NGUI widgets pick up their new parent panel.
            t.SetParent(mGrid.transform, false);
            NGUITools.MarkParentAsChanged(t.gameObject);
     
            mGrid.Reposition();

            mQuestList.Add(item);
        }

        private void AddScrollItem(QuestItem item)
        {
            Transform t = item.transform;
            t.SetParent(mScrollViewGrid.transform, false);
            NGUITools.MarkParentAsChanged(t.gameObject);
     
            mScrollViewGrid.Reposition();

            mQuestList.Add(item);
        }

        /// <summary>
        /// A null or empty list counts as started, and null entries are skipped, so only a live row
        /// that has not yet started holds up setup.
        /// </summary>
        private bool IsStartedItems()
        {
            if (mQuestList == null)
            {
                return true;
            }

            if (mQuestList.Count <= 0)
            {
                return true;
            }

            foreach (var item in mQuestList)
            {
                if (item == null)
                {
                    continue;
                }

                if (item.Started == false)
                {
                    return false;
                }
            }

            return true;
        }
        

        /// <summary>
        /// Tapping the screen cover closes the modal.
        /// </summary>
        private void OnClick_Fade ()
        {
            StartCoroutine(Out());
        }
    }

    
}
