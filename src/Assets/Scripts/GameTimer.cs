/*
 * Provides the game's clock. Until a base time is set, it returns the device time. After that, it
 * returns the base time plus the real seconds elapsed since it was set. On resume from pause, a
 * server status request resets the base time from the server's time, or from device time if the
 * request fails. A debug PlayerPrefs key stops that reset so that a debug-set time is kept.
 */
using System;
using UnityEngine;

public class GameTimer : BehaviourSingleton<GameTimer>
{
	public static DateTime Now
	{
		get { 
			var instance = BehaviourSingleton<GameTimer>.Instance;
			// MaxValue is the "not set" marker from Awake; MinValue is also treated as unset.
			if (instance.serverBaseTime != DateTime.MaxValue && instance.serverBaseTime != DateTime.MinValue)
			{
				// E.g. base 12:00:00 set at realtime 100.0 gives 12:00:30.5 at realtime 130.5.
				instance.currentTime = instance.serverBaseTime.AddSeconds(Time.realtimeSinceStartup - instance.startupSettingElapsedTime);
				return instance.currentTime;
			}
			else
			{
				return DateTime.Now;
			}
		}
		set
		{
			var instance = BehaviourSingleton<GameTimer>.Instance;
			instance.serverBaseTime = value;	// Now goes on from the time set
			instance.startupSettingElapsedTime = Time.realtimeSinceStartup;
		}
	}
	private double startupSettingElapsedTime;


	private DateTime serverBaseTime;
	private DateTime currentTime = DateTime.Now;

	public static bool isResetTimer = false;

	// Use this for initialization
	protected override void Awake ()
	{
		currentTime = DateTime.Now;
		// Marks the base time as unset, so Now returns device time.
		serverBaseTime = DateTime.MaxValue;
		startupSettingElapsedTime = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void OnApplicationPause (bool pause)
	{
		if (!pause)
		{
			StartCoroutine(ProcessResumeSleep());
		}
		else
		{
			// Stays true from pause until the resume coroutine has finished its server request.
			isResetTimer = true;
		}
	}

	private System.Collections.IEnumerator ProcessResumeSleep()
	{
		Network.Api.SystemGetServerStatus api = new global::Network.Api.SystemGetServerStatus();
		api.IsDisplayModalIfFailed = false;
		yield return api.Send();
		if(api.Error == Network.Api.Error.None)
		{
			// A successful response without server time leaves the base time unchanged.
			if (api.response_data != null &&
				api.response_data.server_time != null)
			{
				SettingServerBaseTime(api.response_data.server_time.base_time);
			}
		}
		else
		{
			// A null string fails DateTime.TryParse, so a failed request resets the base to device
			// time.
			SettingServerBaseTime(null);
		}
		isResetTimer = false;

	}

	/// <summary>
	/// Parses base_time into the base time, falling back to device time when it does not parse, and
	/// restarts the elapsed-time baseline.
	/// </summary>
	public static void SettingServerBaseTime(string base_time)
	{
		if (PlayerPrefs.HasKey("kDebugTimerSet")) { return; }	// the debug menu's time is kept
		if (!System.DateTime.TryParse(base_time, out Instance.serverBaseTime))
		{
			Instance.serverBaseTime = DateTime.Now;
		}
		Instance.startupSettingElapsedTime = Time.realtimeSinceStartup;

	}
}
