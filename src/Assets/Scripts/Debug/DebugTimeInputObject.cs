/*
 * Wraps one UIInput used as a date or time field.
 */
using UnityEngine;

public class DebugTimeInputObject : UIBase
{
	[ObjectSet("")]
	public UIInput input;

	public void SetOnSubmit(EventDelegate.Callback del)
	{
		if(input == null)	return;
		// Replaces any existing submit handlers.
		EventDelegate.Set(input.onSubmit, del);
	}
	
	public void SetText(string s)
	{
		if(input == null)	return;
		// Skipped while selected, so text being typed is not overwritten.
		if(input.isSelected) return;
		SetText(input.label, s);
	}
}
