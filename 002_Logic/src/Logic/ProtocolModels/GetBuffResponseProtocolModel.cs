/*
 * Bundles three optional parts: a buff list, a character hint container and a
 * RestoreHintsProtocolModel, each left out of the protobuf-net encoding when null. ToString joins
 * their own text forms, and the buff list contributes only its type name.
 */
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class GetBuffResponseProtocolModel : AbstractData
	{
		[ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "buffs", true, false, false, false)]
		public List<BuffProtocolModel> buffs;

		[DataModelProperty(2, "hints", true, false, false, false)]
		[ProtoBuf.ProtoMember(2)]
		public CharacterHintContainerProtocolModel characterHints;

		[DataModelProperty(3, "rhnt", true, false, false, false)]
		[ProtoBuf.ProtoMember(3)]
		public RestoreHintsProtocolModel restoreHints;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"GetBuffResponseProtocolModel{buffs=",
				this.buffs,
				", characterHints=",
				this.characterHints,
				", restoreHints=",
				this.restoreHints,
				'}'
			});
		}
	}
}
