/*
 * A debug button that captures a screenshot and passes the PNG to Share.Image; the button is
 * hidden while a capture is in progress.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class Test_Share : MonoBehaviour
{
	private bool bShareNow = false;


	void OnGUI()
	{
		if( !bShareNow )
		{
			if( GUILayout.Button( "Share", GUILayout.MinWidth(100.0f), GUILayout.MinHeight(100.0f)))
			{
				StartCoroutine( CaptureAndShare() );
			}
		}
	}
	
	
	private IEnumerator CaptureAndShare()
	{
		bShareNow = true;
		
		string path = Path.Combine( Application.persistentDataPath, "sc.png");
		// The old file is deleted first, so the polling loop below waits for the new capture
		// rather than finding a previous one.
		File.Delete( path );
		ScreenCapture.CaptureScreenshot( "sc.png" );
		
		while( !File.Exists( path ))
		{
			yield return null;
		}
		
		yield return null;
		
		Share.Image( path, string.Empty, "image/png" );
		
		bShareNow = false;
	}
}
