/*
 * Turns the command names written in adventure scripts into new command objects. CreateInstance
 * compares a name against the string constants below and returns a fresh instance of the matching
 * class, or null when nothing matches. Each command class has two phases. SetCommand reads the
 * command's arguments, often writing chapter data or moving the script position at once. The Exec
 * coroutine does the visible work and can wait on tweens, loads or fades before it finishes.
 */
using Adv.Commands;

namespace Adv
{
    public static class CommandList
    {
		/// <summary>
		/// Matching is exact and case-sensitive, so "Bg" or " bg" returns null, and so does a null
		/// name, which the string switch sends to default. Every call builds a new object, so
		/// commands never share argument state between script lines. Adding a command needs both a
		/// constant and a case here.
		/// </summary>
		public static Base CreateInstance(string name)
		{
			switch(name)
			{
				case kCommandName_Label: return new Adv.Commands.Label();
				case kCommandName_Jump: return new Adv.Commands.Jump();
				case kCommandName_StartCharaselBase: return new Adv.Commands.StartCharaselBase();
				case kCommandName_StartCharaselHair: return new Adv.Commands.StartCharaselHair();
				case kCommandName_StartCharaselOutfit: return new Adv.Commands.StartCharaselOutfit();
				case kCommandName_StartCharaselHairAndOutfit: return new Adv.Commands.StartCharaselHairAndOutfit();
				case kCommandName_SelChara: return new Adv.Commands.SelChara();
				case kCommandName_SelCondition: return new Adv.Commands.SelCondition();
				case kCommandName_SetCustomChara: return new Adv.Commands.SetCustomChara();
				// These chara commands split their work: chara_pos and chara_bg_pos act only while
				// reading arguments, while chara_face, chara_color and chara_off also update the
				// frames when executed.
				case kCommandName_CharaPos: return new Adv.Commands.CharaPos();
				case kCommandName_CharaFace: return new Adv.Commands.CharaFace();
				// chara_effect passes its character id and FeelingType on to the main controller
				// unchanged.
				case kCommandName_CharaEffect: return new Adv.Commands.CharaEffect();
				case kCommandName_CharaColor: return new Adv.Commands.CharaColor();
				case kCommandName_CharaOff: return new Adv.Commands.CharaOff();
				case kCommandName_SetName: return new Adv.Commands.SetName();
				// bg hides all characters and loads a new background; bg_scroll and chara_bg_pos
				// clamp offsets to -100..100 and speeds to -2..2.
				case kCommandName_Bg: return new Adv.Commands.Bg();
				case kCommandName_BgScroll: return new Adv.Commands.BgScroll();
				case kCommandName_CharaBgPos: return new Adv.Commands.CharaBgPos();
				case kCommandName_StartBgAnim: return new Adv.Commands.StartBgAnim();
				case kCommandName_WaitBgAnim: return new Adv.Commands.WaitBgAnim();
				// direction waits only for one-shot directions, and end_direction with id 0 ends
				// every direction at once.
				case kCommandName_Direction: return new Adv.Commands.Direction();
				case kCommandName_WaitDirection: return new Adv.Commands.WaitDirection();
				case kCommandName_EndDirection: return new Adv.Commands.EndDirection();
				case kCommandName_PlayBgm: return new Adv.Commands.PlayBgm();
				case kCommandName_StopBgm: return new Adv.Commands.StopBgm();
				case kCommandName_PauseBgm: return new Adv.Commands.PauseBgm();
				case kCommandName_UnpauseBgm: return new Adv.Commands.UnpauseBgm();
				case kCommandName_PlaySe: return new Adv.Commands.PlaySe();
				case kCommandName_StopSe: return new Adv.Commands.StopSe();
				case kCommandName_FlagOn: return new Adv.Commands.FlagOn();
				case kCommandName_FlagOnGlobal: return new Adv.Commands.FlagOnGlobal();
				case kCommandName_SetParameter: return new Adv.Commands.SetParameter();
				case kCommandName_SetParameterGlobal: return new Adv.Commands.SetParameterGlobal();
				// balloon takes a single name argument and starts that balloon with value 0.
				case kCommandName_Balloon: return new Adv.Commands.Balloon();
				// else performs its jump while its arguments are read, and endif does nothing in
				// either phase, so both take effect through the script's jump handling rather than
				// through Exec.
				case kCommandName_If: return new Adv.Commands.If();
				case kCommandName_Else: return new Adv.Commands.Else();
				case kCommandName_Endif: return new Adv.Commands.Endif();
				case kCommandName_StartSelText: return new Adv.Commands.StartSelText();
				case kCommandName_StartSelImage: return new Adv.Commands.StartSelImage();
				case kCommandName_StartSelTime: return new Adv.Commands.StartSelTime();
				case kCommandName_StartSelEmotion: return new Adv.Commands.StartSelEmotion();
				case kCommandName_SelText: return new Adv.Commands.SelText();
				case kCommandName_SelImage: return new Adv.Commands.SelImage();
				case kCommandName_SelTime: return new Adv.Commands.SelTime();
				case kCommandName_SelEmotion: return new Adv.Commands.SelEmotion();
				case kCommandName_SelLabel: return new Adv.Commands.SelLabel();
				// end_sel jumps back to its choice number until every choice in that block has
				// been selected.
				case kCommandName_EndSel: return new Adv.Commands.EndSel();
				case kCommandName_Signboard: return new Adv.Commands.Signboard();
				case kCommandName_Trophy: return new Adv.Commands.Trophy();
				case kCommandName_SetDispParameter: return new Adv.Commands.SetDispParameter();
				case kCommandName_StartSns: return new Adv.Commands.StartSns();
				case kCommandName_SnsImage: return new Adv.Commands.SnsImage();
				case kCommandName_SnsReaded: return new Adv.Commands.SnsReaded();
				case kCommandName_SnsSuspend: return new Adv.Commands.SnsSuspend();
				case kCommandName_SnsResume: return new Adv.Commands.SnsResume();
				// end_sns clears the SNS data and header text, then waits on the main controller's
				// EndSns routine.
				case kCommandName_EndSns: return new Adv.Commands.EndSns();
				case kCommandName_Text: return new Adv.Commands.Text();
				case kCommandName_Message: return new Adv.Commands.Message();
				case kCommandName_Wait: return new Adv.Commands.Wait();
				case kCommandName_ShareBg: return new Adv.Commands.ShareBg();
				case kCommandName_WaitTap: return new Adv.Commands.WaitTap();
				// Callers receive null for any unknown name and must check for it before calling
				// SetCommand or Exec.
				default: return null;
			}
		}

		/// <summary>
		/// These strings are the names scripts use, in lowercase with underscores; CreateInstance
		/// matches them exactly, so renaming a value stops scripts that use the old name from
		/// creating that command.
		/// </summary>
		public const string kCommandName_Label = "label";
		public const string kCommandName_Jump = "jump";
		public const string kCommandName_StartCharaselBase = "start_charasel_base";
		public const string kCommandName_StartCharaselHair = "start_charasel_hair";
		public const string kCommandName_StartCharaselOutfit = "start_charasel_outfit";
		public const string kCommandName_StartCharaselHairAndOutfit = "start_charasel_hair_and_outfit";
		public const string kCommandName_SelChara = "sel_chara";
		public const string kCommandName_SelCondition = "sel_condition";
		public const string kCommandName_SetCustomChara = "set_custom_chara";
		public const string kCommandName_CharaPos = "chara_pos";
		public const string kCommandName_CharaFace = "chara_face";
		public const string kCommandName_CharaEffect = "chara_effect";
		public const string kCommandName_CharaColor = "chara_color";
		public const string kCommandName_CharaOff = "chara_off";
		public const string kCommandName_SetName = "set_name";
		public const string kCommandName_Bg = "bg";
		public const string kCommandName_BgScroll = "bg_scroll";
		public const string kCommandName_CharaBgPos = "chara_bg_pos";
		public const string kCommandName_StartBgAnim = "start_bg_anim";
		public const string kCommandName_WaitBgAnim = "wait_bg_anim";
		public const string kCommandName_Direction = "direction";
		public const string kCommandName_WaitDirection = "wait_direction";
		public const string kCommandName_EndDirection = "end_direction";
		public const string kCommandName_PlayBgm = "play_bgm";
		public const string kCommandName_StopBgm = "stop_bgm";
		public const string kCommandName_PauseBgm = "pause_bgm";
		public const string kCommandName_UnpauseBgm = "unpause_bgm";
		public const string kCommandName_PlaySe = "play_se";
		public const string kCommandName_StopSe = "stop_se";
		public const string kCommandName_FlagOn = "flag_on";
		public const string kCommandName_FlagOnGlobal = "flag_on_global";
		public const string kCommandName_SetParameter = "set_parameter";
		public const string kCommandName_SetParameterGlobal = "set_parameter_global";
		public const string kCommandName_Balloon = "balloon";
		public const string kCommandName_If = "if";
		public const string kCommandName_Else = "else";
		public const string kCommandName_Endif = "endif";
		public const string kCommandName_StartSelText = "start_sel_text";
		public const string kCommandName_StartSelImage = "start_sel_image";
		public const string kCommandName_StartSelTime = "start_sel_time";
		public const string kCommandName_StartSelEmotion = "start_sel_emotion";
		public const string kCommandName_SelText = "sel_text";
		public const string kCommandName_SelImage = "sel_image";
		public const string kCommandName_SelTime = "sel_time";
		public const string kCommandName_SelEmotion = "sel_emotion";
		public const string kCommandName_SelLabel = "sel_label";
		public const string kCommandName_EndSel = "end_sel";
		public const string kCommandName_Signboard = "signboard";
		public const string kCommandName_Trophy = "trophy";
		public const string kCommandName_SetDispParameter = "set_disp_parameter";
		public const string kCommandName_StartSns = "start_sns";
		public const string kCommandName_SnsImage = "sns_image";
		public const string kCommandName_SnsReaded = "sns_readed";
		public const string kCommandName_SnsSuspend = "sns_suspend";
		public const string kCommandName_SnsResume = "sns_resume";
		public const string kCommandName_EndSns = "end_sns";
		public const string kCommandName_Text = "text";
		public const string kCommandName_Message = "message";
		public const string kCommandName_Wait = "wait";
		public const string kCommandName_ShareBg = "share_bg";
		public const string kCommandName_WaitTap = "wait_tap";
	}
}
