/*
 * Binds one trophy's state and meta data to a TrophyButton on the same object and reports taps to
 * the owning TrophyModal. Initialize stores the state, finds the meta by trophy id, registers for
 * the button's taps, sets up the button and loads the on or off icon. OnDestroy removes that
 * registration.
 */
using UnityEngine;
using GeneralImage;
using Network.Api;
using Network;

namespace Home.Modal
{
	/// <summary>読書記念品</summary>
	public class TrophyItem : BehaviourBase
	{
		private TrophyButton	mTrophyCtrl		= null;
		private TrophyModal		_trophyModal	= null;

		private InfoGetHomeData.Trophy _trophyData = null;

		/// <summary>記念品マスターデータ</summary>
		private InfoGetMetaData.Trophy _trophyMetaData = null;

		#region public properties
		public TrophyModal TrophyModal
		{
			get { return _trophyModal; }
			set { _trophyModal = value; }
		}

		public InfoGetHomeData.Trophy TrophyData
		{
			get { return _trophyData; }
		}

		/// <summary>記念品のマスターデータを取得する</summary>
		public InfoGetMetaData.Trophy TrophyMetaData
		{
			get { return _trophyMetaData; }
		}
		#endregion

		private void Awake()
		{
			_trophyData = null;
		}

		protected override void OnDestroy()
		{
			// Unregisters from the button so it stops calling into this destroyed item.
			mTrophyCtrl.UnregistOnClickEvent( OnClickEvent );

 			_trophyData = null;
			_trophyMetaData = null;
			_trophyModal = null;
			base.OnDestroy();
		}

		/// <summary>初期化</summary>
		/// <param name="trophy">記念品ステータス</param>
		public void Initialize( InfoGetHomeData.Trophy trophy )
		{
			// サーバーからそのまま取得したデータを保存
			_trophyData = trophy;

			// 記念品マスターデータ
			_trophyMetaData = InGamePollingManager.BookMetaChache.GetTrophyFromTrophyId( trophy.id );

			// 記念品アイコン設定
			if( mTrophyCtrl == null )
			{
				// The button is looked up once and reused on later calls.
				mTrophyCtrl = GetComponent<TrophyButton>();
			}
			mTrophyCtrl.RegistOnClickEvent( OnClickEvent );
			mTrophyCtrl.Initialize();
			SetupTrophy();
		}

		/// <summary>記念品をセットアップする</summary>
		private void SetupTrophy()
		{
			// Status 0 loads the off image on the grayed base and status 1 loads the on image on
			// the achieved base; any other status loads nothing.
			if( _trophyData.status == 0 )
			{
				mTrophyCtrl.LoadTrophyIcon( _trophyMetaData.off_image, false );
			}
			else if( _trophyData.status == 1 )
			{
				mTrophyCtrl.LoadTrophyIcon( _trophyMetaData.on_image, true );
			}
		}

		/// <summary>クリックイベントハンドラ</summary>
		private void OnClickEvent()
		{
			// Taps are ignored until TrophyModal is set. Missing state means not achieved and no
			// image; missing meta gives an empty title and text.
			if( _trophyModal != null )
			{
				// 記念品獲得フラグを取得してステータスを確認する
				bool is_on = _trophyData != null
						? _trophyData.status == 1
						: false;
				string text = _trophyMetaData != null
						? _trophyMetaData.message
						: string.Empty;

				string title = _trophyMetaData != null
						? _trophyMetaData.title
						: string.Empty;


				string onOrOffImage = string.Empty;

				if (_trophyData != null)
				{
					onOrOffImage = is_on
						? _trophyMetaData.on_image
						: _trophyMetaData.off_image;
				}

				_trophyModal.ChangeTrophyInfomation( is_on, title, text, onOrOffImage );
			}
		}
	}
}
