/*
 * Base for direction objects. Init stores the parameters that Direction.Manager passes in.
 * Subclasses call OnFinish when they end by themselves, which sets IsFinished and fires
 * OnFinished. Finish is the teardown coroutine.
 */
using System.Collections;
using UnityEngine;

namespace Adv.Direction.Object
{
	/// <summary>
	/// 演出オブジェクトの基底
	/// </summary>
	public class Base : BehaviourBase
	{
		public int Id { get; private set; }

		// 演出が自分で終わったか
		public bool IsFinished { get; private set; }

		public System.Action<Base> OnFinished;

		protected Main main;
		protected float time;
		protected Color color;
		protected bool bBgOnly;
		protected float blurSize;
		protected Character.DisplayPos charaPos;

		public virtual void Init (int id, float _time, Color _color, bool _bBgOnly, float _blurSize, Character.DisplayPos pos, Main _main)
		{
			Id = id;
			time = _time;
			color = _color;
			bBgOnly = _bBgOnly;
			blurSize = _blurSize;
			charaPos = pos;
			main = _main;
		}

		protected void OnFinish ()
		{
			IsFinished = true;
			if (OnFinished != null) {
				OnFinished (this);
			}
		}

		// 演出を止めて元に戻す
		public virtual IEnumerator Finish (System.Action callback)
		{
			// The base class runs the callback at once. Manager's callback destroys the
			// GameObject, so an override that never calls it leaves the object alive.
			if (callback != null) {
				callback ();
			}
			yield break;
		}
	}
}
