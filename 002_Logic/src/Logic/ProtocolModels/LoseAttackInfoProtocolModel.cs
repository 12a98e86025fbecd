/*
 * Records one lost attack: the attacker's short hero summary, the money lost, and two optional
 * flags. The flags are nullable, so an absent tag reads as null rather than false.
 */
using ProtoBuf;
using Logic.ProtocolModels;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class LoseAttackInfoProtocolModel : AbstractData
	{
		/// <summary>
		/// Nested HeroShortProtocolModel under tag 1. It is null if the tag is absent, and ToString
		/// then prints nothing after "attacker=".
		/// </summary>
		[ProtoMember(1)]
		[DataModelProperty(1, "a", false, false, false, false)]
		public HeroShortProtocolModel attacker;
		
		[ProtoMember(2)]
		[DataModelProperty(2, "m", false, false, false, false)]
		public int lostMoney;
		
		[ProtoMember(3)]
		[DataModelProperty(3, "r", true, false, false, false)]
		public bool? canRevenge;
		
		[ProtoMember(4)]
		[DataModelProperty(4, "b", true, false, false, false)]
		public bool? isBestRobbery;
		
		public override string ToString()
		{
			return "LoseAttackInfoProtocolModel{" +
				"attacker=" + attacker +
				", lostMoney=" + lostMoney +
				", canRevenge=" + canRevenge +
				", isBestRobbery=" + isBestRobbery +
				"}";
		}
	}
}
