/*
 * Runs one ADV chapter. Init stores the scene options, works out the chapter code and starts Run.
 * Run loads the book, global and chapter save data, builds the background and character root,
 * restores a saved position when resuming, then executes script commands one at a time until the
 * script runs out or bEnd is set. Commands call back into the public methods here for messages,
 * characters, sound, parameters, choices, SNS rooms and modals. Modals raise pauseCount, and Run
 * waits while it is positive. EndChapter, OnQuit and StartChapter leave the scene through Finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InfoGetHomeData = Network.Api.InfoGetHomeData;
using InfoGetMetaData = Network.Api.InfoGetMetaData;
using InGamePollingManager = Network.InGamePollingManager;

namespace Adv
{
	/// <summary>
	/// ADV の本体. スクリプトを1コマンドずつ実行し (CreateInstance -> Init -> SetCommand -> Exec -> 次へ),
	/// SceneAdv のプレハブから表示物を作り、データ・サウンド・選択肢・SNS・章の終了を受け持つ
	/// </summary>
	public class Main : BehaviourBase
	{
		public ScriptData script;
		public SkinParameter skinParameter;
		public Data.Book.Manager bookDataManager = new Data.Book.Manager();
		public Data.Global.Manager globalDataManager = new Data.Global.Manager();
		public Data.Chapter.Manager chapterDataManager = new Data.Chapter.Manager();
		public Bg bg;
		public Direction.Manager directionManager;
		/// <summary>
		/// Frames keyed by the character id string given to CreateChara. A key exists from
		/// instantiation until RemoveChara.
		/// </summary>
		public Dictionary<string, CharaFrame> charaFrames = new Dictionary<string, CharaFrame>();

		SceneAdv scene;
		int bookId;
		int chapterId;
		string chapterCode;
		int chapterVersion;
		SceneId nextScene;

		Transform transCharaRoot;
		Message.Message message;
		GameObject goTapRequest;
		Sns.ViewController snsViewController;
		Parameter.ViewController parameterView;
		/// <summary>
		/// One instance reused for every choice. ResetCurrentSelect clears it, commands fill it
		/// through AddCurrentSelect, and StartSelect and DecideSelect read it.
		/// </summary>
		SelectInfo currentSelect = new SelectInfo();
		/// <summary>
		/// True only while StartSelect runs. The SNS view reads it through a lambda, and OnQuit
		/// uses it to rewind to the choice.
		/// </summary>
		bool bSelecting;
		/// <summary>
		/// Stops the Run loop. EndChapter and Finish set it, and it is never reset here.
		/// </summary>
		bool bEnd;
		/// <summary>
		/// Counter, not a flag, so stacked modals each need their own close before Run continues.
		/// </summary>
		int pauseCount;

		public bool IsClick { get; set; }

		public bool IsPause { get { return pauseCount > 0; } }

		public bool IsVisibleTapRequest { get { return goTapRequest != null; } }

		public Sns.ViewController SnsViewController { get { return snsViewController; } }

		public string CurrentSnsHeaderText { get; set; }

		public bool IsSnsVisible
		{
			get
			{
				if (string.IsNullOrEmpty(CurrentSnsHeaderText))
				{
					return false;
				}
				// GetOrCreate adds an SNS entry for this header if none exists, so reading this
				// property can create data.
				var d = chapterDataManager.SnsData.GetOrCreate(CurrentSnsHeaderText);
				return d.IsVisible && !d.IsSuspend;
			}
		}

		public SelectInfo.SelectType CurrentSelectType { get { return currentSelect.Type; } }

		public void Init(SceneAdv _scene, SkinParameter skinParam, SceneAdv.SceneOption option)
		{
			scene = _scene;
			skinParameter = skinParam;
			bookId = option.bookId;
			chapterId = option.chapterId;
			chapterCode = option.chapterCode;
			chapterVersion = option.ChapterVersion;
			nextScene = option.NextScene;
			script = option.Script;

			// The chapter code keys the chapter save file. It falls back first to the cached book
			// metadata for chapterId, then to the script asset's name.
			if (string.IsNullOrEmpty(chapterCode) && InGamePollingManager.BookMetaChache != null)
			{
				var chapter = InGamePollingManager.BookMetaChache.GetChapter(chapterId);
				if (chapter != null)
				{
					chapterCode = chapter.code;
				}
			}
			if (string.IsNullOrEmpty(chapterCode) && script != null)
			{
				chapterCode = script.name;
			}

			// These are static events, so OnDestroy must unsubscribe or a destroyed Main would
			// still receive quit and setting calls.
			Screen_Adv.OnQuitEvent += OnQuit;
			Screen_Adv.OnSettingEvent += OnSetting;

			StartCoroutine(Run());
		}

		protected override void OnDestroy()
		{
			Screen_Adv.OnQuitEvent -= OnQuit;
			Screen_Adv.OnSettingEvent -= OnSetting;
			base.OnDestroy();
		}

		// 画面のタップ
		void OnClick()
		{
			IsClick = true;
		}

		#region Loop
		IEnumerator Run()
		{
			bookDataManager.Load(bookId);
			globalDataManager.Load();
			// Resumes only if a save exists for this code and was written for the same chapter
			// version. Otherwise the data is cleared and stamped with the new version, so the
			// chapter starts from the top.
			bool bResume = chapterDataManager.Load(chapterCode) && chapterDataManager.ChapterVersion == chapterVersion;
			if (!bResume)
			{
				chapterDataManager.Clear();
				chapterDataManager.ChapterVersion = chapterVersion;
			}

			// Without a SceneAdv, the background and character root are parented to this object
			// instead.
			Transform parent = scene != null ? scene.transUiRoot : transform;
			bg = new GameObject("bg").AddComponent<Bg>();
			bg.transform.SetParent(parent, false);
			transCharaRoot = new GameObject("chara_root").transform;
			transCharaRoot.SetParent(parent, false);
			directionManager = new Direction.Manager(this);

			// With no script the loading screen is hidden and Run ends without EndChapter, so no
			// scene change happens here.
			if (script == null)
			{
				Common.Loading.Manager.AdvOff();
				yield break;
			}
			script.Progress = 0;

			if (scene != null && scene.loader != null)
			{
				// The loader advances CheckedProgress in the background, and the loop below waits
				// on it.
				scene.loader.StartDownloadLoop(script, bookId, chapterId);
			}

			if (bResume)
			{
				// Restore runs before the loading screen is removed, so the player sees the
				// restored state rather than its build-up.
				yield return Restore();
			}

			Common.Loading.Manager.AdvOff();
			Common.Loading.Manager.DestroyAdv();

			while (!bEnd)
			{
				Command cmd = script.CurrentCommand;
				if (cmd == null)
				{
					break;
				}

				if (scene != null && scene.loader != null)
				{
					// Holds each command until the loader has checked up to its index. For
					// example, with Progress 5 it waits while CheckedProgress is below 5.
					yield return new WaitWhile(() => scene.loader.CheckedProgress < script.Progress);
				}
				yield return new WaitWhile(() => IsPause);

				// Recorded before Exec, so a save made during this command resumes at this
				// command.
				chapterDataManager.CurrentScriptId = cmd.id;
				Commands.Base inst = CommandList.CreateInstance(cmd.commandName);
				// A name that CommandList cannot instantiate is skipped, but Progress still
				// advances.
				if (inst != null)
				{
					inst.Init(this);
					inst.SetCommand(cmd);
					yield return inst.Exec();
				}
				script.Progress++;
			}

			// bEnd is already true when EndChapter or Finish ended the loop, so EndChapter only
			// runs when the script simply ran out of commands.
			if (!bEnd)
			{
				yield return EndChapter();
			}
		}

		// 保存してあるところまでの状態を戻す
		IEnumerator Restore()
		{
			// If the saved command id cannot be found, nothing else is restored.
			if (!script.JumpById(chapterDataManager.CurrentScriptId))
			{
				yield break;
			}

			var cdm = chapterDataManager;
			if (cdm.BgData.bgId >= 0)
			{
				bg.Load(cdm.BgData.bgId);
				yield return new WaitWhile(() => !bg.IsLoadFinished);
				// The saved horizontal scroll is applied after loading, and a zero-length fade
				// shows the background at once.
				bg.Scroll(cdm.BgData.deltaX, 0);
				bg.FadeIn(0f);
			}
			if (cdm.SoundData.bgmId >= 0)
			{
				yield return PlayBGM(cdm.SoundData.bgmId, global::Sound.BgmFadeType.CutInOut, 0f, true);
			}
			foreach (var se in cdm.SoundData.seIds)
			{
				// Saved sound effects are started without waiting and are replayed looping.
				StartCoroutine(PlaySE(se, true));
			}
			// The list is copied because Start calls End and Add, which change playDirections
			// during the loop.
			foreach (var d in cdm.DirectionData.playDirections.ToArray())
			{
				directionManager.Start(d.id, d.time, d.color, d.bBgOnly, d.blurSize, d.pos);
			}
			foreach (var d in cdm.CharacterData.GetAll())
			{
				if (d.IsIn)
				{
					// CurrentPos wins when valid, otherwise the entry position Pos is used. The
					// same choice is repeated for In below.
					Coroutine co = CreateChara(d.Id, d.CurrentPos != Character.DisplayPos.Invalid ? d.CurrentPos : d.Pos, d.FaceId);
					if (co != null)
					{
						yield return co;
					}
					CharaFrame frame;
					if (charaFrames.TryGetValue(d.Id, out frame))
					{
						frame.In(d.CurrentPos != Character.DisplayPos.Invalid ? d.CurrentPos : d.Pos, true);
						// Characters that were not the speaker are put back into the unfocused
						// state.
						if (!d.IsFocus)
						{
							frame.Unfocus(true);
						}
					}
				}
			}
			string[] codes = cdm.ParameterData.GetCodes();
			// The parameter panel reappears only if at least one saved parameter code is
			// non-empty.
			if (Array.Exists(codes, a => !string.IsNullOrEmpty(a)))
			{
				ParameterIn();
			}

			// SNS 表示中ならルームを開き直す (ログは ViewController が戻す)
			var room = cdm.SnsData.datas.Find(a => a.IsVisible);
			if (room != null)
			{
				CurrentSnsHeaderText = room.HeaderText;
				yield return StartSns(room.HeaderText, room.RightCharaProfileId, room.BgGeneralImageId);
				// A room saved as suspended is opened and then returned to the ADV view, matching
				// where the player left it.
				if (room.IsSuspend && snsViewController != null)
				{
					yield return snsViewController.ReturnAdv();
				}
			}

			// 選択肢の前で止めていたら、その前のセリフを出しておく
			Command current = script.CurrentCommand;
			Command last = script.GetById(cdm.MessageData.lastCommandId);
			// Resuming lands on the choice command itself, so the text command saved in
			// MessageData is replayed, with its saved speaker position, to show the line before
			// the choices.
			if (current != null && ScriptData.IsSelectStartCommand(current.commandName) && last != null && last.commandName == CommandList.kCommandName_Text)
			{
				var text = new Commands.Text();
				text.Init(this);
				yield return text.Restore(last, cdm.MessageData.lastCharaPos);
			}
		}

		/// <summary>
		/// 今の状態を保存待ちにする (次の Save でファイルへ)
		/// </summary>
		public void SetCache()
		{
			// The current command id is stored so the resume point matches where play is now. All
			// three managers are then cached and written.
			if (script != null && script.CurrentCommand != null)
			{
				chapterDataManager.CurrentScriptId = script.CurrentCommand.id;
			}
			chapterDataManager.SetCache();
			chapterDataManager.Save();
			bookDataManager.SetCache();
			bookDataManager.Save();
			globalDataManager.Save();
		}
		#endregion

		#region Tap
		public void EnableTapRequest()
		{
			// At most one tap prompt exists, and nothing is created without a scene or prefab.
			if (goTapRequest == null && scene != null && scene.tapRequestPrefab != null)
			{
				goTapRequest = Instantiate(scene.tapRequestPrefab, scene.transUiRoot);
			}
		}

		public void DisableTapRequest()
		{
			if (goTapRequest != null)
			{
				Destroy(goTapRequest);
				goTapRequest = null;
			}
		}
		#endregion

		#region Message
		public Message.Message CreateMessage()
		{
			// Any existing message view is destroyed first, so only one exists and the field
			// always points at it.
			DeleteMessage();
			message = Instantiate<Message.Message>(scene.viewMessagePrefab, scene.transUiRoot);
			message.Init(this);
			return message;
		}

		public void DeleteMessage()
		{
			if (message != null)
			{
				Destroy(message.gameObject);
				message = null;
			}
		}

		public string ReplaceName(string text)
		{
			return bookDataManager.NameData.ReplaceAll(text);
		}

		public string ReplaceNameAll(string text, List<KeyValuePair<int, int>> ignoreEncodings)
		{
			return bookDataManager.NameData.ReplaceAll(text, ignoreEncodings);
		}

		public IEnumerator OpenNameSetting(string id, string defaultName)
		{
			NameSetting view = Instantiate<NameSetting>(scene.viewNameSettingPrefab, scene.transUiRoot);
			string current = bookDataManager.NameData.GetName(id);
			// The dialog starts with the saved name or, if none, defaultName. The result is
			// written back under the same id.
			view.Init(string.IsNullOrEmpty(current) ? defaultName : current, skinParameter);
			yield return new WaitWhile(() => !view.IsFinished);
			bookDataManager.NameData.GetOrCreate(id).Name = view.Name;
			Destroy(view.gameObject);
		}

		public void OpenSignboard(string code)
		{
			// Without metadata or a matching signboard, the raw code is shown as the text.
			string text = code;
			if (InGamePollingManager.BookMetaChache != null)
			{
				var chapter = InGamePollingManager.BookMetaChache.GetChapter(chapterId);
				var sb = chapter != null ? chapter.GetSignboard(code) : null;
				if (sb != null)
				{
					text = sb.message;
				}
			}
			var view = Instantiate<SignboardViewController>(scene.viewSignboardPrefab, scene.transUiRoot);
			view.Init(text);
		}
		#endregion

		#region Character
		public Coroutine CreateChara(string charaId, Character.DisplayPos pos, int oldFaceId)
		{
			// Returns null when the id is empty, a frame already exists or there is no prefab.
			// Callers only wait when a coroutine comes back.
			if (string.IsNullOrEmpty(charaId) || charaFrames.ContainsKey(charaId) || scene.viewCharaFramePrefab == null)
			{
				return null;
			}

			var data = chapterDataManager.CharacterData.Get(charaId);
			int id, baseId;
			var ids = new Dictionary<Character.CharaPartType, int>();
			var custom = bookDataManager.CustomCharaData.Get(charaId);
			// Part ids come from the book's custom character first. Otherwise the id is split into
			// chara and base ids. Failing that, it is parsed as an int with base 1, and a failed
			// parse leaves id 0. HairBack and HairFront share HairId.
			if (custom != null)
			{
				id = custom.CharaId;
				baseId = custom.BaseId;
				ids[Character.CharaPartType.HairBack] = custom.HairId;
				ids[Character.CharaPartType.Outfit] = custom.OutfitId;
				ids[Character.CharaPartType.HairFront] = custom.HairId;
			}
			else if (!Character.Utility.BaseImageIdToCharaIdAndBaseId(charaId, out id, out baseId))
			{
				int.TryParse(charaId, out id);
				baseId = 1;
			}
			ids[Character.CharaPartType.Base] = baseId;
			ids[Character.CharaPartType.Face] = data.FaceId;
			// The blush part is added only when the character's saved data has blush on, with part
			// id 0.
			if (data.IsBlush)
			{
				ids[Character.CharaPartType.Blush] = 0;
			}

			CharaFrame frame = Instantiate<CharaFrame>(scene.viewCharaFramePrefab, transCharaRoot);
			frame.name = "chara_" + charaId;
			frame.Init(data);
			// Registered before loading finishes, so a second CreateChara for the same id returns
			// null even while the first is still loading.
			charaFrames[charaId] = frame;
			return StartCoroutine(frame.Load(id, baseId, ids, pos, data.Color));
		}

		public IEnumerator RemoveChara(string customCharaId)
		{
			CharaFrame frame;
			if (!charaFrames.TryGetValue(customCharaId, out frame))
			{
				yield break;
			}
			// A frame that is showing plays its out animation, and the wait on IsScaling finishes
			// it before the frame is destroyed.
			if (frame.IsIn)
			{
				frame.Out();
				yield return new WaitWhile(() => frame.IsScaling);
			}
			charaFrames.Remove(customCharaId);
			Destroy(frame.gameObject);
		}

		public void CharaOffAll()
		{
			// Saved state and visible frames are both cleared. The frames stay in charaFrames for
			// reuse.
			foreach (var d in chapterDataManager.CharacterData.GetAll())
			{
				d.IsIn = false;
				d.IsFocus = false;
			}
			foreach (var frame in charaFrames.Values)
			{
				if (frame.IsIn)
				{
					frame.Out(true);
				}
			}
		}

		public Data.Chapter.Character.Data GetFocusChara()
		{
			return chapterDataManager.CharacterData.GetAll().Find(a => a.IsIn && a.IsFocus);
		}

		// 背景上のキャラ位置のうち、今の背景位置に一番近いもの
		public Data.Chapter.Bg.CharaPos GetNearFromBg()
		{
			var bgData = chapterDataManager.BgData;
			Data.Chapter.Bg.CharaPos near = null;
			// Only Left and Right are compared, and a tie keeps Left because the test is strict.
			// For example, with deltaX 100, Left at 0 and Right at 300, the distances are 100 and
			// 200, so Left is chosen. If neither is valid, Center is returned.
			foreach (var kind in new[] { Character.DisplayPos.Left, Character.DisplayPos.Right })
			{
				var p = bgData.GetCharaPos(kind);
				if (!p.IsValid)
				{
					continue;
				}
				if (near == null || Mathf.Abs(p.Pos - bgData.deltaX) < Mathf.Abs(near.Pos - bgData.deltaX))
				{
					near = p;
				}
			}
			return near ?? bgData.GetCharaPos(Character.DisplayPos.Center);
		}

		// キャラの並びを話し手が見える位置へずらす
		public UITweener ScrollCharaPos(Character.DisplayPos pos, int speed)
		{
			float x = 0f;
			switch (pos)
			{
			// CenterLeft shifts the row +150, CenterRight shifts it −150, and every other position
			// recentres it at 0.
			case Character.DisplayPos.CenterLeft: x = 150f; break;
			case Character.DisplayPos.CenterRight: x = -150f; break;
			}
			// The target is saved even when no tween runs, so a resume gets the same offset.
			chapterDataManager.CharacterData.rootPosX = x;
			if (transCharaRoot == null || Mathf.Approximately(transCharaRoot.localPosition.x, x))
			{
				return null;
			}
			// Duration is 0.1 s per speed step, so speed 3 gives 0.3 s. A speed of 0 or below
			// moves instantly.
			float time = speed > 0 ? 0.1f * speed : 0f;
			return TweenPosition.Begin(transCharaRoot.gameObject, time, new Vector3(x, transCharaRoot.localPosition.y, 0f));
		}

		public void SetCharaEffect(CharaFrame frame, Character.FeelingType type)
		{
			if (frame != null && scene.feelingEffectPrefab != null)
			{
				frame.SetFeeling(scene.feelingEffectPrefab, type);
			}
		}

		/// <summary>
		/// This overload only stores the feeling in chapter data. The frame overload above shows
		/// the effect.
		/// </summary>
		public void SetCharaEffect(string charaId, Character.FeelingType type)
		{
			chapterDataManager.CharacterData.Get(charaId).FeelingType = type;
		}
		#endregion

		#region Sound
		public IEnumerator PlayBGM(int id, global::Sound.BgmFadeType fadeType, float fadeTime, bool bLoop)
		{
			// The clip is loaded through the asset loader first, and playback starts only after
			// the operation completes.
			AssetBundles.Operation ope = Loader.LoadSound(id);
			yield return ope;
			global::Sound.Manager.PlayBGM(id, ope.GetAsset<AudioClip>(), fadeType, fadeTime, bLoop);
		}

		public IEnumerator PlaySE(int id, bool bLoop)
		{
			AssetBundles.Operation ope = Loader.LoadSound(id);
			yield return ope;
			global::Sound.Manager.PlaySE(id, ope.GetAsset<AudioClip>(), bLoop);
		}
		#endregion

		#region Parameter
		public void StartBalloon(string name, int value)
		{
			if (scene.viewParameterBalloonPrefab == null)
			{
				return;
			}
			var balloon = Instantiate<Parameter.Balloon>(scene.viewParameterBalloonPrefab, scene.transUiRoot);
			string code = bookDataManager.GetCodeByName(name);
			// 0 shows no number, 5 shows "+5" and −3 shows "-3".
			string number = value == 0 ? string.Empty : (value > 0 ? "+" + value : value.ToString());
			balloon.OnFinish = () => Destroy(balloon.gameObject);
			balloon.Init(chapterDataManager.ParameterData, name, number, skinParameter, code);
		}

		public void ParameterIn()
		{
			// The panel is built once and reused, and later calls only run In. Its display type
			// comes from the metadata for the first code and defaults to Number.
			if (parameterView == null)
			{
				if (scene.viewParameterPrefab == null)
				{
					return;
				}
				parameterView = Instantiate<Parameter.ViewController>(scene.viewParameterPrefab, scene.transUiRoot);
				Network.ParameterType type = Network.ParameterType.Number;
				string[] codes = chapterDataManager.ParameterData.GetCodes();
				if (InGamePollingManager.BookMetaChache != null)
				{
					var p = InGamePollingManager.BookMetaChache.GetBookParameterFromParameterCode(codes[0]);
					if (p != null)
					{
						type = (Network.ParameterType)p.type;
					}
				}
				parameterView.Init(bookDataManager, type, codes);
			}
			parameterView.In();
		}

		public void ParameterChange(string code, int oldValue, int newValue)
		{
			if (parameterView != null)
			{
				parameterView.ChangeValue(code, oldValue, newValue);
			}
		}

		public int GetParameter(string prefixedName)
		{
			// A name starting with "G" loses its first two characters and is read from global
			// data. Any other name loses one character and is read from book data.
			if (prefixedName.StartsWith("G"))
			{
				return globalDataManager.GetParameter(prefixedName.Substring(2));
			}
			return bookDataManager.GetParameter(prefixedName.Substring(1));
		}
		#endregion

		#region Trophy
		public void ApiGetTrophy(string code)
		{
			var api = new Network.Api.BookGetTrophy();
			api.post_data.code = code;
			// Send is not awaited, so the result is neither checked nor waited for.
			api.Send();
		}

		public void StartTrophy(string code)
		{
			if (scene.viewParameterBalloonPrefab == null || InGamePollingManager.BookMetaChache == null)
			{
				return;
			}
			var trophy = InGamePollingManager.BookMetaChache.GetTrophyFromTrophyCode(code);
			if (trophy == null)
			{
				return;
			}
			// Trophies reuse the parameter balloon prefab and destroy it the same way when it
			// finishes.
			var balloon = Instantiate<Parameter.Balloon>(scene.viewParameterBalloonPrefab, scene.transUiRoot);
			balloon.OnFinish = () => Destroy(balloon.gameObject);
			balloon.InitForTrophy(trophy.on_image, trophy.title);
		}
		#endregion

		#region Select
		public void ResetCurrentSelect(SelectInfo.SelectType type, int choiceNumber, int limitSeconds, string text, string customCharaId, bool bAll = false, bool bTutorialSkip = false)
		{
			currentSelect.Clear();
			currentSelect.Type = type;
			currentSelect.ChoiceNumber = choiceNumber;
			currentSelect.LimitSeconds = limitSeconds;
			currentSelect.Text = text;
			currentSelect.CustomCharaId = customCharaId;
			currentSelect.IsTutorialSkip = bTutorialSkip;
			// The need-all flag is stored per choice number in chapter data rather than in
			// currentSelect.
			chapterDataManager.SelectData.GetOrCreate(choiceNumber).IsNeedAllSelect = bAll;
		}

		public void AddSelectCondition(string name, int value)
		{
			currentSelect.AddCondition(name, value);
		}

		public void AddCurrentSelect(Commands.ISelect cmd)
		{
			currentSelect.AddSelectData(cmd, this);
		}

		public bool IsSelectPaid(int choiceNumber, int choiceWordNumber)
		{
			// Returns false when home data, the book or the chapter cannot be found.
			if (InGamePollingManager.HomeDataChache == null)
			{
				return false;
			}
			InfoGetHomeData.Book book = InGamePollingManager.HomeDataChache.GetBook(bookId);
			InfoGetHomeData.Chapter chapter = book != null ? book.GetChapter(chapterId) : null;
			return chapter != null && chapter.IsSelectPaid(choiceNumber, choiceWordNumber);
		}

		// 選択肢の画面を出して、選ばれるまで待つ
		public IEnumerator StartSelect()
		{
			bSelecting = true;
			// Shown choice ids are recorded before anything is displayed, so a quit during the
			// choice still saves them.
			chapterDataManager.SelectData.GetOrCreate(currentSelect.ChoiceNumber).SetSelectId(currentSelect);
			if (message != null)
			{
				message.MoveForSelect();
			}
			if (snsViewController != null && snsViewController.IsVisible)
			{
				// The SNS return is started without waiting, so it runs alongside the tutorial and
				// choice view.
				StartCoroutine(snsViewController.ReturnSns(true));
			}
			if (!currentSelect.IsTutorialSkip)
			{
				yield return OpenTutorial(Network.TutorialType.Select);
			}

			GameObject goView = null;
			switch (currentSelect.Type)
			{
			case SelectInfo.SelectType.Text:
			case SelectInfo.SelectType.Time:
				{
					var view = Instantiate<Select.Text.SelectView>(scene.viewTextChoiceButtonPrefab, scene.transUiRoot);
					goView = view.gameObject;
					// Text and Time share the text view and differ only in controller. Emotion
					// uses the feeling view. Every other type uses the image view, with the
					// Character controller given the custom character's data.
					var ctrl = currentSelect.Type == SelectInfo.SelectType.Time ? new Select.Time.SelectController() : new Select.Text.SelectController();
					ctrl.Init(this, currentSelect, view);
					yield return ctrl.Start();
				}
				break;
			case SelectInfo.SelectType.Emotion:
				{
					var view = Instantiate<Select.Feeling.SelectView>(scene.viewFeelingChoiceButtonPrefab, scene.transUiRoot);
					goView = view.gameObject;
					var ctrl = new Select.Feeling.SelectController();
					ctrl.Init(this, currentSelect, view);
					yield return ctrl.Start();
				}
				break;
			default:
				{
					var view = Instantiate<Select.Image.SelectView>(scene.viewImageChoiceButtonPrefab, scene.transUiRoot);
					goView = view.gameObject;
					var ctrl = currentSelect.Type == SelectInfo.SelectType.Image ? new Select.Image.SelectController()
						: new Select.Character.SelectController() { CustomCharaData = bookDataManager.CustomCharaData.GetOrCreate(currentSelect.CustomCharaId) };
					ctrl.Init(this, currentSelect, view);
					yield return ctrl.Start();
				}
				break;
			}

			if (goView != null)
			{
				Destroy(goView);
			}
			// After a choice the message view is removed as well, and the next text command
			// creates a new one.
			DeleteMessage();
			bSelecting = false;
		}

		// まだ済んでいないチュートリアルを1ページずつ出して、済んだことをサーバーへ
		IEnumerator OpenTutorial(Network.TutorialType type)
		{
			var login = Network.Api.UserLogin.LastResponse;
			Network.Api.UserLogin.TutorialList tutorial = login != null ? login.tutorial.Get(type) : null;
			// Only a tutorial whose status is 0 is shown. Pages open one modal at a time, each
			// awaited.
			if (tutorial == null || tutorial.status != 0 || scene.modalTutorialPrefab == null)
			{
				yield break;
			}
			foreach (var page in tutorial.text)
			{
				var modal = Instantiate<Modal.Tutorial>(scene.modalTutorialPrefab, scene.transUiRoot);
				modal.Init(this, page.title, page.message);
				yield return modal.Open();
			}
			var api = new Network.Api.UserEndTutorial();
			api.post_data.tutorial_type = (int)type;
			yield return api.Send();
			if (api.Error == Network.Api.Error.None)
			{
				// Marked done locally only after the server accepts, so a failed call shows the
				// tutorial again next time.
				tutorial.status = 1;
			}
		}

		// 選んだ選択肢を記録して、そのラベルへ
		public IEnumerator DecideSelect()
		{
			int index = currentSelect.SelectedIndex;
			// An out-of-range SelectedIndex, including −1, leaves without recording or jumping.
			if (index < 0 || index >= currentSelect.Datas.Count)
			{
				yield break;
			}
			SelectData data = currentSelect.Datas[index];
			Commands.ISelect cmd = data.cmd;

			// 有料選択肢と選んだ選択肢はサーバーへ
			if (chapterId > 0 && cmd.ChoiceWordNumber > 0)
			{
				var api = new Network.Api.BookChoiceChoices();
				api.post_data.chapter_id = chapterId;
				api.post_data.choice_number = cmd.ChoiceNumber;
				api.post_data.choice_word_number = cmd.ChoiceWordNumber;
				api.post_data.book_parameter = bookDataManager.GetPostParameterForChoice();
				yield return api.Send();
				// 断られたら選択肢を出し直す
				if (api.Error != Network.Api.Error.None)
				{
					// On rejection the script jumps back to the choice and Progress is lowered by
					// one before Run's increment. Nothing is recorded.
					script.JumpByChoiceNumber(cmd.ChoiceNumber);
					script.Progress--;
					yield break;
				}
				MarkSelectPaid(cmd.ChoiceNumber, cmd.ChoiceWordNumber, data);
			}

			chapterDataManager.SelectData.GetOrCreate(cmd.ChoiceNumber).Add(cmd.CommandId);
			// The command id is added to SelectData on every pick, but to ChoicedWordIds only
			// once.
			if (!chapterDataManager.ChoicedWordIds.Contains(cmd.CommandId))
			{
				chapterDataManager.ChoicedWordIds.Add(cmd.CommandId);
			}

			// With no label, play continues with the command after the current one.
			if (!string.IsNullOrEmpty(cmd.Label))
			{
				script.JumpByLabel(cmd.Label);
			}
		}

		void MarkSelectPaid(int choiceNumber, int choiceWordNumber, SelectData data)
		{
			// Only purchased choices are marked. The cached home data gets paid_flag 1 so
			// IsSelectPaid reports it without a refetch.
			if (!data.IsPurchase || InGamePollingManager.HomeDataChache == null)
			{
				return;
			}
			var book = InGamePollingManager.HomeDataChache.GetBook(bookId);
			var chapter = book != null ? book.GetChapter(chapterId) : null;
			var choice = chapter != null ? chapter.GetChoice(choiceNumber) : null;
			var word = choice != null ? choice.GetChoiceWord(choiceWordNumber) : null;
			if (word != null)
			{
				word.paid_flag = 1;
			}
		}
		#endregion

		#region Sns
		public IEnumerator StartSns(string headerText, string rightProfileId, string bgGeneralImageId)
		{
			if (snsViewController != null)
			{
				Destroy(snsViewController.gameObject);
			}
			snsViewController = Instantiate<Sns.ViewController>(scene.viewSnsPrefab, scene.transUiRoot);
			// The selecting state is passed as a lambda, so the view reads the live value. The
			// saved log for this header is replayed into the new view.
			snsViewController.Init(this, headerText, rightProfileId, bgGeneralImageId, () => bSelecting);
			snsViewController.SetLog(chapterDataManager.SnsData.GetOrCreate(headerText), script);
			// Also stops waiting if the controller is destroyed before it starts.
			yield return new WaitWhile(() => snsViewController != null && !snsViewController.IsStarted);
		}

		public IEnumerator EndSns()
		{
			if (snsViewController == null)
			{
				yield break;
			}
			yield return snsViewController.Out();
			Destroy(snsViewController.gameObject);
			snsViewController = null;
		}
		#endregion

		#region Modal / Shop
		public void OpenBuyDiamondModal(int num, Action<bool> onFinish, Action<Modal.BuyDiamond> onOpen)
		{
			// Run pauses until the modal's OnFinish lowers the count again.
			pauseCount++;
			var modal = Instantiate<Modal.BuyDiamond>(scene.modalBuyDiamondPrefab, scene.transUiRoot);
			modal.OnFinish = (bDecide) =>
			{
				pauseCount--;
				if (onFinish != null)
				{
					onFinish(bDecide);
				}
			};
			// 不足分をまかなうダイヤの商品を Shop.ShopItemShortage と同じ選び方で出す
			Shop.PurchaseManager.GetShopList((result, purchases, products) =>
			{
				Shop.ShopItemInfo pack = null;
				foreach (var item in Shop.PurchaseManager.GetShopItemInfoList(Network.ShopType.Diamond))
				{
					if (item.ProductInfo == null) { continue; }
					pack = item;
					// Picks the first diamond item with product info whose count covers the
					// shortage, else the last such item. With num 50 and 20 held, the shortage is
					// 30, so among items of 10, 40 and 100 the one with 40 is chosen.
					if (num - DiaParam.TotalDia <= item.ShopItem.GetTotalItemCount(Network.ShopType.Diamond)) { break; }
				}
				// With no purchasable diamond item, the modal is set up with no product and no
				// image.
				if (pack == null) { modal.Init(this, string.Empty, string.Empty, null, num); return; }
				GeneralImage.Manager.Load(pack.ShopItem.image, (Texture2D tex) => modal.Init(this, pack.ShopItem.product_id, pack.ProductInfo.PriceText, tex, num));
			});
			if (onOpen != null)
			{
				onOpen(modal);
			}
		}

		public void OpenShop(Shop.ShopMain.eTabType tab, Action onClose)
		{
			if (scene.viewShopPrefab == null)
			{
				return;
			}
			// The pause lasts until the shop's exit finishes, and the same callback destroys the
			// shop.
			pauseCount++;
			var shop = Instantiate<Shop.ShopMain>(scene.viewShopPrefab, scene.transUiRoot);
			shop.SetStoryMode();
			shop.OnExitFinished = () =>
			{
				pauseCount--;
				Destroy(shop.gameObject);
				if (onClose != null)
				{
					onClose();
				}
			};
			shop.OpenShop(tab);
		}

		void OnSetting()
		{
			if (scene.modalOptionsPrefab == null)
			{
				return;
			}
			pauseCount++;
			var modal = Instantiate<Modal.Options>(scene.modalOptionsPrefab, scene.transUiRoot);
			modal.OnShare = () =>
			{
				// Share runs the ShareBg command directly on its own coroutine, outside the Run
				// loop.
				var share = new Commands.ShareBg();
				share.Init(this);
				StartCoroutine(share.Exec());
			};
			modal.OnFinished = () =>
			{
				pauseCount--;
			};
		}

		// 途中でやめる: 今の位置を保存して Home へ
		void OnQuit()
		{
			// Quitting mid-choice rewinds to the choice first, so the resume point shows the
			// choices again.
			if (bSelecting) { script.JumpByChoiceNumber(currentSelect.ChoiceNumber); }
			SetCache();
			Finish(SceneId.SceneHome);
		}
		#endregion

		#region End
		IEnumerator EndChapter()
		{
			// Set first so the Run loop and later code know the chapter is ending.
			bEnd = true;

			// Diamonds are snapshotted before the end-chapter call, so any increase afterwards is
			// counted as the reward.
			long dia = DiaParam.TotalDia;
			if (chapterId > 0)
			{
				var api = new Network.Api.BookEndChapter();
				api.post_data.chapter_id = chapterId;
				api.post_data.book_parameter = bookDataManager.GetPostParameter();
				api.post_data.book_value = bookDataManager.GetPostBookValue();
				yield return api.Send();
				// 送れなかった分は次の起動で送る
				if (api.Error != Network.Api.Error.None) { BreakChapterManager.Save(api); }
			}

			// 章の途中データは消して、作品のデータは残す
			bookDataManager.SetCache();
			bookDataManager.Save();
			globalDataManager.Save();
			// The chapter's save file is deleted, so replaying this chapter starts fresh, while
			// book and global data are kept.
			chapterDataManager.DeleteFile(chapterCode);

			// 章の終わりでダイヤをもらった
			if (DiaParam.TotalDia > dia && scene.modalGiveDiamondPrefab != null)
			{
				var meta = InGamePollingManager.BookMetaChache;
				InfoGetMetaData.Book book = meta != null ? meta.GetBook(bookId) : null;
				InfoGetMetaData.Chapter chapter = meta != null ? meta.GetChapter(chapterId) : null;
				var give = Instantiate<Modal.GiveDiamond>(scene.modalGiveDiamondPrefab, scene.transUiRoot);
				give.Init(book != null ? book.name : string.Empty, chapter != null ? chapter.order : 0, (int)(DiaParam.TotalDia - dia));
				// Waits until the reward modal destroys itself.
				yield return new WaitWhile(() => give != null);
			}

			if (scene.modalEndChapterPrefab == null)
			{
				Finish(SceneId.SceneHome);
				yield break;
			}

			var modal = Instantiate<Modal.EndChapter>(scene.modalEndChapterPrefab, scene.transUiRoot);
			modal.Init(this, bookId, chapterId);
			bool bRestart = false;
			bool bDecided = false;
			modal.OnClickRestart = () => { bRestart = true; bDecided = true; };
			modal.OnClickContinue = () => { bDecided = true; };
			yield return new WaitWhile(() => !bDecided);
			yield return modal.Out();

			// Restart reopens this chapter with the restart call. Otherwise the next chapter by
			// order is started, or the next book is suggested when there is none.
			if (bRestart)
			{
				yield return StartChapter(chapterId, true);
				yield break;
			}

			InfoGetMetaData.Chapter next = GetNextChapter();
			if (next == null)
			{
				yield return NextRecommend();
				yield break;
			}
			yield return StartChapter(next.id, false);
		}

		// 作品の最後まで読んだら、続きの巻の今の章を勧める
		IEnumerator NextRecommend()
		{
			var meta = InGamePollingManager.BookMetaChache;
			// The chain yields a chapter only when this is the book's last chapter, a next book
			// exists in metadata and home data, and that book is not complete. Any gap sends the
			// player Home.
			InfoGetMetaData.Book book = meta != null && meta.IsLastChapter(bookId, chapterId) ? meta.GetBook(bookId) : null;
			InfoGetMetaData.Book nextBook = book != null ? meta.GetBook(book.next_book_id) : null;
			InfoGetHomeData.Book home = nextBook != null && InGamePollingManager.HomeDataChache != null ? InGamePollingManager.HomeDataChache.GetBook(nextBook.id) : null;
			InfoGetHomeData.Chapter chapter = home != null && !home.IsComplete() ? home.GetCurrentChapter() : null;
			if (chapter == null || scene.modalNextRecommendPrefab == null)
			{
				Finish(SceneId.SceneHome);
				yield break;
			}
			var modal = Instantiate<Modal.NextRecommend>(scene.modalNextRecommendPrefab, scene.transUiRoot);
			bool bNext = false;
			modal.OnClickNext = () => { bNext = true; };
			modal.Init(nextBook.name, chapter.order);
			yield return new WaitWhile(() => modal != null);
			if (!bNext)
			{
				Finish(SceneId.SceneHome);
				yield break;
			}
			// bookId switches to the next book before StartChapter, which copies it into the scene
			// options.
			bookId = nextBook.id;
			yield return StartChapter(chapter.id, false);
		}

		InfoGetMetaData.Chapter GetNextChapter()
		{
			var meta = InGamePollingManager.BookMetaChache;
			if (meta == null || meta.IsLastChapter(bookId, chapterId))
			{
				return null;
			}
			InfoGetHomeData.Book book = InGamePollingManager.HomeDataChache != null ? InGamePollingManager.HomeDataChache.GetBook(bookId) : null;
			InfoGetHomeData.Chapter current = book != null && book.chapter != null ? book.GetChapter(chapterId) : null;
			if (current == null)
			{
				return null;
			}
			InfoGetHomeData.Chapter next = null;
			// Chooses the smallest order greater than the current one. With orders 1, 2 and 4 and
			// current 2, chapter 4 is chosen.
			foreach (var c in book.chapter)
			{
				if (c.order > current.order && (next == null || c.order < next.order))
				{
					next = c;
				}
			}
			return next != null ? meta.GetChapter(next.id) : null;
		}

		// 章を開けて (要れば) 始め、もう一度 SceneAdv を読む. 開けられなければ Home へ
		IEnumerator StartChapter(int id, bool bRestart)
		{
			InfoGetMetaData.Chapter meta = InGamePollingManager.BookMetaChache != null ? InGamePollingManager.BookMetaChache.GetChapter(id) : null;
			if (meta == null)
			{
				Finish(SceneId.SceneHome);
				yield break;
			}

			// The restart call's error is not checked, and the flow continues to open and start.
			if (bRestart)
			{
				var restart = new Network.Api.BookRestartChapter();
				restart.post_data.chapter_id = id;
				yield return restart.Send();
			}
			// Key and diamond chapters must be opened on the server first, and a failure goes
			// Home.
			if (meta.IsKey() || meta.IsDia())
			{
				var open = new Network.Api.BookOpenChapter();
				open.post_data.chapter_id = id;
				yield return open.Send();
				if (open.Error != Network.Api.Error.None)
				{
					Finish(SceneId.SceneHome);
					yield break;
				}
			}
			var start = new Network.Api.BookStartChapter();
			start.post_data.chapter_id = id;
			yield return start.Send();
			if (start.Error != Network.Api.Error.None)
			{
				Finish(SceneId.SceneHome);
				yield break;
			}

			// The target chapter's save is cleared and the static options are filled, so the
			// reloaded SceneAdv's Init starts that chapter from the top. nextScene is carried over
			// unchanged.
			SceneAdv.ClearChapterData(meta.code);
			SceneAdv.Option.bookId = bookId;
			SceneAdv.Option.chapterId = id;
			SceneAdv.Option.chapterCode = meta.code;
			SceneAdv.Option.ChapterVersion = meta.chapter_version;
			SceneAdv.Option.NextScene = nextScene;
			Finish(SceneId.SceneAdv);
		}

		void Finish(SceneId id)
		{
			bEnd = true;
			// Stops every coroutine started on this Main, including the caller, so callers yield
			// break right after. Message, tap prompt and sound are then cleared before the scene
			// loads.
			StopAllCoroutines();
			DeleteMessage();
			DisableTapRequest();
			global::Sound.Manager.StopBGM(0.5f);
			global::Sound.Manager.StopAllSE();
			SceneManager.LoadAsync(id);
		}
		#endregion
	}
}
