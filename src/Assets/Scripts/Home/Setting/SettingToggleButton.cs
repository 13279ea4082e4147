/*
 * Wraps an NGUI UIToggle on the same GameObject and turns its onChange event into two callbacks,
 * one for each state. Awake connects OnChange to the toggle, and the owner supplies both callbacks
 * and the on and off captions.
 */
using System;
using UnityEngine;

namespace Home.Setting
{
    [RequireComponent(typeof(UIToggle))]
    public class SettingToggleButton : UIBase
    {

        private UIToggle mToggleBtn;

        [SerializeField]
        private UILabel mLeftOnLbl;
        [SerializeField]
        private UILabel mLeftOffLbl;

        [SerializeField]
        private UILabel mRightOnLbl;
        [SerializeField]
        private UILabel mRightOffLbl;

        /// <summary>
        /// Each callback can only be set, and every assignment replaces the previous one. A null
        /// callback is skipped.
        /// </summary>
        private Action _onTrueEvent;

        private Action _onFalseEvent;
        public Action OnTrueEvent { set { _onTrueEvent = value; } }

        public Action OnFalseEvent { set { _onFalseEvent = value; } }

        void Awake()
        {
            mToggleBtn = GetComponent<UIToggle>();

            EventDelegate.Set(mToggleBtn.onChange, OnChange);
        }

        /// <summary>
        /// The left and right label pairs get the same on and off texts, and any label that is not
        /// assigned is skipped.
        /// </summary>
        public void SetButtonText(string on_btn_txt, string off_btn_txt)
        {
            if(mLeftOnLbl != null) mLeftOnLbl.text = on_btn_txt;
            if(mLeftOffLbl != null)  mLeftOffLbl.text = off_btn_txt;
            
            if(mRightOnLbl != null) mRightOnLbl.text = on_btn_txt;
            if(mRightOffLbl != null) mRightOffLbl.text = off_btn_txt;
        }

        /// <summary>
        /// Assigning value goes through UIToggle, so OnChange and the matching callback can run.
        /// Set with notify false changes the state without raising onChange.
        /// </summary>
        public void SetValue(bool value)
        {
            if (mToggleBtn == null)
                return;

            mToggleBtn.value = value;
        }

        public void Set(bool value, bool notify)
        {
            if (mToggleBtn == null)
                return;
            
            mToggleBtn.Set(value, notify);
        }

        void OnChange()
        {
            if (mToggleBtn == null)
                return;
                         
            if (mToggleBtn.value)
            {
                if (_onTrueEvent != null) _onTrueEvent();
            }
            else
            {
                if (_onFalseEvent != null) _onFalseEvent();
            }

        }
    }
}
