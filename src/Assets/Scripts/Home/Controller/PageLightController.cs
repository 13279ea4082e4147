/*
 * Shows one page indicator dot per page on an NGUI grid and lights the dot for the current page.
 * CreateLights adds the dots and keeps their objects and sprites in parallel lists. SetPage
 * switches sprite names by index, and ClearAllPageLights removes every dot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Home.Controller {
  public class PageLightController : UIBase {
    [SerializeField]
    private GameObject mLightPrefab;
    [SerializeField, ObjectSet("01_Grid_Page_Dot")]
    private UIGrid mGrid;
    private List<GameObject> mObjList;
    private List<UISprite> mSpriteList;

    private readonly string LightOnName = "home_pagedot_on";
    private readonly string LightOffName = "home_pagedot_off";

    void Awake() {
      mObjList = new List<GameObject>();
      mSpriteList = new List<UISprite>();
      // Alphabetic sorting with the zero-padded names page_00, page_01, … keeps grid order equal
      // to creation order for up to 100 dots.
      mGrid.sorting = UIGrid.Sorting.Alphabetic;
    }
    
    void Start () {
    }
        
    void Update () {	
    }

    protected override void OnDestroy() {
      base.OnDestroy();

      foreach (var obj in mObjList) {
        Destroy(obj);
      }
      mObjList.Clear();
      mObjList = null;
    }

    public void CreateLights(int cnt, int depth) {
      for (int i = 0; i < cnt; i++) {
        GameObject obj = NGUITools.AddChild(mGrid.gameObject, mLightPrefab);
        obj.name = string.Format("page_{0:D2}", i);
        obj.GetComponent<UIWidget>().depth = depth;
        mObjList.Add(obj);

        var sprite = obj.GetComponentInChildren<UISprite>();
        mSpriteList.Add(sprite);
        mGrid.Reposition();
      }
    }

    public void SetPage(int page) {
      for (int i = 0; i < mSpriteList.Count; i++) {
        // Only the dot at index page is on; a page outside 0..Count-1 leaves every dot off.
        mSpriteList[i].spriteName = i == page ? LightOnName : LightOffName;
      }
    }

    public void ClearAllPageLights() {
      if (mObjList == null) {
        return;
      }
      foreach (var obj in mObjList) {
        // Destroy is deferred to the end of the frame, so the dot is detached first; otherwise the
        // Reposition below would still lay it out.
        obj.transform.parent = null;
        Destroy(obj);
      }
      mObjList.Clear();
      mSpriteList.Clear();

      if (mGrid != null) {
        mGrid.Reposition();
      }
    }

  }
}
