/*
 * A debug menu row showing GameTimer.Now in six fields: year, month, day, hour, minute and second.
 * It refreshes every frame except while a field is being edited. Submitting any field reads all
 * six fields. When all of them parse and form a valid date and time, that value is written to
 * GameTimer.Now.
 */
using System;
using UnityEngine;

public class DebugTimeInputItem : DebugMenuItem
{
	[SerializeField, ObjectSet("Input_Y")]
	private DebugTimeInputObject inputY;
	
	[SerializeField, ObjectSet("Input_M")]
	private DebugTimeInputObject inputM;
	
	[SerializeField, ObjectSet("Input_D")]
	private DebugTimeInputObject inputD;
	
	[SerializeField, ObjectSet("Input_H")]
	private DebugTimeInputObject inputH;
	
	[SerializeField, ObjectSet("Input_Minutes")]
	private DebugTimeInputObject inputMinutes;
	
	[SerializeField, ObjectSet("Input_S")]
	private DebugTimeInputObject inputS;

	void Start()
	{
		// Fields left unassigned are skipped; the other fields all share the same submit handler.
		var list = new DebugTimeInputObject[]{inputY, inputM, inputD, inputH, inputMinutes, inputS};
		foreach (var item in list)
		{
			if(item != null)
			{
				item.SetOnSubmit(OnSubmit);
			}
		}
	}
	
	void Update()
	{
		// Runs every frame, so untouched fields follow the game clock;
		// DebugTimeInputObject.SetText leaves a selected field alone.
		DateTime now = GameTimer.Now;
		if(inputY != null)
		{
			inputY.SetText(now.Year.ToString());
		}
		if(inputM != null)
		{
			inputM.SetText(now.Month.ToString());
		}
		if(inputD != null)
		{
			inputD.SetText(now.Day.ToString());
		}
		if(inputH != null)
		{
			inputH.SetText(now.Hour.ToString());
		}
		if(inputMinutes != null)
		{
			inputMinutes.SetText(now.Minute.ToString());
		}
		if(inputS != null)
		{
			inputS.SetText(now.Second.ToString());
		}
	}
	
	void OnSubmit()
	{
		int y, m, d, h, min, sec;
		if (TryParse(inputY, out y) && TryParse(inputM, out m) && TryParse(inputD, out d) &&
			TryParse(inputH, out h) && TryParse(inputMinutes, out min) && TryParse(inputS, out sec))
		{
			try
			{
				// Setting Now restarts GameTimer's elapsed-time baseline, so the clock keeps
				// running from this value.
				GameTimer.Now = new DateTime(y, m, d, h, min, sec);
			}
			catch (ArgumentOutOfRangeException)
			{
				// 範囲外の日時は数字でない入力と同じく無視する
			}
		}
	}
	
	bool TryParse(DebugTimeInputObject obj, out int ret)
	{
		ret = 0;
		if (obj == null ||
		   	obj.input == null ||
		   obj.input.label == null)
		{
			return false;
		}
		// Reads the input's label text, the same text that Update writes.
		return int.TryParse(obj.input.label.text, out ret);
	}
}
