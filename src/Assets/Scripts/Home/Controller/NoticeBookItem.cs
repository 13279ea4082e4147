/*
 * Turns a book tile into a fixed notice entry that opens the official notice modal when clicked.
 * Initialize finds the BookController, registers the click callback and initializes the
 * controller; SetupSnsData needs that controller and hides every badge, then sets a localized
 * title and a fixed thumbnail.
 */
using UnityEngine;
using System.Collections;
using Home.Modal;

using InfoGetHomeData = Network.Api.InfoGetHomeData;

namespace Home.Controller
{
	public class NoticeBookItem : BehaviourBase
	{
        /// <summary> ブックアイテム </summary>
		private BookController mBookCtrl;


		void Awake () {
		}

		protected override void OnDestroy()
		{
			if (mBookCtrl != null)
			{
				mBookCtrl.UnregistOnClickEvent();
			}
			base.OnDestroy();
		}

		// 初期化済 ブックアイテム取得
		public void Initialize()
		{
			if (mBookCtrl == null)
			{
				mBookCtrl = GetComponent<BookController>();
			}

			if (mBookCtrl != null)
			{
				mBookCtrl.RegistOnClickEvent(BookClick_Callback);
			}

			mBookCtrl.Initialize();
		}
		/// <summary>
		/// False until Initialize has found the controller and the controller reports ready.
		/// </summary>
		public bool IsReady()
		{
			return mBookCtrl != null && mBookCtrl.IsReady();
		}

		public void SetupSnsData()
		{
			mBookCtrl.SetComingSoonIcon( false );
			mBookCtrl.SetNewIcon  ( false );
			mBookCtrl.SetDiaIcon( false );
			mBookCtrl.SetBoostIcon( false );
            mBookCtrl.SetCompleteIcon(false);
            mBookCtrl.SetPrIcon(false);

			mBookCtrl.SetTitleText(SceneHome.GetLocalize("BOOKNAME_MYSHELF"));
			mBookCtrl.LoadTexture( "book_thumbnail_notice" );
		}

		private void BookClick_Callback()
		{
			StartCoroutine(OpenSnsModal());
		}

		/// <summary>
		/// Waits frame by frame until the modal reports ready, then starts its In coroutine.
		/// </summary>
		IEnumerator OpenSnsModal()
		{
			OfficialNoticeModal modal = ModalManager.GetOfficialNoticeModal();
			yield return new WaitWhile(() => !modal.IsReady());
			StartCoroutine(modal.In());
		}
	}
}
