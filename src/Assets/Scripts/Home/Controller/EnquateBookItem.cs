/*
 * Drives a survey tile on the home shelf. Using its enquete data, it shows the title and
 * thumbnail, hides every book badge, and on tap fills and opens the survey modal. Initialize
 * fetches the BookController on its first call and registers the tap callback, so it must come
 * before SetupQuestionData. QuestionData must also be set beforehand.
 */
using System.Collections;


namespace Home.Controller
{
	/// <summary>
	/// アンケートブックアイテム
	/// </summary>
	public class EnquateBookItem : BehaviourBase
	{
		private BookController mBookCtrl;

		/// <summary>
		/// アンケートデータ
		/// </summary>
		private Network.Api.InfoGetHomeData.Enquete _questionData;
		public Network.Api.InfoGetHomeData.Enquete QuestionData
		{
			get { return _questionData; }
			set { _questionData = value; }
		}
		
		private void Awake()
		{
			_questionData = null;
		}

		protected override void OnDestroy()
		{
			if (mBookCtrl != null)
			{
				mBookCtrl.UnregistOnClickEvent();
			}

			base.OnDestroy();
		}

		/// <summary>
		/// A repeat call keeps the cached BookController and calls RegistOnClickEvent again.
		/// </summary>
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

		//--------------------------------------------------

		/// <summary>
		/// データセットアップ
		/// </summary>
		public void SetupQuestionData()
		{
			mBookCtrl.SetComingSoonIcon(false);
			mBookCtrl.SetNewIcon(false);
			mBookCtrl.SetDiaIcon(false);
			mBookCtrl.SetBoostIcon(false);
			mBookCtrl.SetCompleteIcon(false);
			mBookCtrl.SetPrIcon(false);


			//	タイトル
			mBookCtrl.SetTitleText(_questionData.name);

			//	サムネイル
			mBookCtrl.LoadTexture(QuestionData.thumbnail);
		}
		
		private void BookClick_Callback()
		{
			StartCoroutine(OpenToQuestionSightModal());
		}

		//--------------------------------------------------
		// アンケートModalを開く
		private IEnumerator OpenToQuestionSightModal()
		{
			Modal.SurveyModal modal = Modal.ModalManager.GetSurveyModal();
			// Polls each frame until the survey modal is ready, then fills it from _questionData
			// and opens it without waiting for In to finish.
			yield return new UnityEngine.WaitWhile(() => !modal.IsReady());

			modal.SetupEnquete(_questionData);

			// modalを表示する
			StartCoroutine(modal.In());
		}

	}
}
