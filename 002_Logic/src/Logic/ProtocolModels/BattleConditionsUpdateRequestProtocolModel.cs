/*
 * Request sending an updated tactic as a list of priority rows under tag 1. It uses the same row
 * type and key "tactic" as BattleConditionsTacticResponseProtocolModel.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class BattleConditionsUpdateRequestProtocolModel : AbstractData
	{
		public BattleConditionsUpdateRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "BattleConditionsUpdateRequestProtocolModel{tactic=" + tactic + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "tactic", false, false, false, false)]
		public List<BattlePriorityRowProtocolModel> tactic;
	}
}
