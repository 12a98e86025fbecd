/*
 * Holds one pet effect as three ints: id, type and level. All three read as 0 when their tag is
 * missing, so a zero id cannot be told apart from an absent one.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class PetEffectProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int id;
		
		[ProtoMember(2)]
		[DataModelProperty(2, "type", false, false, false, false)]
		public int type;
		
		[ProtoMember(3)]
		[DataModelProperty(3, "lvl", false, false, false, false)]
		public int level;
		
		public override string ToString()
		{
			return "PetEffectProtocolModel{" +
				"id=" + id +
				", type=" + type +
				", level=" + level +
				"}";
		}
	}
}
