/*
 * Benchmarks Crypt.TripleDES.Encrypt on a byte buffer, either on the main thread or on a
 * background thread. Each button sets times, type and size, refreshes the buffer through MakeData
 * and runs Work. Work times the encryption loop with a Stopwatch and appends the average seconds
 * per call to strLog, which is shown under the buttons. A button does nothing while bWorking is
 * set; Work sets the flag at its start and clears it at its end, on whichever thread runs it.
 */
using UnityEngine;
using System;
using System.Threading;
using System.Diagnostics;

public class Test_TDES : MonoBehaviour
{
	private int times = 0;
	private string strLog;
	private bool bWorking = false;
	private string type;


	private byte[] data = new byte[4096];
	private int size = 4096;


	void OnGUI()
	{
		// Each button is at least an eighth of the screen height in width and height.
		float length = Screen.height / 8.0f;

		var style = new GUIStyle( GUI.skin.label);
		var hoverWork = style.hover;
		var textColor = Color.black;
		style.normal.textColor = textColor;
		hoverWork.textColor = textColor;
		
		style.fontSize = 32;

		GUILayout.BeginHorizontal();
		if( GUILayout.Button( "Main", GUILayout.MinWidth( length ), GUILayout.MinHeight( length )))
		{
			if( !bWorking )
			{
				times = 1;
				type = "Main";
				size = 4096;
				MakeData();
				Work();
			}
		}
		if( GUILayout.Button( "x1000", GUILayout.MinWidth( length ), GUILayout.MinHeight( length )))
		{
			if( !bWorking )
			{
				times = 1000;
				type = "Main";
				size = 4096;
				MakeData();
				Work();
			}
		}
		if( GUILayout.Button( "1024KB", GUILayout.MinWidth( length ), GUILayout.MinHeight( length )))
		{
			if( !bWorking )
			{
				times = 1;
				type = "Main";
				// 1048576 bytes is 1024 KB, and the log reports it that way.
				size = 1048576;
				MakeData();
				Work();
			}
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		if( GUILayout.Button( "Thread", GUILayout.MinWidth( length ), GUILayout.MinHeight( length )))
		{
			if( !bWorking )
			{
				times = 1;
				type = "Thread";
				size = 4096;
				MakeData();
				var t = new TDESThread();
				t.Start( Work );

			}
		}
		if( GUILayout.Button( "x1000", GUILayout.MinWidth( length ), GUILayout.MinHeight( length )))
		{
			if( !bWorking )
			{
				times = 1000;
				type = "Thread";
				size = 4096;
				MakeData();
				var t = new TDESThread();
				t.Start( Work );
			}
		}
		if( GUILayout.Button( "1024KB", GUILayout.MinWidth( length ), GUILayout.MinHeight( length )))
		{
			if( !bWorking )
			{
				times = 1;
				type = "Thread";
				size = 1048576;
				MakeData();
				var t = new TDESThread();
				t.Start( Work );
			}
		}
		GUILayout.EndHorizontal();

		GUILayout.Label( strLog );
	}


	private void MakeData()
	{
		// Reallocates and fills the buffer with random bytes only when the requested size differs
		// from its current length; otherwise the existing contents are reused.
		if( data.Length == size )
		{
			return;
		}

		data = new byte[size];
		for( int i = 0;i < data.Length;++i )
		{
			data[i] = (byte)UnityEngine.Random.Range( 0, 256 );
		}
	}


	private void Work()
	{
		bWorking = true;

		var watch = new Stopwatch();
		watch.Start();
		for( int i = 0;i < times;++i )
		{
			Crypt.TripleDES.Encrypt( "TDES_KEY_PLACEHOLDER", data );
		}
		watch.Stop();
		// Average seconds per call; for example, 2500 ms over 1000 runs gives 2.5 / 1000 = 0.0025
		// s. ElapsedMilliseconds counts whole milliseconds, so a short single run can report 0.
		float time = (float)watch.ElapsedMilliseconds / 1000.0f / (float)times;

		// size / 1024 is integer division: 4096 gives 4 and 1048576 gives 1024.
		strLog += ( type + ":" + ( size / 1024 ) + " KB " + times + " time(s) " + time + " sec\n" );

		bWorking = false;
	}


	/// <summary>
	/// スレッド実行クラス。
	/// </summary>
	public class TDESThread
	{
		/// <summary>
		/// スレッドインスタンス
		/// </summary>
		private Thread thread;


		public void Start( ThreadStart func )
		{
			thread = new Thread( func );
			// As a background thread it does not keep the application running; the Thread
			// reference is stored but never joined.
			thread.IsBackground = true;
			thread.Start();
		}
	}
}
