/*
 * Quest bet request with an optional quest id and bet, both nullable ints whose attributes name a
 * default of "0".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class BattleQuestBetRequestProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "id", true, defaultValue:"0")]
		public int? id;

		[ProtoMember(2), DataModelProperty(2, "bet", true, defaultValue:"0")]
		public int? bet;
		
		public BattleQuestBetRequestProtocolModel()
		{
		}
		
		/// <summary>
		/// Null fields print as empty values, not as the attribute default.
		/// </summary>
		public override string ToString()
		{
			return "BattleQuestBetRequestProtocolModel{" +
				"id=" + id +
				", bet=" + bet +
				'}';
		}
	}
}
