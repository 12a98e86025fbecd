/*
 * Carries a clubId and a useReals flag; the flag's DataModelProperty key is "reals", the same key
 * ClubCooldownProtocolModel uses for its optional reals amount.
 */
namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class GroupClubUnlockRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "clubId", false, false, false, false)]
		[ProtoBuf.ProtoMember(1)]
		public int clubId;

		[DataModelProperty(2, "reals", false, false, false, false)]
		[ProtoBuf.ProtoMember(2)]
		public bool useReals;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"GroupClubUnlockRequestProtocolModel{clubId=",
				this.clubId,
				", useReals=",
				this.useReals,
				'}'
			});
		}
	}
}
