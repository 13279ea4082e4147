// Part of the NGUI and SDK stand-ins: puts their static state back to a fresh start (for tests, beside Engine.Reset()).
using System.Collections.Generic;

public static class PluginStandIns
{
    public static void Reset()
    {
        UICamera.ResetStatics();
        UIButton.current = null;
        UIToggle.current = null; UIToggle.list.Clear();
        UIInput.current = null; UIInput.selection = null;
        UIProgressBar.current = null;
        UIPopupList.ResetStatics();
        UITweener.current = null;
        UIPlayTween.current = null;
        UIPlayAnimation.current = null;
        TypewriterEffect.current = null;
        SpringPanel.current = null;
        SpringPosition.current = null;
        UIScrollView.current = null; UIScrollView.list.Clear();
        UIPanel.list.Clear();
        UIRoot.list.Clear();
        UIDrawCall.ClearAll();
        NGUIText.textImages = new List<TextImage>();
        NGUIText.ignoreEncodings = null;
        NGUIText.bitmapFont = null;
        NGUIText.dynamicFont = null;

        StandInDispatcher.Clear();
        StandInStore.Reset();
        Prime31.GoogleIAB.Reset();
        Facebook.Unity.FB.ResetStatics();
        com.adjust.sdk.Adjust.ResetStatics();
        TapjoyUnity.Tapjoy.ResetStatics();
        AndroidPermission.StandInGranted = true;
        Share.Reset();
        Fabric.Crashlytics.Crashlytics.ResetStatics();
        SgpPlugin.ResetStatics();
        SNS.Facebook.AccountForLogin = ""; SNS.Facebook.Logout();
        Ad.Event.Manager.Events.Clear(); Ad.Event.Manager.BookId = 0;
    }
}
