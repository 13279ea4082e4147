/*
 * Drives one trophy icon inside the trophy list. It loads the icon image, picks an achieved or
 * grayed-out base sprite, passes drags on the icon to the parent list's scroll view, and forwards
 * taps to whatever handlers were registered. Initialize has to run before taps reach any handler,
 * since it is what wires the button.
 */
using UnityEngine;
using System;
using GeneralImage;
using Network.Api;
using Network;

namespace Home.Modal
{
	/// <summary>読書記念品ボタン</summary>
	public class TrophyButton : UIBase
	{
		/// <summary>
		/// The toggle object and its toggle, drag and button components all come from the same
		/// Toggle child.
		/// </summary>
		[SerializeField, ObjectSet( "Toggle" )]
		private GameObject mTrophyObj = null;

		[SerializeField, ObjectSet( "Toggle" )]
		private UIToggle mToggle = null;

		[SerializeField, ObjectSet( "Toggle" )]
		private UIDragScrollView mDragScrollView = null;

		[SerializeField, ObjectSet( "Toggle" )]
		private UIButton mButton = null;

		[SerializeField, ObjectSet( "Toggle/Checkmark" )]
		private UISprite mCheckmarkSprite = null;

		[SerializeField, ObjectSet( "Toggle/Texture_Trophy" )]
		private UITexture mTrophyTexture = null;

		[SerializeField, ObjectSet( "Toggle/Base_Trophy" )]
		private UISprite mBaseSprite = null;

		private readonly string BASE_ACHIEVED_SPRITE = "home_base_trophy";
		private readonly string BASE_NOT_ACHIEVED_SPRITE = "home_base_trophy_grayout";

		#region event handlers
		private event Action _onClickEventHandler = null;
		#endregion

		private void Awake()
		{
			_onClickEventHandler = null;
		}

		private void Start()
		{
		}

		protected override void OnDestroy()
		{
			_onClickEventHandler = null;
			base.OnDestroy();
		}

		/// <summary>初期化</summary>
		public void Initialize()
		{
			// Finds the enclosing TrophyModal and hands its scroll view to the drag component, so
			// dragging on an icon scrolls the list.
			TrophyModal modal = GetComponentInParent<TrophyModal>();
			mDragScrollView.scrollView = modal.GetComponentInChildren<UIScrollView>();
			SetButtonListener( mButton, IconClickEvent );
		}

		/// <summary>記念品アイコンをサーバーから受け取る</summary>
		/// <param name="image">画像名</param>
		/// <param name="is_achieved">獲得済みかどうか</param>
		public void LoadTrophyIcon( string image, bool is_achieved )
		{
			if( mTrophyTexture == null )
			{
				return;
			}
			// The base sprite is set inside the load callback, so it changes together with the
			// texture.
			GeneralImage.Manager.Load( image, delegate ( Texture2D tex )
			{
				mTrophyTexture.mainTexture = tex;
				if( is_achieved ){
					SetTrophyBackSprite( BASE_ACHIEVED_SPRITE );
				}else{
					SetTrophyBackSprite( BASE_NOT_ACHIEVED_SPRITE );
				}
			}, GeneralImage.Manager.LoadType.LoadOrDownload, string.Empty, false );
		}

		public void RegistOnClickEvent( Action handler )
		{
			// The event is multicast: each registration adds one more handler, and the same
			// handler has to be removed with UnregistOnClickEvent.
			_onClickEventHandler += handler;
		}

		public void UnregistOnClickEvent( Action handler )
		{
			_onClickEventHandler -= handler;
		}

		private void SetTrophyBackSprite( string image )
		{
			if( mBaseSprite == null )
			{
				return;
			}
			mBaseSprite.spriteName = image;
		}

		/// <summary>クリックイベントハンドラ</summary>
		private void IconClickEvent()
		{
			// Does nothing when no handler is registered.
			if(_onClickEventHandler != null)
			{
				_onClickEventHandler();
			}
		}
	}
}
