/*
 * Builds and tracks the "other" genre shelf on the home screen. It is hosted by a scrolling
 * PanelController or a NoScrollPanelController on the same GameObject, and the scrolling one wins
 * when both exist. Awake finds the controllers and creates the lists. SetupOtherGenreData then
 * sets the title and fills the shelf with enquete books, one SNS book and external app books,
 * adding each to the controller and to its own list. Initialize and the readiness checks later
 * walk those lists, so they see nothing until setup has run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Home.Controller {
  public class OtherGenreItem : BehaviourBase {
    private PanelController _panelCtrl;
    private NoScrollPanelController _noScrollPanelCtrl;
    /// <summary>
    /// Each list holds the book components created by the matching Setup method, in the order they
    /// were added; Initialize and IsReadyBooks walk them.
    /// </summary>
    private List<EnquateBookItem> mEnquateList;
    private List<NoticeBookItem> mSnsList;
    private List<DownloadBookItem> mOtherList;

    public PanelController PanelCtrl {
      get { return _panelCtrl; }
    }
    public NoScrollPanelController NoScrollPanelCtrl {
      get { return _noScrollPanelCtrl; }
    }

    /// <summary>
    /// Either lookup may return null; every later method branches on which controller was found,
    /// checking the scrolling one first.
    /// </summary>
    void Awake() {
      _panelCtrl = GetComponent<PanelController>();
      _noScrollPanelCtrl = GetComponent<NoScrollPanelController>();

      mEnquateList = new List<EnquateBookItem>();
      mSnsList = new List<NoticeBookItem>();
      mOtherList = new List<DownloadBookItem>();
    }

    void Start () {
    }
	
    void Update () {	
    }

    protected override void OnDestroy() {
      base.OnDestroy();
    }

    /*****************************************************
     * 本棚情報の初期化
     *****************************************************/
    public void Initialize() {
      // Calls Initialize and then the kind-specific setup on each book built by
      // SetupOtherGenreData; before setup the lists are empty and nothing happens.
      foreach (var enquate in mEnquateList) {
        enquate.Initialize();
        enquate.SetupQuestionData();
      }

      foreach (NoticeBookItem sns in mSnsList) {
        sns.Initialize();
        sns.SetupSnsData();
      }

      foreach (DownloadBookItem other in mOtherList) {
        other.Initialize();
        other.SetupOtherData();
      }
    }

    /// <summary>
    /// Order matters: the genre title and, for the non-scrolling panel, the grid line count are set
    /// before any book is added. Then enquete books, a single SNS book and the external app books
    /// are appended, in that order.
    /// </summary>
    public void SetupOtherGenreData(Network.Api.InfoGetHomeData.Enquete[] enquate_dataes, Network.Api.InfoGetHomeData.Sns[] sns_dataes, Network.Api.InfoGetHomeData.Other[] other_dataes) {
      var genre_name = SceneHome.GetLocalize("TITLE_OTHER");

      if (_panelCtrl != null) {
        _panelCtrl.SetGenreText(genre_name);
      }
      else if (_noScrollPanelCtrl != null) {
        // The grid width prefers the UI root's actual screen width, rounded to a whole number, and
        // falls back to Screen.width when no root is current.
        float width = Screen.width;
        if (UI.Root.Current != null) {
          width = Mathf.RoundToInt(UI.Root.Current.GetActualScreenSize().x);
        }
        _noScrollPanelCtrl.CalculateGridMaxLine(width);
        _noScrollPanelCtrl.SetGenreText(genre_name);
      }
      SetupQuestionData(enquate_dataes);
      SetupSnsBookData();
      SetupExternalAppBookData(other_dataes);
    }

    /// <summary>
    /// True once the hosting controller has run its Start; with no controller found there is
    /// nothing to wait for, so it reports ready.
    /// </summary>
    public bool IsReady() {
      if (_panelCtrl != null) {
        return (_panelCtrl != null && _panelCtrl.Started);
      }
      else if (_noScrollPanelCtrl != null) {
        return (_noScrollPanelCtrl != null && _noScrollPanelCtrl.Started);
      }

      return true;
    }

    /// <summary>
    /// Returns false at the first book that is not ready yet; null entries, which include book
    /// components Unity has already destroyed, are skipped rather than blocking readiness.
    /// </summary>
    public bool IsReadyBooks() {
      foreach (var book in mEnquateList) {
        if (book == null) {
          continue;
        }

        if (!book.IsReady()) {
          return false;
        }
      }

      foreach (var book in mSnsList) {
        if (book == null) {
          continue;
        }

        if (!book.IsReady()) {
          return false;
        }
      }

      foreach (var book in mOtherList) {
        if (book == null) {
          continue;
        }

        if (!book.IsReady()) {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Only the non-scrolling panel has this adjustment; with a scrolling panel the call does
    /// nothing.
    /// </summary>
    public void AdjustPositionFromRawLimit() {
      if (_noScrollPanelCtrl != null) {
        _noScrollPanelCtrl.AdjustPositionFromRawLimit();
      }
    }

    /// <summary>
    /// The three Create methods share one pattern: the controller instantiates its book prefab
    /// named with no, and the matching book component is added on top; null comes back when neither
    /// controller exists.
    /// </summary>
    private GameObject CreateExternalAppBook(int no) {
      if (_panelCtrl != null) {
        GameObject obj = _panelCtrl.CreateItem(no);
        obj.AddComponent<DownloadBookItem>();
        return obj;
      }
      else if (_noScrollPanelCtrl != null) {
        GameObject obj = _noScrollPanelCtrl.CreateItem(no);
        obj.AddComponent<DownloadBookItem>();
        return obj;
      }
      return null;
    }

    private GameObject CreateQuestionBook(int no) {
      if (_panelCtrl != null) {
        GameObject obj = _panelCtrl.CreateItem(no);
        obj.AddComponent<EnquateBookItem>();
        return obj;
      }
      else if (_noScrollPanelCtrl != null) {
        GameObject obj = _noScrollPanelCtrl.CreateItem(no);
        obj.AddComponent<EnquateBookItem>();
        return obj;
      }
      return null;
    }

    private GameObject CreateSnsBook(int no) {
      if (_panelCtrl != null) {
        GameObject obj = _panelCtrl.CreateItem(no);
        obj.AddComponent<NoticeBookItem>();
        return obj;
      }
      else if (_noScrollPanelCtrl != null) {
        GameObject obj = _noScrollPanelCtrl.CreateItem(no);
        obj.AddComponent<NoticeBookItem>();
        return obj;
      }
      return null;
    }

    private void SetupExternalAppBookData(Network.Api.InfoGetHomeData.Other[] other_dataes) {
      if (other_dataes == null) {
        return;
      }
      if (other_dataes.Length <= 0) {
        return;
      }
      // LINQ orderby is a stable sort, so entries with equal asc_order keep their array order;
      // e.g. asc_order values 3, 1, 3 become 1, 3, 3 with the two 3s in their original order.
      var lst = new List<Network.Api.InfoGetHomeData.Other>(from other in other_dataes orderby other.asc_order select other);

      for (int i = 0; i < lst.Count; ++i) {
        // Numbering starts at 1 for each kind, so the n-th sorted entry gets item number n.
        var bookObj = CreateExternalAppBook(i + 1);
        var book_item = bookObj.GetComponent<DownloadBookItem>();

        book_item.OtherData = lst[i];
        mOtherList.Add(book_item);
                
        if (_panelCtrl != null) {
          _panelCtrl.AddItem(bookObj);
        }
        else if (_noScrollPanelCtrl != null) {
          _noScrollPanelCtrl.AddItem(bookObj);
        }
      }
    }

    /**
     * 本棚情報の生成
     **/
    private void SetupQuestionData(Network.Api.InfoGetHomeData.Enquete[] enquete_dataes) {
      if (enquete_dataes == null) {
        return;
      }
      if (enquete_dataes.Length <= 0) {
        return;
      }
      // Sorted like the external app data, so the shelf follows asc_order rather than array order.
      var lst = new List<Network.Api.InfoGetHomeData.Enquete>(from enquate in enquete_dataes orderby enquate.asc_order select enquate);

      for (int i = 0; i < lst.Count; ++i) {
        var bookObj = CreateQuestionBook(i + 1);
        var book_item = bookObj.GetComponent<EnquateBookItem>();

        book_item.QuestionData = lst[i];
        mEnquateList.Add(book_item);

        if (_panelCtrl != null) {
          _panelCtrl.AddItem(bookObj);
        }
        else if (_noScrollPanelCtrl != null) {
          _noScrollPanelCtrl.AddItem(bookObj);
        }
      }
    }

    /// <summary>
    /// Exactly one SNS book is created per call and it gets no data here; its content comes from
    /// SetupSnsData when Initialize runs.
    /// </summary>
    private void SetupSnsBookData() {
      var bookObj = CreateSnsBook(1);

      var book_item = bookObj.GetComponent<NoticeBookItem>();
      mSnsList.Add(book_item);
      
      if (_panelCtrl != null) {
        _panelCtrl.AddItem(bookObj);
      }
      else if (_noScrollPanelCtrl != null) {
        _noScrollPanelCtrl.AddItem(bookObj);
      }
    }

  }
}
