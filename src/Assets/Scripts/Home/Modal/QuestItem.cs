/*
 * Holds one quest's data and copies it into the QuestListItem on the same object: a progress line
 * chosen by quest type, the description, and either a countdown to the close time or a no-deadline
 * text. Initialize works only once, and later calls return at once.
 */
namespace Home.Modal
{
	using UnityEngine;
	using static Network.Api.InfoGetHomeData;
	
	public class QuestItem : BehaviourBase
	{
        private QuestListItem mQuestItemCtrl = null;

		private bool _started;
		private bool _initialized;
		
		private Quest _questData;
		
		public bool Started { get { return _started; } }
		public bool Initialized { get { return _initialized; } }
		
		public Quest QuestData
		{
			get
			{
				return _questData;
			}
			
			set
			{
				_questData = value;
			}
		}
		
		public System.Action OnUpdateEvent { private get; set; }
		
		void Awake ()
		{
			_started = false;
			_initialized = false;
		}
		
		void Start ()
		{
			_started = true;
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy();
		}

		public void Initialize ()
		{
			if (_initialized == true) return;

            if (mQuestItemCtrl == null)
            {
                mQuestItemCtrl = gameObject.GetComponent <QuestListItem>();
            }
			string progress = "{0}/{1}";

			// Types 1 to 4 pick a localized progress format. Any other type keeps the plain form,
			// so a value of 3 and a max_value of 10 give "3/10".
			if (_questData.type == 1)
			{
				progress = SceneHome.GetLocalize("MODAL_QUEST_ITEM");
			}
			else if (_questData.type == 2)
			{
				progress = SceneHome.GetLocalize("MODAL_QUEST_CHAPTER");
			}
			else if (_questData.type == 3)
			{
				progress = SceneHome.GetLocalize("MODAL_QUEST_BOOK");
			}
			else if (_questData.type == 4)
			{
				progress = SceneHome.GetLocalize("MODAL_QUEST_SHARE");
			}

			progress = string.Format(progress, _questData.value, _questData.max_value);
			mQuestItemCtrl.SetProgress(progress);
			mQuestItemCtrl.SetMissionExplain(_questData.text);
			
			if (string.IsNullOrEmpty(_questData.close) == true)
			{
				mQuestItemCtrl.SetNoneTime();
			}
			else
			{
				System.DateTime close = _questData.Close;
				mQuestItemCtrl.SetTimeLeft(close);
				
				// The refresh callback is passed on only while the deadline is still ahead, so a
				// quest that has already expired does not get it.
				if (close > GameTimer.Now && OnUpdateEvent != null)
				{
					mQuestItemCtrl.OnUpdateEvnet = OnUpdateEvent;
				}
			}

			_initialized = true;
		}

		public bool IsReady ()
		{
			return _started;
		}

        
	}
}
