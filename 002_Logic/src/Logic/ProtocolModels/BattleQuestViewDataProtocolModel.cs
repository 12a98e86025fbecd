/*
 * Quest view data combining one quest model with friend and enemy opponent lists; both the view
 * response and the quest start response embed it.
 */
using System.Collections.Generic;
using ProtoBuf;

using proto.protobuf.util;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class BattleQuestViewDataProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "quest", false, true)]
		public BattleQuestProtocolModel quest;
		
		/// <summary>
		/// ToString shows only the list type names for friends and enemies, since List&lt;T&gt;
		/// does not override ToString.
		/// </summary>
		[ProtoMember(2), DataModelProperty(2, "f")]
		public List<BattleQuestOpponentProtocolModel> friends;
		
		[ProtoMember(3), DataModelProperty(3, "e")]
		public List<BattleQuestOpponentProtocolModel> enemies;
		
		public BattleQuestViewDataProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return "BattleQuestViewDataProtocolModel{" +
				"quest=" + quest +
				", friends=" + friends +
				", enemies=" + enemies +
				'}';
		}
	}
}
