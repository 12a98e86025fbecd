/*
 * Quest view response wrapping a single view data model; ToString delegates to that model, which
 * prints its quest and the type names of its lists.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class BattleQuestViewResponseProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "viewData", false, true)]
		public BattleQuestViewDataProtocolModel viewData;
		
		public BattleQuestViewResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return "BattleQuestViewResponseProtocolModel{" +
				"viewData=" + viewData +
				'}';
		}
	}
}
