using System;
using System.IO;
using System.Linq;
using UnityEngine;

// Each test: a fresh engine and stand-ins, and its own data folders.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// Format "N" gives 32 hex digits without hyphens: one folder per test instance.
	/// </summary>
	protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "bok-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Engine.Reset();
		PluginStandIns.Reset();
		Engine.LogToConsole = false;
		Application.persistentDataPath = Path.Combine(DataFolder, "persistent");
		Application.temporaryCachePath = Path.Combine(DataFolder, "cache");
		UserData.Language = Network.LanguageId.English;	// UserData lives as long as the process: each test's device starts in English
		Home.SceneHome.Option = new Home.SceneHome.SceneOption();	// so does the view Home opens on (My shelf after a test that left it there)
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		// A folder still held open is left behind rather than failing the test.
		try { Directory.Delete(DataFolder, true); } catch (IOException) { }
	}

	// the active label whose text holds this text
	protected static UILabel Label(string text)
	{
		// Matches on part of the text; null when no active label holds it.
		return UnityEngine.Object.FindObjectsOfType<UILabel>().FirstOrDefault(l => l.gameObject.activeInHierarchy && l.text != null && l.text.Contains(text));
	}

	protected static bool Shown(string text) { return Label(text) != null; }
}
