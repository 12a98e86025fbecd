/*
 * Sends a list of ids for an equip change as a repeated int field. The constructor leaves the list
 * null, and ToString prints the List type name rather than the ids.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(Name = "UpdateHeroEquipRequestProtocolModel")]
	[ProtoContract]
	public sealed class UpdateHeroEquipRequestProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "ids")]
		public List<int> ids;
	
		public UpdateHeroEquipRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("UpdateHeroEquipRequestProtocolModel")
				.Append("{")
				.Append("ids=").Append(ids)
				.Append("}")
				.ToString();
		}
	}
}
