/*
 * Runs the player-name entry dialog: Init localizes the texts, seeds and focuses the input, and
 * hooks validation and filtering, and the OK button either warns about an empty name or plays the
 * closing tween. Characters are screened twice, once per keystroke by OnValidateInput and again
 * after every change by dropping characters the label's font cannot draw. Callers read Name and
 * watch IsFinished, which turns true when the closing scale tween ends.
 */
using UnityEngine;
using Fabric.Crashlytics;
using USEncoder;

namespace Adv
{
	public class NameSetting : UIBase
	{
		[ObjectSet("Label_Title")]
		[SerializeField] private UILabel labelTitle;
		[ObjectSet("Label_Text")]
		[SerializeField] private UILabel labelText;
		[ObjectSet("Base_Title")]	[SerializeField] private UISprite spriteTitle;

		[ObjectSet("Input")]		[SerializeField] private UIInput input;
		[ObjectSet("Button_OK")]	[SerializeField] private Common.Modal.Button buttonOk;

		[ObjectSet("Centering")]	[SerializeField] private GameObject goCentering;

		private UITweener[] tweens;
		
		private Common.Modal.Object modal;

		public bool IsFinished
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Falls back to an empty string when there is no input field, which the OK handler treats
		/// as a missing name.
		/// </summary>
		public string Name
		{
			get
			{
				if (input != null)
				{
					return input.value;
				}
				return string.Empty;
			}
		}

		Common.Modal.TitleFixer fixer = new Common.Modal.TitleFixer();

		public void Init(string defaultName, SkinParameter skinParam)
		{
			Crashlytics.PushView("名前設定");
			
			//基礎見た目関わる所を初期化
			fixer.Init(labelTitle, spriteTitle);
			SetText(labelTitle, SceneAdv.GetLocalize("NAME_SETTING_TITLE"));
			SetText(labelText, SceneAdv.GetLocalize("NAME_SETTING_TEXT"));
			if (input != null)
			{
				input.value = defaultName;
				input.onReturnKey = UIInput.OnReturnKey.Submit;
				input.isSelected = true;

				// 文字数計算がintにオーバーフローしてしまうことのないように1バイトで計算する
				input.bStringByteCount = true;

				// 入力チェックのデリゲート処理を登録
				input.onValidate = OnValidateInput;

				//名前がフォントにない文字で成り立ってたらその文字を削る
				EventDelegate.Set(input.onChange, () =>
				{
					if (input == null || input.label == null)
					{
						return;
					}

					string text = input.value;
					if (string.IsNullOrEmpty(text))
					{
						return;
					}

					Font font = input.label.trueTypeFont;
					if (font != null)
					{
						System.Text.StringBuilder sb = new System.Text.StringBuilder();

						font.RequestCharactersInTexture(text);

						foreach (char c in text)
						{
							CharacterInfo info;
							// A character is kept only if the font reports info for it and a
							// nonzero advance, so a three-character name whose middle character
							// has no drawable glyph comes back as its first and last characters.
							if (font.GetCharacterInfo(c, out info))
							{
								if (info.advance == 0)
								{
									continue;
								}
								sb.Append(c);
							}
						}

						input.value = sb.ToString();
					}
				});
			}
			fixer.Fix();

			// Only scale tweens are collected; those in group 2 form the closing animation.
			tweens = gameObject.GetComponentsInChildren<TweenScale>(true);
			if (buttonOk != null)
			{
				if (skinParam != null)
				{
					buttonOk.SetTextOffColor(skinParam.selectNormalBefore);
					buttonOk.SetTextOnColor(skinParam.selectNormalAfter);
				}
				
				buttonOk.SetButtonListener(() => {
					if (string.IsNullOrEmpty(Name))
					{
						// The stored modal keeps repeated OK presses from stacking warning
						// dialogs; closing the warning refocuses the input and releases the OK
						// button.
						if (modal == null || !modal.IsOpen)
						{
							string title = SceneAdv.GetLocalize("MODAL_TITLE_0216");
							string message = SceneAdv.GetLocalize("MODAL_TEXT_0216");
							string okLabel = SceneAdv.GetLocalize("BUT_OK_0216");
							modal = Common.Modal.Manager.OpenOneButton(title, message, okLabel, () => {
								input.isSelected = true;
								buttonOk.SetToggle(false);
							});
						}
					}
					else
					{
						foreach (UITweener tween in tweens)
						{
							if (tween.tweenGroup == 2)
							{
								tween.PlayForward();
								// IsFinished is set by whichever group-2 scale tween finishes;
								// nothing here resets it.
								tween.SetOnFinished(() => {
									IsFinished = true;
								});
							}
						}
						Crashlytics.PopView();
					}
				}, false);
			}
		}

		/// <summary>
		/// 入力チェックのデリゲート処理
		/// </summary>
		char OnValidateInput(string text, int pos, char ch)
		{
			// Returning '\0' rejects the typed character; surrogate halves are refused, so
			// characters outside the Basic Multilingual Plane, such as most emoji, cannot be
			// entered.
			if (char.IsSurrogate(ch))
			{
				return '\0';
			}

			// With English selected, characters that ToEncoding.Is2Byte flags are refused as well.
			if ((UserData.Language == Network.LanguageId.English) && 
				ToEncoding.Is2Byte(ch))
			{
				return '\0';
			}

			return ch;
		}
	}
}
