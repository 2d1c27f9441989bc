// Stand-in for the Steam wrapper's callback data: what each event hands to its handlers.
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public static class CallbackStructures
	{
		public struct LowBatteryPower
		{
		}

		public struct SteamShutdown
		{
		}

		public struct GamepadTextInputDismissed
		{
		}

		public struct GameOverlayActivated
		{
			public bool Active;
		}

		public struct GameRichPresenceJoinRequested
		{
			public SteamID SteamIDFriend;
		}

		public struct GlobalAchievementPercentagesReady
		{
		}

		public struct LeaderboardFindResult
		{
			public SteamLeaderboard Leaderboard;
		}

		public struct LeaderboardScoresDownloaded
		{
			public SteamLeaderboard Leaderboard;
			public SteamLeaderboardEntries Entries;
			public int EntryCount;
		}

		public struct LeaderboardScoreUploaded
		{
		}
	}
}
