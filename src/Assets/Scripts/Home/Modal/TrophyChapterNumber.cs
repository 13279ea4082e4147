/*
 * Builds one chapter's section of the trophy list: a chapter heading and a grid of trophy icons.
 * Initialize turns trophy meta entries into the per-book trophy states and sorts them by
 * asc_order. For each state it instantiates the prefab with CreateTrophy, then places and
 * initializes it with AddTrophy. GetTableHeight reports the section's height so the section can be
 * laid out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Network.Api;
using Network;

namespace Home.Modal
{
	/// <summary>読書記念品で一章分の記念品をまとめる。</summary>
	public class TrophyChapterNumber : UIBase
	{
		[SerializeField]
		private GameObject mTrophyPrefab = null;

		[SerializeField,ObjectSet("Table")]
		private UITable mTable = null;

		[SerializeField, ObjectSet( "Table/ChapterNumber" )]
		private UILabel mChapterNumberLbl = null;

		[SerializeField, ObjectSet( "Table/Grid_TrophyButton" )]
		private UIGrid mGrid = null;

		/// <summary>
		/// Created in Awake and appended to by AddTrophy.
		/// </summary>
		private List<TrophyItem> mTrophyList = null;

		private void Awake()
		{
			mTrophyList = new List<TrophyItem>();
		}

		private void Start()
		{
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		/// <summary>初期化</summary>
		public void Initialize( InfoGetMetaData.Trophy[] trophy_metaes )
		{
			List<InfoGetHomeData.Trophy> showTropyList = new List<InfoGetHomeData.Trophy> ();
			for (int i = 0; i < trophy_metaes.Length; i++) {
				// Null meta entries are skipped, so fewer icons can be shown than the array holds.
				if(trophy_metaes[i]==null){
					// マスターデータがない場合は表示しない。
					continue;
				}
			
				var trophy_state = InGamePollingManager.HomeDataChache.GetBook (trophy_metaes[i].book_id).GetTrophy(trophy_metaes[i].id);
                            showTropyList.Add( trophy_state );
 			}

                    //asc_order  ソートした順に表示するため
                    InfoGetHomeData.Trophy[]	sortTropyList
				= showTropyList.OrderBy(trophy => trophy.asc_order).ToArray();
			
                    // Example: states with asc_order 3, 1 and 2 are created in the order 1, 2, 3;
                    // OrderBy keeps equal values in their input order.
                    foreach( InfoGetHomeData.Trophy trophy_sort in sortTropyList )
                    {
				GameObject trophyObj = CreateTrophy(); 
				AddTrophy( trophyObj, trophy_sort );
			}
		}

		/// <summary>記念品オブジェクトを作成する</summary>
		/// <returns>記念品オブジェクト</returns>
		public GameObject CreateTrophy()
		{
			GameObject trophyObj = Instantiate( mTrophyPrefab, transform );

			// UIGridが整列時に位置を取ってこれるように再配置前の最終位置を大きく設定しておく
			Transform resizeTransform = trophyObj.transform;
			resizeTransform.localPosition = new Vector3( resizeTransform.localPosition.x, 10000f, resizeTransform.localPosition.z );
			
			return trophyObj;
		}

		/// <summary>記念品オブジェクトを記念品一覧に追加する</summary>
		/// <param name="trophyObj">記念品オブジェクト</param>
		/// <param name="trophy">記念品ステータス</param>
		public void AddTrophy( GameObject trophyObj, InfoGetHomeData.Trophy trophy )
		{			
			Transform objTransform = trophyObj.transform;
			// Reparented into the grid keeping its local values; NGUI is then told the parent
			// changed, and the grid is laid out again after each addition.
			objTransform.SetParent( mGrid.transform, false );

			NGUITools.MarkParentAsChanged( objTransform.gameObject );
			mGrid.Reposition();

			TrophyItem trophyItem = trophyObj.GetComponent<TrophyItem>();
			// The item gets the enclosing TrophyModal before Initialize, so its taps can reach the
			// modal.
			trophyItem.TrophyModal = GetComponentInParent<TrophyModal>();
			trophyItem.Initialize( trophy );

			mTrophyList.Add( trophyItem );
		}

		/// <summary>テーブルの全体のサイズを取得する</summary>
		/// <returns>テーブルの高さ</returns>
		public float GetTableHeight()
		{
			if( mTable == null )
			{
				// Without a table the height is 0.
				return 0;
			}

			// Measured from the widget bounds under the table, relative to the table; only the
			// vertical size is returned.
			Bounds tableBounds	= NGUIMath.CalculateRelativeWidgetBounds( mTable.transform, true );
			return tableBounds.size.y;
		}

		/// <summary>章番号を設定する</summary>
		/// <param name="chapter_no">章番号</param>
		public void SetChapterNo( int chapter_no )
		{
			string chapterNumber = string.Format( SceneHome.GetLocalize( "MODAL_CHAPTER_0307" ), chapter_no );
			mChapterNumberLbl.text = chapterNumber;
		}
	}
}
