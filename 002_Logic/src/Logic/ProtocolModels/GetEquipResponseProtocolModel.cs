/*
 * Holds an equipClass, a list of EquipCostProtocolModel types and a list of purchased
 * HeroEquipProtocolModel items under tags 1 to 3. Unlike the request's field, equipClass here is a
 * plain sbyte and so is never null; ToString shows both lists by type name.
 */
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class GetEquipResponseProtocolModel : AbstractData
	{
		[ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "c", false, false, false, false)]
		public sbyte equipClass;

		[ProtoBuf.ProtoMember(2)]
		[DataModelProperty(2, "t", false, false, false, false)]
		public List<EquipCostProtocolModel> types;

		[ProtoBuf.ProtoMember(3)]
		[DataModelProperty(3, "p", false, false, false, false)]
		public List<HeroEquipProtocolModel> purchased;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"GetEquipResponseProtocolModel{equipClass=",
				this.equipClass,
				", types=",
				this.types,
				", purchased=",
				this.purchased,
				'}'
			});
		}
	}
}
