/*
 * Quest list request with an optional force flag whose attribute default is "false".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class BattleQuestListRequestProtocolModel : AbstractData
	{
		/// <summary>
		/// Attribute order has no effect in C#; both attributes carry number 1, the same pairing of
		/// tag and key index used elsewhere.
		/// </summary>
		[DataModelProperty(1, "force", true, defaultValue:"false"), ProtoMember(1)]
		public bool? force;

		public BattleQuestListRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "BattleQuestListRequestProtocolModel{" +
			       "force=" + force +
			       '}';
		}
	}
}
