/*
 * Shows one line of dialogue, either in the SNS view or in the ADV scene. In the ADV scene,
 * SetCommand works out where the speaker stands, how far and how fast the background and character
 * layer scroll, and updates the chapter character data (who is in, who is focused, the face). Exec
 * then plays this out from the fields SetCommand set, so SetCommand must run first. In the SNS
 * view SetCommand only logs the command id, and Exec adds the text to the SNS view. Restore
 * rebuilds the message from a command at a given position without scrolling or character
 * animation.
 */
using Adv.Data.Chapter;
using System.Collections;
using UnityEngine;

namespace Adv.Commands
{
    public class Text : Base
    {
		string id;
		int faceId;
		string name;
		string text;
		bool bReaded;
		Adv.Message.FrameType frameType;
        // テキスト表示時に、表示位置から見て表示したいキャラのスクロール値を取る為に使います.
        Character.DisplayPos charaPos;
        /// <summary>
        /// Background position whose Speed drives the background scroll in ExecAdvText and whose
        /// Pos is written to BgData.deltaX.
        /// </summary>
        Data.Chapter.Bg.CharaPos bgCharaPos;
        /// <summary>
        /// Background scroll target: bgCharaPos.Pos, plus an offset when the speaker's slot is
        /// Center.
        /// </summary>
        int bgDelta;
        /// <summary>
        /// Speed for main.ScrollCharaPos: 3 with no focused character, 2 with one, or
        /// bgCharaPos.Speed for a Center speaker while another character is focused.
        /// </summary>
        int charaScrollSpeed;
        /// <summary>
        /// Face before this command, passed to main.CreateChara so the character appears with its
        /// previous face; the new face is applied in ExecAdvText after the message starts.
        /// </summary>
        int oldFaceId;


        public Text()
        {
        }

        public override void SetCommand(Command cmd)
        {
            this.id = ArgNext(cmd, string.Empty);
            // -1 means keep the current face; only values of 0 or more change it.
            this.faceId = ArgNextInt(cmd, -1);
            this.name = ArgNext(cmd, string.Empty);
            this.text = ArgNext(cmd, string.Empty);
            // Only the SNS view uses this flag; it defaults to true when absent.
            this.bReaded = ArgNextBool(cmd, true);
            this.frameType = (Adv.Message.FrameType)ArgNextInt(cmd);

            // In the SNS view the command only adds its id to the log of the current header; no
            // character or background state changes.
            if (main.IsSnsVisible) {
                var snsData = main.chapterDataManager.SnsData.GetOrCreate(main.CurrentSnsHeaderText);
                snsData.Logs.Add(cmd.id);
            } else {

                Data.Chapter.Manager cdm = main.chapterDataManager;
                Data.Chapter.Character.Data charaData = cdm.CharacterData.Get(id);
                bgCharaPos = cdm.BgData.GetCharaPos(charaData.Pos);
                Data.Chapter.Character.Data focusChara = main.GetFocusChara();
                this.charaPos = charaData.Pos;
                this.bgDelta = bgCharaPos.Pos;
                // Default scroll speed, replaced below when the speaker's slot is Center.
                this.charaScrollSpeed = focusChara == null ? 3 : 2;
                // A Center speaker is moved off-center away from the focused character: focus at
                // Left or CenterRight puts the speaker at CenterRight with the background on the
                // Left position; focus at Right or CenterLeft gives CenterLeft and the Right
                // position. Any other focus position leaves the speaker at Center.
                if (charaData.Pos == Character.DisplayPos.Center) {
                    if (focusChara != null) {
                        switch (focusChara.CurrentPos) {
                        case global::Adv.Character.DisplayPos.Left:
                        case global::Adv.Character.DisplayPos.CenterRight:
                            this.charaPos = global::Adv.Character.DisplayPos.CenterRight;
                            this.bgCharaPos = cdm.BgData.GetCharaPos(global::Adv.Character.DisplayPos.Left);
                            break;
                        case global::Adv.Character.DisplayPos.Right:
                        case global::Adv.Character.DisplayPos.CenterLeft:
                            this.charaPos = global::Adv.Character.DisplayPos.CenterLeft;
                            this.bgCharaPos = cdm.BgData.GetCharaPos(global::Adv.Character.DisplayPos.Right);
                            break;
                        }
                        this.bgDelta = this.bgCharaPos.Pos;
                        this.charaScrollSpeed = this.bgCharaPos.Speed;
                    } else {
                        // With no focused character, the side comes from the Kind of the position
                        // main.GetNearFromBg returns: Left gives CenterRight, Right gives
                        // CenterLeft, any other Kind keeps Center; the speed is fixed at 3.
                        this.bgCharaPos = main.GetNearFromBg();
                        switch (this.bgCharaPos.Kind) {
                        case global::Adv.Character.DisplayPos.Left:
                            this.charaPos = global::Adv.Character.DisplayPos.CenterRight;
                            break;
                        case global::Adv.Character.DisplayPos.Right:
                            this.charaPos = global::Adv.Character.DisplayPos.CenterLeft;
                            break;
                        }
                        this.bgDelta = this.bgCharaPos.Pos;
                        this.charaScrollSpeed = 3;
                    }

                    // Offset toward the opposite center slot: CenterLeft uses CenterRight's Pos
                    // when valid, else -5; CenterRight uses CenterLeft's Pos when valid, else 5;
                    // Center adds 0. Example: bgCharaPos.Pos 20, speaker CenterLeft, CenterRight
                    // invalid gives bgDelta 20 + -5 = 15.
                    int deltaToCenter = 0;
                    switch (this.charaPos) {
                    case global::Adv.Character.DisplayPos.CenterLeft:
                        deltaToCenter = -5;
                        Data.Chapter.Bg.CharaPos centerRight = cdm.BgData.GetCharaPos(global::Adv.Character.DisplayPos.CenterRight);
                        if (centerRight.IsValid) {
                            deltaToCenter = centerRight.Pos;
                        }
                        break;
                    case global::Adv.Character.DisplayPos.CenterRight:
                        deltaToCenter = 5;
                        Data.Chapter.Bg.CharaPos centerLeft = cdm.BgData.GetCharaPos(global::Adv.Character.DisplayPos.CenterLeft);
                        if (centerLeft.IsValid) {
                            deltaToCenter = centerLeft.Pos;
                        }
                        break;
                    }
                    this.bgDelta += deltaToCenter;
                    // Saved so that, if this speaker is focused when the next Center speaker
                    // arrives, that speaker reads this side and takes the other one.
                    charaData.CurrentPos = charaPos;
                }

                // Data side of the loop in ExecAdvText: every other character on screen in the
                // speaker's slot is marked out, and every other one is marked unfocused.
                foreach (var p in main.charaFrames) {
                    if(p.Key == id) {
                        continue;
                    }
                    CharaFrame chara = p.Value;
                    if (!chara.IsIn) {
                        continue;
                    }
                    var otherCharaData = cdm.CharacterData.Get(p.Key);
                    if (charaData.Pos == otherCharaData.Pos) {
                        otherCharaData.IsIn = false;
                    } else {
                        otherCharaData.IsFocus = false;
                    }
                }

                cdm.BgData.deltaX = bgCharaPos.Pos;

                // Read before FaceId is overwritten below.
                oldFaceId = charaData.FaceId;
                charaData.IsIn = true;
                charaData.IsFocus = true;
                if (faceId >= 0) {
                    charaData.FaceId = faceId;
                }

                // Records the last line and its display slot in the chapter message data.
                cdm.MessageData.lastCommandId = cmd.id;
                cdm.MessageData.lastCharaPos = charaPos;

            }
        }

        public override IEnumerator Exec()
        {
            // The SNS check is made again here rather than taken from SetCommand.
            if(main.IsSnsVisible) {
                yield return main.SnsViewController.AddText(id, name, text, bReaded);
            } else {
                yield return ExecAdvText();
            }
            yield break;
        }

        IEnumerator ExecAdvText() {
            main.DeleteMessage();
            Data.Chapter.Manager cdm = main.chapterDataManager;
            Data.Chapter.Character.Data charaData = cdm.CharacterData.Get(id);
            // CreateChara can return null, so it is waited on only when a coroutine is returned.
            Coroutine co = main.CreateChara(id, charaPos, oldFaceId);
            if (co != null)
            {
                yield return co;
            }

            // Plays out the in/out and focus changes that SetCommand already wrote to the
            // character data.
            foreach (var p in main.charaFrames)
            {
                if (p.Key == id)
                {
                    continue;
                }
                CharaFrame chara = p.Value;
                if (!chara.IsIn)
                {
                    continue;
                }
                var otherCharaData = cdm.CharacterData.Get(p.Key);
                if (charaData.Pos == otherCharaData.Pos)
                {
                    chara.Out(false);
                } else {
                    chara.Unfocus(false);
                }
            }

            // The background and character-layer scrolls start here and run alongside the focus
            // animation; they are awaited further down.
            main.bg.Scroll(bgDelta, bgCharaPos.Speed);
            UITweener twCharaRoot = main.ScrollCharaPos(charaPos, charaScrollSpeed);
            CharaFrame focusedChara = main.charaFrames.ContainsKey(id) ? main.charaFrames[id] : null;
            if(focusedChara != null)
            {
                // A character not on screen enters at charaPos; one on screen but unfocused is
                // focused; an already focused one is left as is.
                if(!focusedChara.IsIn)
                {
                    focusedChara.In(charaPos, false);
                }
                else if(!focusedChara.IsFocus)
                {
                    focusedChara.Focus(false);
                }
                yield return new WaitWhile(() => focusedChara.IsScaling);
            }
            // 名前ウィンドウのアニメが始まるまでウェイト
            yield return new WaitForSeconds(0.1f);
            // The message is created only after the background and character-layer scrolls finish.
            yield return new WaitWhile(() => main.bg.IsScrolling);

            if (twCharaRoot != null)
            {
                yield return new WaitWhile(() => twCharaRoot.enabled);
            }
            // main.SetCache is called just before the message is created.
            main.SetCache();
            Adv.Message.Message message = main.CreateMessage();
            {
                // Looks one command ahead: IsNextSelect is true only when the next command starts
                // a selection; with no script or no next command it is false.
                Command next = main.script != null ? main.script.NextCommand : null;
                message.IsNextSelect = next != null && ScriptData.IsSelectStartCommand(next.commandName);
            }
            if (focusedChara != null)
            {
                message.transform.position = focusedChara.GetMessageAnchor(charaPos);
            }
            message.StartMessage(this.name, this.text, this.charaPos, this.frameType);
            if (focusedChara != null)
            {
                if(faceId >= 0)
                {
                    focusedChara.ChangeFace(faceId, charaData.IsBlush);
                }
                // A pending feeling effect is played once and then reset to None, so later lines
                // do not repeat it.
                if(charaData.FeelingType != global::Adv.Character.FeelingType.None)
                {
                    main.SetCharaEffect(focusedChara, charaData.FeelingType);
                    charaData.FeelingType = global::Adv.Character.FeelingType.None;
                }
            }
            yield return message.WaitMessage();
        }

        /// <summary>
        /// Reads the arguments itself and does not depend on SetCommand; it creates no character
        /// and waits for no scroll, and passes true to WaitMessage where ExecAdvText passes
        /// nothing.
        /// </summary>
        public IEnumerator Restore(Command cmd, Character.DisplayPos pos)
        {
            if(!main.IsSnsVisible) {
                this.id = ArgNext(cmd, string.Empty);
                this.faceId = ArgNextInt(cmd, -1);
                this.name = ArgNext(cmd, string.Empty);
                this.text = ArgNext(cmd, string.Empty);
                this.bReaded = ArgNextBool(cmd, true);
                this.frameType = (Adv.Message.FrameType)ArgNextInt(cmd);
                CharaFrame chara = main.charaFrames.ContainsKey(id) ? main.charaFrames[id] : null;
                Adv.Message.Message message = main.CreateMessage();
                if(chara != null)
                {
                    message.transform.position = chara.GetMessageAnchor(pos);
                }
                message.StartMessage(this.name, text, pos, frameType);
                // The face is changed only when the character's frame exists and faceId is 0 or
                // more.
                if (chara != null)
                {
                    if (faceId >= 0)
                    {
                        Data.Chapter.Manager cdm = main.chapterDataManager;
                        Data.Chapter.Character.Data charaData = cdm.CharacterData.Get(id);
                        chara.ChangeFace(faceId, charaData.IsBlush);
                    }
                }
                yield return message.WaitMessage(true);
            } else {
                // SNSなら挙動無し
            }
        }

    }
}
