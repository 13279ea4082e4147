/*
 * Runs the home screen's header: a title label, a close button, a quest button, and key and
 * diamond counters with buy buttons and a key recovery timer. Awake wires the four button
 * handlers, shows the starting key and diamond totals and publishes the component as the static
 * instance. Initialize then shows the quest button only if the cached home data holds unachieved
 * quests, and IsReady needs both Start and Initialize. Other code updates the display through
 * static setters, each a no-op when no instance exists, and receives presses through static
 * callbacks that are cleared when any header is destroyed.
 */
using UnityEngine;
using System;

namespace Home.Controller
{
public class HomeHeaderController : UIBase
{
	/// <summary>
	/// Header states for SetTitle; every value except CLOSE shows a localized title, while CLOSE
	/// swaps the title for the close button.
	/// </summary>
	public enum eTitle
	{
		HOME,
		HELP,
		SETTINGS,
		MYBOOKSHELF,
		SPECIAL,
		DIAMOND,
		KEY,
		FREE,
		CLOSE,
	}
	
	private static HomeHeaderController		_instance;													//シングルトン変数
	public static HomeHeaderController Instance { get { return _instance; } }				//シングルトンプロパティ
	
	[SerializeField][ObjectSet("Anchor/Label_HeaderTitle")]
	private UILabel			mHomeTitle;
	[SerializeField][ObjectSet("Anchor/Label_HeaderTitle2")]
	private UILabel			mSettingHelpTitle;
	[SerializeField][ObjectSet("Anchor/Button_Close")]
	private UIButton		mCloseBtn;
	[SerializeField][ObjectSet("Anchor_Have_Key&Diamond/Button_Quest")]
	private UIButton		mQuestBtn;
	[SerializeField][ObjectSet("Anchor_Have_Key&Diamond/Have_Key/Button_BuyKey")]
	private UIButton		mBuyKeyBtn;
	[SerializeField][ObjectSet("Anchor_Have_Key&Diamond/Have_Key/Label_KeyNumber")]
	private UILabel			mKeyNumber;
	/// <summary>
	/// Container of the recovery timer label; SetRecoveryActive shows or hides it as a whole.
	/// </summary>
	[SerializeField][ObjectSet("Anchor_Have_Key&Diamond/Have_Key/RecoveryTime_Key")]
	private GameObject		mRecoveryTime;
	[SerializeField][ObjectSet("Anchor_Have_Key&Diamond/Have_Key/RecoveryTime_Key/Label_RecoveryTimeKey")]
	private UILabel			mRecoveryTimeKey;
	[SerializeField][ObjectSet("Anchor_Have_Key&Diamond/Have_Diamond/ButtonBuyDiamond")]
	private UIButton		mBuyDiamondBtn;
	[SerializeField][ObjectSet("Anchor_Have_Key&Diamond/Have_Diamond/Label_DiamondNumber")]
	private UILabel			mDiamondNumber;
	
	
	//----------------------------------------------------------
	//EventDelegate
	//----------------------------------------------------------
	public static Action	CloseBtn_Callback;
	/// <summary>
	/// CloseBtn_Callback above is a plain static field, not an event, so any code may assign or
	/// overwrite it directly; these three can only be added to or removed from outside the class.
	/// </summary>
	public static event Action	QuestBtn_Callback;
	public static event Action	KeyBtn_Callback;
	public static event Action	DiaBtn_Callback;

	
	
	private  bool		_started;
	private  bool		_initialized;
	
//----------------------------------------------------------
//Unity Override Function
//----------------------------------------------------------
	void Awake()
	{
		//イベント登録
		UIBase.SetButtonListener(mCloseBtn, new EventDelegate.Callback(OnClickCloseButton), false);
		// Listeners are attached in Awake, unlike the footer, so these handlers are in place
		// before Initialize is called.
		UIBase.SetButtonListener(mQuestBtn, new EventDelegate.Callback(OnClickQuestButton), false);
		UIBase.SetButtonListener(mBuyKeyBtn, new EventDelegate.Callback(OnClickKeyButton), false);
		UIBase.SetButtonListener(mBuyDiamondBtn, new EventDelegate.Callback(OnClickDiaButton), false);
		
		//データ代入
		mKeyNumber.text = Mathf.Clamp((float)KeyParam.TotalKey, 0f, 9999f).ToString();
		// Counts are clamped to 0..9999 before display; for example a total of 12345 shows as 9999
		// and -3 shows as 0.
		mDiamondNumber.text = Mathf.Clamp((float)DiaParam.TotalDia, 0f, 9999f).ToString();
			
		// A later header's Awake replaces this reference, making that header the target of the
		// static setters.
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
		
		// Unlike the footer, callbacks are cleared whether or not this is the current instance, so
		// destroying any header drops all registered handlers.
		CloseBtn_Callback = null;
		
		QuestBtn_Callback = null;
		KeyBtn_Callback = null;
		DiaBtn_Callback = null;
		
		if(_instance == this) { _instance = null; }
	}

	void Update()
	{
		if(!_initialized) { return; }
	}
	
	
//----------------------------------------------------------
//Public Function
//----------------------------------------------------------
	public void Initialize()
	{
		// Reads the cached home data; a null list and an empty list both hide the quest button.
		var quest_list = Network.InGamePollingManager.HomeDataChache.GetUnAchievedQusetList();
		
		if(quest_list == null || quest_list.Count <= 0)
		{
			SetQuestButtonActive(false);
		}
		else
		{
			SetQuestButtonActive(true);
		}
		
		_initialized = true;
	}
	
	public bool IsReady() { return (_started && _initialized); }
	
	
	//----------------------------------------------------------
	//setter
	//----------------------------------------------------------
	public static void SetTitle(eTitle title)
	{
		// Skipped when no header exists.
		if(_instance == null){ return; }
		
		// All eight title cases write localized text to mHomeTitle, show it, and hide
		// mSettingHelpTitle and the close button; mSettingHelpTitle is hidden by every case.
		switch(title)
		{
			case eTitle.HOME:
				_instance.mHomeTitle.text	= SceneHome.GetLocalize("HEADER_HOME");
				UIBase.SetActive(_instance.mHomeTitle, true);
				UIBase.SetActive(_instance.mSettingHelpTitle, false);
				UIBase.SetActive(_instance.mCloseBtn, false);
				
				break;
			
			case eTitle.HELP:
				_instance.mHomeTitle.text	= SceneHome.GetLocalize("HEADER_HELP");
				UIBase.SetActive(_instance.mHomeTitle, true);
				UIBase.SetActive(_instance.mSettingHelpTitle, false);
				UIBase.SetActive(_instance.mCloseBtn, false);
				
				break;
			
			case eTitle.SETTINGS:
				_instance.mHomeTitle.text	= SceneHome.GetLocalize("HEADER_SETTINGS");
				UIBase.SetActive(_instance.mHomeTitle, true);
				UIBase.SetActive(_instance.mSettingHelpTitle, false);
				UIBase.SetActive(_instance.mCloseBtn, false);
				
				break;
			
			case eTitle.MYBOOKSHELF:
				_instance.mHomeTitle.text	= SceneHome.GetLocalize("HEADER_MYSHELF");
				UIBase.SetActive(_instance.mHomeTitle, true);
				UIBase.SetActive(_instance.mSettingHelpTitle, false);
				UIBase.SetActive(_instance.mCloseBtn, false);
				
				break;
			
			case eTitle.SPECIAL:
				_instance.mHomeTitle.text	= SceneHome.GetLocalize("HEADER_SPECIAL");
				UIBase.SetActive(_instance.mHomeTitle, true);
				UIBase.SetActive(_instance.mSettingHelpTitle, false);
				UIBase.SetActive(_instance.mCloseBtn, false);
				
				break;
			
			case eTitle.DIAMOND:
				_instance.mHomeTitle.text	= SceneHome.GetLocalize("HEADER_DIAMOND");
				UIBase.SetActive(_instance.mHomeTitle, true);
				UIBase.SetActive(_instance.mSettingHelpTitle, false);
				UIBase.SetActive(_instance.mCloseBtn, false);
				
				break;
			
			case eTitle.FREE:
				_instance.mHomeTitle.text	= SceneHome.GetLocalize("HEADER_FREE");
				UIBase.SetActive(_instance.mHomeTitle, true);
				UIBase.SetActive(_instance.mSettingHelpTitle, false);
				UIBase.SetActive(_instance.mCloseBtn, false);
				
				break;
			
			case eTitle.KEY:
				_instance.mHomeTitle.text	= SceneHome.GetLocalize("HEADER_KEY");
				UIBase.SetActive(_instance.mHomeTitle, true);
				UIBase.SetActive(_instance.mSettingHelpTitle, false);
				UIBase.SetActive(_instance.mCloseBtn, false);
				
				break;
			
			// CLOSE leaves the title text unchanged and only hides the label, so switching back to
			// a title case rewrites it.
			case eTitle.CLOSE:
				UIBase.SetActive(_instance.mCloseBtn, true);
				UIBase.SetActive(_instance.mHomeTitle, false);
				UIBase.SetActive(_instance.mSettingHelpTitle, false);
				
				break;
		}
	}
	
	
	public static void SetRecoveryTimeTxt(double time)
	{
		if(_instance == null) { return; }
		if(_instance.mRecoveryTimeKey == null) { return; }
		
		// time is in seconds, and only the Hours, Minutes and Seconds components are shown, so
		// 3725 becomes 01:02:05 and 90000 (one day and one hour) becomes 01:00:00.
		var timeSpan = TimeSpan.FromSeconds(time);
		_instance.mRecoveryTimeKey.text = string.Format(
			"{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
	}
	
	public static void SetRecoveryActive(bool active)
	{
		if(_instance == null) { return; }
		if(_instance.mRecoveryTime == null) { return; }
		// Returns early when already in the requested state, so repeated calls with the same value
		// skip SetActive.
		if(_instance.mRecoveryTime.activeSelf == active) { return; }
		
		UIBase.SetActive(_instance.mRecoveryTime, active);
	}
	
	
	public static void SetKeyCount(long key_cnt)
	{
		if(_instance == null) { return; }
		if(_instance.mKeyNumber == null) { return; }
		
		// Same 0..9999 clamp as in Awake; the long is converted to float before clamping.
		_instance.mKeyNumber.text = Mathf.Clamp((float)key_cnt, 0f, 9999f).ToString();
	}
	
	public static void SetDiaCount(long dia_cnt)
	{
		if(_instance == null) { return; }
		if(_instance.mDiamondNumber == null) { return; }
		
		_instance.mDiamondNumber.text = Mathf.Clamp((float)dia_cnt, 0f, 9999f).ToString();
	}
	
	
	public static void SetQuestButtonActive(bool active)
	{
		if(_instance == null) { return; }
		if(_instance.mQuestBtn == null) { return; }
		// Compares against the button's own activeSelf, so a button hidden only through an
		// inactive parent still counts as active here.
		if(_instance.mQuestBtn.gameObject.activeSelf == active) { return; }
		
		UIBase.SetActive(_instance.mQuestBtn, active);
	}
	
//----------------------------------------------------------
//Unity Event Function
//----------------------------------------------------------
	private void OnClickCloseButton()
	{
		if(CloseBtn_Callback != null) { CloseBtn_Callback(); }
	}
	
	private void OnClickKeyButton()
	{
		// Key and diamond presses are ignored while PurchaseManager reports purchasing as not
		// enabled; quest and close presses have no such check.
		if(Shop.PurchaseManager.IsEnablePurchased == false)  { return; }

		if(KeyBtn_Callback != null) { KeyBtn_Callback(); }
	}
	
	private void OnClickDiaButton()
	{
		if(Shop.PurchaseManager.IsEnablePurchased == false)  { return; }
		
		if(DiaBtn_Callback != null) { DiaBtn_Callback(); }
	}
	
	private void OnClickQuestButton()
	{
		if(QuestBtn_Callback != null) { QuestBtn_Callback(); }
	}
}
}
