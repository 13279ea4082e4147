/*
 * Wraps one text input row for the debug menu. One Init overload accepts only integers and passes
 * parsed values to a numeric callback. The other passes the raw text, with optional validation.
 * Both overloads forward changes through OnChange.
 */
using System;
using UnityEngine;

public class DebugMenuInputFieldItem : UIBase
{
	[ObjectSet("Input")]
	public UIInput input;
	[ObjectSet("Input/Label_Input")]
	public UILabel label;
	
	public Action<int> NumericEvent;
	public Action<string> StringEvent;
	
	private void Awake()
	{

	}

	public void Init(string text, Action<int> cb)
	{
		SetText(label, text);
		NumericEvent = cb;
		if (input != null)
		{
			input.validation = UIInput.Validation.Integer;
		}
		// EventDelegate.Set replaces any handlers already on onChange.
		EventDelegate.Set(input.onChange, OnChange);
	}
	
	public void Init(string text, Action<string> cb, UIInput.Validation validation = UIInput.Validation.None)
	{
		SetText(label, text);
		StringEvent = cb;
		
		if (input != null)
		{
			input.validation = validation;
		}
		EventDelegate.Set(input.onChange, OnChange);
	}

	private void OnChange()
	{
		if (input != null)
		{
			int value;
			// Text that does not parse, such as an empty field, is ignored rather than reported as
			// a number.
			if (NumericEvent != null && int.TryParse(input.value, out value))
			{
				NumericEvent(value);
			}

			if (StringEvent != null)
			{
				StringEvent(input.value);
			}
		}
	}

}
