/*
 * Shows debug text in a scrolling list on a panel. Add appends each line in white markup and
 * scrolls to the end, Clear empties the list, and Start widens the label to the screen.
 */
using UnityEngine;

public class DebugLog : UIBase
{
	public float Alpha
	{
		set {
			if(this.panel != null)
			{
				this.panel.alpha = value;
			}
		}
	}

	[SerializeField, ObjectSet("")]
	private UITextList textList;
	[SerializeField, ObjectSet("")]
	private UIPanel panel;

	public void Add(string text)
	{
		if(this.textList == null)
		{
			return;
		}

		// The [FFFFFF] prefix colors the line white, and the closing [-] ends that color so it
		// does not carry into later lines.
		this.textList.Add("[FFFFFF]" + text + "[-]");
		// A scroll value of 1 moves the view to the end, so the newest line stays visible.
		this.textList.scrollValue = 1f;
	}

	public void Clear()
	{
		if(this.textList != null)
		{
			this.textList.Clear();
		}
	}

	private void Start()
	{
		if(UI.Root.Current != null && this.textList != null)
		{
			Vector2 screenSize = UI.Root.Current.GetActualScreenSize();

			if(this.textList.textLabel != null)
			{
				this.textList.textLabel.width = (int)screenSize.x;
			}
		}
	}
}
