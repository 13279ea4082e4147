/*
 * Hosts a grid of book tiles under a genre label on the home screen. A caller creates each tile
 * with CreateItem and passes it to AddItem, which parents it into the grid, lays it out again and
 * files it by its item type. CalculateGridMaxLine sets the column count from a width, and
 * AdjustPositionFromRawLimit then picks the grid's x offset from that count.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Home.Controller
{
	public class NoScrollPanelController : UIBase {
		[SerializeField]
		GameObject bookPrefab;

		[SerializeField, ObjectSet("set/Anchor/Table")]
		UITable mTable;
	
		[SerializeField, ObjectSet("set/Anchor/Table/Grid_ListItem_Book")]
		UIGrid mGrid;

		[SerializeField, ObjectSet("set/Anchor/Genre/Label_Genre")]
		UILabel mGenreLabel;
		
		List<BookItem> mBookItemList;
		List<DownloadBookItem> mExternalBookItemList;
		List<EnquateBookItem> mQuestionBookItemList;
		List<NoticeBookItem> mSnsBookItemList;

		/// <summary> 起動が完了したか </summary>
		private bool _started;
		public bool Started { get { return _started; } }

		void Awake () {
			mBookItemList = new List<BookItem>();
			mExternalBookItemList = new List<DownloadBookItem>();
			mQuestionBookItemList = new List<EnquateBookItem>();
			mSnsBookItemList = new List<NoticeBookItem>();
			
			// Only children that are active at Awake get the click delegate, which releases the
			// home drag scroll; tiles added later through AddItem are not covered.
			UIDragScrollView[] dragScrollViews = GetComponentsInChildren<UIDragScrollView>();
			foreach( UIDragScrollView dragScrollView in dragScrollViews ){
				if( dragScrollView == null ){ continue; }
				dragScrollView.onClickEventDelegate = delegate(){
					if( HomeDragScroll.Instance != null ){ HomeDragScroll.Instance.ReleaseDragScroll(); }
				};
			}

			_started = false;
		}
		
		void Start()
		{
			_started = true;
		}

		/// <summary>
		/// 起動が終わっているか.起動が終わらないと制御できないものを使う時に使用する
		/// </summary>
		/// <returns></returns>
		public bool IsReady()
		{
			return _started;
		}

		void Update () {
		}
		
		public void SetGenreText( string text ){
			if( mGenreLabel == null ){ return; }
			mGenreLabel.text = text;
		}
		
		/// <summary>
		/// no is used only in the object name; the tile starts at local y 10000 until the grid
		/// repositions it.
		/// </summary>
		public GameObject CreateItem( int no ){
			GameObject book = Instantiate(bookPrefab,transform);
		    book.name = "BookItem_" + no;
			Transform obj_transform = book.transform;
			obj_transform.localPosition = new Vector3 (obj_transform.localPosition.x, 10000f, obj_transform.localPosition.z);
			
			return book;
		}
		
		/// <summary>
		/// Tiles are filed by the first component found, in the order BookItem, DownloadBookItem,
		/// EnquateBookItem, NoticeBookItem; an object with none of them is still parented and laid
		/// out but kept in no list.
		/// </summary>
		public void AddItem(GameObject obj){
			Transform item_transform = obj.transform;
			item_transform.SetParent(mGrid.transform, false);
			NGUITools.MarkParentAsChanged(item_transform.gameObject);
			mTable.Reposition();
			mGrid.Reposition();
			
			BookItem bookItem = obj.GetComponent<BookItem>();
			if( bookItem != null ){
				mBookItemList.Add(bookItem);
				return;
			}
			
			DownloadBookItem extItem = obj.GetComponent<DownloadBookItem>();
			if( extItem != null ){
				mExternalBookItemList.Add(extItem);
				return;
			}
			
			EnquateBookItem queItem = obj.GetComponent<EnquateBookItem>();
			if( queItem != null ){
				mQuestionBookItemList.Add(queItem);
				return;
			}
			
			NoticeBookItem snsItem = obj.GetComponent<NoticeBookItem>();
			if( snsItem != null ){
				mSnsBookItemList.Add(snsItem);
				return;
			}
		}

		/// <summary>
		/// UIGrid を設置可能な本の冊数でリミットをかける
		/// </summary>
		/// <param name="screen_width">Screen width.</param>
		public void CalculateGridMaxLine(float screen_width)
		{
			// Only raises maxPerLine while one more cell fits, e.g. width 1000 and cellWidth 240
			// from 1 reach 4, since 5×240=1200 exceeds the width.
			while (screen_width >= (mGrid.maxPerLine + 1) * mGrid.cellWidth)
			{
				mGrid.maxPerLine++;
			}
		}

		/// <summary>
		/// リミットから位置調整
		/// </summary>
		public void AdjustPositionFromRawLimit()
		{
			// Up to 3 columns puts the grid at x 95, and 4 or more at x -26; the panel itself
			// always goes to x 0. Call it after CalculateGridMaxLine.
			if (mGrid.maxPerLine <= 3)
			{
				this.gameObject.transform.localPosition = new Vector3(0.0f, this.gameObject.transform.localPosition.y, this.gameObject.transform.localPosition.z);
				mGrid.transform.localPosition = new Vector3(95.0f, mGrid.transform.localPosition.y, mGrid.transform.localPosition.z);
			}
			else if (mGrid.maxPerLine >= 4)
			{
				this.gameObject.transform.localPosition = new Vector3(0.0f, this.gameObject.transform.localPosition.y, this.gameObject.transform.localPosition.z);
				mGrid.transform.localPosition = new Vector3(-26.0f, mGrid.transform.localPosition.y, mGrid.transform.localPosition.z);
			}
		}
	}
}
