/*
 * Data classes for voice channels: creating, joining, leaving, adding or removing users, member
 * changes, invites, and captured voice data. The event results derive from EventBase and create
 * their RailVoiceChannelID and RailID lists up front, so these are non-null when constructed. The
 * option and specification classes are plain objects, not events.
 */
using System.Collections.Generic;
namespace rail
{
	public class CreateVoiceChannelOption
	{
		/// <summary>
		/// False when the option object is constructed.
		/// </summary>
		public bool join_channel_after_created;
	}
	public class CreateVoiceChannelResult : EventBase
	{
		public RailVoiceChannelID voice_channel_id = new RailVoiceChannelID();
	}
	/// <summary>
	/// Holds two separate channel IDs, already_joined_channel_id and voice_channel_id, each created
	/// as its own instance.
	/// </summary>
	public class JoinVoiceChannelResult : EventBase
	{
		public RailVoiceChannelID already_joined_channel_id = new RailVoiceChannelID();
		public RailVoiceChannelID voice_channel_id = new RailVoiceChannelID();
	}
	public class LeaveVoiceChannelResult : EventBase
	{
		public EnumRailVoiceLeaveChannelReason reason;
		public RailVoiceChannelID voice_channel_id = new RailVoiceChannelID();
	}
	public class RailVoiceCaptureOption
	{
		public EnumRailVoiceCaptureFormat voice_data_format;
	}
	/// <summary>
	/// Describes capture as a format, a channel setting, samples per second and bits per sample.
	/// </summary>
	public class RailVoiceCaptureSpecification
	{
		public uint bits_per_sample;
		public EnumRailVoiceCaptureFormat capture_format;
		public EnumRailVoiceCaptureChannel channels;
		public uint samples_per_second;
	}
	/// <summary>
	/// Splits the requested user IDs into success_ids and failed_ids for the given channel.
	/// </summary>
	public class VoiceChannelAddUsersResult : EventBase
	{
		public List<RailID> failed_ids = new List<RailID>();
		public List<RailID> success_ids = new List<RailID>();
		public RailVoiceChannelID voice_channel_id = new RailVoiceChannelID();
	}
	public class VoiceChannelInviteEvent : EventBase
	{
		public string channel_name;
		public string inviter_name;
		public RailVoiceChannelID voice_channel_id = new RailVoiceChannelID();
	}
	/// <summary>
	/// member_ids starts empty and is paired with the channel whose members changed.
	/// </summary>
	public class VoiceChannelMemeberChangedEvent : EventBase
	{
		public List<RailID> member_ids = new List<RailID>();
		public RailVoiceChannelID voice_channel_id = new RailVoiceChannelID();
	}
	/// <summary>
	/// Same shape as the add-users result, with failed and successful IDs for the channel.
	/// </summary>
	public class VoiceChannelRemoveUsersResult : EventBase
	{
		public List<RailID> failed_ids = new List<RailID>();
		public List<RailID> success_ids = new List<RailID>();
		public RailVoiceChannelID voice_channel_id = new RailVoiceChannelID();
	}
	/// <summary>
	/// Carries only is_last_package, the same flag that RailCaptureVoiceCallback receives.
	/// </summary>
	public class VoiceDataCapturedEvent : EventBase
	{
		public bool is_last_package;
	}
}
