// Stand-in for the Steam wrapper's value types and enums: ids, handles and the answers its calls give.
using System;

namespace ManagedSteam.SteamTypes
{
	public struct SteamID : IEquatable<SteamID>
	{
		readonly ulong value;

		public SteamID(ulong value) { this.value = value; }

		public ulong AsUInt64 { get { return value; } }

		public bool Equals(SteamID other) { return value == other.value; }
		public override bool Equals(object obj) { return obj is SteamID && Equals((SteamID)obj); }
		public override int GetHashCode() { return value.GetHashCode(); }

		public static bool operator ==(SteamID a, SteamID b) { return a.value == b.value; }
		public static bool operator !=(SteamID a, SteamID b) { return a.value != b.value; }
	}

	public struct AppID
	{
		internal readonly uint value;

		public AppID(uint value) { this.value = value; }
	}

	/// <summary>Handle of a leaderboard found or created this run; 0 is no board.</summary>
	public struct SteamLeaderboard
	{
		internal readonly int index;

		internal SteamLeaderboard(int index) { this.index = index; }
	}

	/// <summary>Handle of one downloaded set of leaderboard entries.</summary>
	public struct SteamLeaderboardEntries
	{
		internal readonly int index;

		internal SteamLeaderboardEntries(int index) { this.index = index; }
	}

	public struct LeaderboardEntry
	{
		public SteamID User;
		public int Rank;
		public int Score;
	}

	/// <summary>Handle of an image held by the client; 0 is no image.</summary>
	public struct ImageHandle
	{
		internal readonly int index;

		public bool IsValid { get { return index > 0; } }
	}

	/// <summary>Answer of GetAchievement: result tells whether the achievement is known, sender whether it is unlocked.</summary>
	public struct AchievementResult
	{
		public bool result;
		public bool sender;
	}

	public struct GamepadTextInput
	{
		public string Text;
	}

	public enum BeginAuthSessionResult
	{
		Ok,
		InvalidTicket
	}

	public enum UserHasLicenseForAppResult
	{
		HasLicense,
		DoesNotHaveLicense
	}

	[Flags]
	public enum FriendFlags
	{
		All = 0xFFFF
	}

	public enum OverlayDialog
	{
		Friends
	}

	public enum OverlayDialogToUser
	{
		Invite
	}

	public enum GamepadTextInputMode
	{
		Normal
	}

	public enum GamepadTextInputLineMode
	{
		SingleLine
	}

	public enum LeaderboardSortMethod
	{
		Ascending,
		Descending
	}

	public enum LeaderboardDisplayType
	{
		Numeric
	}

	public enum LeaderboardDataRequest
	{
		Global,
		GlobalAroundUser,
		Friends
	}

	public enum LeaderboardUploadScoreMethod
	{
		KeepBest,
		ForceUpdate
	}
}
