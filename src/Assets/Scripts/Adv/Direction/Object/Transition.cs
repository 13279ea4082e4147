/*
 * Runs a shader-driven screen transition on the shared ScreenFilter. Init hooks the filter's
 * render callback to OnRender, raises the panel depth to 50 and enables the filter. It also puts
 * the filter's texture on the Unlit/Transition shader with this texture and starts a TweenFunc
 * that calls OnUpdate for time seconds (2 if not positive). Subclasses override OnUpdate to set
 * rangeValue and cutOFfValue, which OnRender writes to the material on each draw. OnDestroy
 * unhooks the callback.
 */
using System.Collections;
using UnityEngine;

namespace Adv.Direction.Object
{
	/// <summary>
	/// 簡潔利用する場合はこのクラスを利用してください.
	/// 複雑に利用したい場合は、このクラスを継承し、楽・遷移を作成してください.
	/// </summary>
	public class Transition : Base 
	{
		protected static int rangeNameId;
		protected static int cutOffNameId;

		public Texture2D texture;

		#region VARIABLE_FROM_INHERIT

		private TweenFunc tween;

		#endregion

		#region MONOBEHAVIOUR_METHOD

		private IEnumerator Start ()
		{
			// If tween is still null when Start runs, the wait ends at once. Otherwise OnFinish
			// follows one frame after the tween disables itself.
			yield return new WaitWhile (() =>
			   {
				   return tween != null && tween.enabled;
			   });
			yield return null;

			OnFinish ();
		}

		protected override void OnDestroy ()
		{
			ScreenFilter.OnRender = null;
			base.OnDestroy ();
		}
		#endregion

		#region PUBLIC_METHOD

		public Color Color
		{
			set
			{
				ScreenFilter.Color = value;
			}
		}

		public override void Init (int id, float _time, Color _color, bool _bBgOnly, float _blurSize, Character.DisplayPos pos, Main _main)
		{
			base.Init (id, _time, _color, _bBgOnly, _blurSize, pos, _main);
			ScreenFilter.OnRender = OnRender;
			ScreenFilter.PanelDepth = 50;
			ScreenFilter.Enabled = true;

			ScreenFilter.Material = null;
			if (ScreenFilter.Texture != null) 
			{
				if (ScreenFilter.Texture.shader.name != "Unlit/Transition") 
				{
					ScreenFilter.Texture.shader = Shader.Find ("Unlit/Transition");
				}
				ScreenFilter.Texture.mainTexture = texture;
			}

			tween = TweenFunc.Begin (gameObject, time > 0.0f ? time : 2.0f, OnUpdate);
		}

		#endregion

		private void OnRender(Material mat)
		{
			// Property IDs are looked up once and cached in statics, with 0 meaning not yet looked
			// up.
			if (rangeNameId == 0) {
				rangeNameId = Shader.PropertyToID ("_Range");
			}

			if (cutOffNameId == 0) {
				cutOffNameId = Shader.PropertyToID ("_Cutoff");
			}

			mat.SetFloat(rangeNameId, rangeValue);
			mat.SetFloat(cutOffNameId, cutOFfValue);
		}

		#region INHERIT_VARIABLE

		protected float rangeValue;
		protected float cutOFfValue = 1f;

		#endregion
		#region INHERIT_METHOD

		protected virtual void OnUpdate (float factor)
		{
		}

		#endregion
	}


}
