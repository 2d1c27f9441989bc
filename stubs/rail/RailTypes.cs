// Stand-in for the rail platform SDK's base types and enums named by the SDK declarations in src/rail:
// declarations only, nothing calls into them.
namespace rail
{
	public enum RAILEventID
	{
	}

	public class EventBase
	{
	}

	public class RailID
	{
	}

	public class RailVoiceChannelID
	{
	}

	public class PlayerPersonalInfo
	{
	}

	public enum EnumRailModifyFavoritesSpaceWorkType
	{
	}

	public enum EnumRailSpaceWorkType
	{
	}

	public enum EnumRailWorkFileClass
	{
	}

	public enum EnumRailSpaceWorkSyncState
	{
	}

	public enum EnumRailSpaceWorkVoteValue
	{
	}

	public enum EnumRailUsersInviteType
	{
	}

	public enum EnumRailUsersLimits
	{
	}

	public enum EnumRailUsersInviteResponseType
	{
	}

	public enum RailUtilsCrashType
	{
	}

	public enum EnumRailDirtyWordsType
	{
	}

	public enum EnumRailImagePixelFormat
	{
	}

	public enum EnumRailVoiceLeaveChannelReason
	{
	}

	public enum EnumRailVoiceCaptureFormat
	{
	}

	public enum EnumRailVoiceCaptureChannel
	{
	}
}
