/*
 * Ranking2Mode is stored as a byte; RatingLockType lists five rating lock kinds.
 */
namespace NexAssets
{
	public enum Ranking2Mode : byte
	{
		USER_RANKING,
		NEAR_RANKING,
		RANGE_RANKING,
		FRIEND_RANKING
	}
}
namespace NexAssets
{
	public enum RatingLockType
	{
		NotLock,
		IntervalLock,
		PeriodicLock,
		DaysAfterLock,
		PermanentLock
	}
}
