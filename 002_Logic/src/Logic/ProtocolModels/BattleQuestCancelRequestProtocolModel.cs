/*
 * Quest cancel request carrying a single nullable quest id whose attribute default is "0"; a null
 * id prints as an empty value in ToString.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class BattleQuestCancelRequestProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "id", true, defaultValue:"0")]
		public int? id;
		
		public BattleQuestCancelRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return "BattleQuestCancelRequestProtocolModel{" +
				"id=" + id +
				'}';
		}
	}
}
