/*
 * Request record with three ints: startHour, endHour and timeZone, under keys hst, hend and tmz.
 * The class stores them exactly as given and applies no range check, so a window such as start 22
 * and end 6 passes through unchanged.
 */
using Logic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class WarImmunityRequestProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "hst", false, false, false, false)]
		public int startHour;

		[DataModelProperty(2, "hend", false, false, false, false), ProtoMember(2)]
		public int endHour;

		[ProtoMember(3), DataModelProperty(3, "tmz", false, false, false, false)]
		public int timeZone;

		public WarImmunityRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "WarImmunityRequestProtocolModel{startHour=" + this.startHour + ", endHour=" + this.endHour + ", timeZone=" + this.timeZone + '}';
		}
	}
}
