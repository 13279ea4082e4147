/*
 * Shows a series of adventure-style messages in a loop. Awake creates the message view from a
 * prefab and initialises it with a Main component added to this object. Start runs a coroutine
 * that first downloads the asset manifest, then shows five sample texts covering colour, italic
 * and bold tags, inline images, shake, small and big sizes, and a tap wait. After each text it
 * waits for the message to finish and then one more frame.
 */
using System.Collections;
using Adv;
using Adv.Message;
using UnityEngine;

public class Test_Message : BehaviourBase
{
	[SerializeField]
	private GameObject advMessagePrefab;

	private Message message;

	private void Awake()
	{
		// Created in Awake so the message view exists before the Start coroutine uses it.
		this.message = Instantiate<Message>(this.advMessagePrefab, this.transform);
		this.message.Init(this.gameObject.AddComponent<Main>());	// its taps
	}

	// Use this for initialization
	private void Start ()
	{
		StartCoroutine(this.MessageTest());
	}

	private IEnumerator MessageTest()
	{
		// 事前にマニフェストDLが必要という確認。
		{
			// The manifest download must finish before any message is shown.
			var ope = AssetBundles.Manager.DownloadManifest();
			yield return ope;
		}

		// Repeats forever; it stops only when the coroutine is stopped or this object is
		// destroyed.
		while (true)
		{
			// テスト
			{
				string text = "あいうえお" + '\u3000'
					+ "[c][ff0000]赤[-][/c]" + '\u3000'
					+ "[c][00ff00]緑[-][/c]" + '\u3000'
					+ "[c][0000ff]青[-][/c]" + '\u3000'
					+ "[i][c][ff0000]イ[-][/c][c][00ff00]タ[-][/c]リック[/i]" + '\u3000'
					+ "[b]太字[/b]";
				// The speaker name is empty, and each sample uses the left display position.
				this.message.StartMessage(string.Empty, text, Adv.Character.DisplayPos.Left, FrameType.Normal);
				// WaitMessage yields until the current message has finished.
				yield return this.message.WaitMessage();

				// Waits one frame before the next sample starts.
				yield return null;
			}

			// テスト
			{
				string text = "画像表示[img id=1] 画[img id=1]像[img id=1]表[img id=1]示" + '\n'
					+ "画像表示" + '\n'
					+ "画像[img id=1]表示" + '\n'
					+ "画像表示";
				// This sample uses the Psychological frame type; the others use Normal.
				this.message.StartMessage(string.Empty, text, Adv.Character.DisplayPos.Left, FrameType.Psychological);
				yield return this.message.WaitMessage();

				yield return null;
			}

			// テスト
			{
				string text = "あいうえお" + '\n'
					+ "[shake]震える[/shake]" + '\n'
					+ "会いたくて会いたくて[shake]震える[/shake]" + '\n'
					+ "震える[shake][i]イタリック[/i][/shake]";
				this.message.StartMessage(string.Empty, text, Adv.Character.DisplayPos.Left, FrameType.Normal);
				yield return this.message.WaitMessage();

				yield return null;
			}

			// テスト
			{
				string text = "あいうえお[small]小さい[/small][big]でかい[/big]" + '\n'
					+ "か[small]き[/small]く[big]け[/big]こ[big]さ[/big]" + '\n'
					+ "[small]あああああああああ[/small]" + '\n'
					+ "いいいいいいいい";
				this.message.StartMessage(string.Empty, text, Adv.Character.DisplayPos.Left, FrameType.Normal);
				yield return this.message.WaitMessage();

				yield return null;
			}

			// テスト
			{
				string text = "タップまちになります。[tap]" + '\n'
					+ "タップされました。";
				this.message.StartMessage(string.Empty, text, Adv.Character.DisplayPos.Left, FrameType.Normal);
				yield return this.message.WaitMessage();

				yield return null;
			}
		}
	}
}
