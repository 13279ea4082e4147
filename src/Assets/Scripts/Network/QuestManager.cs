/*
 * Advances quest progress in the cached home data locally, with no server call, adding one to each
 * quest that matches the type, target and period.
 */
using System.Linq;

namespace Network
{
	/// <summary>
	/// キャッシュ中のクエスト（HomeDataChache.quest）の進捗をローカルで進める
	/// </summary>
	public static class QuestManager
	{
		// quest[].type
		private enum QuestType
		{
			Item = 1,		// target_id のアイテムを使う
			Chapter = 2,
			Book = 3,
			Share = 4,
		}

		public static void UpdateItemQuestProgress(int itemId)
		{
			UpdateProgress(QuestType.Item, itemId);
		}

		public static void UpdateShareQuestProgress()
		{
			UpdateProgress(QuestType.Share, 0);
		}

		private static void UpdateProgress(QuestType type, int targetId)
		{
			var home = InGamePollingManager.HomeDataChache;
			if (home == null || home.quest == null) { return; }

			foreach (var quest in home.quest)
			{
				// Quests already at max_value are skipped, so value never goes past it.
				if (quest == null || quest.type != (int)type || quest.value >= quest.max_value) { continue; }
				// 期間外
				if (!string.IsNullOrEmpty(quest.close) && quest.Close <= GameTimer.Now) { continue; }
				// 対象アイテム違い
				if (type == QuestType.Item && quest.target != null && quest.target.Length > 0 && !quest.target.Any(t => t != null && t.target_id == targetId)) { continue; }

				quest.value++;
			}
		}
	}
}
