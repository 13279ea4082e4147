/*
 * Drives a tile for an "other" entry on the home shelf. It shows only the entry's title and
 * thumbnail with every badge off, and opens the download-application modal on tap. Initialize
 * looks up the BookController itself and must run before SetupOtherData, which also needs
 * OtherData already set.
 */
using System.Collections;

namespace Home.Controller
{
	/// <summary>
	/// その他ブックアイテム
	/// </summary>
	public class DownloadBookItem : BehaviourBase
	{
		private BookController mBookCtrl;

		/// <summary>
		/// ブックデータ
		/// </summary>
		private Network.Api.InfoGetHomeData.Other _otherData;
		public Network.Api.InfoGetHomeData.Other OtherData
		{
			get { return _otherData; }
			set { _otherData = value; }
		}

		private void Awake()
		{
			_otherData = null;
		}

		protected override void OnDestroy()
		{
			if (mBookCtrl != null)
			{
				mBookCtrl.UnregistOnClickEvent();
			}

			base.OnDestroy();
		}

		public void Initialize()
		{
			if(mBookCtrl == null)
			{
				mBookCtrl = GetComponent<BookController>();
			}

			if (mBookCtrl != null)
			{
				mBookCtrl.RegistOnClickEvent(BookClick_Callback);
			}

			mBookCtrl.Initialize();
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
		public void SetupOtherData()
		{
			// Each badge is cleared explicitly, because this tile uses the same BookController as
			// ordinary books.
			mBookCtrl.SetComingSoonIcon(false);
			mBookCtrl.SetNewIcon(false);
			mBookCtrl.SetDiaIcon(false);
			mBookCtrl.SetBoostIcon(false);
			mBookCtrl.SetCompleteIcon(false);
			mBookCtrl.SetPrIcon(false);


			//	タイトル
			mBookCtrl.SetTitleText(_otherData.name);

			//	サムネイル
			mBookCtrl.LoadTexture(_otherData.thumbnail);
		}
		private void BookClick_Callback()
		{
			StartCoroutine(OpenDownloadModal());
		}

		private IEnumerator OpenDownloadModal()
		{
			Modal.DownloadApplicationModal modal = Modal.ModalManager.GetDownloadApplicationModal();
			yield return new UnityEngine.WaitWhile(() => !modal.IsReady());

			modal.SetupOther(_otherData);

			// The modal's In runs as its own coroutine and is not awaited, so this coroutine ends
			// right after setup.
			StartCoroutine(modal.In());
		}
	}
}
