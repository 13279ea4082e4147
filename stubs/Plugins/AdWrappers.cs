// Stand-in for the game's ad wrappers (Ad.Event over the Adjust SDK, Ad.Placement over the Facebook
// Audience Network video and the Tapjoy offer wall). Events are recorded; no ad is shown and no reward
// is granted by the stand-in.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ad.Event
{
	public static class Manager
	{
		public static readonly List<string> Events = new List<string>();
		static bool initialized;

		public static int BookId { get; set; }
		public static string AdjustTrackerName { get { return "Organic"; } }

		public static IEnumerator Init(GameObject adjustPrefab)
		{
			if (adjustPrefab != null) Object.DontDestroyOnLoad(Object.Instantiate(adjustPrefab));
			initialized = true;
			yield break;
		}

		public static IEnumerator WaitInitAndLaunch()
		{
			while (!initialized) yield return null;
		}

		public static void NewUser() { Events.Add("new_user"); }
		public static void StartChapter(int bookId, int chapterId) { Events.Add("start_chapter " + bookId + " " + chapterId); }
		public static void UseDiamond(int bookId, int chapterId, int count) { Events.Add("use_diamond " + bookId + " " + chapterId + " " + count); }
	}
}

namespace Ad.Placement
{
	public enum Kind { Offerwall }

	public static class FacebookManager
	{
		public static int ShowCount { get; private set; }

		// An interstitial video: the stand-in shows nothing and ends on the next frame.
		public static IEnumerator Show()
		{
			ShowCount++;
			yield return null;
		}
	}

	public static class TapjoyManager
	{
		public static readonly List<Kind> Shown = new List<Kind>();

		public static IEnumerator Show(Kind kind)
		{
			Shown.Add(kind);
			yield return null;
		}
	}
}
