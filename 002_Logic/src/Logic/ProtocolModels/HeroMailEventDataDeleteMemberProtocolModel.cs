/*
 * Describes the removal of a member in a mail event. Every field is optional, covering the removed
 * hero (heroId, name), the group, and who made the change (changerId, changerName). The fields map
 * to protobuf-net members 11 to 15.
 */
namespace Logic.ProtocolModels
{
	using System;
	using proto.protobuf.util;
	using ProtoBuf;

	[ProtoContract, DataModel(3)]
	public sealed class HeroMailEventDataDeleteMemberProtocolModel : HeroMailEventDataProtocolModel
	{
		/// <summary>
		/// Nullable, so a missing id stays distinct from id 0, and ToString prints heroId= with an
		/// empty value in that case.
		/// </summary>
		[ProtoMember(11), DataModelProperty(11, "hid", true, false, false, false)]
		public Nullable<int> heroId;
		[DataModelProperty(12, "n", true, false, false, false), ProtoMember(12)]
		public string name;
		[DataModelProperty(13, "grId", true, false, false, false), ProtoMember(13)]
		public Nullable<int> groupId;
		[ProtoMember(14), DataModelProperty(14, "chId", true, false, false, false)]
		public Nullable<int> changerId;
		[ProtoMember(15), DataModelProperty(15, "chn", true, false, false, false)]
		public string changerName;

		public HeroMailEventDataDeleteMemberProtocolModel()
		{
		}

		public override string ToString()
		{
			return "HeroMailEventDataDeleteMemberProtocolModel{heroId=" + this.heroId + ", name='" + this.name + '\'' + ", groupId=" + this.groupId + ", changerId=" + this.changerId + ", changerName='" + this.changerName + '\'' + "} " + base.ToString();
		}
	}
}
