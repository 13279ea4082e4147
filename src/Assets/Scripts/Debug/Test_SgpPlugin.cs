/*
 * A debug panel for reading and writing SgpPlugin's TermId and AuthCode against the Develop server
 * setting. Each value has a get button that copies the plugin value into the field. Its set button
 * parses the field as an integer, adds one for termId or ten for authCode, and writes the result
 * back; empty or unparsable text becomes "1" or "10".
 */
using UnityEngine;

public class Test_SgpPlugin : MonoBehaviour
{
	private string termId = string.Empty;
	private string authCode = string.Empty;


	// Use this for initialization
	void Start()
	{
		SgpPlugin.SetServerNo(SgpPlugin.ServerNo.Develop);
	}


	void OnGUI()
	{
		int deviceHeight = Screen.height / 2;
		// Buttons are a seventh of half the screen height; for example, 1920 px gives 960 / 7.0,
		// about 137 px.
		float buttonHeight = deviceHeight / 7.0f;
		
		GUILayout.Label( "termId=" + termId);
		if( GUILayout.Button( "取得", GUILayout.MinHeight(buttonHeight)))
		{
			termId = SgpPlugin.TermId;
		}
		
		if( GUILayout.Button( "設定", GUILayout.MinHeight(buttonHeight)))
		{
			int iTermId;
			if( int.TryParse(termId, out iTermId))
			{
				termId = (iTermId + 1).ToString();
			}
			else
			{
				termId = "1";
			}
			SgpPlugin.TermId = termId;
		}
		
		GUILayout.Label( "authCode=" + authCode);
		if( GUILayout.Button( "取得", GUILayout.MinHeight(buttonHeight)))
		{
			authCode = SgpPlugin.AuthCode;
		}
		
		if( GUILayout.Button( "設定", GUILayout.MinHeight(buttonHeight)))
		{
			int iAuthCode;
			if( int.TryParse(authCode, out iAuthCode))
			{
				authCode = (iAuthCode + 10).ToString();
			}
			else
			{
				authCode = "10";
			}
			SgpPlugin.AuthCode = authCode;
		}
	}
}
