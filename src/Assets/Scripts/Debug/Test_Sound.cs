/*
 * A debug panel for Sound.Manager. Start downloads the asset-bundle manifest and then plays BGM 1.
 * The BGM buttons alternate between tracks 1 and 2 using a cut, a one-second fade or a one-second
 * crossfade, and pause and unpause fade over one second. The SE buttons play or stop sound 3,
 * looping when the toggle is on.
 */
using UnityEngine;
using System.Collections;

public class Test_Sound : MonoBehaviour
{
	private bool bLoopSe = false;
	private int currentBgm = 1;


	IEnumerator Start()
	{
		var ope = AssetBundles.Manager.DownloadManifest();
		yield return ope;
		Sound.Manager.PlayBGM( currentBgm, Sound.BgmFadeType.CutInOut, 0.0f, true );
	}


	void OnGUI()
	{
		// The toggle writes straight to the manager's IsMute on every GUI pass.
		Sound.Manager.IsMute = GUILayout.Toggle( Sound.Manager.IsMute, "Mute" );
		
		GUILayout.Label( "BGM" );
		if( GUILayout.Button( "CutInOut" ))
		{
			Sound.Manager.PlayBGM( NextBgm(), Sound.BgmFadeType.CutInOut, 0.0f, true );
		}
		if( GUILayout.Button( "FadeInOut" ))
		{
			Sound.Manager.PlayBGM( NextBgm(), Sound.BgmFadeType.FadeInOut, 1.0f, true );
		}
		if( GUILayout.Button( "CrossFade" ))
		{
			Sound.Manager.PlayBGM( NextBgm(), Sound.BgmFadeType.CrossFade, 1.0f, true );
		}
		if( GUILayout.Button( "Pause" ))
		{
			Sound.Manager.PauseBGM( 1.0f );
		}
		if( GUILayout.Button( "UnPause" ))
		{
			Sound.Manager.UnPauseBGM( 1.0f );
		}
		
		GUILayout.Label( "SE" );
		bLoopSe = GUILayout.Toggle( bLoopSe, "Loop" );
		if( GUILayout.Button( "Play", GUILayout.MinWidth(100.0f)))
		{
			Sound.Manager.PlaySE( 3, bLoopSe );
		}
		if( GUILayout.Button( "Stop", GUILayout.MinWidth(100.0f)))
		{
			Sound.Manager.StopSE( 3 );
		}
	}


	private int NextBgm()
	{
		// Alternates the track: 1 becomes 2, and any other value becomes 1.
		currentBgm = currentBgm == 1 ? 2 : 1;
		return currentBgm;
	}
}
