// The Home modals: Home.Modal.ModalManager in SceneHome with its prefabs, and the prefabs the modals hold.
namespace Player
{
	public static partial class Builder
	{
		static partial void AddModals()
		{
			// the scene object that holds the modal prefabs (no field names it)
			Also["SceneHome:ModalManager"] = new[] { typeof(Home.Modal.ModalManager) };

			Prefabs["ModalManager.questModalPrefab"] = typeof(Home.Modal.ChapterStartModal);
			Prefabs["ModalManager.restartModalPrfab"] = typeof(Home.Modal.RestartModal);
			Prefabs["ModalManager.trophyModalPrefab"] = typeof(Home.Modal.TrophyModal);
			Prefabs["ModalManager.missionModalPrefab"] = typeof(Home.Modal.QuestModal);
			Prefabs["ModalManager.missionCompleteModalPrefab"] = typeof(Home.Modal.QuestCompleteModal);
			Prefabs["ModalManager.dataTransferModalPrefab"] = typeof(Home.Modal.DataTransferModal);
			Prefabs["ModalManager.passwordIssueModalPrefab"] = typeof(Home.Modal.PasswordIssueModal);
			Prefabs["ModalManager.passwordDisplayModalPrefab"] = typeof(Home.Modal.PasswordDisplayModal);
			Prefabs["ModalManager.itemShortagePrefab"] = typeof(Shop.ShopItemShortage);
			Prefabs["ModalManager.officialNoticeModalPrefab"] = typeof(Home.Modal.OfficialNoticeModal);
			Prefabs["ModalManager.SurveyModalPrefab"] = typeof(Home.Modal.SurveyModal);
			Prefabs["ModalManager.DownloadApplicationModalPrefab"] = typeof(Home.Modal.DownloadApplicationModal);
			Prefabs["ModalManager.itemCheckModalPrefab"] = typeof(Home.Modal.ItemCheckModal);
			Prefabs["ModalManager.saveDataMismatchModalPrefab"] = typeof(Common.Modal.SaveDataMismatch);
			Prefabs["ModalManager.passwordInputModalPrefab"] = typeof(Common.Modal.PasswordInput);

			Prefabs["TrophyModal.mChapterNumberPrefab"] = typeof(Home.Modal.TrophyChapterNumber);
			Prefabs["TrophyChapterNumber.mTrophyPrefab"] = typeof(Home.Modal.TrophyItem);
			Also["TrophyItem"] = new[] { typeof(Home.Modal.TrophyButton) };
			Prefabs["QuestModal.missionItemPrefab"] = typeof(Home.Modal.QuestItem);
			Also["QuestItem"] = new[] { typeof(Home.Modal.QuestListItem) };
			Prefabs["ShopMain.getFreePrefab"] = typeof(Common.Modal.GetFreeItemModal);

			// components the modals look up on their children
			Also["ItemCheckModal:Modal/Label_Text"] = new[] { typeof(Adv.Message.GeneralImageManager) };
			Also["RestartModal:Modal/Button_RestartBook/base_on"] = new[] { typeof(TweenAlpha) };
			Also["QuestModal:set/Modal/Scroll_set/drag"] = new[] { typeof(UIWidget) };
			// the favourite button's toggle comes before its UIButton, so a tap flips it before the button's handler reads it
			Also["ChapterStartModal:Modal/Button_Favorite"] = new[] { typeof(UIToggle) };
		}
	}
}
