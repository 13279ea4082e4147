// The developer screens: every Test_* scene SceneId names, the prefabs they and the debug menu hold, and the
// debug menu itself, which a development build keeps beside SceneRoot (here when BOK_DEBUG_MENU=1).
using System;
using UnityEngine;

namespace Player
{
	public static partial class Builder
	{
		static partial void AddDebug()
		{
			Scenes["Test_AdvCharaFrame"] = typeof(Test_AdvCharaFrame);
			Scenes["Test_AdvDebug"] = typeof(Test_AdvDebug);
			Scenes["Test_AdvSns"] = typeof(Test_AdvSns);
			Scenes["Test_AndroidPermission"] = typeof(Test_AndroidPermission);
			Scenes["Test_Api"] = typeof(Test_Api);
			Scenes["Test_Assetbundle"] = typeof(Test_Assetbundle);
			Scenes["Test_BgChanger"] = typeof(Test_BgChanger);
			Scenes["Test_CommonModal"] = typeof(Test_CommonModal);
			Scenes["Test_GeneralImageLoad"] = typeof(Test_GeneralImageLoad);
			Scenes["Test_Language"] = typeof(Test_Language);
			Scenes["Test_LocalSaveData"] = typeof(Test_LocalSaveData);
			Scenes["Test_Localize"] = typeof(Test_Localize);
			Scenes["Test_Message"] = typeof(Test_Message);
			Scenes["Test_Modal"] = typeof(Test_Modal);
			Scenes["Test_OAuth"] = typeof(Test_OAuth);
			Scenes["Test_Prototype"] = typeof(Test_Prototype);
			Scenes["Test_PushNotification"] = typeof(Test_PushNotification);
			Scenes["Test_SgpPlugin"] = typeof(Test_SgpPlugin);
			Scenes["Test_Share"] = typeof(Test_Share);
			Scenes["Test_Sound"] = typeof(Test_Sound);
			Scenes["Test_TDES"] = typeof(Test_TDES);
			Scenes["Test_Webview"] = typeof(Test_Webview);
			Scenes["Test_Xls"] = typeof(Test_Xls);

			Prefabs["DebugMenu.debugMenuItemPrefab"] = typeof(DebugMenuItemPrefab);
			Prefabs["DebugMenu.debugMenuInputFieldItemPrefab"] = typeof(DebugMenuInputFieldItemPrefab);
			Prefabs["DebugMenu.debugTimeInputItemPrefab"] = typeof(DebugTimeInputItemPrefab);
			Prefabs["Test_AdvDebug.debugMenuItemPrefab"] = typeof(DebugMenuItemPrefab);
			Prefabs["Test_Message.advMessagePrefab"] = typeof(Adv.Message.Message);
			Prefabs["Test_Modal._dataTransferPrefab"] = typeof(Home.Modal.DataTransferModal);
			Prefabs["Test_Modal._itemCheckPrefab"] = typeof(Home.Modal.ItemCheckModal);
			Prefabs["Test_Modal._getFreePrefab"] = typeof(Common.Modal.GetFreeItemModal);

			// scene objects no field names: Test_Modal's modal manager (its prefabs are "ModalManager.<field>", Prefabs.Modals.cs),
			// the SNS view's tap area (Also applies to the root class built, so SceneAdv's "ViewController:" entry doesn't reach here)
			Also["Test_Modal:ModalManager"] = new[] { typeof(Home.Modal.ModalManager) };
			Also["Test_AdvSns:View_Sns/anime_scrollView/bg"] = new[] { typeof(BoxCollider2D) };
			Also["Test_Api:PostItem/Label"] = new[] { typeof(UnityEngine.UI.Text) };	// a post field's name
			Also["Test_BgChanger"] = new[] { typeof(Adv.Loader) };	// Adv.Bg loads through the scene's loader
			// the debug menu's log view: its text list's label, wired and hidden as the prefab holds them
			Also["DebugMenu:DebugLog/Label"] = new[] { typeof(UILabel) };
			Also["DebugMenu"] = new[] { typeof(DebugLogLayout) };

			Engine.SceneLoaded += name =>
			{
				if (name == "SceneRoot" && DebugMenu.Instance == null && Environment.GetEnvironmentVariable("BOK_DEBUG_MENU") == "1")
					BuildDebugMenu();
			};
		}

		// the debug menu object (it keeps itself across scenes)
		public static DebugMenu BuildDebugMenu()
		{
			GameObject go = null;
			Engine.Build(() => go = Build(typeof(DebugMenu), "DebugMenu", null, false));
			return go.GetComponent<DebugMenu>();
		}
	}

	// a menu item as its prefab holds it: a button carrying the item, named by its text once shown so `tap` can reach it
	[RequireComponent(typeof(UIButton))]
	public class DebugMenuItemPrefab : DebugMenuItem
	{
		void Start()
		{
			var text = GetComponentInChildren<UILabel>();
			if (text != null) name = text.text;
		}
	}

	// an input item as its prefab holds it, named by its prompt once shown so `type` can reach it
	public class DebugMenuInputFieldItemPrefab : DebugMenuInputFieldItem
	{
		void Start()
		{
			if (label != null) name = label.text;
		}
	}

	// the time item as its prefab holds it: each input with its label
	public class DebugTimeInputItemPrefab : DebugTimeInputItem
	{
		[ObjectSet("Input_Y/Label", "Input_M/Label", "Input_D/Label", "Input_H/Label", "Input_Minutes/Label", "Input_S/Label")]
		UILabel[] labels;
	}

	// the debug menu's log view as its prefab holds it: hidden until its submenu shows it, its text list wired to its label
	public class DebugLogLayout : MonoBehaviour
	{
		void Awake()
		{
			var list = GetComponentInChildren<UITextList>(true);
			list.textLabel = list.GetComponentInChildren<UILabel>(true);
			list.gameObject.SetActive(false);
		}
	}
}
