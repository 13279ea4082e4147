/*
 * A debug button that toggles Facebook sign-in. With no stored name it logs in and stores the
 * returned name; otherwise it clears the name and logs out.
 */
using UnityEngine;

public class Test_OAuth : MonoBehaviour
{
	private string userName = string.Empty;


	void OnGUI()
	{
		if( GUILayout.Button( "Facebook", GUILayout.MinWidth(100.0f), GUILayout.MinHeight(100.0f)))
		{
			if( string.IsNullOrEmpty(userName) )
			{
				SNS.Facebook.Login( (name) => 
				{
					userName = name;
				});
			}
			else
			{
				userName = string.Empty;
				SNS.Facebook.Logout();
			}
		}

		GUILayout.Label( "user name:" + userName, GUILayout.MinHeight(100.0f));
	}
}
