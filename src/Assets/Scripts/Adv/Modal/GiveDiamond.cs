/*
 * Modal announcing diamonds received for a book chapter. Awake pushes a crash-report view, sets
 * the fixed title and button texts and fits the title. Init formats the message, the base count
 * and the bonus count, and wires the OK button to close the modal after its tween.
 */
using UnityEngine;

namespace Adv.Modal
{
	/// <summary>
	/// ダイヤをプレゼントもらったときに出るモーダル
	/// </summary>
	public class GiveDiamond : UIBase
	{
		/// <summary>
		/// タイトル.
		/// </summary>
		/// <value>タイトル</value>
		[SerializeField]
		[ObjectSet("Label_Title")]
		private UILabel labelTitle = null;

		/// <summary>
		/// テキスト.
		/// </summary>
		/// <value>テキスト</value>
		[SerializeField]
		[ObjectSet("Label_Text")]
		private UILabel labelText = null;

		/// <summary>
		/// 数.
		/// </summary>
		/// <value>数</value>
		[SerializeField]
		[ObjectSet("Label_GiveNumber")]
		private UILabel labelGiveNumber = null;

		/// <summary>
		/// ボーナスの数.
		/// </summary>
		/// <value>ボーナスの数</value>
		[SerializeField]
		[ObjectSet("Label_GiveNumber_Bonus")]
		private UILabel labelGiveNumberBonus = null;

		/// <summary>
		/// Title base sprite that TitleFixer adjusts to fit the title label.
		/// </summary>
		[SerializeField]
		[ObjectSet("Base_Title")]
		private UISprite spriteTitle = null;

		/// <summary>
		/// ダイヤをもらうボタン
		/// </summary>
		/// <value>ダイヤをもらうボタン</value>
		[SerializeField]
		[ObjectSet("Button_OK")]
		private Common.Modal.Button buttonOk = null;

		/// <summary>
		/// タイトル表示の調整
		/// </summary>
		Common.Modal.TitleFixer fixer = new Common.Modal.TitleFixer();

		/// <summary>
		/// 初期化
		/// </summary>
		void Awake()
		{
			Fabric.Crashlytics.Crashlytics.PushView( "ダイヤ付与モーダル", true );
			fixer.Init( labelTitle, spriteTitle );

			SetText( labelTitle, SceneAdv.GetLocalize( "MODAL_TITLE_0314" ) );
			buttonOk.SetText( SceneAdv.GetLocalize( "MODAL_BUT_0314" ) );
			SetText( labelText, string.Empty );
			SetText( labelGiveNumber, string.Empty );
			SetText( labelGiveNumberBonus, string.Empty );

			// Fix runs after the title text is set so it works on the final title.
			fixer.Fix();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="bookName">書籍名</param>
		/// <param name="chapterNo">章</param>
		/// <param name="diamondNum">基本報酬数</param>
		/// <param name="bonusDiamondNum">ボーナス報酬数</param>
		public void Init( string bookName, int chapterNo, int diamondNum, int bonusDiamondNum = 0)
		{
			SetText( labelText, string.Format( SceneAdv.GetLocalize( "MODAL_MSG_0314" ), bookName, chapterNo ) );
			SetText( labelGiveNumber, string.Format( SceneAdv.GetLocalize( "MODAL_PRE_NORMAL_0314" ), diamondNum ) );
			// The bonus label is hidden when the bonus is zero or less, though its text is still
			// formatted.
			SetActive(labelGiveNumberBonus, bonusDiamondNum > 0);
			SetText( labelGiveNumberBonus, string.Format( SceneAdv.GetLocalize( "MODAL_PRE_BOOST_0314" ), bonusDiamondNum ) );

			buttonOk.SetButtonListener( () =>
			{
				// The close runs in the tween's finish callback; when SetPlayTweenFinished returns
				// false, the same close runs at once, so either way the modal closes and the view
				// is popped once.
				bool isSucc = buttonOk.SetPlayTweenFinished( () =>
				{
					// フェード終了
					Fabric.Crashlytics.Crashlytics.PopView();
					Destroy( transform.gameObject );
				} );

				if( !isSucc )
				{
					// アニメーションが走らなかったときは
					Fabric.Crashlytics.Crashlytics.PopView();
					Destroy( transform.gameObject );
				}
			}, true );
		}
	}
}
