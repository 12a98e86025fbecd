/*
 * Defines the data shapes exchanged for group features: a family of group event records under
 * EventOtherProtocolModel, plus request and response records for forum posts, group info, event
 * lists and join requests. Each type is a bag of public fields with two sets of attributes:
 * ProtoMember numbers for protobuf-net binary encoding, and DataModelProperty IDs and short names
 * for the project's own data model layer. The event subclasses are linked to their base through
 * ProtoInclude tags, so a payload read as the base type comes back as the concrete event. No state
 * is shared between types, and the only methods are constructors and ToString overrides that
 * render the fields as text.
 */
using System.Collections.Generic;
using ProtoBuf;

#pragma warning disable 1591 // Missing XML comment
#pragma warning disable 109  // new for visual style
#pragma warning disable 108  // new for visual style

namespace Logic.ProtocolModels
{
    /// <summary>
    /// Group creation event, reached from the base through ProtoInclude tag 1001. Its fields 11 to
    /// 14 live in the subtype's own nested message, so they cannot clash with the base's field 1.
    /// Only groupLeaderName is marked Optional.
    /// </summary>
    [DataModel(1), ProtoContract()]
    public sealed class EventGroupCreatedProtocolModel : EventOtherProtocolModel {
		/// <summary>
		/// protobuf-net builds instances through a public parameterless constructor by default, so
		/// keep one on every type here.
		/// </summary>
		public EventGroupCreatedProtocolModel() : base() {}
		/// <summary>
		/// For example, groupId 5, groupName "A", groupLeaderId 7 and groupLeaderName null with
		/// subtype 1 give "EventGroupCreatedProtocolModel{groupId=5, groupName='A',
		/// groupLeaderId=7, groupLeaderName=''} EventOtherProtocolModel{subtype=1}", because a null
		/// string concatenates as empty.
		/// </summary>
		public override string ToString() { return "EventGroupCreatedProtocolModel{" + "groupId=" + groupId + ", " + "groupName='" + groupName + "'" + ", " + "groupLeaderId=" + groupLeaderId + ", " + "groupLeaderName='" + groupLeaderName + "'" + "} "  /* EventOtherProtocolModel */ + base.ToString(); }

		/// <summary>
		/// Peers decode by these numbers rather than by field names, so renumbering a ProtoMember
		/// or changing its type breaks any data already encoded with the old layout.
		/// </summary>
		[DataModelProperty(ID = 11, Name = "grId"), ProtoMember(11)] public int groupId;
		[DataModelProperty(ID = 12, Name = "gn"), ProtoMember(12)] public string groupName;
		[DataModelProperty(ID = 13, Name = "ldrId"), ProtoMember(13)] public int groupLeaderId;
		/// <summary>
		/// protobuf-net writes nothing for a null string and leaves the field null on read, so
		/// consumers must allow for a missing leader name.
		/// </summary>
		[DataModelProperty(ID = 14, Name = "n", Optional = true), ProtoMember(14)] public string groupLeaderName;
	} // class EventGroupCreatedProtocolModel

	/// <summary>
	/// Join request event under ProtoInclude tag 1002. It carries the request's id, the requesting
	/// hero, a creation time, a status byte and an optional hero name.
	/// </summary>
	[DataModel(2), ProtoContract()]
    public sealed class EventJoinRequestProtocolModel : EventOtherProtocolModel {
		public EventJoinRequestProtocolModel() : base() {}
		public override string ToString() { return "EventJoinRequestProtocolModel{" + "requestId=" + requestId + ", " + "heroId=" + heroId + ", " + "createTime=" + createTime + ", " + "status=" + status + ", " + "heroName='" + heroName + "'" + "} "  /* EventOtherProtocolModel */ + base.ToString(); }

		[DataModelProperty(ID = 11, Name = "rid"), ProtoMember(11)] public int requestId;
		[DataModelProperty(ID = 12, Name = "hid"), ProtoMember(12)] public int heroId;
		/// <summary>
		/// createTime is a long, whereas startTime and cooldownTime in other events are ints. Keep
		/// each type as declared so the value range matches what peers write.
		/// </summary>
		[DataModelProperty(ID = 13, Name = "tm"), ProtoMember(13)] public long createTime;
		/// <summary>
		/// As an sbyte, status can only hold values from -128 to 127.
		/// </summary>
		[DataModelProperty(ID = 14, Name = "st"), ProtoMember(14)] public sbyte status;
		[DataModelProperty(ID = 15, Name = "n", Optional = true), ProtoMember(15)] public string heroName;
	} // class EventJoinRequestProtocolModel

	/// <summary>
	/// Leave event under ProtoInclude tag 1003. It names both the hero who left and the changer,
	/// and every field is required in the data model attributes.
	/// </summary>
	[DataModel(3), ProtoContract()]
    public sealed class EventLeaveGroupProtocolModel : EventOtherProtocolModel {
		public EventLeaveGroupProtocolModel() : base() {}
		public override string ToString() { return "EventLeaveGroupProtocolModel{" + "heroId=" + heroId + ", " + "heroName='" + heroName + "'" + ", " + "changerId=" + changerId + ", " + "changerName='" + changerName + "'" + "} "  /* EventOtherProtocolModel */ + base.ToString(); }

		/// <summary>
		/// The short names "hid" and "n" recur across event classes. They only need to be distinct
		/// within one class, because each class is its own message.
		/// </summary>
		[DataModelProperty(ID = 11, Name = "hid"), ProtoMember(11)] public int heroId;
		[DataModelProperty(ID = 12, Name = "n"), ProtoMember(12)] public string heroName;
		[DataModelProperty(ID = 13, Name = "chId"), ProtoMember(13)] public int changerId;
		[DataModelProperty(ID = 14, Name = "chn"), ProtoMember(14)] public string changerName;
	} // class EventLeaveGroupProtocolModel

	/// <summary>
	/// Leader change event under ProtoInclude tag 1004, carrying the ids and names of both the new
	/// and the old leader.
	/// </summary>
	[DataModel(4), ProtoContract()]
    public sealed class EventLeaderChangedProtocolModel : EventOtherProtocolModel {
		public EventLeaderChangedProtocolModel() : base() {}
		public override string ToString() { return "EventLeaderChangedProtocolModel{" + "newLeaderId=" + newLeaderId + ", " + "newLeaderName='" + newLeaderName + "'" + ", " + "oldLeaderId=" + oldLeaderId + ", " + "oldLeaderName='" + oldLeaderName + "'" + "} "  /* EventOtherProtocolModel */ + base.ToString(); }

		/// <summary>
		/// The data model names do not mirror the C# names: newLeaderId is stored as "ldrId" and
		/// oldLeaderId as "hid". Match on ID and Name, not on field names.
		/// </summary>
		[DataModelProperty(ID = 11, Name = "ldrId"), ProtoMember(11)] public int newLeaderId;
		[DataModelProperty(ID = 12, Name = "ldr"), ProtoMember(12)] public string newLeaderName;
		[DataModelProperty(ID = 13, Name = "hid"), ProtoMember(13)] public int oldLeaderId;
		[DataModelProperty(ID = 14, Name = "n"), ProtoMember(14)] public string oldLeaderName;
	} // class EventLeaderChangedProtocolModel

	/// <summary>
	/// Region event under ProtoInclude tag 1006, holding a region id, a bonus id and a group top
	/// position, all plain ints.
	/// </summary>
	[DataModel(6), ProtoContract()]
    public sealed class EventRegionFighterProtocolModel : EventOtherProtocolModel {
		public EventRegionFighterProtocolModel() : base() {}
		public override string ToString() { return "EventRegionFighterProtocolModel{" + "regionId=" + regionId + ", " + "bonusId=" + bonusId + ", " + "groupTopPosition=" + groupTopPosition + "} "  /* EventOtherProtocolModel */ + base.ToString(); }

		[DataModelProperty(ID = 11, Name = "rgn"), ProtoMember(11)] public int regionId;
		[DataModelProperty(ID = 12, Name = "bns"), ProtoMember(12)] public int bonusId;
		[DataModelProperty(ID = 13, Name = "top"), ProtoMember(13)] public int groupTopPosition;
	} // class EventRegionFighterProtocolModel

	/// <summary>
	/// War start event under ProtoInclude tag 1007. isAttacker is a bool, and protobuf-net encodes
	/// it as a 0 or 1 varint.
	/// </summary>
	[DataModel(7), ProtoContract()]
    public sealed class EventWarStartProtocolModel : EventOtherProtocolModel {
		public EventWarStartProtocolModel() : base() {}
		public override string ToString() { return "EventWarStartProtocolModel{" + "isAttacker=" + isAttacker + ", " + "warGroupId=" + warGroupId + ", " + "warGroupName='" + warGroupName + "'" + ", " + "startTime=" + startTime + "} "  /* EventOtherProtocolModel */ + base.ToString(); }

		[DataModelProperty(ID = 11, Name = "at"), ProtoMember(11)] public bool isAttacker;
		[DataModelProperty(ID = 12, Name = "gid"), ProtoMember(12)] public int warGroupId;
		[DataModelProperty(ID = 13, Name = "gn"), ProtoMember(13)] public string warGroupName;
		/// <summary>
		/// startTime is an int here, while the immunity bounds in EventWarImmunityProtocolModel are
		/// longs.
		/// </summary>
		[DataModelProperty(ID = 14, Name = "st"), ProtoMember(14)] public int startTime;
	} // class EventWarStartProtocolModel

	/// <summary>
	/// Cooldown event under ProtoInclude tag 1008, naming the initiating hero and an int
	/// cooldownTime.
	/// </summary>
	[DataModel(8), ProtoContract()]
    public sealed class EventWarCooldownProtocolModel : EventOtherProtocolModel {
		public EventWarCooldownProtocolModel() : base() {}
		public override string ToString() { return "EventWarCooldownProtocolModel{" + "initiatorId=" + initiatorId + ", " + "initiatorName='" + initiatorName + "'" + ", " + "cooldownTime=" + cooldownTime + "} "  /* EventOtherProtocolModel */ + base.ToString(); }

		[DataModelProperty(ID = 11, Name = "hid"), ProtoMember(11)] public int initiatorId;
		[DataModelProperty(ID = 12, Name = "n"), ProtoMember(12)] public string initiatorName;
		[DataModelProperty(ID = 13, Name = "tm"), ProtoMember(13)] public int cooldownTime;
	} // class EventWarCooldownProtocolModel

	/// <summary>
	/// Immunity event under ProtoInclude tag 1009, naming the initiator and giving a start and end
	/// pair as longs. Nothing here checks that start precedes end.
	/// </summary>
	[DataModel(9), ProtoContract()]
    public sealed class EventWarImmunityProtocolModel : EventOtherProtocolModel {
		public EventWarImmunityProtocolModel() : base() {}
		public override string ToString() { return "EventWarImmunityProtocolModel{" + "initiatorId=" + initiatorId + ", " + "initiatorName='" + initiatorName + "'" + ", " + "warImmunityStart=" + warImmunityStart + ", " + "warImmunityEnd=" + warImmunityEnd + "} "  /* EventOtherProtocolModel */ + base.ToString(); }

		[DataModelProperty(ID = 11, Name = "hid"), ProtoMember(11)] public int initiatorId;
		[DataModelProperty(ID = 12, Name = "n"), ProtoMember(12)] public string initiatorName;
		[DataModelProperty(ID = 13, Name = "wimmst"), ProtoMember(13)] public long warImmunityStart;
		[DataModelProperty(ID = 14, Name = "wimmend"), ProtoMember(14)] public long warImmunityEnd;
	} // class EventWarImmunityProtocolModel

	/// <summary>
	/// War finished event under ProtoInclude tag 1010. Its own field numbers run from 12 to 15;
	/// protobuf only needs them to be unique within this message and stable between writer and
	/// reader.
	/// </summary>
	[DataModel(10), ProtoContract()]
    public sealed class EventWarFinishedProtocolModel : EventOtherProtocolModel {
		public EventWarFinishedProtocolModel() : base() {}
		public override string ToString() { return "EventWarFinishedProtocolModel{" + "warGroupId=" + warGroupId + ", " + "warGroupName='" + warGroupName + "'" + ", " + "winner=" + winner + ", " + "warId=" + warId + "} "  /* EventOtherProtocolModel */ + base.ToString(); }

		[DataModelProperty(ID = 12, Name = "gid"), ProtoMember(12)] public int warGroupId;
		[DataModelProperty(ID = 13, Name = "gn"), ProtoMember(13)] public string warGroupName;
		/// <summary>
		/// On the wire, a false winner cannot be told apart from an absent field, because
		/// protobuf-net by default skips default values and reads missing ones as false.
		/// </summary>
		[DataModelProperty(ID = 14, Name = "wn"), ProtoMember(14)] public bool winner;
		[DataModelProperty(ID = 15, Name = "wid"), ProtoMember(15)] public int warId;
	} // class EventWarFinishedProtocolModel

	/// <summary>
	/// Event under ProtoInclude tag 1011 that carries a list of per-hero timeout entries.
	/// </summary>
	[DataModel(11), ProtoContract()]
    public sealed class EventUpdateInviteRevengeTimeoutProtocolModel : EventOtherProtocolModel {
		public EventUpdateInviteRevengeTimeoutProtocolModel() : base() {}
		/// <summary>
		/// List&lt;T&gt;.ToString prints the type name, not its contents, so the output reads
		/// "members=System.Collections.Generic.List`1[Logic.ProtocolModels.InviteRevengeTimeoutProtocolModel]",
		/// or "members=" when the list is null.
		/// </summary>
		public override string ToString() { return "EventUpdateInviteRevengeTimeoutProtocolModel{" + "members=" + members + "} "  /* EventOtherProtocolModel */ + base.ToString(); }

		/// <summary>
		/// This is a repeated field: each entry is written as its own field 11. An empty list
		/// writes nothing, so a reader can get null here and should check before iterating.
		/// </summary>
		[DataModelProperty(ID = 11, Name = "list"), ProtoMember(11)] public List<InviteRevengeTimeoutProtocolModel> members;
	} // class EventUpdateInviteRevengeTimeoutProtocolModel

	/// <summary>
	/// Region selection event under ProtoInclude tag 1012, holding the region id and the initiating
	/// hero's id and name.
	/// </summary>
	[DataModel(12), ProtoContract()]
    public sealed class EventRegionSelectProtocolModel : EventOtherProtocolModel {
		public EventRegionSelectProtocolModel() : base() {}
		public override string ToString() { return "EventRegionSelectProtocolModel{" + "regionId=" + regionId + ", " + "initiatorId=" + initiatorId + ", " + "initiatorName='" + initiatorName + "'" + "} "  /* EventOtherProtocolModel */ + base.ToString(); }

		[DataModelProperty(ID = 11, Name = "rgn"), ProtoMember(11)] public int regionId;
		[DataModelProperty(ID = 12, Name = "id"), ProtoMember(12)] public int initiatorId;
		[DataModelProperty(ID = 13, Name = "n"), ProtoMember(13)] public string initiatorName;
	} // class EventRegionSelectProtocolModel

	/// <summary>
	/// Event under ProtoInclude tag 1013 with a single int time field.
	/// </summary>
	[DataModel(13), ProtoContract()]
    public sealed class EventLeaderWillChangedProtocolModel : EventOtherProtocolModel {
		public EventLeaderWillChangedProtocolModel() : base() {}
		public override string ToString() { return "EventLeaderWillChangedProtocolModel{" + "time=" + time + "} "  /* EventOtherProtocolModel */ + base.ToString(); }

		[DataModelProperty(ID = 11, Name = "time"), ProtoMember(11)] public int time;
	} // class EventLeaderWillChangedProtocolModel

	/// <summary>
	/// Base of the event family. When a subclass is written, protobuf-net emits the base field 1
	/// and nests the subclass fields under that class's ProtoInclude tag. When the data is read as
	/// this type, the tag present selects which subclass to build. The tags must not reuse field 1
	/// and must never change. A new event type needs both a subclass and a new ProtoInclude line
	/// here, and the class stays unsealed so subclasses can exist.
	/// </summary>
	[ProtoContract()]
    [ProtoInclude(1001, typeof(EventGroupCreatedProtocolModel))]
    [ProtoInclude(1002, typeof(EventJoinRequestProtocolModel))]
    [ProtoInclude(1003, typeof(EventLeaveGroupProtocolModel))]
    [ProtoInclude(1004, typeof(EventLeaderChangedProtocolModel))]
    [ProtoInclude(1006, typeof(EventRegionFighterProtocolModel))]
    [ProtoInclude(1007, typeof(EventWarStartProtocolModel))]
    [ProtoInclude(1008, typeof(EventWarCooldownProtocolModel))]
    [ProtoInclude(1009, typeof(EventWarImmunityProtocolModel))]
    [ProtoInclude(1010, typeof(EventWarFinishedProtocolModel))]
    [ProtoInclude(1011, typeof(EventUpdateInviteRevengeTimeoutProtocolModel))]
    [ProtoInclude(1012, typeof(EventRegionSelectProtocolModel))]
    [ProtoInclude(1013, typeof(EventLeaderWillChangedProtocolModel))]
    [DataModel()]
    public class EventOtherProtocolModel : AbstractData {
		public EventOtherProtocolModel() : base() {}
		/// <summary>
		/// Subclass ToString methods append this text after their own closing brace, so one line
		/// shows the event fields followed by the subtype.
		/// </summary>
		public override string ToString() { return "EventOtherProtocolModel{" + "subtype=" + subtype + "}"; }

		/// <summary>
		/// No constructor here sets subtype, so it stays 0 until the code that builds the event
		/// assigns it. Nothing in this file ties its value to the concrete subclass.
		/// </summary>
		[DataModelProperty(1, "t", false, false, false, true), ProtoMember(1)] public int subtype;
	} // class EventOtherProtocolModel

	/// <summary>
	/// Entry type for EventUpdateInviteRevengeTimeoutProtocolModel.members, pairing a hero id with
	/// an int timeout.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class InviteRevengeTimeoutProtocolModel : AbstractData {
		public InviteRevengeTimeoutProtocolModel() : base() {}
		public override string ToString() { return "InviteRevengeTimeoutProtocolModel{" + "heroId=" + heroId + ", " + "timeout=" + timeout + "}"; }

		[DataModelProperty(ID = 1, Name = "h"), ProtoMember(1)] public int heroId;
		[DataModelProperty(ID = 2, Name = "t"), ProtoMember(2)] public int timeout;
	} // class InviteRevengeTimeoutProtocolModel

	/// <summary>
	/// Response with a type string and a size, plus two nullable counts. A null stars or reals is
	/// not written and reads back as null, and ToString prints it as "stars=".
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupExtendResponseProtocolModel : AbstractData {
		public GroupExtendResponseProtocolModel() : base() {}
		public override string ToString() { return "GroupExtendResponseProtocolModel{" + "type='" + type + "'" + ", " + "size=" + size + ", " + "stars=" + stars + ", " + "reals=" + reals + "}"; }

		[DataModelProperty(ID = 1, Name = "type"), ProtoMember(1)] public string type;
		[DataModelProperty(ID = 2, Name = "sz"), ProtoMember(2)] public int size;
		[DataModelProperty(ID = 3, Name = "stars", Optional = true), ProtoMember(3)] public int? stars;
		[DataModelProperty(ID = 4, Name = "reals", Optional = true), ProtoMember(4)] public int? reals;
	} // class GroupExtendResponseProtocolModel

	/// <summary>
	/// Forum change response. Its only field is a nullable parent id.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupForumChangeResponseProtocolModel : AbstractData {
		public GroupForumChangeResponseProtocolModel() : base() {}
		public override string ToString() { return "GroupForumChangeResponseProtocolModel{" + "parentId=" + parentId + "}"; }

		/// <summary>
		/// The DataModelProperty attribute records the default as the text "0", but the C# field
		/// itself starts as null. Code reading parentId must handle null rather than assume 0.
		/// </summary>
		[DataModelProperty(ID = 1, Name = "pid", Optional = true, DefaultValue = "0"), ProtoMember(1)] public int? parentId;
	} // class GroupForumChangeResponseProtocolModel

	/// <summary>
	/// Comment request: a message plus the parent it replies to. Both are optional, so either can
	/// arrive null.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupForumCommentRequestProtocolModel : AbstractData {
		public GroupForumCommentRequestProtocolModel() : base() {}
		public override string ToString() { return "GroupForumCommentRequestProtocolModel{" + "message='" + message + "'" + ", " + "parentId=" + parentId + "}"; }

		[DataModelProperty(ID = 1, Name = "msg", Optional = true), ProtoMember(1)] public string message;
		[DataModelProperty(ID = 2, Name = "pid", Optional = true, DefaultValue = "0"), ProtoMember(2)] public int? parentId;
	} // class GroupForumCommentRequestProtocolModel

	/// <summary>
	/// Topic creation request carrying only an optional message string.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupForumCreateTopicRequestProtocolModel : AbstractData {
		public GroupForumCreateTopicRequestProtocolModel() : base() {}
		public override string ToString() { return "GroupForumCreateTopicRequestProtocolModel{" + "message='" + message + "'" + "}"; }

		[DataModelProperty(ID = 1, Name = "msg", Optional = true), ProtoMember(1)] public string message;
	} // class GroupForumCreateTopicRequestProtocolModel

	/// <summary>
	/// Delete request that identifies a message and its parent by two nullable ids.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupForumDeleteRequestProtocolModel : AbstractData {
		public GroupForumDeleteRequestProtocolModel() : base() {}
		public override string ToString() { return "GroupForumDeleteRequestProtocolModel{" + "messageId=" + messageId + ", " + "parentId=" + parentId + "}"; }

		[DataModelProperty(ID = 1, Name = "id", Optional = true, DefaultValue = "0"), ProtoMember(1)] public int? messageId;
		[DataModelProperty(ID = 2, Name = "pid", Optional = true, DefaultValue = "0"), ProtoMember(2)] public int? parentId;
	} // class GroupForumDeleteRequestProtocolModel

	/// <summary>
	/// Paged list request: skip is the offset and parentId picks the thread. Either may be null, in
	/// which case the attribute default text is "0".
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupForumListRequestProtocolModel : AbstractData {
		public GroupForumListRequestProtocolModel() : base() {}
		public override string ToString() { return "GroupForumListRequestProtocolModel{" + "skip=" + skip + ", " + "parentId=" + parentId + "}"; }

		[DataModelProperty(ID = 1, Name = "skip", Optional = true, DefaultValue = "0"), ProtoMember(1)] public int? skip;
		[DataModelProperty(ID = 2, Name = "pid", Optional = true, DefaultValue = "0"), ProtoMember(2)] public int? parentId;
	} // class GroupForumListRequestProtocolModel

	/// <summary>
	/// Forum page response. total is separate from messages.Count, so a page of 10 can report a
	/// total of 57.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupForumListResponseProtocolModel : AbstractData {
		public GroupForumListResponseProtocolModel() : base() {}
		/// <summary>
		/// As with any List&lt;T&gt;, messages prints as its type name rather than its entries.
		/// </summary>
		public override string ToString() { return "GroupForumListResponseProtocolModel{" + "messages=" + messages + ", " + "total=" + total + ", " + "lastReadGroupMessageTime=" + lastReadGroupMessageTime + ", " + "parentId=" + parentId + "}"; }

		[DataModelProperty(ID = 1, Name = "msgs"), ProtoMember(1)] public List<GroupMessageProtocolModel> messages;
		[DataModelProperty(ID = 2, Name = "total"), ProtoMember(2)] public int total;
		[DataModelProperty(ID = 3, Name = "gmsgtm"), ProtoMember(3)] public int lastReadGroupMessageTime;
		/// <summary>
		/// parentId is repeated here, so the reply can be matched to the
		/// GroupForumListRequestProtocolModel that asked for it.
		/// </summary>
		[DataModelProperty(ID = 4, Name = "pid", Optional = true, DefaultValue = "0"), ProtoMember(4)] public int? parentId;
	} // class GroupForumListResponseProtocolModel

	/// <summary>
	/// Group info request. An optional group id is followed by nullable bool flags, one per section
	/// of data.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupInfoRequestProtocolModel : AbstractData {
		public GroupInfoRequestProtocolModel() : base() {}
		public override string ToString() { return "GroupInfoRequestProtocolModel{" + "id=" + id + ", " + "rank=" + rank + ", " + "info=" + info + ", " + "ranks=" + ranks + ", " + "titles=" + titles + ", " + "members=" + members + ", " + "details=" + details + ", " + "description=" + description + ", " + "warHistory=" + warHistory + "}"; }

		[DataModelProperty(ID = 1, Name = "group", Optional = true, DefaultValue = "0"), ProtoMember(1)] public int? id;
		/// <summary>
		/// A bool? has three states: null (not sent), false and true. The attribute default text
		/// "false" does not turn null into false on the C# field.
		/// </summary>
		[DataModelProperty(ID = 2, Name = "rank", Optional = true, DefaultValue = "false"), ProtoMember(2)] public bool? rank;
		[DataModelProperty(ID = 3, Name = "info", Optional = true, DefaultValue = "false"), ProtoMember(3)] public bool? info;
		[DataModelProperty(ID = 4, Name = "ranks", Optional = true, DefaultValue = "false"), ProtoMember(4)] public bool? ranks;
		[DataModelProperty(ID = 5, Name = "titles", Optional = true, DefaultValue = "false"), ProtoMember(5)] public bool? titles;
		[DataModelProperty(ID = 6, Name = "members", Optional = true, DefaultValue = "false"), ProtoMember(6)] public bool? members;
		[DataModelProperty(ID = 7, Name = "details", Optional = true, DefaultValue = "false"), ProtoMember(7)] public bool? details;
		[DataModelProperty(ID = 8, Name = "desc", Optional = true, DefaultValue = "false"), ProtoMember(8)] public bool? description;
		[DataModelProperty(ID = 9, Name = "warHist", Optional = true, DefaultValue = "false"), ProtoMember(9)] public bool? warHistory;
	} // class GroupInfoRequestProtocolModel

	/// <summary>
	/// Group info response. group is a non-nullable reference without Optional in named form; the
	/// others are optional and may be null.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupInfoResponseProtocolModel : AbstractData {
		public GroupInfoResponseProtocolModel() : base() {}
		public override string ToString() { return "GroupInfoResponseProtocolModel{" + "group=" + group + ", " + "groupEmblem=" + groupEmblem + ", " + "groupId=" + groupId + ", " + "heroes=" + heroes + "}"; }

		/// <summary>
		/// This attribute uses positional arguments rather than named ones; the meaning of its
		/// flags lies with DataModelPropertyAttribute.
		/// </summary>
		[DataModelProperty(1, "group", false, true, false, false), ProtoMember(1)] public GroupProtocolModel group;
		[DataModelProperty(ID = 2, Name = "emblem", Optional = true), ProtoMember(2)] public GroupEmblemProtocolModel groupEmblem;
		[DataModelProperty(ID = 3, Name = "grId", Optional = true), ProtoMember(3)] public int? groupId;
		/// <summary>
		/// heroes is a repeated field, so when it is empty or absent the field reads back as null.
		/// </summary>
		[DataModelProperty(ID = 4, Name = "heroes", Optional = true), ProtoMember(4)] public List<HeroShortProtocolModel> heroes;
	} // class GroupInfoResponseProtocolModel

	/// <summary>
	/// Per-member record that wraps a GroupMemberProtocolModel with nullable rate and influence
	/// values and an optional list of region rewards.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupMemberDataProtocolModel : AbstractData {
		public GroupMemberDataProtocolModel() : base() {}
		public override string ToString() { return "GroupMemberDataProtocolModel{" + "member=" + member + ", " + "rate=" + rate + ", " + "influence=" + influence + ", " + "bonuses=" + bonuses + "}"; }

		[DataModelProperty(1, "member", false, true, false, false), ProtoMember(1)] public GroupMemberProtocolModel member;
		/// <summary>
		/// Unlike the other nullable numbers here, rate carries the attribute default text "-1".
		/// The field is still null until it is set or read.
		/// </summary>
		[DataModelProperty(ID = 2, Name = "rate", Optional = true, DefaultValue = "-1"), ProtoMember(2)] public long? rate;
		[DataModelProperty(ID = 3, Name = "inf", Optional = true, DefaultValue = "0"), ProtoMember(3)] public long? influence;
		[DataModelProperty(ID = 4, Name = "mapb", Optional = true), ProtoMember(4)] public List<RegionRewardProtocolModel> bonuses;
	} // class GroupMemberDataProtocolModel

	/// <summary>
	/// The member's rank id and policyMask, both plain ints. A value of 0 is indistinguishable from
	/// an absent field.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupMyRankProtocolModel : AbstractData {
		public GroupMyRankProtocolModel() : base() {}
		public override string ToString() { return "GroupMyRankProtocolModel{" + "rankId=" + rankId + ", " + "policyMask=" + policyMask + "}"; }

		[DataModelProperty(ID = 1, Name = "rid"), ProtoMember(1)] public int rankId;
		[DataModelProperty(ID = 2, Name = "policy"), ProtoMember(2)] public int policyMask;
	} // class GroupMyRankProtocolModel

	/// <summary>
	/// Event list request with paging skip and two sbyte filters, time and type.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupListEventsRequestProtocolModel : AbstractData {
		public GroupListEventsRequestProtocolModel() : base() {}
		public override string ToString() { return "GroupListEventsRequestProtocolModel{" + "skip=" + skip + ", " + "time=" + time + ", " + "type=" + type + "}"; }

		[DataModelProperty(ID = 1, Name = "skip", Optional = true, DefaultValue = "0"), ProtoMember(1)] public int? skip;
		/// <summary>
		/// sbyte limits time and type to -128 through 127. protobuf-net sign-extends negative
		/// values into ten-byte varints.
		/// </summary>
		[DataModelProperty(ID = 2, Name = "time", Optional = true, DefaultValue = "0"), ProtoMember(2)] public sbyte? time;
		[DataModelProperty(ID = 3, Name = "type", Optional = true, DefaultValue = "0"), ProtoMember(3)] public sbyte? type;
	} // class GroupListEventsRequestProtocolModel

	/// <summary>
	/// Event list response: one page of GroupEventProtocolModel entries plus the overall total.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupListEventsResponseProtocolModel : AbstractData {
		public GroupListEventsResponseProtocolModel() : base() {}
		public override string ToString() { return "GroupListEventsResponseProtocolModel{" + "messages=" + messages + ", " + "total=" + total + "}"; }

		[DataModelProperty(ID = 1, Name = "msgs"), ProtoMember(1)] public List<GroupEventProtocolModel> messages;
		[DataModelProperty(ID = 2, Name = "total"), ProtoMember(2)] public int total;
	} // class GroupListEventsResponseProtocolModel

	/// <summary>
	/// Error response carrying an optional lastGroupTime.
	/// GroupMembershipAddJoinFailResponseProtocolModel and
	/// GroupMembershipApproveJoinFailResponseProtocolModel have the same single field number and
	/// type, so their bytes decode the same way into any of the three.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupCommonErrorResponseProtocolModel : AbstractData {
		public GroupCommonErrorResponseProtocolModel() : base() {}
		public override string ToString() { return "GroupCommonErrorResponseProtocolModel{" + "lastGroupTime=" + lastGroupTime + "}"; }

		[DataModelProperty(ID = 1, Name = "grtm", Optional = true), ProtoMember(1)] public int? lastGroupTime;
	} // class GroupCommonErrorResponseProtocolModel

	/// <summary>
	/// Membership query that takes one nullable id.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupMembershipGetRequestProtocolModel : AbstractData {
		public GroupMembershipGetRequestProtocolModel() : base() {}
		public override string ToString() { return "GroupMembershipGetRequestProtocolModel{" + "id=" + id + "}"; }

		[DataModelProperty(ID = 1, Name = "id", Optional = true, DefaultValue = "0"), ProtoMember(1)] public int? id;
	} // class GroupMembershipGetRequestProtocolModel

	/// <summary>
	/// Join failure response whose only content is an optional lastGroupTime.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupMembershipAddJoinFailResponseProtocolModel : AbstractData {
		public GroupMembershipAddJoinFailResponseProtocolModel() : base() {}
		public override string ToString() { return "GroupMembershipAddJoinFailResponseProtocolModel{" + "lastGroupTime=" + lastGroupTime + "}"; }

		[DataModelProperty(ID = 1, Name = "grtm", Optional = true), ProtoMember(1)] public int? lastGroupTime;
	} // class GroupMembershipAddJoinFailResponseProtocolModel

	/// <summary>
	/// Join request naming the target group and an optional message, both of which may be null.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupMembershipAddJoinRequestProtocolModel : AbstractData {
		public GroupMembershipAddJoinRequestProtocolModel() : base() {}
		public override string ToString() { return "GroupMembershipAddJoinRequestProtocolModel{" + "groupId=" + groupId + ", " + "message='" + message + "'" + "}"; }

		[DataModelProperty(ID = 1, Name = "group", Optional = true, DefaultValue = "0"), ProtoMember(1)] public int? groupId;
		[DataModelProperty(ID = 2, Name = "msg", Optional = true), ProtoMember(2)] public string message;
	} // class GroupMembershipAddJoinRequestProtocolModel

	/// <summary>
	/// Approval failure response, laid out the same way as the other lastGroupTime responses.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupMembershipApproveJoinFailResponseProtocolModel : AbstractData {
		public GroupMembershipApproveJoinFailResponseProtocolModel() : base() {}
		public override string ToString() { return "GroupMembershipApproveJoinFailResponseProtocolModel{" + "lastGroupTime=" + lastGroupTime + "}"; }

		[DataModelProperty(ID = 1, Name = "grtm", Optional = true), ProtoMember(1)] public int? lastGroupTime;
	} // class GroupMembershipApproveJoinFailResponseProtocolModel

	/// <summary>
	/// Approval request that refers to a join request by a nullable id.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupMembershipApproveJoinRequestProtocolModel : AbstractData {
		public GroupMembershipApproveJoinRequestProtocolModel() : base() {}
		public override string ToString() { return "GroupMembershipApproveJoinRequestProtocolModel{" + "requestId=" + requestId + "}"; }

		[DataModelProperty(ID = 1, Name = "request", Optional = true, DefaultValue = "0"), ProtoMember(1)] public int? requestId;
	} // class GroupMembershipApproveJoinRequestProtocolModel

	/// <summary>
	/// Approval response echoing the join request id.
	/// </summary>
	[ProtoContract()]
    [DataModel()]
    public sealed class GroupMembershipApproveJoinResponseProtocolModel : AbstractData {
		public GroupMembershipApproveJoinResponseProtocolModel() : base() {}
		public override string ToString() { return "GroupMembershipApproveJoinResponseProtocolModel{" + "joinRequestId=" + joinRequestId + "}"; }

		/// <summary>
		/// joinRequestId is a plain int, unlike the nullable requestId in the request. An absent
		/// field reads as 0, so 0 cannot be told apart from a missing value.
		/// </summary>
		[DataModelProperty(ID = 1, Name = "id"), ProtoMember(1)] public int joinRequestId;
	} // class GroupMembershipApproveJoinResponseProtocolModel
} // namespace Logic.ProtocolModels
