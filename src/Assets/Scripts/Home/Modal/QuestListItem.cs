/*
 * Displays one quest row: progress text, description and a time-left label. SetTimeLeft builds a
 * localized days/hours/minutes/seconds format and stores the close time. After that, Update
 * redraws the countdown every frame until the close time passes, then fires OnUpdateEvnet once and
 * clears it. SetNoneTime shows a no-deadline text and sets the close time to DateTime.MinValue,
 * which stops the per-frame work.
 */
namespace Home.Modal
{
    using UnityEngine;
    using System;
    using System.Text;
    using static Network.Api.InfoGetHomeData;

    public class QuestListItem : UIBase
    {
        [SerializeField, ObjectSet("Icon_Reward")]
        private UISprite mIconSprite;
        [SerializeField, ObjectSet("Label_Progress")]
        private UILabel mProgressLbl;
        [SerializeField, ObjectSet("Label_Text")]
        private UILabel mTextLbl;
        [SerializeField, ObjectSet("Label_TimeLeft")]
        private UILabel mTimeLeftLbl;


        private bool _started;
        private string mLeftTimeString;
        /// <summary>
        /// DateTime.MinValue, which is also the default, means there is no countdown, so Update
        /// does nothing until SetTimeLeft sets a real time.
        /// </summary>
        private System.DateTime mCloseTime;

        public bool Started { get { return _started; } }
        public System.Action OnUpdateEvnet{ private get; set; }

        void Awake ()
        {
            _started = false;
            mLeftTimeString = string.Empty;
        }

        void Start ()
        {
            _started = true;
        }
        
        void Update()
        {
            if (mCloseTime == DateTime.MinValue)
            {
                return;
            }

            UpdateMissionTermInfo();
        }

        public void SetProgress(string progress)
        {
            if(mProgressLbl == null)
                return;

            mProgressLbl.text = progress;
        }

        public void SetMissionExplain(string explain)
        {
            if(mTextLbl == null)
                return;

            mTextLbl.text = explain;
        }

        public void SetTimeLeft(System.DateTime close)
        {
            if(mTimeLeftLbl == null)
                return;


            var now = GameTimer.Now;
            TimeSpan span = close - now;
                
            // These are the parts of the remaining span, not totals. With 1 day, 2 hours, 3
            // minutes and 4 seconds left they are 1, 2, 3 and 4, and a span already past gives
            // negative parts.
            int days = span.Days;
            int hours = span.Hours;
            int minutes = span.Minutes;
            int seconds = span.Seconds;
			
			StringBuilder sb = new StringBuilder();
 
			sb.Append(SceneHome.GetLocalize("MODAL_QUEST_COUNT"));
            // Slots {0} to {3} take the days, hours, minutes and seconds, and each is followed by
            // its localized unit.
            sb.Append("{0}"+SceneHome.GetLocalize("MODAL_TIME_DAY"));
            sb.Append("{1}"+SceneHome.GetLocalize("MODAL_TIME_HOUR"));
            sb.Append("{2}"+SceneHome.GetLocalize("MODAL_TIME_MINUTE"));
            sb.Append("{3}"+SceneHome.GetLocalize("MODAL_TIME_SECOND"));
            mLeftTimeString = sb.ToString();

            mTimeLeftLbl.text = string.Format(mLeftTimeString, days, hours, minutes, seconds);
            mCloseTime = close;
        }

        public void SetNoneTime()
        {
            if(mTimeLeftLbl == null)
                return;

            mCloseTime = DateTime.MinValue;
            mTimeLeftLbl.text = SceneHome.GetLocalize("MODAL_QUEST_COUNT_NON");
        }

        private void UpdateMissionTermInfo()
        {
            if(mTimeLeftLbl == null)
                return;

            var now = GameTimer.Now;
            TimeSpan span = mCloseTime - now;
                
            int days = span.Days;
            int hours = span.Hours;
            int minutes = span.Minutes;
            int seconds = span.Seconds;

            // Once the deadline is reached the label keeps its last text. The callback is cleared
            // after its call, so it fires only once even though Update keeps running every frame.
            if(mCloseTime <= GameTimer.Now)
            {
                if (OnUpdateEvnet != null)
                {
                	OnUpdateEvnet();
                	OnUpdateEvnet = null;
                }
            }
            else
            {
                mTimeLeftLbl.text = string.Format(mLeftTimeString, days, hours, minutes, seconds);
            }
        }
    }
}
