/*
 * Quest start request holding one nullable quest id with an attribute default of "0"; a null id
 * prints as an empty value in ToString.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class BattleQuestStartRequestProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "id", true, defaultValue:"0")]
		public int? id;

		public BattleQuestStartRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return "BattleQuestStartRequestProtocolModel{" +
				"id=" + id +
				'}';
		}
	}
}
