/*
 * Shows a survey invitation built from a home-data enquete entry and opens its link outside the
 * app. SetupEnquete fills in the title, the description and an optional image, and stores the URL.
 * _In waits until the modal is ready, reveals the panel, labels the survey button and wires it and
 * the fade cover. The survey button opens the stored URL without closing the modal, while the
 * cover closes it through Out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common.Modal;
using Network.Api;
using GeneralImage;



namespace Home.Modal
{

	public class SurveyModal : ModalBase
	{
		[SerializeField, ObjectSet( "set" )]
		private UIPanel			mRootPanel		= null;

		[SerializeField, ObjectSet( "Modal" )]
		private GameObject		mModalObj		= null;

		[SerializeField, ObjectSet( "Modal/Label_Title" )]
		private UILabel			mTitleLbl		= null;

		[SerializeField, ObjectSet( "Modal/Image" )]
		private UITexture		mTexture		= null;

		[SerializeField, ObjectSet( "Modal/Label_Text" )]
		private UILabel			mTextLbl		= null;

		[SerializeField, ObjectSet( "Base_Title" )]
		private UISprite		spriteTitle		= null;

		[SerializeField, ObjectSet( "Modal/Button_Survey" )]
		private	UIButton		mSurveyBtn		= null;

		[SerializeField, ObjectSet( "Modal/Button_Survey/base_on/Label_Survey_on" )]
		private UILabel			mSurveyBtnOnLbl	= null;

		[SerializeField, ObjectSet( "Modal/Button_Survey/base_off/Label_Survey_off" )]
		private UILabel			mSurveyBtnOffLbl = null;

		[SerializeField, ObjectSet( "Modal/Button_Survey/base_on" )]
		private GameObject		mSurveyBtnOnObj	= null;



		[SerializeField, ObjectSet( "Screen_cover_anime" )]
		private GameObject	mScreenCoverObj		= null;

		[SerializeField, ObjectSet( "Screen_cover_anime/Screen_cover" )]
		private UIButton	mFadeButton			= null;


		/// <summary>
		/// Every child UITweener, inactive ones included, played on both open and close.
		/// </summary>
		private UITweener[]				mTweens				= null;
		private static SurveyModal		_instance			= null;
		/// <summary>
		/// Set by SetupEnquete and read when the survey button is pressed, so SetupEnquete has to
		/// run before that.
		/// </summary>
		private string					enqueteUrl			= null;

		private TitleFixer				fixer				= new TitleFixer();

		#region public properties

		public static SurveyModal Instance
		{
			get{ return _instance; }
		}

		#endregion



		#region protected properties

		protected override string ViewName
		{
			get { return "アンケートモーダル"; }
		}

		#endregion




		#region event handlers

		private void Awake()
		{
			_instance		= this;
			isStarted		= false;

			mTweens	= GetComponentsInChildren<UITweener>( true );

			SetActive( mRootPanel, false );
			fixer.Init( mTitleLbl, spriteTitle );
		}


		private void Start()
		{
			isStarted		= true;
		}


		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Only the registered instance clears the static reference.
			if( _instance == this )
			{
				_instance	= null;
			}
		}

		#endregion

		/// <summary>アンケートの内容を設定</summary>
		public void SetupEnquete( InfoGetHomeData.Enquete enquete )
		{
			// アンケートのタイトル
			mTitleLbl.text	= string.Format
							  (
							 	SceneHome.GetLocalize( "MODAL_TITLE_0309" ),
								enquete.name
							  );

			// アンケートの説明
			mTextLbl.text	= string.Format
							  (
							 	SceneHome.GetLocalize( "MODAL_MSG_0309" ),
								enquete.description
							  );
			// Fix is re-applied because the title text has just changed.
			fixer.Fix();

			// The image is loaded or downloaded only when a name is given; the texture is assigned
			// in the callback whenever it arrives.
			if( !String.IsNullOrEmpty(enquete.image) )
			{
				// 画像
 				GeneralImage.Manager.Load( enquete.image, delegate(Texture2D tex) {
 					mTexture.mainTexture	= tex;
 				}, GeneralImage.Manager.LoadType.LoadOrDownload, string.Empty, false );
			}

			// アンケートURLをストック
			enqueteUrl	= enquete.url;
		}


		#region ModalBase impliments

		/// <summary>Starts to appear motion of modal.</summary>
		protected override IEnumerator _In()
		{
			// Widgets stay hidden until the base class reports ready.
			yield return new WaitWhile( () => { return !IsReady(); } );


			SetActive( mRootPanel, true );


			// アンケートに回答する
			string	localized_word	= SceneHome.GetLocalize( "BUT_ENQUETES" );
			{
				mSurveyBtnOffLbl.text		= localized_word;
				mSurveyBtnOnLbl.text		= localized_word;
			}


			//ボタンイベントセット
			SetButtonListener( mSurveyBtn, OnClick_SurveyButton );
			SetButtonListener( mFadeButton, OnClickFadeButton );

			SetButtonSE( mFadeButton, 0 );


			Sound.Manager.PlayModalSE();

			if( mTweens!= null )
			{
				yield return PlayTweensAndWait( mTweens, 1 );
			}
		}


		/// <summary>Starts to disappear motion of modal.</summary>
		protected override IEnumerator _Out()
		{
			Sound.Manager.PlayModalSE();

			if( mTweens!= null )
			{
				yield return PlayTweensAndWait( mTweens, 2 );
			}
		}
		#endregion

		#region click event handlers

		/// <summary>    アンケートに回答する </summary>
		private void OnClick_SurveyButton()
		{
			StartCoroutine( OpenEnquateUrl() );
		}

		private IEnumerator OpenEnquateUrl()
		{
			// The pressed animation plays, the URL opens, and one second later the animation is
			// reversed so the button looks released again.
			PushedBtnAnimation( mSurveyBtnOnObj );

			Application.OpenURL( enqueteUrl );

			yield return new WaitForSeconds( 1.0f );

			PushedBtnReverseAnimation( mSurveyBtnOnObj );
		}


		/// <summary>
		/// Raises the click fade button event.
		/// </summary>
		private void OnClickFadeButton()
		{
			// Tapping the cover closes the modal; the survey button never does.
			StartCoroutine( Out() );
		}

		#endregion
	}
}
