/*
 * Creates the home screen's modal dialogs in two ways. Each Get method clones a prefab assigned in
 * the inspector as a child of the ModalManager singleton's transform, then returns the typed
 * component from the clone. The caller gets that component before anything is shown, so it can
 * configure it first. The save-data mismatch getter is the exception: it returns the prefab
 * itself. The Open methods do not touch the singleton; they build text-and-button dialogs through
 * Common.Modal.Manager using localized strings from SceneHome.GetLocalize, and return the object
 * that manager creates.
 */
using System.Collections;
using UnityEngine;

namespace Home.Modal {
   
    public class ModalManager : BehaviourSingleton<ModalManager> {
        /// <summary>
        /// Prefab-to-type mapping is not one-to-one by name: questModalPrefab builds
        /// ChapterStartModal, missionModalPrefab builds QuestModal and missionCompleteModalPrefab
        /// builds QuestCompleteModal.
        /// </summary>
        [SerializeField]
        private GameObject questModalPrefab = null;
        [SerializeField]
        private GameObject restartModalPrfab = null;
        [SerializeField]
        private GameObject trophyModalPrefab = null;
        [SerializeField]
        private GameObject missionModalPrefab = null;
        [SerializeField]
        private GameObject missionCompleteModalPrefab = null;
        [SerializeField]
        private GameObject dataTransferModalPrefab = null;
        [SerializeField]
        private GameObject passwordIssueModalPrefab = null;
        [SerializeField]
        private GameObject passwordDisplayModalPrefab = null;
        [SerializeField]
        private GameObject itemShortagePrefab = null;
        [SerializeField]
        private GameObject officialNoticeModalPrefab = null;
        [SerializeField]
        private GameObject SurveyModalPrefab = null;
        [SerializeField]
        private GameObject DownloadApplicationModalPrefab = null;
		[SerializeField]
		private GameObject itemCheckModalPrefab = null;
        [SerializeField]
        private GameObject saveDataMismatchModalPrefab = null;
        [SerializeField]
        private GameObject passwordInputModalPrefab = null;

        protected override void Awake() {
            base.Awake();
        }

        private IEnumerator Start() {
            yield break;
        }

        /// <summary>
        /// Clones the prefab under the manager's transform, so the modal sits in the manager's
        /// hierarchy, and returns the component on the clone's root. GetComponent gives null if the
        /// prefab root lacks that component. Nothing here shows, animates or destroys the clone;
        /// that is left to the caller.
        /// </summary>
        public static ChapterStartModal GetChapterStartModal() {
            ModalManager manager = ModalManager.Instance;
            GameObject go = Object.Instantiate<GameObject>(manager.questModalPrefab, manager.transform);
            ChapterStartModal modal = go.GetComponent<ChapterStartModal>();
            return modal;
        }

        public static RestartModal GetRestartModal() {
            ModalManager manager = ModalManager.Instance;
            GameObject go = Object.Instantiate<GameObject>(manager.restartModalPrfab, manager.transform);
            RestartModal modal = go.GetComponent<RestartModal>();
            return modal;
        }

        public static TrophyModal GetTrophyModal() {
            ModalManager manager = ModalManager.Instance;
            GameObject go = Object.Instantiate<GameObject>(manager.trophyModalPrefab, manager.transform);
            TrophyModal modal = go.GetComponent<TrophyModal>();
            return modal;
        }

        public static QuestModal GetQuestModal() {
            ModalManager manager = ModalManager.Instance;
            // Uses missionModalPrefab, not questModalPrefab, to build the QuestModal.
            GameObject go = Object.Instantiate<GameObject>(manager.missionModalPrefab, manager.transform);
            QuestModal modal = go.GetComponent<QuestModal>();
            return modal;
        }

        public static QuestCompleteModal GetQuestCompleteModal() {
            ModalManager manager = ModalManager.Instance;
            // Uses missionCompleteModalPrefab for QuestCompleteModal.
            GameObject go = Object.Instantiate<GameObject>(manager.missionCompleteModalPrefab, manager.transform);
            QuestCompleteModal modal = go.GetComponent<QuestCompleteModal>();
            return modal;
        }

        public static DataTransferModal GetDataTransferModal() {
            ModalManager manager = ModalManager.Instance;
            GameObject go = Object.Instantiate<GameObject>(manager.dataTransferModalPrefab, manager.transform);
            var modal = go.GetComponent<DataTransferModal>();
            return modal;
        }

        public static PasswordIssueModal GetPasswordIssueModal() {
            ModalManager manager = ModalManager.Instance;
            GameObject go = Object.Instantiate<GameObject>(manager.passwordIssueModalPrefab, manager.transform);
            var modal = go.GetComponent<PasswordIssueModal>();
            return modal;
        }

        public static PasswordDisplayModal GetPasswordDisplayModal() {
            ModalManager manager = ModalManager.Instance;
            GameObject go = Object.Instantiate<GameObject>(manager.passwordDisplayModalPrefab, manager.transform);
            var modal = go.GetComponent<PasswordDisplayModal>();
            return modal;
        }

        /// <summary>
        /// The returned component type lives in the Shop namespace, unlike the other modals created
        /// here.
        /// </summary>
        public static Shop.ShopItemShortage GetItemShortageModal() {
            ModalManager manager = ModalManager.Instance;
            GameObject go = Object.Instantiate<GameObject>(manager.itemShortagePrefab, manager.transform);
            var modal = go.GetComponent<Shop.ShopItemShortage>();
            return modal;
        }

        public static OfficialNoticeModal GetOfficialNoticeModal() {
            ModalManager manager = ModalManager.Instance;
            GameObject go = Object.Instantiate<GameObject>(manager.officialNoticeModalPrefab, manager.transform);
            var modal = go.GetComponent<OfficialNoticeModal>();
            return modal;
        }
        
        public static SurveyModal GetSurveyModal() {
            ModalManager manager = ModalManager.Instance;
            GameObject go = Object.Instantiate<GameObject>(manager.SurveyModalPrefab, manager.transform);
            var modal = go.GetComponent<SurveyModal>();
            return modal;
        }

        public static DownloadApplicationModal GetDownloadApplicationModal()
        {
            ModalManager manager = ModalManager.Instance;
            GameObject go = Object.Instantiate<GameObject>(manager.DownloadApplicationModalPrefab, manager.transform);
            var modal = go.GetComponent<DownloadApplicationModal>();
            return modal;
        }
		
		public static ItemCheckModal GetItemCheckModal() {
			ModalManager manager = ModalManager.Instance;
			GameObject go = Object.Instantiate<GameObject>(manager.itemCheckModalPrefab, manager.transform);
			var modal = go.GetComponent<ItemCheckModal>();
			return modal;
		}

        /// <summary>
        /// Returns the prefab asset itself, not a clone, so the caller must instantiate and parent
        /// it.
        /// </summary>
        public static GameObject GetSaveDataMismatchPrefab()
        {
            ModalManager manager = ModalManager.Instance;
            return manager.saveDataMismatchModalPrefab;
        }

        public static Common.Modal.PasswordInput GetPasswordInputModal() {
            ModalManager manager = ModalManager.Instance;
            // Passes the same prefab-and-parent pair to BehaviourBase.Instantiate instead of
            // cloning and calling GetComponent inline.
            return BehaviourBase.Instantiate<Common.Modal.PasswordInput>(manager.passwordInputModalPrefab, manager.transform);
        }

        /// <summary>
        /// チャプター挑戦再確認モーダル.
        /// </summary>
        public static Common.Modal.Object OpenRestartCheckModal(EventDelegate.Callback onClick_cancel, EventDelegate.Callback onClick_ok) {
            // OK and CANCEL labels are passed in that order, each followed by its own callback.
            Common.Modal.Object modal_object = Common.Modal.Manager.OpenYesNoText(
                SceneHome.GetLocalize("MODAL_TITLE_0304"),
                SceneHome.GetLocalize("MODAL_MSG_0304"),
                SceneHome.GetLocalize("OK"),
                onClick_ok,
                SceneHome.GetLocalize("CANCEL"),
                onClick_cancel);
            return modal_object;
        }

        /// <summary>
        /// チャプター再確認モーダル.
        /// </summary>
        public static Common.Modal.Object OpenReloadRestartCheckModal(int chap_no, EventDelegate.Callback onClick_ok) {
            // chap_no is formatted into the localized button label template, so a chap_no of 3
            // puts 3 in the template's placeholder. With a single button there is no cancel
            // callback.
            Common.Modal.Object modal_object = Common.Modal.Manager.OpenOneButton(
                SceneHome.GetLocalize("MODAL_TITLE_0303"),
                SceneHome.GetLocalize("MODAL_MSG_0303"),
                string.Format(SceneHome.GetLocalize("BUT_RESTART_CHAPTER_2"), chap_no),
                onClick_ok);
            return modal_object;
        }

        /// <summary>
        /// やりなおしの告知モーダル.
        /// </summary>
        public static Common.Modal.Object OpenRestartNotifyModal(EventDelegate.Callback onClick_ok) {
            // Same one-button shape as OpenAdCheckModal, differing only in the localized title and
            // message keys.
            Common.Modal.Object modal_object = Common.Modal.Manager.OpenOneButton(
                SceneHome.GetLocalize("MODAL_TITLE_0305"),
                SceneHome.GetLocalize("MODAL_MSG_0305"),
                SceneHome.GetLocalize("OK"),
                onClick_ok);
            return modal_object;
        }

        /// <summary>
        /// 前の本へ戻る進行度警告モーダル.
        /// </summary>
        public static Common.Modal.Object OpenPrevBookModal(
            string book_name,
            int chap_order,
            EventDelegate.Callback onClick_ok,
            EventDelegate.Callback onClick_cancel) {
            // Builds the body as the first message, an empty line, then book_name and chap_order
            // formatted into the second template. AppendLine also leaves a trailing newline after
            // the last line.
            System.Text.StringBuilder message = new System.Text.StringBuilder();
            message.AppendLine(SceneHome.GetLocalize("MODAL_MSG_0312"));
            message.AppendLine();
            message.AppendLine(string.Format(
                SceneHome.GetLocalize("MODAL_MSG_0312_2"),
                book_name,
                chap_order));

            // The first button (BUT_YES_0312) is given onClick_cancel and the second
            // (BUT_CHAPTER_LAST) is given onClick_ok, the reverse of the parameter order.
            Common.Modal.Object modal_object = Common.Modal.Manager.OpenYesNoText(
                SceneHome.GetLocalize("MODAL_TITLE_0312"),
                message.ToString(),
                SceneHome.GetLocalize("BUT_YES_0312"),
                onClick_cancel,
                SceneHome.GetLocalize("BUT_CHAPTER_LAST"),
                onClick_ok);
            return modal_object;
        }

        /// <summary>
        /// 広告確認モーダル.
        /// </summary>
        public static Common.Modal.Object OpenAdCheckModal(EventDelegate.Callback onClick_ok) {
            Common.Modal.Object modal_object = Common.Modal.Manager.OpenOneButton(
                SceneHome.GetLocalize("MODAL_TITLE_0315"),
                SceneHome.GetLocalize("MODAL_MSG_0315"),
                SceneHome.GetLocalize("OK"),
                onClick_ok);
            return modal_object;
        }

        /// <summary>
        /// ノンクエスト通行中アイテム切れモーダル.
        /// </summary>
        public static Common.Modal.Object OpenNonQuestModal() {
            string msg = SceneHome.GetLocalize("MODAL_MSG_0602_NONQUEST");
            string ok_button = SceneHome.GetLocalize("OK");

            // Passes null for the title and for the OK callback, so no title text is supplied and
            // no callback is attached to the button.
            Common.Modal.Object modal_object = Common.Modal.Manager.OpenOneButton(
                null,
                msg,
                ok_button,
                null);
            return modal_object;
        }
    }
}
