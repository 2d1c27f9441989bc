/*
 * Three leaderboard enums: sort direction, which entries to fetch, and the kind of result.
 */
namespace CysaTra.Leaderboards
{
	public enum LeaderboardSortMethod
	{
		Descending,
		Ascending
	}
	public enum LeaderboardFilter
	{
		Global,
		FriendsOnly,
		AroundUser
	}
	public enum LeaderboardResultType
	{
		Global,
		Self
	}
}
