/*
 * Data classes for invites, user limits, user info and window-show results. Every class except
 * RailInviteOptions derives from EventBase. RailID, list and option fields start as new instances,
 * so they are never null on construction.
 */
using System.Collections.Generic;
namespace rail
{
	/// <summary>
	/// A plain options object, not an event; it also comes back inside RailUsersRespondInvation as
	/// original_invite_option.
	/// </summary>
	public class RailInviteOptions
	{
		public string additional_message;
		public uint expire_time;
		public EnumRailUsersInviteType invite_type;
		public bool need_respond_in_game;
	}
	public class RailShowChatWindowWithFriendResult : EventBase
	{
		public bool is_show;
	}
	public class RailShowUserHomepageWindowResult : EventBase
	{
		public bool is_show;
	}
	public class RailUsersCancelInviteResult : EventBase
	{
		public EnumRailUsersInviteType invite_type;
	}
	/// <summary>
	/// Gives the invite type, the inviter's ID and a command_line string that starts null.
	/// </summary>
	public class RailUsersGetInviteDetailResult : EventBase
	{
		public string command_line;
		public EnumRailUsersInviteType invite_type;
		public RailID inviter_id = new RailID();
	}
	/// <summary>
	/// user_limits starts as an empty list, so an unfilled result reports no limits.
	/// </summary>
	public class RailUsersGetUserLimitsResult : EventBase
	{
		public RailID user_id = new RailID();
		public List<EnumRailUsersLimits> user_limits = new List<EnumRailUsersLimits>();
	}
	public class RailUsersInfoData : EventBase
	{
		public List<PlayerPersonalInfo> user_info_list = new List<PlayerPersonalInfo>();
	}
	/// <summary>
	/// Pairs the invitee's ID with the response value and the invite type.
	/// </summary>
	public class RailUsersInviteJoinGameResult : EventBase
	{
		public EnumRailUsersInviteType invite_type;
		public RailID invitee_id = new RailID();
		public EnumRailUsersInviteResponseType response_value;
	}
	public class RailUsersInviteUsersResult : EventBase
	{
		public EnumRailUsersInviteType invite_type;
	}
	public class RailUsersNotifyInviter : EventBase
	{
		public RailID invitee_id = new RailID();
	}
	/// <summary>
	/// original_invite_option starts empty, so before it is filled it reads a null message, a zero
	/// expire_time and false for need_respond_in_game.
	/// </summary>
	public class RailUsersRespondInvation : EventBase
	{
		public RailInviteOptions original_invite_option = new RailInviteOptions();
		public RailID inviter_id = new RailID();
		public EnumRailUsersInviteResponseType response;
	}
}
