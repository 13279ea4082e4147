/*
 * Drives the help menu view, whose five buttons open the help, terms, privacy and support pages in
 * the browser or open an item check modal. Start localizes the on and off labels of each button,
 * wires the click handlers, then sets _started; the opening animation waits on that flag. OpenHelp
 * and CloseHelp reactivate the view's GameObject as needed and start the base class In or Out
 * coroutines. The _In and _Out overrides play the same tweeners, keep _isOpen in step and use
 * request flags to drop repeated calls while an animation runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Home.Help {
  public class HelpMain : MainBase {
    private GameObject mRoot;

    [SerializeField, ObjectSet("set/anime")]
    private GameObject mViewAnimeObj;

    [SerializeField, ObjectSet("set/anime/Button_Help")]
    private UIButton mHelpBtn;
    [SerializeField, ObjectSet("set/anime/Button_Help/base_on/Label_Help_on")]
    private UILabel mHelpBtnOnLbl;
    [SerializeField, ObjectSet("set/anime/Button_Help/base_off/Label_Help_off")]
    private UILabel mHelpBtnOffLbl;
    [SerializeField, ObjectSet("set/anime/Button_Help/base_on")]
    private GameObject mHelpBtnOnObj;

    [SerializeField, ObjectSet("set/anime/Button_TermsOfService")]
    private UIButton mTermOfServiceBtn;
    [SerializeField, ObjectSet("set/anime/Button_TermsOfService/base_on/Label_TermsOfService_on")]
    private UILabel mTermOfServiceBtnOnLbl;
    [SerializeField, ObjectSet("set/anime/Button_TermsOfService/base_off/Label_TermsOfService_off")]
    private UILabel mTermOfServiceBtnOffLbl;
    [SerializeField, ObjectSet("set/anime/Button_TermsOfService/base_on")]
    private GameObject mTermOfServiceBtnOnObj;

    [SerializeField, ObjectSet("set/anime/Button_Privacy")]
    private UIButton mPrivacyBtn;
    [SerializeField, ObjectSet("set/anime/Button_Privacy/base_on/Label_Privacy_on")]
    private UILabel mPrivacyBtnOnLbl;
    [SerializeField, ObjectSet("set/anime/Button_Privacy/base_off/Label_Privacy_off")]
    private UILabel mPrivacyBtnOffLbl;
    [SerializeField, ObjectSet("set/anime/Button_Privacy/base_on")]
    private GameObject mPrivacyBtnOnObj;

    [SerializeField, ObjectSet("set/anime/Button_ItemCheck")]
    private UIButton mItemCheckBtn;
    [SerializeField, ObjectSet("set/anime/Button_ItemCheck/base_on/Label_ItemCheck_on")]
    private UILabel mItemCheckBtnOnLbl;
    [SerializeField, ObjectSet("set/anime/Button_ItemCheck/base_off/Label_ItemCheck_off")]
    private UILabel mItemCheckBtnOffLbl;
    [SerializeField, ObjectSet("set/anime/Button_ItemCheck/base_on")]
    private GameObject mItemCheckBtnOnObj;

    [SerializeField, ObjectSet("set/anime/Button_ContactSupport")]
    private UIButton mContactSupportBtn;
    [SerializeField, ObjectSet("set/anime/Button_ContactSupport/base_on/Label_ContactSupport_on")]
    private UILabel mContactSupportBtnOnLbl;
    [SerializeField, ObjectSet("set/anime/Button_ContactSupport/base_off/Label_ContactSupport_off")]
    private UILabel mContactSupportBtnOffLbl;
    [SerializeField, ObjectSet("set/anime/Button_ContactSupport/base_on")]
    private GameObject mContactSupportBtnOnObj;

    private bool _started;
    private bool _isOpen;

    /// <summary>
    /// Set while an opening or closing animation runs, so a second request in the same direction
    /// exits at once instead of playing the tweens twice.
    /// </summary>
    private bool isInRequest;
    private bool isOutRequest;

    /// <summary>
    /// All UITweener components on the animated object, fetched once in Awake and reused for both
    /// opening and closing.
    /// </summary>
    private UITweener[] mMainTweens;

    public bool IsOpen { get { return _isOpen; } }

    protected override string ViewName {
      get { return "ヘルプ"; }
    }

    // Use this for initialization
    void Awake() {
      _started = false;
      _isOpen = false;
      isInRequest = false;
      isOutRequest = false;
      mRoot = gameObject;
      mMainTweens = mViewAnimeObj.GetComponents<UITweener>();
    }

    protected override void OnDestroy() {
      base.OnDestroy();
    }

    /// <summary>
    /// Start runs as a coroutine but finishes in the same frame; both the on and off labels get the
    /// localized text, so each button reads the same in either state.
    /// </summary>
    IEnumerator Start() {
      var str = SceneHome.GetLocalize("BUT_HELP");
      mHelpBtnOnLbl.text = mHelpBtnOffLbl.text = str;

      str = SceneHome.GetLocalize("BUT_TERMS");
      mTermOfServiceBtnOnLbl.text = mTermOfServiceBtnOffLbl.text = str;

      str = SceneHome.GetLocalize("BUT_PRIVACY");
      mPrivacyBtnOnLbl.text = mPrivacyBtnOffLbl.text = str;

      str = SceneHome.GetLocalize("BUT_ITEMDATA");
      mItemCheckBtnOnLbl.text = mItemCheckBtnOffLbl.text = str;

      str = SceneHome.GetLocalize("BUT_SUPPORT");
      mContactSupportBtnOnLbl.text = mContactSupportBtnOffLbl.text = str;

      SetButtonListener(mHelpBtn, OnClick_HelpButton);
      SetButtonListener(mTermOfServiceBtn, OnClick_TermsOfServiceButton);
      SetButtonListener(mPrivacyBtn, OnClick_PrivacyButton);
      SetButtonListener(mItemCheckBtn, OnClick_ItemCheckButton);
      SetButtonListener(mContactSupportBtn, OnClick_ContactSupportButton);

      _started = true;
      yield break;
    }

    /// <summary>
    /// Hides the whole view; OpenHelp turns it back on.
    /// </summary>
    public void Initialize() {
      BehaviourBase.SetActive(mRoot, false);
    }

    public bool IsReady() {
      return _started;
    }

    public void OpenHelp() {
      if (_isOpen) {
        return;
      }
      // A coroutine cannot start on an inactive GameObject, and mRoot is this object, so it is
      // activated before the animation starts.
      if (mRoot != null && mRoot.activeSelf == false) {
        BehaviourBase.SetActive(mRoot, true);
      }

      StartCoroutine(In());
    }

    public void CloseHelp() {
      if (!_isOpen) {
        return;
      }

      // Activated here too, so the closing coroutine can start even if the view was hidden while
      // still marked open.
      if (mRoot != null && mRoot.activeSelf == false) {
        BehaviourBase.SetActive(mRoot, true);
      }

      StartCoroutine(Out());
    }

    protected override IEnumerator _In() {
      if (_isOpen) {
        yield break;
      }

      if (isInRequest) {
        yield break;
      }

      isInRequest = true;

      // Waits for Start to finish, so labels and listeners are set before the view appears.
      yield return new WaitWhile(() => { return !_started; });

      var is_jpy = UserConfigs.IsJPYMode();
      // The item check button is shown only in JPY mode and is re-evaluated on every open.
      BehaviourBase.SetActive(mItemCheckBtn, is_jpy);

      // SE
      Sound.Manager.PlayModalSE();

      if (mMainTweens != null) {
        // The same tweeners run for opening and closing, with a different second argument in each
        // direction.
        yield return PlayTweensAndWait(mMainTweens, 1);
      }

      //ヘッダーの画像変更
      Home.Controller.HomeHeaderController.SetTitle(Home.Controller.HomeHeaderController.eTitle.HELP);

      // _isOpen turns true only after the tweens finish, so a CloseHelp during the opening
      // animation returns without doing anything.
      _isOpen = true;
      isInRequest = false;
    }

    protected override IEnumerator _Out() {
      if (!_isOpen) {
        yield break;
      }

      if (isOutRequest) {
        yield break;
      }

      isOutRequest = true;

      // SE
      Sound.Manager.PlayModalSE();

      if (mMainTweens != null) {
        yield return PlayTweensAndWait(mMainTweens, 2);
      }

      // Likewise, an OpenHelp during the closing animation is refused until this point.
      _isOpen = false;
      isOutRequest = false;
    }

    private void OnClick_HelpButton() {
      StartCoroutine(OpenHelpUrl());
    }

    /// <summary>
    /// The URL opens at once, then the button keeps its pressed look for one second before
    /// reverting; the other URL buttons follow the same steps.
    /// </summary>
    private IEnumerator OpenHelpUrl() {
      // ヘルプを開く
      Application.OpenURL(UrlConfigs.GetServerUrl(Network.ServerUrlType.Help));

      PushedBtnAnimation(mHelpBtnOnObj);
      yield return new WaitForSeconds(1f);
      PushedBtnReverseAnimation(mHelpBtnOnObj);
    }

    private void OnClick_TermsOfServiceButton() {
      StartCoroutine(OpenTermsOfServiceUrl());
    }

    private IEnumerator OpenTermsOfServiceUrl() {
      // 利用規約を開く
      Application.OpenURL(UrlConfigs.GetServerUrl(Network.ServerUrlType.userPolicy));

      PushedBtnAnimation(mTermOfServiceBtnOnObj);
      yield return new WaitForSeconds(1f);
      PushedBtnReverseAnimation(mTermOfServiceBtnOnObj);
    }

    private void OnClick_PrivacyButton() {
      StartCoroutine(OpenPrivacyUrl());
    }

    private IEnumerator OpenPrivacyUrl() {
      // 個人情報の取扱いについてを開く
      Application.OpenURL(UrlConfigs.GetServerUrl(Network.ServerUrlType.privacyPolicy));

      PushedBtnAnimation(mPrivacyBtnOnObj);
      yield return new WaitForSeconds(1f);
      PushedBtnReverseAnimation(mPrivacyBtnOnObj);
    }

    private void OnClick_ItemCheckButton() {
      // Unlike the URL buttons, the pressed look is reverted only when the modal's exit event
      // fires, not after a fixed delay.
      PushedBtnAnimation(mItemCheckBtnOnObj);

      var modal = Home.Modal.ModalManager.GetItemCheckModal();
      modal.OnExitEvent = ()=> {
        PushedBtnReverseAnimation(mItemCheckBtnOnObj);
      };
      StartCoroutine(modal.In());
    }

    private void OnClick_ContactSupportButton() {
      StartCoroutine(OpenContactSupportUrl());
    }

    private IEnumerator OpenContactSupportUrl() {
      // サポートに連絡
      Application.OpenURL(UrlConfigs.GetServerUrl(Network.ServerUrlType.CustomerService));

      PushedBtnAnimation(mContactSupportBtnOnObj);
      yield return new WaitForSeconds(1f);
      PushedBtnReverseAnimation(mContactSupportBtnOnObj);
    }

  }
}
