/*
 * Response carrying a list of short values under protobuf tag 1 and DataModel key "list". The
 * field has no initializer, so it stays null until a payload or a caller fills it.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class BattleConditionsListResponseProtocolModel : AbstractData
	{
		public BattleConditionsListResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "BattleConditionsListResponseProtocolModel{list=" + list + '}';
		}

		[DataModelProperty(1, "list", false, false, false, false)]
		[ProtoMember(1)]
		public List<short> list;
	}
}
