/*
 * Plain data classes for space-work queries, results and options. The result classes derive from
 * EventBase, so they can travel through the EventBase-typed event handler delegate. Their list and
 * SpaceWorkID fields start as new empty instances, so a freshly built object has no null
 * collections or IDs.
 */
using System.Collections.Generic;
namespace rail
{
	/// <summary>
	/// Splits the affected work IDs into success_ids and failure_ids, tagged with the modify_flag
	/// that was applied.
	/// </summary>
	public class AsyncModifyFavoritesWorksResult : EventBase
	{
		public EnumRailModifyFavoritesSpaceWorkType modify_flag;
		public List<SpaceWorkID> success_ids = new List<SpaceWorkID>();
		public List<SpaceWorkID> failure_ids = new List<SpaceWorkID>();
	}
	public class AsyncQuerySpaceWorksResult : EventBase
	{
		public List<RailSpaceWorkDescriptor> spacework_descriptors = new List<RailSpaceWorkDescriptor>();
		public uint total_available_works;
	}
	/// <summary>
	/// Carries only the ID of the removed work.
	/// </summary>
	public class AsyncRemoveSpaceWorkResult : EventBase
	{
		public SpaceWorkID id = new SpaceWorkID();
	}
	public class AsyncSearchSpaceWorksResult : EventBase
	{
		public List<RailSpaceWorkDescriptor> spacework_descriptors = new List<RailSpaceWorkDescriptor>();
		public uint total_available_works;
	}
	/// <summary>
	/// Like the favorites result, it splits IDs by outcome; subscribe records which way the request
	/// went.
	/// </summary>
	public class AsyncSubscribeSpaceWorksResult : EventBase
	{
		public bool subscribe;
		public List<SpaceWorkID> success_ids = new List<SpaceWorkID>();
		public List<SpaceWorkID> failure_ids = new List<SpaceWorkID>();
	}
	/// <summary>
	/// Pairs the updated work's ID with its space-work type.
	/// </summary>
	public class AsyncUpdateMetadataResult : EventBase
	{
		public SpaceWorkID id = new SpaceWorkID();
		public EnumRailSpaceWorkType type;
	}
	public class AsyncVoteSpaceWorkResult : EventBase
	{
		public SpaceWorkID id = new SpaceWorkID();
	}
	/// <summary>
	/// Unlike the Async result classes here, it does not derive from EventBase, so it cannot be
	/// passed where an EventBase is expected.
	/// </summary>
	public class QueryMySubscribedSpaceWorksResult
	{
		public List<RailSpaceWorkDescriptor> spacework_descriptors = new List<RailSpaceWorkDescriptor>();
		public EnumRailSpaceWorkType spacework_type;
		public uint total_available_works;
	}
	/// <summary>
	/// All six flags are false on construction.
	/// </summary>
	public class RailQueryWorkFileOptions
	{
		public bool query_total_only;
		public bool with_description;
		public bool with_preveiw_url;
		public bool with_uploader_ids;
		public bool with_url;
		public bool with_vote_detail;
	}
	/// <summary>
	/// The strings start null, while id, uploader_ids and vote_details start as empty instances.
	/// </summary>
	public class RailSpaceWorkDescriptor
	{
		public string description;
		public string detail_url;
		public SpaceWorkID id = new SpaceWorkID();
		public string name;
		public string preview_url;
		public List<RailID> uploader_ids = new List<RailID>();
		public List<RailSpaceWorkVoteDetail> vote_details = new List<RailSpaceWorkVoteDetail>();
	}
	/// <summary>
	/// Each criteria list starts empty, not null.
	/// </summary>
	public class RailSpaceWorkFilter
	{
		public List<RailID> collector_list = new List<RailID>();
		public List<EnumRailWorkFileClass> classes = new List<EnumRailWorkFileClass>();
		public List<RailID> creator_list = new List<RailID>();
		public List<RailID> subscriber_list = new List<RailID>();
		public List<EnumRailSpaceWorkType> type = new List<EnumRailSpaceWorkType>();
	}
	/// <summary>
	/// Both tag lists start empty; search_text starts null.
	/// </summary>
	public class RailSpaceWorkSearchFilter
	{
		public List<string> excluded_tags = new List<string>();
		public List<string> required_tags = new List<string>();
		public string search_text;
	}
	/// <summary>
	/// Byte counts are ulong, so sizes above 4 GB fit, and progress is held separately as a float.
	/// </summary>
	public class RailSpaceWorkSyncProgress
	{
		public EnumRailSpaceWorkSyncState current_state;
		public ulong finished_bytes;
		public float progress;
		public ulong total_bytes;
	}
	/// <summary>
	/// All six flags are false on construction.
	/// </summary>
	public class RailSpaceWorkUpdateOptions
	{
		public bool check_has_favorited;
		public bool check_has_subscribed;
		public bool with_detail;
		public bool with_metadata;
		public bool with_my_vote;
		public bool with_vote_detail;
	}
	/// <summary>
	/// Pairs a vote value with the uint count of players who cast it.
	/// </summary>
	public class RailSpaceWorkVoteDetail
	{
		public uint voted_players;
		public EnumRailSpaceWorkVoteValue vote_value;
	}
	/// <summary>
	/// A class, not a struct, so assigning one SpaceWorkID field to another shares the object; id_
	/// starts at zero.
	/// </summary>
	public class SpaceWorkID
	{
		public ulong id_;
	}
	/// <summary>
	/// Carries only the ID of the synced work.
	/// </summary>
	public class SyncSpaceWorkResult : EventBase
	{
		public SpaceWorkID id = new SpaceWorkID();
	}
}
