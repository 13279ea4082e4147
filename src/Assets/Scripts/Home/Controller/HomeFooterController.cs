/*
 * Drives a four-button footer tab bar (home, bookshelf, help, setting) and turns its presses into
 * static events for other code to handle. Awake publishes the component as the static instance.
 * Initialize then fills each button's off and on labels with localized text and attaches the click
 * handlers, and IsReady reports true only once both Start and Initialize have run. Static
 * SetButtonMode sets which toggle is on, and a click raises its event only when that button's
 * toggle is not already on. On destruction the current instance clears all four events and its
 * static reference.
 */
using UnityEngine;
using System;

namespace Home.Controller
{
public class HomeFooterController : UIBase
{                                                                                                      
	/// <summary>
	/// Selection states passed to SetButtonMode; ALL_OFF turns every toggle off and shows the
	/// all-off base instead of selecting a button.
	/// </summary>
	public enum eButtonMode
	{
		HOME,
		MYBOOKSHELF,
		HELP,
		SETTING,
		ALL_OFF,
	}
	
	private static HomeFooterController		_instance;													//シングルトン変数
	public static HomeFooterController Instance { get { return _instance; } }				//シングルトンプロパティ
	
	[SerializeField][ObjectSet("Anchor/Button_Home")]
	private UIButton			mHomeBtn;
	[SerializeField][ObjectSet("Anchor/Button_Home")]
	private UIToggle			mHomeToggle;
	[SerializeField][ObjectSet("Anchor/Button_MyBookshelf")]
	private UIButton			mMyBookshelfBtn;
	[SerializeField][ObjectSet("Anchor/Button_MyBookshelf")]
	private UIToggle			mBookshelfToggle;
	[SerializeField][ObjectSet("Anchor/Button_Help")]
	private UIButton			mHelpBtn;
	[SerializeField][ObjectSet("Anchor/Button_Help")]
	private UIToggle			mHelpToggle;
	[SerializeField][ObjectSet("Anchor/Button_Setting")]
	private UIButton			mSettingBtn;
	[SerializeField][ObjectSet("Anchor/Button_Setting")]
	private UIToggle			mSettingToggle;
	[SerializeField][ObjectSet("Anchor/Button_Home/Icon_Home/Label_Home")]
	private UILabel			mHomeBtnOffLbl;
	[SerializeField][ObjectSet("Anchor/Button_Home/Base_Footer_Home/Label_Home_on")]
	private UILabel			mHomeBtnOnLbl;
	[SerializeField][ObjectSet("Anchor/Button_MyBookshelf/Icon_MyBookshelf/Label_MyBookshelf")]
	private UILabel			mBookshelfBtnOffLbl;
	[SerializeField][ObjectSet("Anchor/Button_MyBookshelf/Base_Footer_MyBookshelf/Label_MyBookshelf_on")]
	private UILabel			mBookshelfBtnOnLbl;
	[SerializeField][ObjectSet("Anchor/Button_Help/Icon_Help/Label_Help")]
	private UILabel			mHelpBtnOffLbl;
	[SerializeField][ObjectSet("Anchor/Button_Help/Base_Footer_Help/Label_Help_on")]
	private UILabel			mHelpBtnOnLbl;
	[SerializeField][ObjectSet("Anchor/Button_Setting/Icon_Setting/Label_Setting")]
	private UILabel			mSettingBtnOffLbl;
	[SerializeField][ObjectSet("Anchor/Button_Setting/Base_Footer_Setting/Label_Setting_on")]
	private UILabel			mSettingBtnOnLbl;
	/// <summary>
	/// Shown only in ALL_OFF mode; every other mode of SetButtonMode hides it.
	/// </summary>
	[SerializeField][ObjectSet("Base_Footer_AllOff")]
	private GameObject		mAllOffObj;
	
	
	//----------------------------------------------------------
	//EventDelegate
	//----------------------------------------------------------
	public static event Action<bool>	HomeButton_Event;
	/// <summary>
	/// These events are static, so handlers stay attached across footer instances until the current
	/// instance is destroyed.
	/// </summary>
	public static event Action			BookshelfButton_Event;
	public static event Action			HelpButton_Event;
	public static event Action			SettingButton_Event;
	
	
	/// <summary>
	/// Set by Start; together with _initialized it gates IsReady, so callers can wait for both
	/// Unity's Start and an explicit Initialize call.
	/// </summary>
	private  bool		_started;
	private  bool		_initialized;
	
//----------------------------------------------------------
//Unity Override Function
//----------------------------------------------------------
	void Awake()
	{
		// Each new footer takes over the static slot, so a later Awake replaces an earlier
		// instance as the target of SetButtonMode.
		_instance		= this;
		_started		= false;
		_initialized	= false;
	}

	void Start()
	{
		_started		= true;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		if(_instance != this) { return; }	//今のフッターの登録は消さない
		
		// Because the events are static, clearing them here drops every handler registered while
		// this footer was current.
		HomeButton_Event		= null;
		BookshelfButton_Event	= null;
		HelpButton_Event		= null;
		SettingButton_Event		= null;
		
		if(_instance == this) { _instance = null; }
	}
	
	
//----------------------------------------------------------
//Public Function
//----------------------------------------------------------
	public void Initialize()
	{
		string str	= null;
		
		str						= SceneHome.GetLocalize("FOOTER_HOME");
		// The off and on labels are separate objects under each button, so both get the same text
		// and the button reads the same in either toggle state.
		mHomeBtnOffLbl.text		= mHomeBtnOnLbl.text = str;
		
		str						= SceneHome.GetLocalize("FOOTER_MYSHELF");
		mBookshelfBtnOffLbl.text= mBookshelfBtnOnLbl.text = str;
		
		str						= SceneHome.GetLocalize("FOOTER_HELP");
		mHelpBtnOffLbl.text		= mHelpBtnOnLbl.text = str;
		
		str						= SceneHome.GetLocalize("FOOTER_SETTINGS");
		mSettingBtnOffLbl.text	= mSettingBtnOnLbl.text = str;
		
		// Listeners are attached here rather than in Awake, so none of this class's click handlers
		// are attached before Initialize runs.
		UIBase.SetButtonListener(mHomeBtn,			new EventDelegate.Callback(OnClick_HomeButton), false);
		UIBase.SetButtonListener(mMyBookshelfBtn,	new EventDelegate.Callback(OnClick_BookshelfButton), false);
		UIBase.SetButtonListener(mSettingBtn,		new EventDelegate.Callback(OnClick_SettingsButton), false);
		UIBase.SetButtonListener(mHelpBtn,			new EventDelegate.Callback(OnClick_HelpButton), false);
		
		_initialized = true;
	}
	
	public bool IsReady() { return (_started && _initialized); }
	
	
	//----------------------------------------------------------
	// モードセット
	//----------------------------------------------------------
	public static void SetButtonMode(eButtonMode mode)
	{
		// Does nothing if no footer has woken yet or the current one has been destroyed.
		if(_instance == null){ return; }
		
		// Each selecting case hides the all-off base, turns its own toggle on and the other three
		// off; for example HELP leaves only the help toggle on. A value outside the enum matches
		// no case and changes nothing.
		switch(mode)
		{
			case eButtonMode.HOME:
				UIBase.SetActive(_instance.mAllOffObj, false);
				_instance.mHomeToggle.Set(true, true);
				_instance.mBookshelfToggle.Set(false, true);
				_instance.mHelpToggle.Set(false, true);
				_instance.mSettingToggle.Set(false, true);
				
				break;
			
			case eButtonMode.MYBOOKSHELF:
				UIBase.SetActive(_instance.mAllOffObj, false);
				_instance.mBookshelfToggle.Set(true, true);
				_instance.mHomeToggle.Set(false, true);
				_instance.mHelpToggle.Set(false, true);
				_instance.mSettingToggle.Set(false, true);
				
				break;
			
			case eButtonMode.HELP:
				UIBase.SetActive(_instance.mAllOffObj, false);
				_instance.mHelpToggle.Set(true, true);
				_instance.mHomeToggle.Set(false, true);
				_instance.mBookshelfToggle.Set(false, true);
				_instance.mSettingToggle.Set(false, true);
				
				break;
			
			case eButtonMode.SETTING:
				UIBase.SetActive(_instance.mAllOffObj, false);
				_instance.mSettingToggle.Set(true, true);
				_instance.mHomeToggle.Set(false, true);
				_instance.mBookshelfToggle.Set(false, true);
				_instance.mHelpToggle.Set(false, true);
				
				break;
			
			case eButtonMode.ALL_OFF:
				UIBase.SetActive(_instance.mAllOffObj, true);
				_instance.mHomeToggle.Set(false, true);
				_instance.mBookshelfToggle.Set(false, true);
				_instance.mHelpToggle.Set(false, true);
				_instance.mSettingToggle.Set(false, true);
				
				break;
		}
	}
	
	
//----------------------------------------------------------
//Unity Event Function
//----------------------------------------------------------
	private void OnClick_HomeButton()
	{
		if(mHomeToggle.value == true)									{ return; }	//選択済み
		// Home always passes true; the other three events carry no argument.
		if(HomeButton_Event != null)									{ HomeButton_Event(true); }
	}
	
	private void OnClick_BookshelfButton()
	{
		if(mBookshelfToggle.value == true)								{ return; }	//選択済み
		if(BookshelfButton_Event != null)								{ BookshelfButton_Event(); }
		
	}
	
	private void OnClick_SettingsButton()
	{
		if(mSettingToggle.value == true)								{ return; }	//選択済み
		if(SettingButton_Event != null)								{ SettingButton_Event(); }
	}
	
	private void OnClick_HelpButton()
	{
		if(mHelpToggle.value == true)									{ return; }	//選択済み
		if(HelpButton_Event != null)									{ HelpButton_Event(); }
	}
	
}
}
