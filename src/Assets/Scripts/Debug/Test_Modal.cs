/*
 * A debug IMGUI launcher that opens home-screen modals and the common one-button modal with sample
 * arguments. Start loads the "ui" localization set and waits on its callback before setting
 * _started, and OnGUI draws nothing until then. Most buttons fetch a modal from
 * Home.Modal.ModalManager, configure it and run its In coroutine. Others call ModalManager's Open
 * helpers with empty callbacks or instantiate serialized prefabs under this object. While a common
 * modal opened here is showing, OnGUI draws nothing, and the modal's close callback clears
 * commonModal so the buttons come back.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// Test modal.
/// </summary>
public class Test_Modal : MonoBehaviour
{	
	/// <summary>
	/// Instantiated as children of this object by the DataTransfer, Item Check and Get Free
	/// buttons; the Get Free prefab must carry a GetFreeItemModal component.
	/// </summary>
	[SerializeField]
	private GameObject _dataTransferPrefab;

	[SerializeField]
	private GameObject _itemCheckPrefab;

	[SerializeField]
	private GameObject _getFreePrefab;

	/// <summary>
	/// Becomes true only after localization has loaded; until then OnGUI returns at once.
	/// </summary>
	bool _started;
	string labelTitle = string.Empty;
	string labelText = string.Empty;

	Common.Modal.Object commonModal;


	void Awake()
	{
		_started = false;
	}


	IEnumerator Start()
	{
		bool finished = false;
		LocalizeManager.Load( "ui", () => { finished = true;} );
		// The load callback sets a local flag, and WaitWhile polls it so the coroutine resumes
		// only after loading has finished.
		yield return new WaitWhile(() => { return !finished;});

		_started = true;
	}


	void OnGUI()
	{
		if( _started == false )
		{
			return;
		}
		
		// Hides every button while the common modal is open, so only one can be open at a time.
		if (commonModal != null)
		{
			return;
		}


		// Because of the else-if chain, later buttons in the chain are skipped on the pass where
		// an earlier one reports a click, so one click opens at most one modal.
		if (GUI.Button(new Rect( 10.0f, 10.0f, 100.0f, 100.0f), "QuestStart" ))
		{
			var modal = Home.Modal.ModalManager.GetChapterStartModal();
			modal.SetupFromBookId( 1);
			StartCoroutine( modal.In() );
		}
		else if (GUI.Button(new Rect( 10.0f, 120.0f, 100.0f, 100.0f), "Restart" ))
		{
			var modal = Home.Modal.ModalManager.GetRestartModal();
			StartCoroutine( modal.In() );
		}
		else if (GUI.Button(new Rect( 10.0f, 230.0f, 100.0f, 100.0f), "RestartConfirm" ))
		{
			Home.Modal.ModalManager.OpenRestartCheckModal( onClick_cancel:() => {}, onClick_ok:() =>
			{
			} );
		}
		else if (GUI.Button(new Rect( 10.0f, 340.0f, 100.0f, 100.0f), "ReloadRestartConfirm" ))
		{
			Home.Modal.ModalManager.OpenReloadRestartCheckModal(999, onClick_ok:() =>
			{
			} );
		}
		else if (GUI.Button(new Rect( 10.0f, 560.0f, 100.0f, 100.0f), "RestertNotify" ))
		{
			Home.Modal.ModalManager.OpenRestartNotifyModal(() => {} );
		}
		else if (GUI.Button(new Rect( 120.0f, 10.0f, 100.0f, 100.0f), "BeforeBookWarning" ))
		{
			Home.Modal.ModalManager.OpenPrevBookModal( "Book_Test", 99, onClick_cancel:() => {},	onClick_ok:() => {});
		}
		else if (GUI.Button(new Rect( 120.0f, 120.0f, 100.0f, 100.0f), "AdCofirm" ))
		{
			Home.Modal.ModalManager.OpenAdCheckModal( () => {} );
		}
		else if (GUI.Button(new Rect( 120.0f, 230.0f, 100.0f, 100.0f), "Trophy" ))
		{
			var modal = Home.Modal.ModalManager.GetTrophyModal();
			modal.BookId = 1;
			modal.ChapterOrder = 1;
			StartCoroutine( modal.In() );
		}
		else if (GUI.Button(new Rect( 120.0f, 340.0f, 100.0f, 100.0f), "OfficialNotice" ))
		{
			var modal = Home.Modal.ModalManager.GetOfficialNoticeModal();
			StartCoroutine( modal.In() );
		}
		else if (GUI.Button(new Rect( 120.0f, 450.0f, 100.0f, 100.0f), "Survey" ))
		{
			var modal = Home.Modal.ModalManager.GetSurveyModal();
			// Survey, Download and Quest modals are opened with null setup data.
			modal.SetupEnquete( null );
			StartCoroutine( modal.In() );
		}
		else if (GUI.Button(new Rect( 120.0f, 560.0f, 100.0f, 100.0f), "Download" ))
		{
			var modal = Home.Modal.ModalManager.GetDownloadApplicationModal();
			modal.SetupOther( null );
			StartCoroutine( modal.In() );
		}
		else if (GUI.Button(new Rect( 230.0f, 10.0f, 100.0f, 100.0f), "Quest" ))
		{
			var modal = Home.Modal.ModalManager.GetQuestModal();
			modal.QuestData = null;
			StartCoroutine( modal.In() );
		}
		else if (GUI.Button(new Rect( 230.0f, 120.0f, 100.0f, 100.0f), "MissionComplete" ))
		{
			var modal = Home.Modal.ModalManager.GetQuestCompleteModal();
			StartCoroutine( modal.In() );
		}
		else if (GUI.Button(new Rect( 230.0f, 230.0f, 100.0f, 100.0f), "DataTransfer" ))
		{
			// Only instantiated; no In coroutine is started, unlike Get Free below.
			Instantiate( _dataTransferPrefab, gameObject.transform );
		}
		else if (GUI.Button(new Rect( 230.0f, 340.0f, 100.0f, 100.0f), "PasswordIssue" ))
		{
			var modal = Home.Modal.ModalManager.GetPasswordIssueModal();
			StartCoroutine( modal.In() );
		}
		else if (GUI.Button(new Rect( 230.0f, 450.0f, 100.0f, 100.0f), "PasswordDisplay" ))
		{
			var modal = Home.Modal.ModalManager.GetPasswordDisplayModal();
			StartCoroutine( modal.In() );
		}
		else if (GUI.Button(new Rect( 230.0f, 560.0f, 100.0f, 100.0f), "Item Check" ))
		{
			Instantiate( _itemCheckPrefab, gameObject.transform );
		}
		else if (GUI.Button(new Rect( 340.0f, 10.0f, 100.0f, 100.0f), "Get Free" ))
		{
			var obj = Instantiate( _getFreePrefab, gameObject.transform );
			var modal = obj.GetComponent<Common.Modal.GetFreeItemModal>();
			StartCoroutine( modal.In() );
		}
		
		// Title and body typed here are passed to the common modal when it opens.
		labelTitle = GUI.TextField(new Rect( 10.0f, 670.0f, 500.0f, 20.0f ), labelTitle);
		labelText = GUI.TextField(new Rect( 10.0f, 700.0f, 500.0f, 20.0f ), labelText);
		if (GUI.Button(new Rect( 10.0f, 720.0f, 100.0f, 50.0f ), "Common Modal" ))
		{
			// A typed backslash-n sequence is turned into a real line break before the title and
			// text are passed on.
			commonModal = Common.Modal.Manager.OpenOneButton( labelTitle.Replace( "\\n", "\n"), labelText.Replace( "\\n", "\n"), "ok", () => { commonModal = null; } );
		}
	}

}
