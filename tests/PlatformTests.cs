using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CysaTra.Leaderboards;
using CysaTra.Main;
using CysaTra.PlatformSpecific.Steam;
using ManagedSteam;
using UnityEngine;
using Xunit;

public class PlatformTests
{
	// The game's platform start, as the title does it.
	static void StartGame()
	{
		GameRun.Folders(GameRun.NewDir());
		Scenes.Register();
		GameAssets.Data.SetInstance();
		Engine.Frames(2);
	}

	[Fact]
	public void DemoStopsAtTheOwnershipCheck()
	{
		GameRun.Start(typeof(PlatformTests), nameof(DemoStopsAtTheOwnershipCheckRun));
	}

	static void DemoStopsAtTheOwnershipCheckRun()
	{
		GameRun.Folders(GameRun.NewDir());
		TextWriter console = System.Console.Out;
		StringWriter log = new StringWriter();
		System.Console.SetOut(log);
		System.Console.SetIn(new StringReader("wait 120\n"));
		try
		{
			Assert.Equal(0, Program.Main(new[] { "ConsoleSDKDemo" }));
		}
		finally
		{
			System.Console.SetOut(console);
		}
		Assert.Contains("[DRM] Fatal, DRM Check not owning the game", log.ToString());
		Assert.DoesNotContain("Game Save Slot", log.ToString());
		Assert.True(Time.frameCount > 100);
		Assert.True(SteamCore.instance.IsSteamAvailable());
		Assert.False(Core.CheckDRM());
	}

	[Fact]
	public void AchievementsReachTheClientAndReadBack()
	{
		GameRun.Start(typeof(PlatformTests), nameof(AchievementsReachTheClientAndReadBackRun));
	}

	static void AchievementsReachTheClientAndReadBackRun()
	{
		StartGame();
		GameAchievements.Instance.UnlockAchievement(GameAchievements.EAchievement.ACH_SMASH_ME);
		for (int i = 0; i < 3; i++)
			GameAchievements.Instance.Check_15();

		Assert.True(SteamCore.instance.HasUnlockedAchievement("ACH13"));
		Assert.Equal(3, SteamCore.instance.GetStat("AchievementProgress_ACH15"));
		Assert.True(Achievements.GetAchievement("ACH13", 1).IsUnlocked);
		GameAchievementData ach15 = Achievements.GetAchievement("ACH15", 20);
		Assert.False(ach15.IsUnlocked);
		Assert.Equal(15, ach15.ProgressionPercentage);

		// The maximum unlocks it; a value past the maximum is dropped.
		for (int i = 0; i < 18; i++)
			GameAchievements.Instance.Check_15();
		Assert.True(SteamCore.instance.HasUnlockedAchievement("ACH15"));
		Assert.Equal(20, SteamCore.instance.GetStat("AchievementProgress_ACH15"));
		Assert.Equal(100, Achievements.GetAchievement("ACH15", 20).ProgressionPercentage);
	}

	[Fact]
	public void SubmittedScoresReadBackRanked()
	{
		GameRun.Start(typeof(PlatformTests), nameof(SubmittedScoresReadBackRankedRun));
	}

	static void SubmittedScoresReadBackRankedRun()
	{
		StartGame();
		List<UserLeaderboardRank> got = null;
		Rankings.OnReceivedLeaderboardEvent += Received;
		void Received(LeaderboardResultType type, List<UserLeaderboardRank> lb) => got = lb;
		try
		{
			Rankings.SetSortMethod(CysaTra.Leaderboards.LeaderboardSortMethod.Ascending);
			foreach ((ulong user, int time) in new[] { (2ul, 3000), (1ul, 2500), (3ul, 4000), (1ul, 3500) })
			{
				Steam.UserId = user;
				Rankings.SubmitScoreForBoard(31, time);
				Engine.Frames(2);
			}
			Steam.UserId = 1;
			Rankings.RequestLeaderboard(31, 1, 9);
			Engine.Frames(2);
			// The last submission replaces the user's earlier, better one.
			Assert.Equal(new[] { 3000, 3500, 4000 }, got.Select(r => r.Score));
			Assert.Equal(new[] { 1, 2, 3 }, got.Select(r => r.Rank));
			Assert.Equal(new ulong[] { 2, 1, 3 }, got.Select(r => r.User.User.AsUInt64));

			got = null;
			Rankings.RequestOwnScoreForBoard(31);
			Engine.Frames(2);
			Assert.True(got.Single().User.IsSelf());
			Assert.Equal(2, got.Single().Rank);
		}
		finally
		{
			Rankings.OnReceivedLeaderboardEvent -= Received;
		}
	}
}
