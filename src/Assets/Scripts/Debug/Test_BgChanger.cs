/*
 * Shows background and character images at several sizes for inspection. Start creates seven Bg
 * objects under the drag root and loads them one at a time, waiting for each load before fading it
 * in; only the selected one stays active. Dragging the root moves it inside limits that keep the
 * scaled background covering the screen. OnGUI uses seq as a small menu state (0 menu, 1 character
 * sizes, 2 background sizes plus zoom), and the zoom slider shares mag, selectedBg and the root's
 * scale with the drag handler.
 */
using System.Collections;
using Adv;
using UnityEngine;

/// <summary>
/// 立ち絵背景表示テスト
/// </summary>
public class Test_BgChanger : BehaviourBase
{
	/// <summary>
	/// タッチイベントを受け取るボタン
	/// </summary>
	[SerializeField, ObjectSet("bg_root")]
	private UIEventListener eventListener;

	/// <summary>
	/// キャラテクスチャ
	/// </summary>
	[SerializeField, ObjectSet("chara_root")]
	private UITexture textureChara;

	/// <summary>
	/// シーケンス
	/// </summary>
	private int seq = 0;

	/// <summary>
	/// 選択中BG
	/// </summary>
	private int selectedBg = 0;

	/// <summary>
	/// 選択中キャラ
	/// </summary>
	private int selectedChara = 0;

	/// <summary>
	/// BG
	/// </summary>
	private Bg[] bgs = new Bg[7];

	/// <summary>
	/// 拡大率
	/// </summary>
	private float mag = 1.0f;

	/// <summary>
	/// キャラ画像
	/// </summary>
	private readonly string[] charaResources = new string[]{
		"324×324",
		"400×400",
		"512×512",
		"600×600",
		"800×800",
		"1024×1024"
	};

	/// <summary>
	/// Use this for initialization
	/// </summary>
	IEnumerator Start ()
	{
		// BG読み込み開始
		for (int i = 0; i < this.bgs.Length; ++i)
		{
			// Each Bg is parented under the drag root, so moving or scaling that root moves every
			// background together.
			GameObject obj = new GameObject("bg" + i, typeof(Bg));
			obj.transform.SetParent(this.eventListener.transform, false);
			this.bgs[i] = obj.GetComponent<Bg>();
			Bg bg = this.bgs[i];
			bg.Load(i + 3); // テスト環境には「0001, 0002, 0003」はないので

			// 読み込み完了待ち
			yield return new WaitWhile(() => bg.IsLoadFinished == false);
			// Fade-in starts only after loading, so Width and Height are set before the drag code
			// reads them.
			bg.FadeIn();
		}

		// BGの表示・非表示
		this.SetBgDisp();

		// Taken once here; the drag handler keeps this value, while the slider in OnGUI_Bg reads
		// the screen size again on each change.
		Vector2 screenSize = UI.Root.Current.GetActualScreenSize();
		
		//縦に動かせるように変更
		this.eventListener.onDrag = (GameObject go, Vector2 delta) =>
		{
			float scale = this.eventListener.transform.localScale.x;
			float width = this.bgs[this.selectedBg].Width;
			float height = this.bgs[this.selectedBg].Height;
			// Half-extent of the background after scaling. The position may move by that amount
			// minus half the screen. Example: width 1280, scale 1, screen width 960 gives 640, so
			// x stays within [-160, 160].
			width = width * 0.5f * scale;
			height = height * 0.5f * scale;
			Vector3 pos = this.eventListener.transform.localPosition;
			pos.x += delta.x;
			pos.y += delta.y;
			pos.x = Mathf.Clamp(pos.x, -width + screenSize.x * 0.5f, width - screenSize.x * 0.5f);
			pos.y = Mathf.Clamp(pos.y, -height + screenSize.y * 0.5f, height - screenSize.y * 0.5f);
			// When the scaled background is shorter than the screen, the lower limit is above the
			// upper one. Example: height 540, scale 1, screen height 720 gives min 90 and max -90,
			// so y is fixed at 0 to centre it.
			if ((-height + screenSize.y * 0.5f) > (height - screenSize.y * 0.5f))
			{
				pos.y = 0.0f;
			}
			this.eventListener.transform.localPosition = pos;
		};

		// キャラ選択
		if (this.textureChara != null)
		{
			// The character is a square 45% of the screen height; a height of 720 gives 324.
			int size = Mathf.RoundToInt(screenSize.y * 45.0f / 100.0f);
			this.textureChara.width = this.textureChara.height = size;
			this.textureChara.mainTexture = Resources.Load<Texture2D>("Test/" + this.charaResources[0]);
		}
	}

	/// <summary>
	/// BGの表示・非表示
	/// </summary>
	private void SetBgDisp()
	{
		for (int i = 0; i < bgs.Length; ++i)
		{
			// Only the background at selectedBg stays active; the others are hidden.
			this.bgs[i].gameObject.SetActive(i == this.selectedBg);
		}
	}

	/// <summary>
	/// キャラ差分の反映
	/// </summary>
	private void SetCharaDisp()
	{
		this.textureChara.mainTexture = Resources.Load<Texture2D>("Test/" + this.charaResources[this.selectedChara]);
	}

	/// <summary>
	/// GUI
	/// </summary>
	private void OnGUI()
	{
		// seq 0 draws the top menu; 1 and 2 hand drawing to the sub-menus until their back button
		// resets seq to 0.
		switch (this.seq)
		{
		case 0:
			// Button minimum width is a quarter of the screen and minimum height is half of that.
			int width = Screen.width / 4;
			if (GUILayout.Button("キャラ", GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
			{
				this.seq = 1;
			}
			if (GUILayout.Button("BG", GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
			{
				this.seq = 2;
			}
			if (GUILayout.Button("終了", GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
			{
				SceneManager.LoadAsync(SceneId.Test_Prototype, false);
			}
			break;
		case 1:
			this.OnGUI_Chara();
			break;
		case 2:
			this.OnGUI_Bg();
			break;
		}
	}
	/// <summary>
	/// GUI
	/// </summary>
	private void OnGUI_Chara()
	{
		int width = Screen.width / 4;
		// id steps through charaResources in order, four buttons in the first row and two in the
		// second, so it reaches index 5 and matches the array's six entries.
		int id = 0;
		GUILayout.BeginHorizontal();
		if (GUILayout.Button(this.charaResources[id], GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
		{
			this.selectedChara = id;
			this.SetCharaDisp();
		}
		++id;
		if (GUILayout.Button(this.charaResources[id], GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
		{
			this.selectedChara = id;
			this.SetCharaDisp();
		}
		++id;
		if (GUILayout.Button(this.charaResources[id], GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
		{
			this.selectedChara = id;
			this.SetCharaDisp();
		}
		++id;
		if (GUILayout.Button(this.charaResources[id], GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
		{
			this.selectedChara = id;
			this.SetCharaDisp();
		}
		++id;
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		if (GUILayout.Button(this.charaResources[id], GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
		{
			this.selectedChara = id;
			this.SetCharaDisp();
		}
		++id;
		if (GUILayout.Button(this.charaResources[id], GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
		{
			this.selectedChara = id;
			this.SetCharaDisp();
		}
		++id;
		GUILayout.EndHorizontal();
		if (GUILayout.Button("戻る", GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
		{
			this.seq = 0;
		}
	}
	/// <summary>
	/// GUI
	/// </summary>
	private void OnGUI_Bg()
	{
		int width = Screen.width / 4;
		GUILayout.BeginHorizontal();
		// The buttons set indices 0 to 6 in the order the Bg objects were created in Start; the
		// labels are display text only.
		if (GUILayout.Button("960×540", GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
		{
			this.selectedBg = 0;
			this.SetBgDisp();
		}
		if (GUILayout.Button("1120×630", GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
		{
			this.selectedBg = 1;
			this.SetBgDisp();
		}
		if (GUILayout.Button("1280×720", GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
		{
			this.selectedBg = 2;
			this.SetBgDisp();
		}
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("1440×810", GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
		{
			this.selectedBg = 3;
			this.SetBgDisp();
		}
		if (GUILayout.Button("1600×900", GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
		{
			this.selectedBg = 4;
			this.SetBgDisp();
		}
		if (GUILayout.Button("1920×1080", GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
		{
			this.selectedBg = 5;
			this.SetBgDisp();
		}
		if (GUILayout.Button("1024×720", GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
		{
			this.selectedBg = 6;
			this.SetBgDisp();
		}
		GUILayout.EndHorizontal();
		if (GUILayout.Button("戻る", GUILayout.MinWidth(width), GUILayout.MinHeight(width / 2)))
		{
			this.seq = 0;
		}

		// Zoom runs from 1x to 3x. The body runs only when the slider value changes.
		float value = GUI.HorizontalSlider(new Rect(32.0f, Screen.height - 80, Screen.width - 64, 50), this.mag, 1.0f, 3f);
		if (value != mag)
		{
			this.mag = value;
			Vector3 scale = this.eventListener.transform.localScale;
			// Only x and y are scaled; z keeps its value.
			scale.x = scale.y = this.mag;
			this.eventListener.transform.localScale = scale;

			// スライダー操作中だけ座標決め
			float bgWidth = this.bgs[this.selectedBg].Width;
			float height = this.bgs[this.selectedBg].Height;
			bgWidth = bgWidth * 0.5f * this.mag;
			height = height * 0.5f * this.mag;
			Vector2 screenSize = UI.Root.Current.GetActualScreenSize();
			Vector3 pos = this.eventListener.transform.localPosition;
			// Repeats the drag handler's clamping at the new scale, so zooming out cannot leave
			// the background short of the screen edges.
			pos.x = Mathf.Clamp(pos.x, -bgWidth + screenSize.x * 0.5f, bgWidth - screenSize.x * 0.5f);
			pos.y = Mathf.Clamp(pos.y, -height + screenSize.y * 0.5f, height - screenSize.y * 0.5f);
			if ((-height + screenSize.y * 0.5f) > (height - screenSize.y * 0.5f))
			{
				pos.y = 0.0f;
			}
			this.eventListener.transform.localPosition = pos;
		}
	}
}
