using UnityEngine;

[ExecuteInEditMode]
public class DepthAnimation : MonoBehaviour
{

	[SerializeField]
	protected float depth;

	UIWidget widget;
	
	// Update is called once per frame
	void Update ()
	{
		if(widget == null)
		{ widget = GetComponent<UIWidget>(); }
		
		// The cast truncates toward zero, so an animated depth of 2.9 gives widget depth 2.
		if(widget != null)
		{ widget.depth = (int)depth; }
	}
	
}
