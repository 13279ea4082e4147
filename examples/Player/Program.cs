// The start: starts the stand-in server (unless BOK_SERVER_URL names a running one), registers the scenes
// and prefabs, loads SceneRoot and runs frames. Stands in for the touch screen and the display: reads
// `tap <path>`, `type <path> <text>`, `submit <path>`, `wait <seconds>`, `screen`, `quit` from standard input when given.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// The first argument is the run limit in seconds of real time; a missing or unparsable
			// one gives 300.
			float limit = args.Length > 0 && float.TryParse(args[0], out var seconds) ? seconds : 300f;
			GameServer.Server server = null;
			// A server is started here only when none is named, and its URL is published before
			// Start so the scenes loaded below use it.
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("BOK_SERVER_URL")))
			{
				server = new GameServer.Server(0);
				server.Start();
				Environment.SetEnvironmentVariable("BOK_SERVER_URL", server.BaseUrl);
				Console.WriteLine("stand-in server at " + server.BaseUrl);
			}
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_WEB_REQUEST_REDIRECT")))	// the asset hosts the Test_* scenes name: the stand-in CDN
				Environment.SetEnvironmentVariable("UNITY_WEB_REQUEST_REDIRECT", "172.31.8.57,203.0.113.10=" + Environment.GetEnvironmentVariable("BOK_SERVER_URL").TrimEnd('/') + "/assets/");
			Engine.SceneLoaded += name => Console.WriteLine("scene " + name);
			Start();

			var commands = new BlockingCollection<string>();
			// Standard input is read on a background thread so frames keep running while no line
			// arrives; end of input completes the collection, and the background flag keeps a
			// blocked read from holding the process open.
			var reader = new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null) commands.Add(line);
				commands.CompleteAdding();
			}) { IsBackground = true };
			reader.Start();

			var quit = false;
			while (!quit && !Engine.IsQuitRequested && Time.realtimeSinceStartup < limit)
			{
				// While input is open this waits up to 20 ms for a command, and a command runs
				// instead of a frame that turn; once input has ended it no longer waits and only
				// runs frames until quit or the limit.
				if (commands.TryTake(out var line, commands.IsCompleted ? 0 : 20)) quit = Execute(line);
				else Engine.Update();
			}
			// Disposed only when this process started it; a server named by BOK_SERVER_URL is left
			// running.
			server?.Dispose();
			return 0;
		}

		public static void Start()
		{
			Builder.RegisterAll();
			SceneManagerLoad("SceneRoot");
		}

		static void SceneManagerLoad(string name) { UnityEngine.SceneManagement.SceneManager.LoadScene(name); }

		// runs one command; true on quit
		public static bool Execute(string line)
		{
			// Splits off the command word only, so the rest keeps its spaces: "type a/b hello
			// there" gives path a/b and text "hello there".
			var words = line.Trim().Split(new[] { ' ' }, 2);
			var rest = words.Length > 1 ? words[1] : "";
			// An unknown or empty command does nothing and runs no frame.
			switch (words[0])
			{
				case "tap":
					var go = Find(rest);
					// IMGUI controls are searched only when no active object has that path;
					// controls whose owner is destroyed are skipped.
					var gui = go == null ? GUIDisplay.Drawn.FirstOrDefault(c => c.owner && GuiPath(c) == rest) : null;
					if (go == null && gui == null) Console.WriteLine("no active object " + rest);
					else if (go == null) GUIDisplay.Tap(gui);	// pressed on the next OnGUI
					else if (go.GetComponent<UnityEngine.UI.Button>() != null) go.SendMessage("OnPointerClick", null);	// uGUI's click (an exception is logged)
					else UICamera.Notify(go, "OnClick", null);
					// One frame runs after the tap so its effect shows to the next command.
					Engine.Update();
					break;
				case "type":
				case "submit":
					// For type the path ends at the first space and the rest is the text; submit
					// takes the whole rest as the path, so only submit accepts a path with spaces.
					var at = words[0] == "type" && rest.Contains(' ') ? rest.Substring(0, rest.IndexOf(' ')) : rest;
					var text = rest.Length > at.Length ? rest.Substring(at.Length + 1) : "";
					var target = Find(at);
					var input = target?.GetComponentInChildren<UIInput>();
					var dropdown = target?.GetComponent<UnityEngine.UI.Dropdown>();
					if (dropdown != null)	// a uGUI drop-down: picks the option of that text
					{
						var option = dropdown.options.FindIndex(o => o.text == text);
						if (option < 0) Console.WriteLine("no option " + text + " in " + at);
						else dropdown.value = option;
					}
					else if (input == null) Console.WriteLine("no active input " + at);
					else if (words[0] == "type") { input.isSelected = true; input.value = text; }
					else { input.Submit(); input.isSelected = false; }	// the keyboard's return: submit, then the keyboard closes
					Engine.Update();
					break;
				case "wait":
					// A missing or unparsable count waits one second.
					Engine.RunSeconds(words.Length > 1 && float.TryParse(words[1], out var seconds) ? seconds : 1f);
					break;
				case "screen":
					Console.Write(Screen());
					break;
				case "quit":
					return true;
			}
			return false;
		}

		// an active object by its path from a root, e.g. "SceneRoot/Modal/Button"; "name#n" is the n-th active one of that name
		public static GameObject Find(string path)
		{
			var parts = path.Split('/');
			// Several roots may share the first name; each is tried and the first full match wins.
			// The root part takes no "#n".
			foreach (var root in Engine.RootObjects().Where(r => r && r.activeInHierarchy && r.name == parts[0]))
			{
				var at = root.transform;
				for (int i = 1; at != null && i < parts.Length; i++)
				{
					var name = parts[i];
					var hash = name.LastIndexOf('#');
					// A part with no '#', a leading one, or no number after it is used whole as
					// the name with n = 1; n of 0 or less also gives the first match.
					if (hash <= 0 || !int.TryParse(name.Substring(hash + 1), out var nth)) nth = 1;
					else name = name.Substring(0, hash);
					at = Enumerable.Range(0, at.childCount).Select(at.GetChild).Where(c => c.name == name && c.gameObject.activeInHierarchy).Skip(nth - 1).FirstOrDefault();
				}
				if (at != null) return at.gameObject;
			}
			return null;
		}

		/// <summary>
		/// Full path from the root in the form Find takes, without any "#n".
		/// </summary>
		public static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

		// an IMGUI control's path: its behaviour's object, then its text ("text#n" for the n-th of that text)
		static string GuiPath(GUIDisplay.Control c) { return Path(c.owner.transform) + "/" + c.text + (c.nth > 1 ? "#" + c.nth : ""); }

		// the path and content of each active label (NGUI and uGUI), sprite, texture, popup list and drop-down (with its chosen option), and each IMGUI control the last OnGUI drew
		public static string Screen()
		{
			var text = new System.Text.StringBuilder();
			foreach (var widget in UnityEngine.Object.FindObjectsOfType<UIWidget>().Where(w => w.gameObject.activeInHierarchy))
			{
				var label = widget as UILabel;
				var sprite = widget as UISprite;
				var texture = widget as UITexture;
				if (label != null) text.AppendLine("label   " + Path(widget.transform) + " : " + label.text);
				else if (sprite != null) text.AppendLine("sprite  " + Path(widget.transform) + " : " + sprite.spriteName);
				else if (texture != null) text.AppendLine("texture " + Path(widget.transform) + " : " + (texture.mainTexture != null ? texture.mainTexture.name : ""));
			}
			foreach (var label in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Where(t => t.gameObject.activeInHierarchy))
				text.AppendLine("label   " + Path(label.transform) + " : " + label.text);
			foreach (var list in UnityEngine.Object.FindObjectsOfType<UIPopupList>().Where(l => l.gameObject.activeInHierarchy))
				text.AppendLine("list    " + Path(list.transform) + " : " + string.Join(", ", list.items));
			foreach (var list in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Dropdown>().Where(d => d.gameObject.activeInHierarchy))
				text.AppendLine("list    " + Path(list.transform) + " : " + string.Join(", ", list.options.Select(o => o.text)) + " : chosen " + (list.options.Count > 0 ? list.options[list.value].text : ""));
			foreach (var c in GUIDisplay.Drawn.Where(c => c.owner))
				text.AppendLine("gui     " + GuiPath(c) + (c.on == null ? "" : c.on.Value ? " : on" : " : off"));
			return text.ToString();
		}
	}
}
