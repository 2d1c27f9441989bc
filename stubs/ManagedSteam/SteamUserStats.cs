// Stand-in for the Steam wrapper's user stats: stats, achievements and leaderboards of the local user,
// kept for the run. Leaderboards rank their entries by score in the sort order each was created with.
using System;
using System.Collections.Generic;
using System.Linq;
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public class SteamUserStats
	{
		class Board
		{
			public string Name;
			public LeaderboardSortMethod Sort;
			public readonly List<LeaderboardEntry> Entries = new List<LeaderboardEntry>();
		}

		static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
		static readonly List<string> achievementNames = new List<string>();
		static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
		static readonly List<Board> boards = new List<Board>();

		readonly Steam steam;
		readonly List<LeaderboardEntry[]> downloads = new List<LeaderboardEntry[]>();

		public event Action<CallbackStructures.GlobalAchievementPercentagesReady, bool> GlobalAchievementPercentagesReady;
		public event Action<CallbackStructures.LeaderboardFindResult, bool> LeaderboardFindResult;
		public event Action<CallbackStructures.LeaderboardScoresDownloaded, bool> LeaderboardScoresDownloaded;
		public event Action<CallbackStructures.LeaderboardScoreUploaded, bool> LeaderboardScoreUploaded;

		internal SteamUserStats(Steam steam)
		{
			this.steam = steam;
		}

		internal static void Clear()
		{
			stats.Clear();
			achievementNames.Clear();
			achievements.Clear();
			boards.Clear();
		}

		// Stats and achievements are at hand from the start, and storing keeps them for the run.
		public bool RequestCurrentStats()
		{
			return true;
		}

		public bool StoreStats()
		{
			return true;
		}

		public bool SetStat(string name, int value)
		{
			stats[name] = value;
			return true;
		}

		/// <summary>False, with 0, for a stat never set.</summary>
		public bool GetStat(string name, out int value)
		{
			return stats.TryGetValue(name, out value);
		}

		public bool SetAchievement(string name)
		{
			MarkAchievement(name, true);
			return true;
		}

		public bool ClearAchievement(string name)
		{
			MarkAchievement(name, false);
			return true;
		}

		/// <summary>result: the achievement was set or cleared this run; sender: it is unlocked.</summary>
		public AchievementResult GetAchievement(string name)
		{
			bool unlocked;
			bool known = achievements.TryGetValue(name, out unlocked);
			return new AchievementResult { result = known, sender = unlocked };
		}

		public void RequestGlobalAchievementPercentages()
		{
			steam.Post(() =>
			{
				if (GlobalAchievementPercentagesReady != null)
					GlobalAchievementPercentagesReady(new CallbackStructures.GlobalAchievementPercentagesReady(), false);
			});
		}

		/// <summary>
		/// The achievements known this run, most achieved first: the one player has each unlocked one
		/// (fraction 1) or not (fraction 0). Returns the index, or -1 with a null name past the last.
		/// </summary>
		public int GetMostAchievedAchievementInfo(out string name, out float percent, out bool achieved)
		{
			return AchievementInfo(0, out name, out percent, out achieved);
		}

		public int GetNextMostAchievedAchievementInfo(int previous, out string name, out float percent, out bool achieved)
		{
			return AchievementInfo(previous + 1, out name, out percent, out achieved);
		}

		public void FindOrCreateLeaderboard(string name, LeaderboardSortMethod sort, LeaderboardDisplayType display)
		{
			int index = boards.FindIndex(b => b.Name == name);
			if (index < 0)
			{
				boards.Add(new Board { Name = name, Sort = sort });
				index = boards.Count - 1;
			}
			var result = new CallbackStructures.LeaderboardFindResult { Leaderboard = new SteamLeaderboard(index + 1) };
			steam.Post(() =>
			{
				if (LeaderboardFindResult != null)
					LeaderboardFindResult(result, false);
			});
		}

		public int GetLeaderboardEntryCount(SteamLeaderboard leaderboard)
		{
			Board board = Find(leaderboard);
			return board == null ? 0 : board.Entries.Count;
		}

		/// <summary>KeepBest keeps the user's old score when it ranks better; ForceUpdate always replaces it.</summary>
		public void UploadLeaderboardScore(SteamLeaderboard leaderboard, LeaderboardUploadScoreMethod method, int score, int[] details)
		{
			Board board = Find(leaderboard);
			if (board != null)
			{
				SteamID user = new SteamID(Steam.UserId);
				int index = board.Entries.FindIndex(e => e.User == user);
				var entry = new LeaderboardEntry { User = user, Score = score };
				if (index < 0)
					board.Entries.Add(entry);
				else if (method == LeaderboardUploadScoreMethod.ForceUpdate || Better(board, score, board.Entries[index].Score))
					board.Entries[index] = entry;
			}
			steam.Post(() =>
			{
				if (LeaderboardScoreUploaded != null)
					LeaderboardScoreUploaded(new CallbackStructures.LeaderboardScoreUploaded(), board == null);
			});
		}

		/// <summary>
		/// Global: ranks start to end (ranks count from 1). GlobalAroundUser: start and end are offsets from the
		/// user's rank (nothing when the user has no entry). Friends: the user and friends, start and end unused.
		/// </summary>
		public void DownloadLeaderboardEntries(SteamLeaderboard leaderboard, LeaderboardDataRequest request, int start, int end)
		{
			LeaderboardEntry[] ranked = Ranked(leaderboard);
			SteamID user = new SteamID(Steam.UserId);
			IEnumerable<LeaderboardEntry> chosen;
			if (request == LeaderboardDataRequest.Global)
				chosen = ranked.Where(e => e.Rank >= start && e.Rank <= end);
			else if (request == LeaderboardDataRequest.GlobalAroundUser)
			{
				int own = ranked.Where(e => e.User == user).Select(e => e.Rank).FirstOrDefault();
				chosen = own == 0 ? Enumerable.Empty<LeaderboardEntry>() : ranked.Where(e => e.Rank >= own + start && e.Rank <= own + end);
			}
			else
				chosen = ranked.Where(e => e.User == user);
			Deliver(leaderboard, chosen.ToArray());
		}

		public void DownloadLeaderboardEntriesForUsers(SteamLeaderboard leaderboard, SteamID[] users)
		{
			Deliver(leaderboard, Ranked(leaderboard).Where(e => Array.IndexOf(users, e.User) >= 0).ToArray());
		}

		public bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries entries, int index, out LeaderboardEntry entry, int[] details)
		{
			entry = new LeaderboardEntry();
			if (entries.index < 1 || entries.index > downloads.Count)
				return false;
			LeaderboardEntry[] list = downloads[entries.index - 1];
			if (index < 0 || index >= list.Length)
				return false;
			entry = list[index];
			return true;
		}

		static void MarkAchievement(string name, bool unlocked)
		{
			if (!achievements.ContainsKey(name))
				achievementNames.Add(name);
			achievements[name] = unlocked;
		}

		static int AchievementInfo(int index, out string name, out float percent, out bool achieved)
		{
			List<string> ranked = achievementNames.Where(n => achievements[n]).Concat(achievementNames.Where(n => !achievements[n])).ToList();
			if (index < 0 || index >= ranked.Count)
			{
				name = null;
				percent = 0f;
				achieved = false;
				return -1;
			}
			name = ranked[index];
			achieved = achievements[name];
			percent = achieved ? 1f : 0f;
			return index;
		}

		static Board Find(SteamLeaderboard leaderboard)
		{
			return leaderboard.index >= 1 && leaderboard.index <= boards.Count ? boards[leaderboard.index - 1] : null;
		}

		static bool Better(Board board, int score, int old)
		{
			return board.Sort == LeaderboardSortMethod.Descending ? score > old : score < old;
		}

		/// <summary>The board's entries in its sort order, equal scores in upload order, ranks from 1.</summary>
		static LeaderboardEntry[] Ranked(SteamLeaderboard leaderboard)
		{
			Board board = Find(leaderboard);
			if (board == null)
				return new LeaderboardEntry[0];
			LeaderboardEntry[] ranked = (board.Sort == LeaderboardSortMethod.Descending ? board.Entries.OrderByDescending(e => e.Score) : board.Entries.OrderBy(e => e.Score)).ToArray();
			for (int i = 0; i < ranked.Length; i++)
				ranked[i].Rank = i + 1;
			return ranked;
		}

		void Deliver(SteamLeaderboard leaderboard, LeaderboardEntry[] entries)
		{
			downloads.Add(entries);
			var result = new CallbackStructures.LeaderboardScoresDownloaded { Leaderboard = leaderboard, Entries = new SteamLeaderboardEntries(downloads.Count), EntryCount = entries.Length };
			steam.Post(() =>
			{
				if (LeaderboardScoresDownloaded != null)
					LeaderboardScoresDownloaded(result, Find(leaderboard) == null);
			});
		}
	}
}
