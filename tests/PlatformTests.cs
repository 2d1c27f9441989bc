using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CysaTra.Leaderboards;
using CysaTra.Main;
using CysaTra.PlatformSpecific.Steam;
using ManagedSteam;
using Rewired;
using UnityEngine;
using Xunit;

public class PlatformTests
{
	// The game's platform start, as the title does it.
	static void StartGame()
	{
		// Each run gets a new directory, so no save from another run carries in.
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
		// Console output is captured so that the DRM messages can be searched afterwards. The
		// finally block restores it even when an assertion fails.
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
		// The 120 waited frames must have run, so the game keeps running after the failed
		// ownership check instead of stopping at it.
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
		// Three Check_15 calls against a maximum of 20 give 3 / 20 = 15%.
		Assert.Equal(15, ach15.ProgressionPercentage);

		// The maximum unlocks it; a value past the maximum is dropped.
		for (int i = 0; i < 18; i++)
			GameAchievements.Instance.Check_15();
		Assert.True(SteamCore.instance.HasUnlockedAchievement("ACH15"));
		// 3 + 18 = 21 calls, yet the stat stays at the maximum of 20.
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
		// The local function lets the same delegate be removed in the finally block, so the
		// handler does not outlive the run on the static event.
		void Received(LeaderboardResultType type, List<UserLeaderboardRank> lb) => got = lb;
		try
		{
			// With an ascending sort, the lowest time ranks first.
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
			// User 1's 2500 would have ranked first. After its replacement by 3500, user 1 ranks
			// second, between user 2's 3000 and user 3's 4000.
			Assert.Equal(new ulong[] { 2, 1, 3 }, got.Select(r => r.User.User.AsUInt64));

			got = null;
			Rankings.RequestOwnScoreForBoard(31);
			Engine.Frames(2);
			Assert.True(got.Single().User.IsSelf());
			// The own-score request answers with a single row, user 1 at rank 2.
			Assert.Equal(2, got.Single().Rank);
		}
		finally
		{
			Rankings.OnReceivedLeaderboardEvent -= Received;
		}
	}

	[Fact]
	public void TheHubLeaderboardShowsTheSubmittedTimesRankedAndStaysShutWithoutTheClient()
	{
		GameRun.Start(typeof(PlatformTests), nameof(ThirteenTimesOnTheFirstLevelsBoard));
		GameRun.Start(typeof(PlatformTests), nameof(TheClientOff));
	}

	// The hub after the first level, paused, with the pad on the pause menu's Leaderboards button.
	static void HubPausedOnTheLeaderboardButton(bool clientOff)
	{
		GameRun.IntoTheHub(GameRun.NewDir(), steamOff: clientOff);
		Pad.Plug();
		GameRun.Press(KeyCode.Escape, 10);
		for (int i = 0; i < 4; i++)
		{
			Pad.SetAxis(1, -1f);
			Engine.Frame();
			Pad.SetAxis(1, 0f);
			Engine.Frames(10);
		}
		// Each step holds the stick down for one frame and then rests for 10 frames. Four steps
		// move the selection four buttons down.
		Assert.Equal("Button_Leaderboard", HUD.Instance.eventSystem.currentSelectedGameObject.name);
	}

	static UILeaderboard Board => UILeaderboard.Instance;

	/// <summary>
	/// Returns the rank, player and time texts shown in row i.
	/// </summary>
	static string[] Row(int i) => new[] { Board.rankEntries[i].text, Board.playerEntries[i].text, Board.timeEntries[i].text };

	// Twelve players' times on the first level's board, then mine, the slowest (submitted during the pause, while the
	// secretary's requests wait). The board opens on my page; AltAction goes to the top, Menu back to me, RB to the
	// next level's empty board and LB back; Back closes it.
	static void ThirteenTimesOnTheFirstLevelsBoard()
	{
		HubPausedOnTheLeaderboardButton(false);
		for (int user = 2; user <= 13; user++)
		{
			Steam.UserId = (ulong)user;
			// Users 2 to 13 submit 51000 up to 56500 in steps of 500.
			Rankings.SubmitScoreForBoard(31, 50000 + 500 * user);
			Engine.Frames(2);
		}
		Steam.UserId = 1;
		Rankings.SubmitScoreForBoard(31, 57250);
		Engine.Frames(2);

		GameRun.Press(KeyCode.Return, 90);
		Assert.True(Board.IsActive);
		Assert.EndsWith("Level 1/22 : " + GameData.Instance.LevelMetaDataList[0].LevelName.GetString(), Board.txt_boardName.text);
		Assert.Equal("2/2", Board.txt_pageNumber.text);
		Assert.Equal(new[] { "11", "", "00:56:00" }, Row(0));
		Assert.Equal(new[] { "13", "Player", "00:57:25" }, Row(2));
		// Thirteen times with ten rows on a page leave ranks 11 to 13 on page 2. Rank 11 is user
		// 12's 56000, and row 3 shows dashes. Only the current user's row carries a name.
		Assert.Equal(new[] { "---", "---", "--:--:--" }, Row(3));

		GameRun.Press(KeyCode.J, 90);
		Assert.Equal("1/2", Board.txt_pageNumber.text);
		Assert.Equal(new[] { "1", "", "00:51:00" }, Row(0));
		// Page 1 runs from user 2's 51000 at rank 1 to user 11's 55500 at rank 10.
		Assert.Equal(new[] { "10", "", "00:55:50" }, Row(9));
		GameRun.Press(KeyCode.I, 90);
		Assert.Equal(new[] { "13", "Player", "00:57:25" }, Row(2));

		GameRun.Press(KeyCode.RightAlt, 90);
		Assert.Contains("Level 2/22", Board.txt_boardName.text);
		// No time was submitted on the second level's board, so it has a single page of empty
		// rows.
		Assert.Equal("1/1", Board.txt_pageNumber.text);
		Assert.Equal("---", Row(0)[0]);
		GameRun.Press(KeyCode.LeftAlt, 90);
		Assert.Equal("2/2", Board.txt_pageNumber.text);

		GameRun.Press(KeyCode.L, 10);
		Assert.False(Board.IsActive);
		Assert.True(GameManager.Instance.Paused);
	}

	// Without the client the button leaves the leaderboard shut (the live-service notice is an empty function), and
	// shown anyway it closes itself on its next frame.
	static void TheClientOff()
	{
		HubPausedOnTheLeaderboardButton(true);
		// With the client off, 30 frames after Return the board is still shut and the game still
		// paused.
		GameRun.Press(KeyCode.Return, 30);
		Assert.False(Board.IsActive);
		Assert.True(GameManager.Instance.Paused);
		Board.SwitchActive();
		Engine.Frame();
		// Opened by hand, the board closes itself after a single frame.
		Assert.False(Board.IsActive);
	}
}
