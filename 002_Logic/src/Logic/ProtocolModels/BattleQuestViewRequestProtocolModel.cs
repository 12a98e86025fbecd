/*
 * Quest view request with one nullable id defaulting to "0" in its attribute; a null id prints as
 * an empty value in ToString.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class BattleQuestViewRequestProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "id", true, defaultValue:"0")]
		public int? id;

		public BattleQuestViewRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return "BattleQuestViewRequestProtocolModel{" +
				"id=" + id +
				'}';
		}
	}
}
