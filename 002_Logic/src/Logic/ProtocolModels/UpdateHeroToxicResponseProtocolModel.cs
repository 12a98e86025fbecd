/*
 * Response record giving intoxication as a short (range -32768 to 32767) and toxicTime as an int,
 * under keys toxic and txtm; both read 0 when never assigned.
 */
using Logic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[global::ProtoBuf.ProtoContract, DataModel]
	public sealed class UpdateHeroToxicResponseProtocolModel : AbstractData
	{
		[global::ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "toxic", false, false, false, false)]
		public short intoxication;

		[global::ProtoBuf.ProtoMember(2)]
		[DataModelProperty(2, "txtm", false, false, false, false)]
		public int toxicTime;

		public UpdateHeroToxicResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "UpdateHeroToxicResponseProtocolModel{intoxication=" + this.intoxication + ", toxicTime=" + this.toxicTime + '}';
		}
	}
}
