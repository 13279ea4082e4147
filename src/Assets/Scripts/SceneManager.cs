/*
 * Both entry points start the same coroutine on the singleton, in this order. It awaits WillUnload
 * of one SceneBase found in the scene, then, when isFade, fades out for 0.3 and waits until
 * Fade.IsExecute is false. It then sets Current, loads the scene with LoadScene or LoadSceneAsync,
 * and starts a 0.3 fade in. IsLoading is true from the coroutine's start until after the load.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Each member's name is passed through ToString as the scene name to load, so it has to match a
/// scene in the build.
/// </summary>
public enum SceneId
{
	SceneRoot,
	SceneHome,
	SceneAdv,
	SceneReboot,
	Test_AdvCharaFrame,
	Test_AdvDebug,
	Test_AdvSns,
	Test_AndroidPermission,
	Test_Api,
	Test_Assetbundle,
	Test_BgChanger,
	Test_CommonModal,
	Test_GeneralImageLoad,
	Test_Language,
	Test_LocalSaveData,
	Test_Localize,
	Test_Message,
	Test_Modal,
	Test_OAuth,
	Test_Prototype,
	Test_PushNotification,
	Test_SgpPlugin,
	Test_Share,
	Test_Sound,
	Test_TDES,
	Test_Webview,
	Test_Xls,
}

/// <summary>
/// SceneId でシーンを切り替える。今のシーンの WillUnload を待ち、isFade ならフェードを挟む
/// </summary>
public class SceneManager : BehaviourSingleton<SceneManager>
{
	public static SceneId Current { get; private set; }
	public static bool IsLoading { get; private set; }

	public static void Load( SceneId id, bool isFade = true )
	{
		StartCoroutineByInstance( Instance._Load( id, isFade, false ) );
	}

	public static void LoadAsync( SceneId id, bool isFade = true )
	{
		StartCoroutineByInstance( Instance._Load( id, isFade, true ) );
	}

	IEnumerator _Load( SceneId id, bool isFade, bool isAsync )
	{
		IsLoading = true;
		var scene = FindObjectOfType<SceneBase>();
		if( scene != null ) { yield return scene.WillUnload(); }
		if( isFade )
		{
			Fade.Out( 0.3f );
			yield return new WaitWhile( () => Fade.IsExecute );
		}
		Current = id;
		if( isAsync ) { yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync( id.ToString() ); }
		else { UnityEngine.SceneManagement.SceneManager.LoadScene( id.ToString() ); }
		if( isFade ) { Fade.In( 0.3f ); }
		IsLoading = false;
	}
}
