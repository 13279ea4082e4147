/*
 * Shows one adventure character in its own UI panel and animates it on and off screen. Init binds
 * the chapter record that mirrors the IsIn and IsFocus flags. The Load coroutine sets the
 * character's ids and color, queues every part and waits for loading before showing or hiding the
 * character. In places the frame, picks the center or side look, hangs the root under the scale
 * anchor and tweens it to full size. Out, Focus and Unfocus then tween whatever parent the root
 * has, so In must come first.
 */
using Adv.Character;
using Adv.Data.Chapter;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Adv
{
	/// <summary>ADVのキャラ表示用フレーム</summary>
	public class CharaFrame : UIBase
	{
		/// <summary>
		/// Index 0 is used for the three center positions and index 1 for every other position; a
		/// missing or null entry leaves the character's current mask unchanged.
		/// </summary>
		public UnityEngine.Texture2D[] textureMasks = new UnityEngine.Texture2D[2];	// my, opponent (as the prefab holds them)

		[UnityEngine.SerializeField, ObjectSet("chara")] private Adv.Character.Character chara = null;
		[UnityEngine.SerializeField, ObjectSet("chara_root")] private UnityEngine.GameObject goCharaRoot = null;
		[UnityEngine.SerializeField, ObjectSet("scale_anchor")] private UnityEngine.Transform transScaleAnchor = null;
		[UnityEngine.SerializeField, ObjectSet("scale_set")] private UnityEngine.Transform transRoot = null;
		[UnityEngine.SerializeField, ObjectSet("set")] private UnityEngine.Transform transPosY = null;
		/// <summary>
		/// Filled in the listed order, so index 0 is message_anchor_L and index 1 is
		/// message_anchor_R.
		/// </summary>
		[UnityEngine.SerializeField, ObjectSet("message_anchor_L", "message_anchor_R")] private UnityEngine.Transform[] transMessageAnchors = null;
		[UnityEngine.SerializeField, ObjectSet("base_back")] private UISprite spriteBaseBack = null;
		[UnityEngine.SerializeField, ObjectSet("base_front")] private UISprite spriteBaseFront = null;
		[UnityEngine.SerializeField, ObjectSet("frame")] private UIPanel panelFrame = null;
		[UnityEngine.SerializeField, ObjectSet("feelingeffect_anchor")] private UnityEngine.Transform transFeelingEffectAnchor = null;

		/// <summary>
		/// True while the latest scale tween started by In, Out, Focus or Unfocus is still enabled,
		/// and false before any tween has run; CharaOff waits on this.
		/// </summary>
		public bool IsScaling { get { return (tweenScaleChara == null) ? false : tweenScaleChara.enabled; } }

		private bool bIn = false;
		public bool IsIn
		{
			get { return bIn; }
			set
			{
				// The chapter record is written only when the flag actually changes, and only once
				// Init has supplied one; IsFocus below follows the same rule.
				if (bIn != value)
				{
					bIn = value;

					if (chapterData != null) chapterData.IsIn = bIn;
				}
			}
		}

		private bool bFocus = false;
		public bool IsFocus
		{
			get { return bFocus; }
			set
			{
				if (bFocus != value)
				{
					bFocus = value;

					if (chapterData != null) chapterData.IsFocus = bFocus;
				}
			}
		}

		public Adv.Character.DisplayPos CurrentPos { get; private set; }

		public int PanelDepth
		{
			get { return (panelFrame != null) ? panelFrame.depth : 0; }
			set { if (panelFrame != null) panelFrame.depth = value; }
		}

		public int StartingRenderQueue
		{
			get { return (panelFrame != null) ? panelFrame.startingRenderQueue : 0; }
			set { if (panelFrame != null) panelFrame.startingRenderQueue = value; }
		}

		public Adv.Character.Character Chara { get { return chara; } }
		public UnityEngine.GameObject CharaRootObj { get { return goCharaRoot; } }

		public void InitPrefab()
		{
			// Collapses the scale anchor to (0, 0, 1) and the root to zero, so a fresh frame shows
			// nothing until In rescales it.
			if(transScaleAnchor != null) transScaleAnchor.localScale = UnityEngine.Vector3.forward;
			transRoot.localScale = UnityEngine.Vector3.zero;
		}

		public void Init(Adv.Data.Chapter.Character.Data _chapterData)
		{
			chapterData = _chapterData;
		}

		public IEnumerator Load(int charaId, int baseId, Dictionary<CharaPartType, int> ids, Adv.Character.DisplayPos pos, UnityEngine.Color color)
		{
			if (chara == null) yield break;

			if (textureMasks != null)
			{
				int type = ((pos == Adv.Character.DisplayPos.CenterLeft) || (pos == Adv.Character.DisplayPos.CenterRight) || (pos == Adv.Character.DisplayPos.Center)) ? 0 : 1;
				if (type < textureMasks.Length && textureMasks[type] != null) chara.TextureMask = textureMasks[type];
			}

			chara.CharaId = charaId;
			chara.BaseId = baseId;
			// Alpha is forced to 1, so only the RGB of the given color tints the character.
			chara.Color = new UnityEngine.Color(color.r, color.g, color.b, 1.0f);

			// Each part id is queued as a load and all of them are submitted together; the wait
			// lasts until the character stops processing, and a failed load leaves the character
			// object inactive.
			foreach (var pair in ids)
			{
				chara.RequestPart(PartRequestType.Load, pair.Key, pair.Value, false);
			}
			chara.SubmitRequest(true);

			yield return new UnityEngine.WaitWhile(() => { return chara.IsProccessing; });

			chara.gameObject.SetActive(!chara.IsError);
		}

		public void ChangeFace(int faceId, bool bBlush)
		{
			if (chara == null) return;

			// The change runs as a coroutine on this frame so it can wait for a part change that
			// is already in progress.
			StartCoroutine(_ChangeFace(faceId, bBlush));
		}
		private IEnumerator _ChangeFace(int faceId, bool bBlush)
		{
			while (chara.IsPartChanging) yield return null;

			// Face and blush requests are queued and submitted together; blush always uses id 0
			// and is loaded or removed to match bBlush.
			chara.RequestPart(PartRequestType.Change, CharaPartType.Face, faceId, true);
			if (bBlush)
			{
				chara.RequestPart(PartRequestType.Load, CharaPartType.Blush, 0, true);
			}
			else
			{
				chara.RequestPart(PartRequestType.Remove, CharaPartType.Blush, 0, true);
			}
			chara.SubmitRequest(false);
		}

		public float GetCharaX(Adv.Character.DisplayPos pos)
		{
			// Falls back to a width of 750 when there is no UI root. Center slots sit at x 0, Left
			// at -width + 370 and Right at width - 370, so a width of 750 gives -380 and 380. Any
			// other position returns the width itself.
			float width = 750.0f;
			if (UI.Root.Current != null) width = UI.Root.Current.GetActualScreenSize().x;

			switch (pos)
			{
				case Adv.Character.DisplayPos.Center:
				case Adv.Character.DisplayPos.CenterRight:
				case Adv.Character.DisplayPos.CenterLeft:
					width = 0.0f;
					break;
				case Adv.Character.DisplayPos.Left:
					width = -width + 350.0f - 34.0f + 54.0f;
					break;
				case Adv.Character.DisplayPos.Right:
					width = width - 350.0f + 34.0f - 54.0f;
					break;
			}
			return width;
		}

		public void In(Adv.Character.DisplayPos pos, bool bImmediate = false)
		{
			In(new UnityEngine.Vector3(GetCharaX(pos), 256.0f), pos, bImmediate);
		}

		public void In(UnityEngine.Vector3 position, Adv.Character.DisplayPos pos, bool bImmediate = false)
		{
			// Flags and position are recorded before the null checks, so the chapter data reflects
			// the entry even when the visuals can't be set up.
			IsIn = true;
			IsFocus = true;
			CurrentPos = pos;

			if (transRoot == null) return;

			int type = ((pos == Adv.Character.DisplayPos.CenterLeft) || (pos == Adv.Character.DisplayPos.CenterRight) || (pos == Adv.Character.DisplayPos.Center)) ? 0 : 1;
			UnityEngine.Transform transAnchor = transScaleAnchor;
			if (transAnchor == null) return;

			if (textureMasks != null && type < textureMasks.Length && textureMasks[type] != null)
				chara.TextureMask = textureMasks[type];

			UIBase.SetSpriteName(spriteBaseBack, baseBackSpriteNames[type]);
			UIBase.SetSpriteName(spriteBaseFront, baseFrontSpriteNames[type]);

			float t = bImmediate ? 0.0f : 0.1f;

			transform.localPosition = position;
			// The root moves under the scale anchor and is offset by the anchor's negated local
			// position, which cancels that offset so the anchor acts as the scaling pivot.
			transRoot.SetParent(transAnchor, false);
			transRoot.localPosition = transAnchor.localPosition * -1.0f;
			transRoot.localScale = UnityEngine.Vector3.one;

			// Restarting from (0, 0, 1) makes every entry grow from nothing, over 0.1 s, or at
			// once when bImmediate is set.
			transAnchor.localScale = UnityEngine.Vector3.forward;
			tweenScaleChara = TweenScale.Begin(transAnchor.gameObject, t, UnityEngine.Vector3.one);

			UnityEngine.Vector3 v = transAnchor.localPosition;
			v.y = FocusY;
			TweenPosition.Begin(transPosY.gameObject, t, v);
		}

		public void Out(bool bImmediate = false)
		{
			IsIn = false;
			IsFocus = false;

			if (transRoot == null) return;

			// After In, this parent is the scale anchor; shrinking it back to (0, 0, 1) hides the
			// character without tweening its position.
			UnityEngine.Transform transAnchor = transRoot.parent;
			if (transAnchor == null) return;

			float t = bImmediate ? 0.0f : 0.1f;

			tweenScaleChara = TweenScale.Begin(transAnchor.gameObject, t, UnityEngine.Vector3.forward);
		}

		public void Focus(bool bImmediate = false)
		{
			IsFocus = true;

			UnityEngine.Transform transAnchor = transRoot.parent;
			if (transAnchor == null) return;

			float t = bImmediate ? 0.0f : 0.1f;

			tweenScaleChara = TweenScale.Begin(transAnchor.gameObject, t, UnityEngine.Vector3.one);

			UnityEngine.Vector3 v = transAnchor.localPosition;
			v.y = FocusY;
			TweenPosition.Begin(transPosY.gameObject, t, v);
		}

		public void Unfocus(bool bImmediate = false)
		{
			IsFocus = false;

			UnityEngine.Transform transAnchor = transRoot.parent;
			if (transAnchor == null) return;

			float t = bImmediate ? 0.0f : 0.1f;

			// An unfocused character shrinks to 60% and drops to UnfocusY; Focus reverses both
			// changes.
			tweenScaleChara = TweenScale.Begin(transAnchor.gameObject, t, new UnityEngine.Vector3(0.6f, 0.6f, 1.0f));

			UnityEngine.Vector3 v = transAnchor.localPosition;
			v.y = UnfocusY;
			TweenPosition.Begin(transPosY.gameObject, t, v);
		}

		public UnityEngine.Vector3 GetMessageAnchor(Adv.Character.DisplayPos pos)
		{
			UnityEngine.Vector3 v = UnityEngine.Vector3.zero;

			if (transMessageAnchors != null)
			{
				switch (pos)
				{
					// A character on the left or center-left gets index 1, and one on the right or
					// center-right gets index 0. Center and any other position give Vector3.zero.
					// The result is a world position.
					case DisplayPos.Left:
					case DisplayPos.CenterLeft:
						v = transMessageAnchors[1].position;
						break;
					case DisplayPos.Right:
					case DisplayPos.CenterRight:
						v = transMessageAnchors[0].position;
						break;
				}
			}

			return v;
		}

		public void SetFeeling(UnityEngine.GameObject prefab, Adv.Character.FeelingType type)
		{
			// The effect is created under the feeling-effect anchor; if no FeelingEffect comes
			// back, nothing is set.
			Adv.Character.FeelingEffect effect = BehaviourBase.Instantiate<Adv.Character.FeelingEffect>(prefab, transFeelingEffectAnchor);
			if (effect == null) return;
			effect.Set(type);
		}

		/// <summary>
		/// Local y targets for the transPosY tween in In, Focus and Unfocus.
		/// </summary>
		public const int FocusY = 4;
		public const int UnfocusY = 44;

		private TweenScale tweenScaleChara = null;
		private Adv.Data.Chapter.Character.Data chapterData = null;
		/// <summary>
		/// Indexed by the same center/side type as textureMasks: 0 for center slots, 1 for side
		/// slots.
		/// </summary>
		private static readonly string[] baseBackSpriteNames = new string[] { "adv_chara_frame_my_back", "adv_chara_frame_opponent_back" };
		private static readonly string[] baseFrontSpriteNames = new string[] { "adv_chara_frame_my_front", "adv_chara_frame_opponent_front" };
	}
}
