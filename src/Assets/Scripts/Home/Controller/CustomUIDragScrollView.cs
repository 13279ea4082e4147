/*
 * Adds horizontal and vertical scroll view fields to UIDragScrollView without adding behavior.
 */
using UnityEngine;

// 横（ジャンル内）と縦（ページ）の二つのスクロールビューを持つドラッグ転送
public class CustomUIDragScrollView : UIDragScrollView
{
	public UIScrollView HorizontalScrollView;
	public UIScrollView VerticalScrollView;
}
