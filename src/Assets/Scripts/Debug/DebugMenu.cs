/*
 * Runs a persistent, single-instance debug menu whose pages are rebuilt as rows of buttons and
 * input fields under a grid. Every page first destroys the rows of the previous page. Most pages
 * fill a list of label/callback pairs and pass it to Make, which creates one button per pair. The
 * time page and the chapter page create their rows directly because they need other prefabs. Each
 * page's "Back" row calls Init to return to the root page. The chapter page stores the ids typed
 * into its fields and starts a request coroutine from them. Unity log messages are forwarded to
 * the on-screen log view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DebugMenu : UIBase
{
	/// <summary>
	/// Set by the first instance to run Awake and cleared only by that instance in OnDestroy.
	/// </summary>
	private static DebugMenu __instance;

	[SerializeField]
	private GameObject debugMenuItemPrefab;
	[SerializeField]
	private GameObject debugMenuInputFieldItemPrefab;
	[SerializeField]
	private GameObject debugTimeInputItemPrefab;

	[SerializeField, ObjectSet("scrollView")]
	private UIScrollView scrollView;
	[SerializeField, ObjectSet("grid")]
	private UIGrid grid;
	[SerializeField, ObjectSet("AdvParameter")]
	private AdvDebug.ParameterViewController paramVC;
	[SerializeField, ObjectSet("DebugLog")]
	private DebugLog debugLog;

	/// <summary>
	/// Every row now on screen, including the time input row, so that a page switch can destroy
	/// them all; input field rows are kept separately in inputItems.
	/// </summary>
	private List<DebugMenuItem> items = new List<DebugMenuItem>();
	private List<DebugMenuInputFieldItem> inputItems = new List<DebugMenuInputFieldItem>();

	/// <summary>
	/// Stay -1 until a field on the chapter page receives text that parses as an integer.
	/// </summary>
	int inputBookId = -1;
	int inputChapterId = -1;

	public static DebugMenu Instance
	{
		get { return __instance; }
	}

	/// <summary>
	/// One root-level or sub-page entry: the label and click callback that Make turns into a single
	/// button.
	/// </summary>
	struct MenuItem
	{
		public string text;
		public EventDelegate.Callback callback;
		public MenuItem(string _text, EventDelegate.Callback _callback)
		{
			text = _text;
			callback = _callback;
		}
	}

	private struct MenuInputFieldItem
	{
		public string text;
		public EventDelegate.Callback callback;

		public MenuInputFieldItem(string _text, EventDelegate.Callback _callback)
		{
			text = _text;
			callback = _callback;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		var list = new List<MenuItem>();
		list.Add(new MenuItem("シーン切り替え", MakeSceneChange));
		list.Add(new MenuItem("ユーザーデータ", MakeUserData));
		list.Add(new MenuItem("接続サーバー", MakeConnectServer));
		list.Add(new MenuItem("ログ", MakeDebugLog));
		list.Add(new MenuItem("Crashlytics", MakeCrashlytics));
		list.Add(new MenuItem("時間", MakeTimeDebug));
		list.Add(new MenuItem("章を指定再生", ToAdvChapter));
		Make(list);
	}

	/// <summary>
	/// ログ追加
	/// </summary>
	public void AddLog(string text)
	{
		if (debugLog != null)
		{
			debugLog.Add(text);
		}
	}

	void Awake()
	{
		// A later copy, for example one created when a scene loads again, destroys itself so that
		// the first instance stays.
		if (__instance != null && __instance != this)
		{
			Destroy(gameObject);
			return;
		}
		__instance = this;
		DontDestroyOnLoad(gameObject);
		// Every Unity log message is added to the log view through AddLog; the handler is removed
		// in OnDestroy.
		Application.logMessageReceived += OnLogMessageReceived;

		Init();
	}

	/// <summary>
	/// Only the message text is kept; the stack trace and log type are dropped.
	/// </summary>
	void OnLogMessageReceived(string condition, string stackTrace, LogType type)
	{
		AddLog(condition);
	}

	protected override void OnDestroy()
	{
		// A duplicate destroyed in Awake never subscribed, so only the registered instance
		// unsubscribes and clears the singleton.
		if(__instance == this)
		{
			Application.logMessageReceived -= OnLogMessageReceived;
			__instance = null;
		}
	}

	void MakeSceneChange()
	{
		var list = new List<MenuItem>();

		// One button per SceneId value, labelled with the enum name.
		foreach (SceneId dest in System.Enum.GetValues(typeof(SceneId)))
		{
			// With per-iteration foreach variables, each lambda captures the scene value its own
			// button was built for.
			list.Add(new MenuItem(dest.ToString(), () =>
			{
				SceneManager.LoadAsync(dest);
				Init();
			}));
		}
		list.Add(new MenuItem("Back", Init));
		Make(list);
	}

	void MakeUserData()
	{
		var list = new List<MenuItem>();
		// Display-only row: the empty lambda is non-null, so a click listener is wired but does
		// nothing.
		list.Add(new MenuItem("プレイヤーID:" + Network.Manager.PlayerId, () =>
		{
		}));

		list.Add(new MenuItem("ローカルのダイヤ所持数-10", () =>
		{
			DiaParam.UseDiamond(10);
		}));

		list.Add(new MenuItem("ローカルのパス所持数-10", () =>
		{
			KeyParam.UseKey(10);
		}));

		list.Add(new MenuItem("無料ポイント所持数+10", () =>
		{
			// SetFreePointParameter takes a whole Point, so the current cost and gain are copied
			// and only the count changes, e.g. 5 points become 15.
			Network.Api.ShopGetList.Point shopPoint = new Network.Api.ShopGetList.Point();
			shopPoint.cost_point = FreePointParam.CostPoint;
			shopPoint.gain_count = FreePointParam.GainCount;
			shopPoint.point_count = (int)FreePointParam.FreePoint + 10;
			FreePointParam.SetFreePointParameter(shopPoint);
		}));

		list.Add(new MenuItem("ローカルのダイヤ所持数を０にする", () =>
		{
			// Zeroing is done by spending the whole current total, e.g. using 37 when 37 are held.
			DiaParam.UseDiamond((int)DiaParam.TotalDia);
		}));

		list.Add(new MenuItem("ローカルのパス所持数を０にする", () =>
		{
			KeyParam.UseKey((int)KeyParam.TotalKey);
		}));

		list.Add(new MenuItem("ローカルの無料ポイント所持数を０にする", () =>
		{
			Network.Api.ShopGetList.Point shopPoint = new Network.Api.ShopGetList.Point();
			shopPoint.cost_point = FreePointParam.CostPoint;
			shopPoint.gain_count = FreePointParam.GainCount;
			shopPoint.point_count = 0;
			FreePointParam.SetFreePointParameter(shopPoint);
		}));

		list.Add(new MenuItem("新規ユーザーにする", () =>
		{
			// Local save data and plugin data are deleted before the reboot scene loads, so the
			// app starts as a fresh user.
			Home.SaveData.Home.Manager.Delete();
			SgpPlugin.Delete();
			SceneManager.Load(SceneId.SceneReboot);
			Init();
		}));

		list.Add(new MenuItem("Back", Init));
		Make(list);
	}

	void MakeConnectServer()
	{
		var list = new List<MenuItem>();

		foreach (Network.ServerConfig.ServerKind kind in System.Enum.GetValues(typeof(Network.ServerConfig.ServerKind)))
		{
			var item = new MenuItem();
			item.text = string.Empty;
			// The server now in use is marked with a check mark ahead of its name.
			if (Network.ServerConfig.Kind.Equals (kind)) {
				item.text += "✔";
			}
			item.text += kind;
			// Choosing a server sets the default API URL from that kind and reloads through the
			// reboot scene.
			item.callback = () =>
			{
				Network.ServerConfig.SetDefaultApiUrl(kind);
				SceneManager.Load(SceneId.SceneReboot);
				Init();
			};
			list.Add(item);
		}
		list.Add(new MenuItem("Back", Init));
		Make(list);
	}

	void MakeDebugLog()
	{
		// Without a log view there is nothing to show, so the root page is rebuilt instead.
		if(debugLog == null)
		{
			Init();
			return;
		}

		var list = new List<MenuItem>();

		// The label shows the current state and the state a click switches to, e.g. ON→OFF while
		// the log is visible.
		list.Add(new MenuItem("表示" + (debugLog.gameObject.activeSelf ? "ON" : "OFF") + "→" + (debugLog.gameObject.activeSelf ? "OFF" : "ON"), () =>
		{
			BehaviourBase.SetActive(debugLog, !debugLog.gameObject.activeSelf);
			if (debugLog.gameObject.activeSelf)
			{
				debugLog.Alpha = 1.0f;
			}
			// The page is rebuilt so that the label reflects the new state.
			MakeDebugLog();
		}));

		list.Add(new MenuItem("クリア", () =>
		{
			if (debugLog != null)
			{
				debugLog.Clear();
			}
		}));

		list.Add(new MenuItem("Back", Init));
		Make(list);
	}

	void MakeCrashlytics()
	{
		var list = new List<MenuItem>();

		list.Add(new MenuItem("Crash", () =>
		{
			Fabric.Crashlytics.Crashlytics.Crash();
		}));

		list.Add(new MenuItem("ThrowNonFatal", () =>
		{
			Fabric.Crashlytics.Crashlytics.ThrowNonFatal();
		}));

		list.Add(new MenuItem("Back", Init));
		Make(list);
	}

	/// <summary>
	/// The time row is a DebugTimeInputItem, which derives from DebugMenuItem, so it can be kept in
	/// items and destroyed like any button.
	/// </summary>
	void MakeTimeDebug()
	{
		ClearItems();
		ClearInputItems();

		var timeInputItem = BehaviourBase.Instantiate<DebugTimeInputItem>(debugTimeInputItemPrefab, grid.transform);
		items.Add(timeInputItem);

		var buttonItem = BehaviourBase.Instantiate<DebugMenuItem>(debugMenuItemPrefab, grid.transform);
		buttonItem.Init("決定", () =>
		{
			// This PlayerPrefs key makes GameTimer.SettingServerBaseTime return early, so the time
			// entered here is not replaced by server time; deleting the key lets server time apply
			// again.
			PlayerPrefs.SetInt("kDebugTimerSet", 1);
			PlayerPrefs.Save();
			SceneManager.Load(SceneId.SceneReboot);
			Init();
		});
		items.Add(buttonItem);

		buttonItem = BehaviourBase.Instantiate<DebugMenuItem>(debugMenuItemPrefab, grid.transform);
		buttonItem.Init("現在時間に戻す", () =>
		{
			PlayerPrefs.DeleteKey("kDebugTimerSet");
			PlayerPrefs.Save();
			SceneManager.Load(SceneId.SceneReboot);
			Init();
		});
		items.Add(buttonItem);

		var backItem = BehaviourBase.Instantiate<DebugMenuItem>(debugMenuItemPrefab, grid.transform);
		backItem.Init("Back", () =>
		{
			Init();
		});
		items.Add(backItem);

		if (grid != null)
		{
			grid.repositionNow = true;
		}
		if (scrollView != null)
		{
			scrollView.RestrictWithinBounds(false);
		}
	}

	/// <summary>
	/// Builds a page with two integer fields for the book id and chapter id, a play button and a
	/// back button.
	/// </summary>
	void ToAdvChapter()
	{
		ClearItems();
		ClearInputItems();

		var bookIdItem = BehaviourBase.Instantiate<DebugMenuInputFieldItem>(debugMenuInputFieldItemPrefab, grid.transform);
		bookIdItem.Init("ブックIDを入力してください", (int value) =>
		{
			inputBookId = value;
		});
		inputItems.Add(bookIdItem);

		var chapterIdItem = BehaviourBase.Instantiate<DebugMenuInputFieldItem>(debugMenuInputFieldItemPrefab, grid.transform);
		chapterIdItem.Init("チャプターIDを入力してください", (int value) =>
		{
			inputChapterId = value;
		});
		inputItems.Add(chapterIdItem);

		var playItem = BehaviourBase.Instantiate<DebugMenuItem>(debugMenuItemPrefab, grid.transform);
		playItem.Init("章を指定再生", () =>
		{
			// Both ids must exist in the cached home data; if either lookup returns null, the
			// click does nothing.
			var homeData = global::Network.InGamePollingManager.HomeDataChache;
			var book =  homeData.GetBook(inputBookId);
			if (book == null)
			{
				return;
			}
			var chapter = book.GetChapter(inputChapterId);
			if(chapter == null)
			{
				return;
			}
			StartCoroutine(DebugRequestStartChapter());
		});
		items.Add(playItem);

		var backItem = BehaviourBase.Instantiate<DebugMenuItem>(debugMenuItemPrefab, grid.transform);
		backItem.Init("Back", () =>
		{
			Init();
		});
		items.Add(backItem);
		
		if (grid != null)
		{
			grid.repositionNow = true;
		}
		if (scrollView != null)
		{
			scrollView.RestrictWithinBounds(false);
		}
	}
	/// <summary>
	/// Clears stored data for the chosen chapter and sends a start-chapter request. The scene
	/// change happens in OnRequestFinish, using the chapter code from the meta cache, or an empty
	/// code if that cache or chapter is absent.
	/// </summary>
	private IEnumerator DebugRequestStartChapter()
	{
		SceneAdv.ClearChapterData( inputChapterId );
		var req = new global::Network.Api.BookStartChapter();
		req.post_data.chapter_id = inputChapterId;
		req.OnRequestFinish = delegate(Network.Api.Base _)
		{
			string code = string.Empty;
			if(global::Network.InGamePollingManager.BookMetaChache != null)
			{
				var chapter = global::Network.InGamePollingManager.BookMetaChache.GetChapter(inputChapterId);
				if (chapter != null)
				{
					code = chapter.code;
				}
			}
			Home.SceneHome.ToAdvScene(inputBookId, inputChapterId, -1, code);
		};
		yield return req.Send();
	}
	
	/// <summary>
	/// For each chapter of the book it looks up, sends a start request and then an end request with
	/// no book parameter, waiting for each, and finally loads the home scene.
	/// </summary>
	private IEnumerator DebugRequestBookComplete()
	{
		var book = Network.InGamePollingManager.HomeDataChache.GetBook(inputChapterId);
		foreach (var chapter in book.chapter)
		{
			yield return Home.Book.Manager.Instance.RequestStartChapter(chapter.id, null);
			var end_req = new Network.Api.BookEndChapter();
			end_req.post_data.chapter_id = chapter.id;
			end_req.post_data.book_parameter = null;
			yield return end_req.Send();
		}
		SceneManager.LoadAsync(SceneId.SceneHome);
	}

	/// <summary>
	/// Replaces the current rows with one button per entry, in list order.
	/// </summary>
	void Make(List<MenuItem> list)
	{
		ClearItems();
		ClearInputItems();

		foreach (var param in list)
		{
			var item = BehaviourBase.Instantiate<DebugMenuItem>(debugMenuItemPrefab, grid.transform);
			item.Init(param.text, param.callback);
			items.Add(item);
		}
		// Asks the grid to lay out the new rows and pulls the scroll view back within its bounds.
		if (grid != null)
		{
			grid.repositionNow = true;
		}
		if (scrollView != null)
		{
			scrollView.RestrictWithinBounds(false);
		}
	}

	/// <summary>
	/// The gameObject check skips rows whose objects were already destroyed; the list is emptied in
	/// every case.
	/// </summary>
	void ClearItems()
	{
		if (items == null)	return;
		foreach (var item in items)
		{
			if (item.gameObject)
				Destroy(item.gameObject);
		}
		items.Clear();
	}

	void ClearInputItems()
	{
		foreach (var item in inputItems)
		{
			Destroy(item.gameObject);
		}
		inputItems.Clear();
	}
}
