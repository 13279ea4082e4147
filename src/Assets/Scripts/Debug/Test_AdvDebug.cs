/*
 * A debug screen that lists the ADV script assets found in the asset bundle manifest as buttons.
 * Clicking one loads its Adv.ScriptData, records it in a history kept as JSON in PlayerPrefs, and
 * starts the ADV scene. MakeMenu rebuilds the button grid from a list of Menu entries each time
 * the screen changes, so an empty list serves as a title-only status message. Start restores the
 * two OnGUI toggles before showing the asset list, so ExecAdv sees the saved choices. ExecAdv
 * fills SceneAdv.Option, sets this debug scene as the next scene, and clears chapter or book data
 * when the toggles ask for it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Test_AdvDebug : UIBase
{
	/// <summary>
	/// PlayerPrefs key for the JSON-serialized History. AddHistory reads and rewrites it, and
	/// ExecuteRemoveHistory resets it to an empty JSON object.
	/// </summary>
	private static readonly string kExecuteHistory = "kDEBUG_EXEC_HISTORY";

	/// <summary>
	/// One row for MakeMenu. Button rows get their callback wired to the button, while Label rows
	/// keep only their text and have the button and background sprite disabled.
	/// </summary>
	private class Menu
	{
		public string name;
		/// <summary>
		/// Left unset, this is Button, the first enum value, so entries that never set it become
		/// clickable.
		/// </summary>
		public MenuType type;
		public EventDelegate.Callback callback;
		public bool bOneShotButton = true;
	}

	private enum MenuType
	{
		Button,
		Label,
	}

	[System.Serializable]
	private class HistoryData
	{
		/// <summary>
		/// Two entries count as the same in History.Add only when path, name and execType all
		/// match.
		/// </summary>
		public string path;
		public string name;
		public ExecuteType execType;
	}

	[System.Serializable]
	private class History
	{
		public List<HistoryData> datas = new List<HistoryData>();

		/// <summary>
		/// Keeps the most recent entry first and never holds duplicates. For example, with [A, B],
		/// Add(B) gives [B, A] and Add(C) then gives [C, B, A]. The list has no size limit, and the
		/// method returns true on both paths.
		/// </summary>
		public bool Add(string path, string name, ExecuteType execType)
		{
			HistoryData find = datas.Find((p) =>
			{
				return p.path == path && p.name == name && p.execType == execType;
			});

			if (find != null)
			{
				// データが見つかったので先頭に移動
				datas.Remove(find);
				datas.Insert(0, find);
				return true;
			}

			// データがなかったので作成して
			find = new HistoryData()
			{
				path = path,
				name = name,
				execType = execType
			};

			// 追加して終了
			datas.Insert(0, find);

			return true;
		}
	}

	private enum ExecuteType
	{
		Excel,
		Asset,
	}

	public static int CurrentSkinId
	{
		get
		{
			// Returns 1 when the key has never been stored.
			return PlayerPrefs.GetInt("kDEBUG_CURRENT_SKIN", 1);
		}
		set
		{
			PlayerPrefs.SetInt("kDEBUG_CURRENT_SKIN", value);
			// Saves at once, so a chosen skin persists even if the app stops before PlayerPrefs
			// would otherwise flush.
			PlayerPrefs.Save();
		}
	}

	public GameObject	debugMenuItemPrefab;
	[SerializeField, ObjectSet("title_text"),]	private UILabel		labelTitle;
	[SerializeField, ObjectSet("grid"),]		private	UIGrid		grid;

	void Start ()
	{
		// Flags are stored as 0 or 1, so a missing key reads as false.
		bBeginning = PlayerPrefs.GetInt("AdvDebug_Beginning", 0) == 1;
		bRemoveBookData = PlayerPrefs.GetInt("AdvDebug_RemoveBookData", 0) == 1;
		// The first screen is the asset list, not MakeRoot.
		ExecuteAssetSelect();
	}

	void ClearItems()
	{
		foreach (Transform n in grid.transform)
		{
			// Unity defers Destroy until later in the frame, so destroying children here does not
			// disturb the enumeration over grid.transform.
			Destroy(n.gameObject);
		}
	}

	void MakeMenu(string title, List<Menu> menues)
	{
		// Every call replaces all rows, so the caller passes the complete list for the new screen.
		SetText(labelTitle, title);

		ClearItems();

		foreach (Menu d in menues)
		{
			GameObject instance = Instantiate(debugMenuItemPrefab, grid.transform);

			UILabel text = instance.GetComponentInChildren<UILabel>();
			if (text != null)
			{
				text.text = d.name;
			}

			UIButton button = instance.GetComponentInChildren<UIButton>();

			if (d.type == MenuType.Button)
			{
				if (button != null)
				{
					SetButtonListener(button, d.callback, d.bOneShotButton);
				}
			}
			else
			{
				// Non-button rows still show the label but lose both the button and the first
				// UISprite found, which is the background.
				SetEnable(button, false);
				UISprite buttonBG = instance.GetComponentInChildren<UISprite>();
				SetEnable(buttonBG, false);
			}
		}

		// Asks UIGrid to lay out the newly added children on its next update.
		grid.repositionNow = true;
	}

	/// <summary>
	/// Each entry loads the script asset whose name Adv.ScriptData.GetFileName builds from a fixed
	/// id string. The menu order does not follow the ids: sound uses "4" but comes after SNS, which
	/// uses "7".
	/// </summary>
	void MakeRoot()
	{
		const string titleDefine = "プロト ストーリー";
		const string charaDefine = "キャラ配置";
		const string optionDefine = "選択肢";
		const string backDefine = "背景シェア";
		const string charaSelectDefine = "カスタムキャラ選択";
		const string paramsDefine = "パラメーター";
		const string nizimanDefine = "演出";
		const string voiceDefine = "サウンド";
		const string snsDefine = "SNS";

		var menues = new List<Menu>();

		menues.Add(new Menu()
		{
			name = titleDefine,
			callback = () =>
			{
				ExecAsset(Adv.ScriptData.GetFileName("1"));
			},
		});

		menues.Add(new Menu()
		{
			name = charaDefine,
			callback = () =>
			{
				ExecAsset(Adv.ScriptData.GetFileName("3"));
			},
		});

		menues.Add(new Menu()
		{
			name = optionDefine,
			callback = () =>
			{
				ExecAsset(Adv.ScriptData.GetFileName("2"));
			},
		});

		menues.Add(new Menu()
		{
			name = backDefine,
			callback = () =>
			{
				ExecAsset(Adv.ScriptData.GetFileName("5"));
			},
		});

		menues.Add(new Menu()
		{
			name = charaSelectDefine,
			callback = () =>
			{
				ExecAsset(Adv.ScriptData.GetFileName("6"));
			},
		});

		menues.Add(new Menu()
		{
			name = paramsDefine,
			callback = () =>
			{
				ExecAsset(Adv.ScriptData.GetFileName("8"));
			},
		});

		menues.Add(new Menu()
		{
			name = nizimanDefine,
			callback = () =>
			{
				ExecAsset(Adv.ScriptData.GetFileName("9"));
			},
		});

		menues.Add(new Menu()
		{
			name = snsDefine,
			callback = () =>
			{
				ExecAsset(Adv.ScriptData.GetFileName("7"));
			},
		});

		menues.Add(new Menu()
		{
			name = voiceDefine,
			callback = () =>
			{
				ExecAsset(Adv.ScriptData.GetFileName("4"));
			},
		});

		menues.Add(new Menu()
		{
			name = "β試験用追加サンプル",
			callback = () =>
			{
				ExecAsset(Adv.ScriptData.GetFileName("11"));
			},
		});
		MakeMenu("メニュー", menues);
	}

	void SelectSkin()
	{
		// Clears at once so the old screen disappears while the coroutine waits.
		ClearItems();
		StartCoroutine(_SelectSkin());
	}

	IEnumerator _SelectSkin()
	{
		// Waits one frame, by which time the children destroyed by ClearItems are gone.
		yield return null;

		var menues = new List<Menu>();

		string[] names = null;

		names = AssetBundles.Manager.GetAssetNames("skin/skin*");

		foreach (var d in names)
		{
			// For example, "skin/skin3" becomes "3" and gives id 3. Names whose remainder does not
			// parse as an int get no row.
			string s = d.Replace("skin/skin", string.Empty);

			int iId = 0;
			if (int.TryParse(s, out iId))
			{
				menues.Add(new Menu()
				{
					name = iId.ToString(),
					callback = () =>
					{
						// iId is declared inside the loop, so each callback stores its own id.
						CurrentSkinId = iId;
						MakeRoot();
					},
				});
			}
		}

		menues.Add(new Menu()
		{
			name = "戻る",
			type = MenuType.Button,
			callback = MakeRoot,
		});

		MakeMenu("スキン選択", menues);
	}

	void ExecuteFileSelect()
	{
	}


	void ExecuteMakeAsset()
	{
	}

	void MakeAssets(string path, string[] sheetName)
	{
	}

	IEnumerator _MakeAssets(string path, string assetPath, string[] sheetName)
	{
		yield break;
	}

	void ExecuteAssetSelect()
	{
		StartCoroutine(_ExecuteAssetSelect());
	}

	/// <summary>
	/// Needs the manifest before it can list assets. If the download fails with DownloadFailed, it
	/// switches the asset URL and retries once. Any error on the retry shows a failure screen and
	/// stops. Other errors on the first attempt fall through to the listing.
	/// </summary>
	IEnumerator _ExecuteAssetSelect()
	{
		if (AssetBundles.Manager.IsExistManifest == false)
		{
			MakeMenu("アセットリストダウンロード中", new List<Menu>());
			var ope = AssetBundles.Manager.DownloadManifest();
			yield return ope;

			if (ope.Error == AssetBundles.AssetBundleError.DownloadFailed)
			{
				{
					Network.ServerConfig.SetAssetUrl("http://203.0.113.10/asset_test/");
					ope = AssetBundles.Manager.DownloadManifest();
					yield return ope;

					if (ope.Error != AssetBundles.AssetBundleError.None)
					{
						MakeMenu("アセットリストダウンロード失敗", new List<Menu>());
						yield break;
					}
				}
			}
		}

		string[] assets = AssetBundles.Manager.GetAssetNames("script/*");

		var menues = new List<Menu>();
		foreach (var d in assets)
		{
			Menu menu = new Menu();
			// Strips the prefix, so "script/script1_2" is shown and loaded as "1_2".
			menu.name = d.Replace("script/script", string.Empty);
			// menu is a new local on each pass, so each callback uses its own name.
			menu.callback = () => { ExecAsset(menu.name); };
			menues.Add(menu);
		}
		MakeMenu("Asset選択", menues);
		yield break;
	}

	void ExecAsset(string assetName)
	{
		StartCoroutine(_ExecAsset(assetName));
	}

	IEnumerator _ExecAsset(string assetName)
	{
		// The same name serves both to derive the bundle name and as the asset name inside it.
		var ope = AssetBundles.Manager.LoadAsset(
								AssetBundles.Utility.GetScriptAssetBundleName(assetName),
								assetName,
								typeof(Adv.ScriptData),
								string.Empty,
								false
						);

		yield return ope;

		// A failed load shows a screen with only a back button, which leads to MakeRoot rather
		// than to the asset list.
		if (ope.Error != AssetBundles.AssetBundleError.None)
		{
			var menues = new List<Menu>();
			Menu menu = new Menu();
			menu.name = "戻る";
			menu.callback = () => { MakeRoot(); };
			menues.Add(menu);
			MakeMenu("ロード失敗", menues);
			yield break;
		}

		// Only successful loads reach the history.
		AddHistory(string.Empty, assetName, ExecuteType.Asset);

		var data = ope.GetAsset<Adv.ScriptData>();

		// The asset name becomes chapterCode, which ExecAdv uses for ClearChapterData.
		ExecAdv(data, 1, assetName);
	}

	void ExecuteRemoveHistory()
	{
		PlayerPrefs.SetString(kExecuteHistory, "{}");
		MakeRoot();
	}

	void ExecuteFromHistory(HistoryData histData)
	{
	}

	/// <summary>
	/// Starts from the bookId argument and chapterId 1. If the script data's name splits into
	/// exactly two parts on '_', each part that parses overrides its value. For example, "3_5"
	/// gives book 3 and chapter 5, "3_x" gives book 3 and chapter 1, and "3_5_1" leaves both
	/// unchanged.
	/// </summary>
	void ExecAdv(Adv.ScriptData data, int bookId = 1, string chapterCode = "")
	{
		SceneAdv.Option.Script = data;
		SceneAdv.Option.NextScene = SceneId.Test_AdvDebug;

		SceneAdv.Option.bookId = bookId;
		SceneAdv.Option.chapterId = 1;
		SceneAdv.Option.chapterCode = chapterCode;

		string[] ids = data.name.Split('_');
		if (ids.Length == 2)
		{
			int iValue = 0;
			if (int.TryParse(ids[0], out iValue)) SceneAdv.Option.bookId = iValue;
			if (int.TryParse(ids[1], out iValue)) SceneAdv.Option.chapterId = iValue;
		}

		if (bBeginning)
		{
            SceneAdv.ClearChapterData(chapterCode);
		}

		if (bRemoveBookData)
		{
            // Uses the bookId after name parsing, not the argument.
            SceneAdv.ClearBookData(SceneAdv.Option.bookId);
		}

		SceneManager.LoadAsync(SceneId.SceneAdv, false);
	}

	void AddHistory(string path, string name, ExecuteType execType)
	{
		var loadJson = PlayerPrefs.GetString(kExecuteHistory);
		// When JsonUtility returns null, a new empty History is used so Add still has a list.
		var history = JsonUtility.FromJson<History>(loadJson);
		if (history == null) history = new History();

		history.Add(path, name, execType);

		PlayerPrefs.SetString(kExecuteHistory, JsonUtility.ToJson(history));
	}

	/// <summary>
	/// Mirrors the PlayerPrefs flags that Start loads and OnGUI writes back.
	/// </summary>
	private bool bBeginning;
	private bool bRemoveBookData;
	void OnGUI()
	{
		var style = new GUIStyle(GUI.skin.toggle);
		// The font scales with the screen. For example, a height of 1080 gives 1080 / 16 = 67 in
		// integer division.
		style.fontSize = Screen.height / 16;

		// 最初から？
		var change = GUILayout.Toggle(bBeginning, "最初から", style, GUILayout.MinHeight(style.fontSize));
		// PlayerPrefs is written only when the toggle actually changes, not on every OnGUI call.
		if (change != bBeginning)
		{
			bBeginning = change;
			PlayerPrefs.SetInt("AdvDebug_Beginning", bBeginning ? 1 : 0);
			PlayerPrefs.Save();
		}

		var removeChange = GUILayout.Toggle(bRemoveBookData, "ブックデータ削除", style, GUILayout.MinHeight(style.fontSize));
		if (removeChange != bRemoveBookData)
		{
			bRemoveBookData = removeChange;
			PlayerPrefs.SetInt("AdvDebug_RemoveBookData", bRemoveBookData ? 1 : 0);
			PlayerPrefs.Save();
		}
	}
}
