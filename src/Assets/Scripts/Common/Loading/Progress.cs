/*
 * Shows loading progress as a percentage from 0 to 100. Callers set the target or add to it, and
 * Update eases the slider toward it each frame and writes the shown percentage to labelSlash, so
 * the display lags behind the value. IsFinished and WaitFinish let a caller wait until both the
 * target and the drawn bar are full.
 */
using System.Collections;
using UnityEngine;



namespace Common.Loading
{
	public class Progress : UIBase
	{
		[SerializeField][ObjectSet()]						private UISlider		slider			= null;
		[SerializeField][ObjectSet( "Label_LoadingNumber" )]private UILabel			labelNumber		= null;
		[SerializeField][ObjectSet( "Label_LoadingNumberMax" )]private UILabel		labelNumberMax	= null;
		[SerializeField][ObjectSet( "Label_NowDownloading" )]private UILabel		labelNowLoading	= null;
		[SerializeField][ObjectSet( "slash" )]				private UILabel			labelSlash		= null;

		private float				_current	= 0.0f;



		public float Current	{ get { return _current; } }
		/// <summary>
		/// True only when the target is 100 and the slider has caught up to within float epsilon;
		/// with no slider, reaching 100 is enough.
		/// </summary>
		public bool IsFinished	{ get { if( _current >= 100.0f ) { return slider != null ? slider.value >= 1.0f - Mathf.Epsilon : true; } return false; } }



		private void		Awake()
		{
			SetText( labelNowLoading, LocalizeManager.GetUi( "NOW_LOADING_PROGRESS" ) );
			SetEnable( labelNumber, false );
			SetEnable( labelNumberMax, false );
			Reset();
		}

		public void		Reset()
		{
			SetText( labelSlash, "0%" );
			if( slider != null ) { slider.value = 0.0f; }
		}

		public void		SetMax( float max )
		{
		}

		/// <summary>
		/// Clamped, so 120 becomes 100 and -5 becomes 0; AddCurrent also goes through this.
		/// </summary>
		public void		SetCurrent( float num )
		{
			_current = num;
			_current = Mathf.Clamp( _current, 0.0f, 100.0f );
		}

		public void		AddCurrent( float num )
		{
			SetCurrent( _current + num );
		}

		/// <summary>
		/// Returns at once if already finished; otherwise it waits, then holds the full bar for 0.1
		/// seconds more.
		/// </summary>
		public IEnumerator	WaitFinish()
		{
			if( !IsFinished ) { yield return new WaitWhile( () => !IsFinished ); yield return new WaitForSeconds( 0.1f ); }
		}


		private void Update()
		{
			if( slider != null )
			{
				var target = _current / 100.0f;
				// Each frame closes 1/32 of the gap, or 1/8 once the target is 100. For example,
				// slider 0.5 toward target 1.0 moves by 0.0625 to 0.5625. The snap within 0.01
				// makes the value exactly equal to the target.
				slider.value += ( target - slider.value ) / ( _current >= 100.0f ? 8.0f : 32.0f );
				if( Mathf.Abs( slider.value - target ) < 0.01f ) { slider.value = target; }

				SetText( labelSlash, string.Format( "{0:0.00}%", slider.value * 100 ) );
			}
		}
	}
}
