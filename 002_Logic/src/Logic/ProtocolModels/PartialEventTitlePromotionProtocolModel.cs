/*
 * Reports an event title promotion as a partial response. It carries the new group id and level,
 * the old level, the rating members and a protection flag, under protobuf-net tags 100 to 104.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(33), ProtoContract, Serializable]
	public sealed class PartialEventTitlePromotionProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(100, "gid", false, false, false, false), ProtoMember(100)]
		public int newTitleGroupId;

		[DataModelProperty(101, "ttl", false, false, false, false), ProtoMember(101)]
		public int newTitleLevel;

		[DataModelProperty(102, "ttl_old", false, false, false, false), ProtoMember(102)]
		public int oldTitleLevel;

		/// <summary>
		/// List.ToString gives only the list's type name, so ToString shows no member entries. A
		/// null list prints as empty text.
		/// </summary>
		[DataModelProperty(103, "members", false, false, false, false), ProtoMember(103)]
		public List<RatingDataProtocolModel> members;

		[DataModelProperty(104, "prt", false, false, false, false), ProtoMember(104)]
		public bool wasProtected;

		public override string ToString()
		{
			object[] args = new object[]
			{
				"PartialEventTitlePromotionProtocolModel{newTitleGroupId=",
				newTitleGroupId,
				", newTitleLevel=",
				newTitleLevel,
				", oldTitleLevel=",
				oldTitleLevel,
				", members=",
				members,
				", wasProtected=",
				wasProtected,
				"} ",
				base.ToString()
			};
			return string.Concat(args);
		}
	}
}
