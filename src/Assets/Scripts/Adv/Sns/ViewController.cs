/*
 * Builds a chat-style message view in which each AddText or AddImage call creates an Item from the
 * prefab, waits according to which side it sits on, loads its icon and content, stacks it under
 * the previous item, scrolls, may show a typing indicator, opens it and then waits for a tap. Taps
 * on the background set bClick, which WaitClick and SetInputting consume. bVisibleNextInputting
 * carries a timed-out wait into the next item, lastProfileId/lastPos let a repeated speaker skip
 * the open animation, and bRestore silences waits and sound while RestoreLog replays saved
 * commands. Init and SetLog must run before Start, which restores the log, plays tween group 1 and
 * then sets IsStarted. Out, ReturnAdv and ReturnSns play tween groups 2, 10 and 20 and set
 * IsVisible, which WaitClick checks.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Adv
{
	namespace Sns
	{
		public class ViewController : UIBase
		{
			/// <summary>
			/// Items whose profileId equals this id go on the right; every other profile goes on
			/// the left.
			/// </summary>
			public string RightProfileId { get; private set; }

			public GameObject itemPrefab;

			[SerializeField, ObjectSet("scrollView")] private UIScrollView scrollView;
			[SerializeField, ObjectSet("scrollView")] private UIPanel panelScrollView;
			[SerializeField, ObjectSet("anime_scrollView/bg")] private UIEventListener eventListener;
			[SerializeField, ObjectSet("image_view")] private ImageViewController imgView;
			[SerializeField, ObjectSet("scrollView")] private Transform transItemRoot;
			[SerializeField, ObjectSet("set")] private GameObject goSet;
			[SerializeField, ObjectSet("anime_button")] private GameObject goAnimeButton;
			[SerializeField, ObjectSet("anime_scrollView")] private GameObject goAnimeScrollView;
			[SerializeField, ObjectSet("Label_Name")] private UILabel labelHeader;
			[SerializeField, ObjectSet("anime_scrollView/bg")] private UITexture textureBg;

			public bool IsStarted { get; private set; }

			public bool IsVisible { get; private set; }

			/// <summary>
			/// Holds every Item placed by SetPosition, from top to bottom; RestoreLog reverses it
			/// and lays it out again.
			/// </summary>
			List<Item> items = new List<Item>();
			/// <summary>
			/// Set by the background click listener; WaitClick and SetInputting clear it before
			/// they start waiting.
			/// </summary>
			bool bClick = false;

			int screenW;

			/// <summary>
			/// True only when the last WaitClick ran out of time without a tap; the next item then
			/// waits first and may show the typing indicator.
			/// </summary>
			bool bVisibleNextInputting;

			/// <summary>
			/// Filled in Start; PlayTween picks from these by tweenGroup: 1 enter, 2 exit, 10 hide,
			/// 20 show again.
			/// </summary>
			TweenPosition[] tweenSets, tweenAnimeButtons, tweenAnimeScrollViews;

			public string HeaderText { get; private set; }

			/// <summary>
			/// While this returns true, WaitClick neither counts time nor ends on a tap. Every
			/// WaitClick that is not restoring calls it, so Init must supply it.
			/// </summary>
			System.Func<bool> funcIsSelectNow;
			Adv.Data.Chapter.Sns.Data logData;
			ScriptData script;

			Main main;

			/// <summary>
			/// Stores the collaborators, sets the header label, marks the view visible and loads
			/// the background image into textureBg. RestoreLog reads main.chapterDataManager, so
			/// restoring a log needs a main.
			/// </summary>
			public void Init(Main _main, string headerText, string rightProfileId, string bgGeneralImageId, System.Func<bool> isSelectFunc)
			{
				main = _main;
				HeaderText = headerText;
				RightProfileId = rightProfileId;
				funcIsSelectNow = isSelectFunc;


				SetText(labelHeader, headerText);
				IsVisible = true;

				GeneralImage.Manager.Load(bgGeneralImageId, textureBg, GeneralImage.Manager.LoadType.LoadOnly, string.Empty);
			}

			/// <summary>
			/// Start checks these, so they must be set before Start runs if the log is to be
			/// restored.
			/// </summary>
			public void SetLog(Adv.Data.Chapter.Sns.Data chapterData, ScriptData _script)
			{
				logData = chapterData;
				script = _script;
			}

			IEnumerator Start()
			{
				// Uses the actual screen size from UI.Root when present, so the tap area and clip
				// region span the full width.
				screenW = Screen.width;
				if (UI.Root.Current != null)
				{
					screenW = Mathf.RoundToInt(UI.Root.Current.GetActualScreenSize().x);
				}
				if (eventListener != null)
				{
					eventListener.onClick = (go) => { bClick = true; };
					var col = eventListener.GetComponent<BoxCollider2D>();
					var size = col.size;
					size.x = screenW;
					col.size = size;
				}
				if (panelScrollView != null)
				{
					var region = panelScrollView.baseClipRegion;
					// In NGUI the z of baseClipRegion is the clip width.
					region.z = screenW;
					panelScrollView.baseClipRegion = region;
				}

				tweenSets = GetComponents<TweenPosition>(goSet, true);
				tweenAnimeButtons = GetComponents<TweenPosition>(goAnimeButton, true);
				tweenAnimeScrollViews = GetComponents<TweenPosition>(goAnimeScrollView, true);

				// 初期状態
				if (tweenSets != null)
				{
					// The set tweens stay disabled until PlayTween starts group 1, so none of them
					// plays on its own.
					foreach (var tw in tweenSets)
					{
						tw.enabled = false;
					}
				}

				if (logData != null && script != null)
				{
					// Restoring before the entry tween means the restored items are already in
					// place when the view slides in.
					yield return RestoreLog();
				}

				var anime = PlayTween(tweenSets, 1);
				if (anime != null)
				{
					yield return new WaitWhile(() => anime.enabled);
				}

				IsStarted = true;
			}

			// 終了処理
			public IEnumerator Out()
			{
				// IsVisible is cleared before the exit tween so that any running WaitClick pauses.
				IsVisible = false;

				var anime = PlayTween(tweenSets, 2);
				if (anime != null)
				{
					yield return new WaitWhile(() => anime.enabled);
				}
			}

			// ADVへ戻る
			public IEnumerator ReturnAdv()
			{
				IsVisible = false;

				var twButton = PlayTween(tweenAnimeButtons, 10);
				var twScrollView = PlayTween(tweenAnimeScrollViews, 10);

				// Either tween may be null when no tween has group 10. The wait ends once every
				// tween that started is no longer enabled.
				yield return new WaitWhile(() =>
					{
						if (twButton != null && twButton.enabled)
						{
							return true;
						}
						if (twScrollView != null && twScrollView.enabled)
						{
							return true;
						}
						return false;
					});
			}

			// SNSへ戻る
			public IEnumerator ReturnSns(bool bSelecting)
			{
				IsVisible = true;

				// While a selection is open the button tween is skipped, so the buttons keep their
				// hidden position.
				var twButton = (!bSelecting)? PlayTween(tweenAnimeButtons, 20) : null;
				var twScrollView = PlayTween(tweenAnimeScrollViews, 20);

				yield return new WaitWhile(() =>
					{
						if (twButton != null && twButton.enabled)
						{
							return true;
						}
						if (twScrollView != null && twScrollView.enabled)
						{
							return true;
						}
						return false;
					});
			}

			public IEnumerator AddText(string profileId, string name, string text, bool bReaded = true)
			{
				var pos = (profileId == RightProfileId)? Adv.Character.DisplayPos.Right : Adv.Character.DisplayPos.Left;
				var ignoreEncodings = new List<KeyValuePair<int,int>>();
				// Turns the two-character sequence backslash-n into a real newline. ReplaceNameAll
				// then fills ignoreEncodings, which SetMessage receives.
				text = text.Replace("\\n", "\n");
				if (main != null) text = main.ReplaceNameAll(text, ignoreEncodings);
				Item item = CreateItem(pos);

				// 前のが左なら待つ
				yield return WaitClickBeforeVisible(item, bReaded);

				yield return item.SetMessage(text, ignoreEncodings);

				// アイコロード
				yield return item.LoadIcon(profileId);

				SetPosition(item);
				Scroll();

				// 入力中を出す
				yield return SetInputting(item);

				// ウィンドウをだす、前要素と同じなら開きだし処理をスキップ
				if (main != null)
				{
					main.SetCache();
				}
				yield return item.OpenWindow(Scroll, IsSameLast(profileId, pos));

				// Sound is skipped while the log is being restored.
				if (!bRestore)
				{
					Sound.Manager.PlaySE(10);
				}

				// Recorded only after the window opens, so IsSameLast above compared against the
				// previous item.
				SetLast(profileId, pos);

				// クリック待ち
				yield return WaitClick();
			}

			public IEnumerator AddImage(string profileId, string name, string generalImageId, ImageType type, bool bReaded = true)
			{
				var pos = (profileId == RightProfileId)? Adv.Character.DisplayPos.Right : Adv.Character.DisplayPos.Left;
				Item item = CreateItem(pos);

				// 前のが左なら待つ
				yield return WaitClickBeforeVisible(item, bReaded);

				// アイコからロード
				yield return item.LoadIcon(profileId);

				// 画像ロード
				yield return item.LoadImage(type, generalImageId);
				item.SetImage(type);

				SetPosition(item);
				Scroll();

				// 入力中を出す
				yield return SetInputting(item);

				// ウィンドウをだす、前要素と同じなら開きだし処理をスキップ
				if (main != null)
				{
					main.SetCache();
				}
				yield return item.OpenImage(type, IsSameLast(profileId, pos));

				if (!bRestore)
				{
					Sound.Manager.PlaySE(10);
				}

				// Scrolls again after OpenImage so the view follows the item's final bounds.
				Scroll();

				SetLast(profileId, pos);

				// 画像拡大ボタン
				item.OnClickImage = OnClickImage;

				// クリック待ち
				yield return WaitClick();
			}

			/// <summary>
			/// A negative waitTime waits until a tap. While the view is paused, time does not
			/// advance and no tap is checked, but a tap made during the pause stays in bClick and
			/// ends the wait once the pause is over. Example: WaitClick() with no tap runs about
			/// one second of frames and then sets bVisibleNextInputting.
			/// </summary>
			public IEnumerator WaitClick(float waitTime = 1f)
			{
				bVisibleNextInputting = false;
				bClick = false;
				if (bRestore)
					yield break;

				float time = 0f;
				while (waitTime < 0f || time < waitTime)
				{
					if (funcIsSelectNow() || imgView.IsVisible || !IsVisible || (main != null && main.IsPause))
					{	
						yield return null;
						continue;
					}

					if (bClick)
					{
						if (main != null)
						{
							main.DisableTapRequest();
						}
						yield break;
					}

					yield return null;
					time += Time.deltaTime;
					// In an endless wait, once more than 10 seconds have passed unpaused, the tap
					// request is shown if it is not already visible.
					if (waitTime < 0)
					{
						if (time > 10.0f)
						{
							if (main != null && !main.IsVisibleTapRequest && main != null)
							{
								main.EnableTapRequest();
							}
						}
					}
				}
				bVisibleNextInputting = true;
			}

			/// <summary>
			/// Walks from the newest item, skips left items and marks right items as read until it
			/// meets one already read. Example: R1(read), L, R2, R3 marks R3 and R2, then stops at
			/// R1.
			/// </summary>
			public void SetReadedAll()
			{
				for (int i = items.Count - 1; i >= 0; i--)
				{
					var item = items[i];
					if (item.Pos != Adv.Character.DisplayPos.Right)
						continue;
					if (item.IsReaded)
						break;
					item.SetReaded();
				}
			}

			/// <summary>
			/// The new item is not in items yet, so SetReadedAll marks only earlier items; a right
			/// item gets its own mark one second later. A right item waits for a real tap when the
			/// previous wait timed out. A left item waits up to one more second, so a timeout there
			/// leads SetInputting to show the indicator.
			/// </summary>
			IEnumerator WaitClickBeforeVisible(Item item, bool bReaded)
			{
				if (item.Pos == Adv.Character.DisplayPos.Right)
				{
					// 右ならクリック待ち（確認ボタンで飛んでこないように
					if(bVisibleNextInputting)
						yield return WaitClick(-1f);

					if (bReaded)
					{
						SetReadedAll();
						StartCoroutine(SetReaded(1.0f, item));
					}
				}
				else
				{
					SetReadedAll();
					// 左なら少し待つ（前要素が右の時になるべく間隔をあけて表示されていることを明確にするため）
					if(bVisibleNextInputting)
						yield return WaitClick();
				}
			}

			IEnumerator SetInputting(Item item)
			{
				// 要素が１つしかない場合は入力中を出さない
				if (items.Count <= 1 || bVisibleNextInputting == false)
					yield break;

				// 自分の入力中は出さない
				if (item.Pos == Adv.Character.DisplayPos.Right)
					yield break;

				if (bRestore)
					yield break;

				// 入力中を表示する
				item.SetInputting();
				// Clears bClick so an earlier tap does not skip the indicator.
				bClick = false;
				yield return new WaitWhile(() => bClick == false);
				item.SetVisibleInputting(false);
			}

			Item CreateItem(Adv.Character.DisplayPos pos)
			{
				var item = Instantiate<Item>(itemPrefab, goSet != null? goSet.transform : null);

				// ポジションの初期値を設定して、スライド表示に対応できるようにする
				var trans = item.transform;
				// Parked far above until SetPosition moves it into the list.
				trans.localPosition = new Vector3(trans.localPosition.x, 10000.0f, trans.localPosition.z);

				item.Init(pos);
				return item;
			}

			// 指定時間後に既読マークを出す
			IEnumerator SetReaded(float time, Item item)
			{
				yield return new WaitForSeconds(time);
				if (item.IsReaded == false)
				{
					item.SetReaded();
				}
			}

			void SetPosition(Item item)
			{
				var trans = item.transform;
				// Reparenting with worldPositionStays false keeps the local position.
				trans.SetParent(transItemRoot, false);
				NGUITools.MarkParentAsChanged(trans.gameObject);

				// 位置調整
				if (items.Count > 0)
				{
					var bound = NGUIMath.CalculateRelativeWidgetBounds(trans, false);
					var pos = trans.localPosition;
					// Puts the new item's top edge on the previous item's bottom edge. Example:
					// previous item at y -100 with bounds min -80 gives -180; a new item with
					// bounds max 20 is placed at -200.
					pos.y = GetScrollLastY(items[items.Count-1]) - bound.max.y;
					trans.localPosition = pos;
				}
				else
				{
					var pos = trans.localPosition;
					pos.y = 0f;
					trans.localPosition = pos;
				}

				items.Add(item);
			}

			float GetScrollLastY(Item last)
			{
				if (items.Count <= 0)
					return 0f;
				var bounds = NGUIMath.CalculateRelativeWidgetBounds(last.transform, false);
				return last.transform.localPosition.y + bounds.min.y;
			}

			// 可動範囲に入ってない場合は動かす
			void Scroll()
			{
				if (scrollView == null || panelScrollView == null)
					return;

				scrollView.InvalidateBounds();
				var scrollBounds = scrollView.bounds;
				// localCorners[0] is the panel's bottom-left corner. Example: panel bottom -300
				// and content bottom -450 give y 150, so the content moves up by 150.
				var y = panelScrollView.localCorners[0].y - scrollBounds.min.y;
				if (y <= 0.0f)
					return;

				scrollView.MoveRelative(new Vector3(0, y, 0));
			}

			// 画像拡大
			void OnClickImage(UITexture texture)
			{
				// Hides the buttons while the image view is open and shows them again when it
				// calls back; WaitClick pauses while imgView is visible.
				PlayTween(tweenAnimeButtons, 10);
				imgView.StartView(texture, () =>
				{
					PlayTween(tweenAnimeButtons, 20);
				});
			}

			// SNSへ戻る
			void OnBackSns()
			{
				StartCoroutine(ReturnSns(funcIsSelectNow()));
			}

			// ADVへ戻る
			void OnBackAdv()
			{
				StartCoroutine(ReturnAdv());
			}

			TweenPosition PlayTween(TweenPosition[] tweens, int tweenGroup)
			{
				// Only the first tween with the matching group is restarted; null when none
				// matches.
				foreach (var tw in tweens)
				{
					if (tw.tweenGroup != tweenGroup)
						continue;
					tw.ResetToBeginning();
					tw.PlayForward();
					return tw;
				}
				return null;
			}


			// 前回のデータ設定
			string lastProfileId;
			Adv.Character.DisplayPos lastPos;

			void SetLast(string profileId, Adv.Character.DisplayPos pos)
			{
				lastProfileId = profileId;
				lastPos = pos;
			}

			// 直前と同じpos、profileIdか
			bool IsSameLast(string profileId, Adv.Character.DisplayPos pos)
			{
				return lastProfileId == profileId && lastPos == pos;
			}

			/// <summary>
			/// True only inside RestoreLog; it skips click waits, the typing indicator and sound.
			/// </summary>
			bool bRestore;

			// ログ復元
			IEnumerator RestoreLog()
			{
				if (scrollView == null)
					yield break;

				var initialScrollViewY = scrollView.transform.localPosition.y;

				// Chapter Logで更新を走らせないようにフラグを立てる
				bRestore = true;

				// バックアップ
				bool bPrevVisible = false;
				bool bPrevSuspend = false;

				// The SNS data is forced visible and unsuspended while commands run, then its
				// earlier values are put back.
				var snsData = main.chapterDataManager.SnsData.GetOrCreate(this.HeaderText);
				if (snsData != null)
				{
					bPrevVisible = snsData.IsVisible;
					bPrevSuspend = snsData.IsSuspend;
					snsData.IsVisible = true;
					snsData.IsSuspend = false;
				}

				var newLogs = new List<int>();
				var logs = new List<int>(logData.Logs);

				// 新しいものから積んでいくcommand.id < current でCommandListを実行していく
				for (var i=logs.Count-1; i>=0; i--)
				{
					if (script == null)
						break;

					var cmd = script.GetById(logs[i]);
					if (cmd == null)
						continue;

					if (script.CurrentCommand != null && logs[i] >= script.CurrentCommand.id)
						continue;

					// Command実行
					var inst = CommandList.CreateInstance(cmd.commandName);
					inst.Init(main);
					inst.SetCommand(cmd);
					yield return inst.Exec();
					// Insert at 0 keeps the ids that were kept in their original order.
					newLogs.Insert(0, logs[i]);

					if (scrollView.transform.localPosition.y != initialScrollViewY)
						break;

				}

				// 戻す
				if (snsData != null)
				{
					snsData.IsVisible = bPrevVisible;
					snsData.IsSuspend = bPrevSuspend;
				}

				// command.id >= current は削除
				// ログ再セット
				logData.Logs = newLogs;

				// reverseして生成
				items.Reverse();

				// Resetting to Invalid makes the first item show its icon. After that, an icon is
				// hidden when the same speaker on the same side repeats.
				SetLast(string.Empty, Adv.Character.DisplayPos.Invalid);


				for (var i=0; i < items.Count; i++)
				{
					var item = items[i];
					var trans = item.transform;

					// 位置調整
					if (i > 0)
					{
						var bound = NGUIMath.CalculateRelativeWidgetBounds(trans, false);
						var pos = trans.localPosition;
						pos.y = GetScrollLastY(items[i-1]) - bound.max.y;
						trans.localPosition = pos;
					}
					else
					{
						var pos = trans.localPosition;
						pos.y = 0f;
						trans.localPosition = pos;
					}

					item.SetIconActive(!IsSameLast(item.ProfileId, item.Pos));
					SetLast(item.ProfileId, item.Pos);
				}

				bRestore = false;
				yield break;
			}
		}
	}
}
