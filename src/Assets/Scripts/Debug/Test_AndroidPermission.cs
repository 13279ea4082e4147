/*
 * A debug panel for the WRITE_EXTERNAL_STORAGE permission. Buttons call AndroidPermission and
 * store the results in fields that the labels show on later OnGUI passes.
 */
using UnityEngine;

public class Test_AndroidPermission : MonoBehaviour
{
	private bool bGranted;
	private bool bShouldShowRequest;
	private bool bRequesting;

	void OnGUI()
	{
		GUILayout.Label(string.Format("Build.VERSION={0}", AndroidPermission.BuildVersion()));

		GUILayout.Label("WRITE_EXTERNAL_STORAGE");
		GUILayout.Label("ShouldShowRequestPermissionRationale=" + bShouldShowRequest);
		GUILayout.Label("IsGranted=" + bGranted);

		if (GUILayout.Button("execute ShouldShowRequestPermissionRationale", GUILayout.MinWidth(200), GUILayout.MinHeight(200)))
		{
			bShouldShowRequest = AndroidPermission.ShouldShowRequestPermissionRationale(AndroidPermission.WRITE_EXTERNAL_STORAGE);
		}

		if (GUILayout.Button("execute IsGranted", GUILayout.MinWidth(200), GUILayout.MinHeight(200)))
		{
			bGranted = AndroidPermission.IsGranted(AndroidPermission.WRITE_EXTERNAL_STORAGE);
		}

		// Hiding the request button while bRequesting is true prevents a second request before
		// OnResultRequest resets the flag.
		if (!bRequesting && GUILayout.Button("Request WRITE_EXTERNAL_STORAGE", GUILayout.MinWidth(200), GUILayout.MinHeight(200)))
		{
			bRequesting = true;
			AndroidPermission.RequestPermission(AndroidPermission.WRITE_EXTERNAL_STORAGE, name, "OnResultRequest");
		}
	}

	/// <summary>
	/// The flag argument is ignored. This only re-enables the request button.
	/// </summary>
	void OnResultRequest(string flag)
	{
		bRequesting = false;
	}
}
