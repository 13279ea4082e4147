/*
 * Starts and stops direction effects by integer id, loading each from a Resources prefab and
 * parenting it under Main's parent. Untimed effects (negative time) are recorded in the chapter's
 * direction data so that Main.Restore can start them again, while timed ones are not saved. End
 * removes the record, the stored time and the object, then lets the object's Finish coroutine run
 * before destroying it. Objects that end by themselves call back into End through OnFinished.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Adv.Direction
{
	/// <summary>
	/// 演出 (Direction.Object.*) を ID で出し入れする. 出ている演出は章データに残して再開時に戻す
	/// </summary>
	public class Manager
	{
		// 演出のプレハブ (Resources)
		public const string PrefabPath = "Adv/Direction/Direction_";

		Main main;
		/// <summary>
		/// Running objects and their start times, both keyed by direction id and cleared together
		/// in End.
		/// </summary>
		Dictionary<int, Object.Base> objects = new Dictionary<int, Object.Base>();
		Dictionary<int, float> times = new Dictionary<int, float>();

		public Manager(Main _main)
		{
			main = _main;
		}

		public void Start(int id, float time, Color color, bool bgOnly, float blurSize, Character.DisplayPos pos)
		{
			// Restarting an id first tears down its previous instance and record, so at most one
			// object exists per id.
			End(id);
			times[id] = time;
			// times was filled just above, so this is true exactly when time >= 0, and only
			// effects with time -1 are saved.
			if (!IsOneShot(id))
			{
				main.chapterDataManager.DirectionData.Add(id, time, color, bgOnly, blurSize, pos);
			}

			GameObject prefab = Resources.Load<GameObject>(PrefabPath + id);
			// With no prefab or no Base component, the id stays in times and chapter data but no
			// object is kept.
			if (prefab == null)
			{
				return;
			}
			Object.Base obj = BehaviourBase.Instantiate<Object.Base>(prefab, main.transform.parent);
			if (obj == null)
			{
				return;
			}
			objects[id] = obj;
			obj.OnFinished = (o) => End(o.Id);
			obj.Init(id, time, color, bgOnly, blurSize, pos, main);
		}

		// 時間が決まっている演出は自分で終わる. 時間なし (-1) は end_direction まで続く
		public bool IsOneShot(int id)
		{
			float time;
			return times.TryGetValue(id, out time) && time >= 0f;
		}

		public bool IsExecute(int id)
		{
			Object.Base obj;
			return objects.TryGetValue(id, out obj) && obj != null && !obj.IsFinished;
		}

		public void End(int id)
		{
			main.chapterDataManager.DirectionData.Remove(id);
			times.Remove(id);
			Object.Base obj;
			if (objects.TryGetValue(id, out obj))
			{
				objects.Remove(id);
				if (obj != null)
				{
					main.StartCoroutine(obj.Finish(() =>
					{
						if (obj != null)
						{
							UnityEngine.Object.Destroy(obj.gameObject);
						}
					}));
				}
			}
		}

		public void EndAll()
		{
			// Keys are copied because End removes entries while looping. The second loop catches
			// ids that exist only in objects.
			foreach (int id in new List<int>(times.Keys))
			{
				End(id);
			}
			foreach (int id in new List<int>(objects.Keys))
			{
				End(id);
			}
			main.chapterDataManager.DirectionData.RemoveAll();
		}
	}
}
