/*
 * Protobuf request describing an item to get a hint for: every field except heroClassId is
 * nullable and can be left null, while heroClassId always holds a value, which is zero by default.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HintItemRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", true, false, false, false), ProtoMember(1)]
		public int? itemId;

		[DataModelProperty(2, "hid", true, false, false, false), ProtoMember(2)]
		public int? heroId;

		[DataModelProperty(3, "cid", false, false, false, false), ProtoMember(3)]
		public int heroClassId;

		[DataModelProperty(4, "pid", true, false, false, false), ProtoMember(4)]
		public int? protoId;

		[DataModelProperty(5, "lvl", true, false, false, false), ProtoMember(5)]
		public int? level;

		[DataModelProperty(6, "hlvl", true, false, false, false), ProtoMember(6)]
		public int? heroLevel;

		/// <summary>
		/// ups is a list of ints and may be null or empty; ToString shows only the List type name
		/// for it.
		/// </summary>
		[DataModelProperty(7, "ups", true, false, false, false), ProtoMember(7)]
		public List<int> ups;

		[DataModelProperty(8, "chrg", true, false, false, false), ProtoMember(8)]
		public int? chargeId;

		public override string ToString()
		{
			return "HintItemRequestProtocolModel{itemId=" + itemId + ", heroId=" + heroId + ", heroClassId=" + heroClassId + ", protoId=" + protoId + ", level=" + level + ", heroLevel=" + heroLevel + ", ups=" + ups + ", chargeId=" + chargeId + "}";
		}
	}
}
