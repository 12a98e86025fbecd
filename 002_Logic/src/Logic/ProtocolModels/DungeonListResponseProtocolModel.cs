/*
 * Wraps a list of HeroDungeonProtocolModel records under tag 1; ToString shows the List's type
 * name, not the dungeons inside it.
 */
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class DungeonListResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "list", false, false, false, false)]
		[ProtoBuf.ProtoMember(1)]
		public List<HeroDungeonProtocolModel> list;

		public override string ToString()
		{
			return "DungeonListResponseProtocolModel{list=" + this.list + '}';
		}
	}
}
