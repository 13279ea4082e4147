/*
 * One clickable row in the debug menu, with a label and an optional click callback.
 */
using UnityEngine;

public class DebugMenuItem : UIBase
{
	[ObjectSet("text")]
	public UILabel label;
	
	UIButton button;
	
	void Awake()
	{
		button = gameObject.GetComponent<UIButton>();
	}
	
	public void Init(string text, EventDelegate.Callback callback)
	{
		SetText(label, text);
		if (callback != null)
		{
			// A null callback leaves the button without a listener.
			SetButtonListener(button, callback);
		}
	}
}
