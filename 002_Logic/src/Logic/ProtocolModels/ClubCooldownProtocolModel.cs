/*
 * Holds one club's cooldown record as a protobuf-net contract and a DataModel: a club id, an
 * unlock time and six optional int amounts, with ToString rendering every field as text. The group
 * club list, start and unlock responses each carry a list of these records.
 */
namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class ClubCooldownProtocolModel : AbstractData
	{
		/// <summary>
		/// Each DataModelProperty index equals the ProtoMember tag on the same field, so keep the
		/// two in step; never renumber a tag, since protobuf-net matches encoded fields by tag.
		/// </summary>
		[DataModelProperty(1, "clubId", false, false, false, false)]
		[ProtoBuf.ProtoMember(1)]
		public int clubId;

		[DataModelProperty(2, "tm", false, false, false, false)]
		[ProtoBuf.ProtoMember(2)]
		public int unlockTime;

		/// <summary>
		/// The six amounts are nullable, and protobuf-net leaves a null one out of the encoding.
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		[DataModelProperty(3, "money", true, false, false, false)]
		public int? money;

		[ProtoBuf.ProtoMember(4)]
		[DataModelProperty(4, "stars", true, false, false, false)]
		public int? stars;

		[ProtoBuf.ProtoMember(5)]
		[DataModelProperty(5, "reals", true, false, false, false)]
		public int? reals;

		[ProtoBuf.ProtoMember(6)]
		[DataModelProperty(6, "ads1", true, false, false, false)]
		public int? adScores1;

		[ProtoBuf.ProtoMember(7)]
		[DataModelProperty(7, "ads2", true, false, false, false)]
		public int? adScores2;

		[ProtoBuf.ProtoMember(8)]
		[DataModelProperty(8, "ads3", true, false, false, false)]
		public int? adScores3;

		public override string ToString()
		{
			// string.Concat turns a null nullable into empty text, so an unset money prints with
			// nothing after its sign, e.g. "money=, stars=5".
			return string.Concat(new object[]
			{
				"ClubCooldownProtocolModel{clubId=",
				this.clubId,
				", unlockTime=",
				this.unlockTime,
				", money=",
				this.money,
				", stars=",
				this.stars,
				", reals=",
				this.reals,
				", adScores1=",
				this.adScores1,
				", adScores2=",
				this.adScores2,
				", adScores3=",
				this.adScores3,
				'}'
			});
		}
	}
}
