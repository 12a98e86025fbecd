/*
 * Response that wraps one battle turn snapshot at protobuf-net tag 1; ToString shows it through
 * that model's own ToString, or as empty text when it is null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class MechBattleInfoResponseProtocolModel : AbstractData
	{
		public MechBattleInfoResponseProtocolModel()
		{
		}

		[DataModelProperty(1, "mmb", false, false, false, false)]
		[ProtoMember(1)]
		public MechBattleTurnSnapshotProtocolModel mechBattle;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"MechBattleInfoResponseProtocolModel{mechBattle=",
				this.mechBattle,
				'}'
			});
		}
	}
}
