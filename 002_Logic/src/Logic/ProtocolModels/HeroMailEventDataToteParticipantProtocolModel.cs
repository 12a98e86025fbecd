/*
 * Carries only a tote id for a mail event, as DataModel 43 under base include tag 1043. Tag 11
 * matches the toteId tag of the DataModel 42 payload.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(43)]
	[ProtoContract]
	public sealed class HeroMailEventDataToteParticipantProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "id", false, false, false, false)]
		[ProtoMember(11)]
		public int toteId;
		
		public override string ToString()
		{
			return "HeroMailEventDataToteParticipantProtocolModel{" +
			       "toteId=" + toteId +
			       "} " + base.ToString();
		}
	}
}
