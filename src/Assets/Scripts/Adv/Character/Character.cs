/*
 * Applies queued changes to a character's layered parts, such as base, face and hair, keyed by
 * part type. Callers record changes with RequestPart and then start them with SubmitRequest. Loads
 * run one at a time into child CharacterPart objects, and the part each load replaces is kept in a
 * separate map so it can fade out. New parts fade in over the old ones, and the old ones are then
 * destroyed. The IsLoading, IsFadeNow and IsPartChanging flags let callers poll IsProccessing
 * until the whole change has finished.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using CharaPartType = Adv.Character.CharaPartType;

namespace Adv.Character
{
	public class Character : BehaviourBase
	{
		/// <summary>
		/// One pending change for one slot. baseId is copied when the request is made, not when it
		/// is applied.
		/// </summary>
		public class PartRequest
		{
			public PartRequestType requestType;
			public CharaPartType charaType;
			public int baseId;
			public int partId;
			public bool bFade;
		}

		public int CharaId { get; set; }
		public int BaseId { get; set; }

		/// <summary>
		/// Holds one live part per slot. A Remove request moves its entry out of this map.
		/// </summary>
		Dictionary<CharaPartType, CharacterPart> parts = new Dictionary<CharaPartType, CharacterPart>();

		public bool IsLoading { get; private set; }
		public bool IsFadeNow { get; private set; }
		public bool IsPartChanging { get; private set; }

		public bool IsProccessing
		{
			get
			{
				return IsLoading || IsFadeNow || IsPartChanging;
			}
		}

		public bool IsError
		{
			// True if the last load of any current part failed. It is false when there are no
			// parts.
			get { return parts.Values.Any(p => p.IsError); }
		}

		public Texture2D textureMask;
		public Texture2D TextureMask
		{
			set
			{
				// The mask is pushed only when it changes. Parts that load later pick up the
				// stored value in _Load.
				if (textureMask != value)
				{
					textureMask = value;
					foreach (CharacterPart part in parts.Values)
					{
						part.SetMaskTexture(textureMask);
					}
				}
			}
		}

		Color color = Color.white;
		public Color Color
		{
			set
			{
				if (color != value)
				{
					color = value;
					foreach (CharacterPart part in parts.Values)
					{
						part.SetColor(color);
					}
				}
			}
		}

		public const float FadeTime = 0.25f;
		/// <summary>
		/// Keyed by slot, so a second request for the same slot before submitting replaces the
		/// first one.
		/// </summary>
		Dictionary<CharaPartType, PartRequest> partRequest = new Dictionary<CharaPartType, PartRequest>();

		Vector3 initialPosition;

		void Awake()
		{
			// Captured once and handed to every new part, which measures movement from it when
			// placing the mask.
			initialPosition = transform.localPosition;
		}

		public void RequestPart(PartRequestType reqType, CharaPartType charaType, int partId, bool bFade = false)
		{
			// Base updates BaseId first, so requests made after it carry the new id. For example,
			// RequestPart(Change, Base, 3) followed by a Face request records baseId 3 for the
			// face. A Face request made before the Base request keeps the old id.
			if (charaType == CharaPartType.Base)
			{
				BaseId = partId;
			}

			partRequest[charaType] = new PartRequest() { requestType = reqType, charaType = charaType, baseId = BaseId, partId = partId, bFade = bFade };
		}

		public void SubmitRequest(bool bGenerateShadow = true)
		{
			// While the object is inactive nothing starts, and the queued requests stay in place
			// for a later submit.
			if (gameObject.activeSelf)
			{
				StartCoroutine(_SubmitRequest(bGenerateShadow));
			}
		}

		IEnumerator _Load(CharaPartType type, int baseId, int partId)
		{
			// Waits for any running load, so loads never overlap.
			while (IsLoading)
			{
				yield return null;
			}

			IsLoading = true;

			// The first request for a slot creates its child object at zero local offset and unit
			// scale, on the character's layer.
			if (!parts.ContainsKey(type))
			{
				GameObject go = new GameObject(type.ToString(), typeof(CharacterPart));
				CharacterPart part = go.GetComponent<CharacterPart>();
				go.transform.parent = transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				go.layer = gameObject.layer;
				parts[type] = part;

				part.initialCharaPosition = initialPosition;
			}

			{
				CharacterPart part = parts[type];
				yield return part.Load(CharaId, baseId, type, partId);
				// A fresh load does not carry the current mask and tint, so both are applied again
				// here.
				part.SetMaskTexture(textureMask);
				part.SetColor(color);
			}

			IsLoading = false;
		}

		IEnumerator _SubmitRequest(bool bGenerateShadow)
		{
			if (partRequest.Count <= 0)
			{
				// An empty queue exits before any flag is set.
				yield break;
			}

			IsPartChanging = true;

			Dictionary<CharaPartType, CharacterPart> prevParts = new Dictionary<CharaPartType, CharacterPart>();

			foreach (var req in partRequest.Values)
			{
				if (req.requestType == PartRequestType.Load || req.requestType == PartRequestType.Change)
				{
					// Skips the load if the slot already shows the requested part id.
					if (!parts.ContainsKey(req.charaType) || parts[req.charaType].Id != req.partId)
					{
						if (req.bFade && parts.ContainsKey(req.charaType))
						{
							// When fading is requested, a copy of the current part stays visible
							// as the outgoing image while the original object reloads in place.
							prevParts[req.charaType] = Instantiate<CharacterPart>(parts[req.charaType].gameObject, transform);

							yield return null;
						}

						yield return _Load(req.charaType, req.baseId, req.partId);
					}
				}
				else if (req.requestType == PartRequestType.Remove)
				{
					if (parts.ContainsKey(req.charaType))
					{
						// The removed part is taken out of the live map so later requests create a
						// new object for this slot.
						prevParts[req.charaType] = parts[req.charaType];
						parts.Remove(req.charaType);
					}
				}
			}

			// Fades start only after every load in the queue has finished.
			foreach (var req in partRequest.Values)
			{
				switch (req.requestType)
				{
					case PartRequestType.Load:
					case PartRequestType.Change:
						StartCoroutine(FadeParts(req, prevParts));
						break;
					case PartRequestType.Remove:
						if (prevParts.ContainsKey(req.charaType) && prevParts[req.charaType] != null)
						{
							PartRequest temp = req;
							// Without bFade the duration is 0, so the part hides at once and is
							// destroyed inside the same call.
							prevParts[req.charaType].Fade(false, req.bFade ? FadeTime : 0.0f, delegate ()
							{
								if (prevParts[temp.charaType].gameObject)
								{
									Destroy(prevParts[temp.charaType].gameObject);
								}
							});
						}
						break;
				}
			}

			IsFadeNow = true;

			// The null check skips previous parts that have already been destroyed.
			yield return new WaitWhile(() => parts.Values.Any(a => a.IsFade) || prevParts.Values.Any(a => a != null && a.IsFade));
			IsFadeNow = false;

			// Requests are cleared only after every fade is over.
			partRequest.Clear();
			IsPartChanging = false;
		}

		/// <summary>
		/// Places the new part 0.5 in front of its slot depth, fades it in, then fades out and
		/// destroys the previous part. The depth is restored at the end. For Base, the part sits at
		/// -52.5 during the fade and returns to -52 afterwards.
		/// </summary>
		IEnumerator FadeParts(PartRequest req, Dictionary<CharaPartType, CharacterPart> prevParts)
		{
			var p = parts[req.charaType];
			var prev = prevParts.ContainsKey(req.charaType) ? prevParts[req.charaType] : null;
			if (p == null)
			{
				yield break;
			}

			bool bFinished = false;

			SetEnable(p.Texture, true);

			Vector3 pos;
			pos = p.transform.localPosition;
			pos.z = Utility.GetCharaZ(req.charaType) - 0.5f;
			p.transform.localPosition = pos;

			// The fade in always uses FadeTime, whatever bFade says. bFade only decides whether a
			// previous copy exists to fade out.
			p.Fade(true, FadeTime, delegate ()
			{
				bFinished = true;
			});

			yield return new WaitWhile(() => !bFinished);

			if (prev != null)
			{
				bFinished = false;

				prev.Fade(false, FadeTime, delegate ()
				{
					bFinished = true;
				});

				yield return new WaitWhile(() => !bFinished);

				Destroy(prev.gameObject);
			}

			pos = p.transform.localPosition;
			pos.z = Utility.GetCharaZ(req.charaType);
			p.transform.localPosition = pos;
		}
	}
}
