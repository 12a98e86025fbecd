/*
 * Holds the responses that each return one added black-list, enemy or friend entry, the enemy and
 * friend add requests with an optional id and comment, and a black-list listing request with an
 * optional skip count. Each is a separate protobuf-net contract that derives straight from
 * AbstractData, and each response has its single entry at tag 1.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class NoteAddBlackListResponseProtocolModel : AbstractData
	{
		public NoteAddBlackListResponseProtocolModel()
		{
		}

		/// <summary>
		/// Wraps one BlackListProtocolModel, which prints through its own ToString.
		/// </summary>
		[DataModelProperty(1, "bl", false, true, false, false)]
		[ProtoMember(1)]
		public BlackListProtocolModel blackList;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteAddBlackListResponseProtocolModel{blackList=",
				this.blackList,
				'}'
			});
		}
	}

	[DataModel]
	[ProtoContract]
	public sealed class NoteAddEnemyRequestProtocolModel : AbstractData
	{
		public NoteAddEnemyRequestProtocolModel()
		{
		}

		/// <summary>
		/// Nullable id with "0" as the attribute's extra argument; the friend request's id and the
		/// listing request's skip use the same pattern.
		/// </summary>
		[ProtoMember(1)]
		[DataModelProperty(1, "enemy", true, false, false, false, "0")]
		public int? enemyId;

		/// <summary>
		/// Optional comment; ToString prints a null comment as ''.
		/// </summary>
		[DataModelProperty(2, "comment", true, false, false, false)]
		[ProtoMember(2)]
		public string comment;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteAddEnemyRequestProtocolModel{enemyId=",
				this.enemyId,
				", comment='",
				this.comment,
				'\'',
				'}'
			});
		}
	}

	[DataModel]
	[ProtoContract]
	public sealed class NoteAddEnemyResponseProtocolModel : AbstractData
	{
		public NoteAddEnemyResponseProtocolModel()
		{
		}

		/// <summary>
		/// Returns one EnemyProtocolModel, including its optional time field.
		/// </summary>
		[DataModelProperty(1, "enemy", false, true, false, false)]
		[ProtoMember(1)]
		public EnemyProtocolModel enemy;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteAddEnemyResponseProtocolModel{enemy=",
				this.enemy,
				'}'
			});
		}
	}

	[ProtoContract]
	[DataModel]
	public sealed class NoteAddFriendRequestProtocolModel : AbstractData
	{
		public NoteAddFriendRequestProtocolModel()
		{
		}

		/// <summary>
		/// Nullable, so a request without an id omits tag 1, and ToString prints "friendId=" with
		/// nothing after it.
		/// </summary>
		[DataModelProperty(1, "friend", true, false, false, false, "0")]
		[ProtoMember(1)]
		public int? friendId;

		[DataModelProperty(2, "comment", true, false, false, false)]
		[ProtoMember(2)]
		public string comment;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteAddFriendRequestProtocolModel{friendId=",
				this.friendId,
				", comment='",
				this.comment,
				'\'',
				'}'
			});
		}
	}

	[DataModel]
	[ProtoContract]
	public sealed class NoteAddFriendResponseProtocolModel : AbstractData
	{
		public NoteAddFriendResponseProtocolModel()
		{
		}

		/// <summary>
		/// Returns one FriendProtocolModel, which has no time field, unlike the entry in the enemy
		/// response.
		/// </summary>
		[DataModelProperty(1, "friend", false, true, false, false)]
		[ProtoMember(1)]
		public FriendProtocolModel friend;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteAddFriendResponseProtocolModel{friend=",
				this.friend,
				'}'
			});
		}
	}

	[ProtoContract]
	[DataModel]
	public sealed class NoteListBlackListRequestProtocolModel : AbstractData
	{
		public NoteListBlackListRequestProtocolModel()
		{
		}

		/// <summary>
		/// Nullable int, so a request without a skip omits tag 1, and ToString then prints "skip="
		/// with nothing after it.
		/// </summary>
		[DataModelProperty(1, "skip", true, false, false, false, "0")]
		[ProtoMember(1)]
		public int? skip;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteListBlackListRequestProtocolModel{skip=",
				this.skip,
				'}'
			});
		}
	}
}
