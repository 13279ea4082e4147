/*
 * A prototype start screen that hides its buttons and downloads the asset-bundle manifest, then
 * enables buttons leading to the ADV scene or the Test_BgChanger scene. If the first download
 * fails with DownloadFailed, the asset URL is switched and the download is retried once. Any other
 * error, or a failed retry, leaves the failure text showing and the buttons hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// テストプロトタイプ
/// </summary>
public class Test_Prototype : UIBase
{
	/// <summary>
	/// ADVボタン
	/// </summary>
	[SerializeField, ObjectSet( "button_adv" )]
	private UIButton buttonAdv = null;

	/// <summary>
	/// 差分確認ボタン
	/// </summary>
	[SerializeField, ObjectSet( "button_chk" )]
	private UIButton buttonChk = null;

	/// <summary>
	/// 差分確認ボタン
	/// </summary>
	[SerializeField, ObjectSet( "button_verify" )]
	private UIButton buttonVerify = null;

	/// <summary>
	/// ラベル（説明）
	/// </summary>
	[SerializeField, ObjectSet( "label_cation" )]
	private UILabel labelCation = null;


	void Awake()
	{
		// Caps rendering at 30 frames per second while this screen is used.
		Application.targetFrameRate = 30;
	}


	IEnumerator Start()
	{
		// ボタン一時OFF
		SetActive( buttonAdv, false );
		SetActive( buttonChk, false );
		SetActive( buttonVerify, false );
		SetText( labelCation, "アセットリストダウンロード中" );
		Fade.In( 0.5f );

		AssetBundles.Operation ope = AssetBundles.Manager.DownloadManifest();
		yield return ope;

		// Only DownloadFailed triggers the retry; other errors end the coroutine immediately.
		if( ope.Error == AssetBundles.AssetBundleError.DownloadFailed )
		{
			// ダウンロード先のURLを変更してリトライする
			Network.ServerConfig.SetAssetUrl( "http://203.0.113.10/bok/redmine/asset_test/" );

			ope = AssetBundles.Manager.DownloadManifest();
			yield return ope;

			if( ope.Error != AssetBundles.AssetBundleError.None )
			{
				SetText( labelCation, "アセットリストダウンロード失敗" );
				yield break;
			}
		}
		else if( ope.Error != AssetBundles.AssetBundleError.None )
		{
			SetText( labelCation, "アセットリストダウンロード失敗" );
			yield break;
		}

		SetActive( labelCation, false );
		SetActive( buttonAdv, true );
		SetActive( buttonChk, true );
		SetActive( buttonVerify, true );
		
		// Both the ADV and check buttons run Load, which fades out before switching to SceneAdv.
		SetButtonListener( buttonAdv, () => 
		{
			StartCoroutine( Load() );
		}, true );

		SetButtonListener( buttonChk, () => 
		{
			StartCoroutine( Load() );
		}, true );

		SetButtonListener( buttonVerify, () => 
		{
			SceneManager.LoadAsync( SceneId.Test_BgChanger, false );
		}, true );
	}


	private IEnumerator Load()
	{
		// フェードアウトする
		Fade.Out( 1.0f );
		// Waits for the one-second fade to finish, so the scene switch starts on a faded screen.
		yield return new WaitWhile(() => Fade.IsExecute);
		
		SceneManager.LoadAsync( SceneId.SceneAdv, false );
	}
}
