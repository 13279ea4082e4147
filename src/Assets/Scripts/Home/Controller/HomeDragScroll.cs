/*
 * Exposes the home scroll's drag handlers through a static Instance, so other code can press or
 * release every UIDragScrollView on this object. The handlers are gathered in Start, so both
 * methods do nothing before then. The last instance to run Awake becomes Instance, and it clears
 * Instance only when that same instance is destroyed.
 */
namespace Home.Controller
{
	public class HomeDragScroll : UIBase
	{
		static HomeDragScroll _instance;
		public static HomeDragScroll Instance { get{ return _instance; } }
		
		UIDragScrollView[]	dragScrollViews = null;

		// Use this for initialization
		void Awake()
		{
			_instance = this;
		}

		void Start()
		{
			dragScrollViews = GetComponents<UIDragScrollView>();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if(_instance == this)
			{
				_instance = null;
			}
		}

		#region IPointerEvents

		public void OnClick()
		{
			ReleaseDragScroll();
		}

		#endregion
		
		public void SetDragScrollPress(bool is_press)
		{
			if(dragScrollViews == null)
			{
				return;
			}

			if (dragScrollViews.Length <= 0)
			{
				return;
			}

			foreach (var s in dragScrollViews)
			{
				if (s == null)
				{
					continue;
				}

				s.scrollView.Press(is_press);
			}
		}

		public void ReleaseDragScroll()
		{
			if(dragScrollViews == null)
			{
				return;
			}

			if(dragScrollViews.Length <= 0)
			{
				return;
			}
			
			foreach (var s in dragScrollViews)
			{
				if (s == null)
				{
					continue;
				}

				s.scrollView.Press(false);
				// Restricts the view only vertically, and animates it back because the first
				// argument is false.
				s.scrollView.RestrictWithinBounds(false, false, true);
			}			
		}
	}
}
