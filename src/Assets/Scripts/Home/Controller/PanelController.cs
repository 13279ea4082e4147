/*
 * Hosts one row of book items inside a scroll view. CreateItem instantiates the book prefab out of
 * view, the caller adds a book component, and AddItem moves the item into the UITable, re-lays out
 * the table and files the item into a per-kind list. Awake gives every child drag area a click
 * handler that releases the shared home drag scroll. Start marks the panel as started once its
 * parent scroll view has been looked up, and callers poll that through Started.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Home.Controller {
  public class PanelController : UIBase {
    public GameObject mBookPrefab;
    [SerializeField, ObjectSet("ScrollView_Genre")]
    private UIScrollView mScrollView;
    [SerializeField, ObjectSet("ScrollView_Genre")]
    private UIPanel mScrollViewPanel;
    [SerializeField, ObjectSet("TableListItem_Book")]
    private UITable mTable;
    [SerializeField, ObjectSet("Label_Genre")]
    private UILabel mGenreLabel;
    private UIScrollView mParentScrollView;
    private List<BookItem> mBookItemList;
    private List<DownloadBookItem> mExternalBookItemList;
    private List<EnquateBookItem> mQuestionBookItemList;
    private List<NoticeBookItem> mSnsBookItemList;
    private bool _started;

    public UIScrollView ParentScrollView {
      get { return mParentScrollView; }
      private set { mParentScrollView = value; }
    }
    public bool Started {
      get { return _started; }
    }

    void Awake() {
      mBookItemList = new List<BookItem>();
      mExternalBookItemList = new List<DownloadBookItem>();
      mQuestionBookItemList = new List<EnquateBookItem>();
      mSnsBookItemList = new List<NoticeBookItem>();

      var dragScrollViews = GetComponentsInChildren<UIDragScrollView>();
      foreach (var dragScrollView in dragScrollViews) {
        if (dragScrollView == null) {
          continue;
        }
        dragScrollView.onClickEventDelegate = new EventDelegate.Callback(()=>{
          if (HomeDragScroll.Instance != null) {
            HomeDragScroll.Instance.ReleaseDragScroll();
          }
          return;
        });
      }
      _started = false;
    }

    void Start() {
      // _started is set only after the parent lookup, so Started being true means ParentScrollView
      // has already been searched for.
      mParentScrollView = GetComponentInParent<UIScrollView>();
      _started = true;
    }

    void Update() {
    }

    public void SetGenreText(string text) {
      if (mGenreLabel == null) {
        return;
      }
      mGenreLabel.text = text;
    }

    public GameObject CreateItem(int no) {
      // The instance starts under this panel at local y 10000, which keeps it away from the
      // visible row until AddItem reparents it into the table.
      GameObject obj = BehaviourBase.Instantiate(mBookPrefab, transform);
      obj.transform.name = "BookItem_" + no;
      Transform tr = obj.transform;
      tr.localPosition = new Vector3(tr.localPosition.x, 10000, tr.localPosition.z);
      return obj;
    }

    public void AddItem(GameObject obj) {
      Transform tr = obj.transform;
      // Passing false keeps the local position under the table; MarkParentAsChanged lets NGUI
      // widgets pick up the new parent before Reposition lays out the table.
      tr.SetParent(mTable.transform, false);
      NGUITools.MarkParentAsChanged(tr.gameObject);
      mTable.Reposition();

      // The item goes into the first matching list, checked in the order BookItem,
      // DownloadBookItem, EnquateBookItem, NoticeBookItem, and the method returns there.
      BookItem book = obj.GetComponent<BookItem>();
      if (book != null) {
        // 本棚に移動
        mBookItemList.Add(book);
        return;
      }
      else {
        DownloadBookItem external = obj.GetComponent<DownloadBookItem>();
        if (external != null) {
          // ExternalAppに移動
          mExternalBookItemList.Add(external);
          return;
        }
        else {
          EnquateBookItem enquate = obj.GetComponent<EnquateBookItem>();
          if (enquate != null) {
            // アンケートに移動
            mQuestionBookItemList.Add(enquate);
            return;
          }
          else {
            NoticeBookItem sns = obj.GetComponent<NoticeBookItem>();
            if (sns != null) {
              // SNSに移動
              mSnsBookItemList.Add(sns);
              return;
            }
          }
        }
      }

      // Only objects with none of the four components reach this point. Each of the four blocks
      // below rewrites x, so the last one decides: x ends as GetScrollLastX() plus the object's
      // right bound when the SNS list is non-empty, otherwise 0.
      if (mBookItemList.Count > 0) {
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(tr);
        Vector3 pos = tr.localPosition;
        pos.x = GetScrollLastX() + b.max.x;
        tr.localPosition = pos;
      }
      else {
        Vector3 pos = tr.localPosition;
        pos.x = 0;
        tr.localPosition = pos;
      }

      if (mExternalBookItemList.Count > 0) {
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(tr);
        Vector3 pos = tr.localPosition;
        pos.x = GetScrollLastX() + b.max.x;
        tr.localPosition = pos;
      }
      else {
        Vector3 pos = tr.localPosition;
        pos.x = 0;
        tr.localPosition = pos;
      }

      if (mQuestionBookItemList.Count > 0) {
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(tr);
        Vector3 pos = tr.localPosition;
        pos.x = GetScrollLastX() + b.max.x;
        tr.localPosition = pos;
      }
      else {
        Vector3 pos = tr.localPosition;
        pos.x = 0;
        tr.localPosition = pos;
      }

      if (mSnsBookItemList.Count > 0) {
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(tr);
        Vector3 pos = tr.localPosition;
        pos.x = GetScrollLastX() + b.max.x;
        tr.localPosition = pos;
      }
      else {
        Vector3 pos = tr.localPosition;
        pos.x = 0;
        tr.localPosition = pos;
      }
    }

    /// <summary>
    /// Scrolls back to the start; the false argument leaves the scroll bars unchanged.
    /// </summary>
    public void ResetScrollView() {
      if (mScrollView == null) {
        return;
      }
      mScrollView.SetDragAmount(0, 0, false);
    }

    /// <summary>
    /// Left edge of the last BookItem in panel space, found as its local x plus its bounds' min x;
    /// 0 when no BookItem has been added.
    /// </summary>
    private float GetScrollLastX() {
      if (mBookItemList.Count <= 0) {
        return 0;
      }
      BookItem book = mBookItemList[mBookItemList.Count - 1];
      Bounds b = NGUIMath.CalculateRelativeWidgetBounds(book.transform);
      return book.transform.localPosition.x + b.min.x;
    }

  }
}
