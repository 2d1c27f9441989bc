/// <summary>
/// Named ids for GameAchievements.UnlockAchievement, sent to the service as "ACH" plus the number.
/// </summary>
public static class SteamIDs
{
	public const int HUNT_THE_HUNTER = 29;
}
