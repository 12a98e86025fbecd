/*
 * Reports a confirmed invite inside a mail event, naming the other player by snName, in-game name
 * and numeric id, mapped to protobuf-net members 11 to 13.
 */
namespace Logic.ProtocolModels
{
	using proto.protobuf.util;
	using ProtoBuf;

	[ProtoContract, DataModel(0x20)]
	public sealed class HeroMailEventDataConfirmInviteProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "sn", false, false, false, false), ProtoMember(11)]
		public string snName;
		[ProtoMember(12), DataModelProperty(12, "in", false, false, false, false)]
		public string ingameName;
		[DataModelProperty(13, "id", false, false, false, false), ProtoMember(13)]
		public int playerId;

		public HeroMailEventDataConfirmInviteProtocolModel()
		{
		}

		public override string ToString()
		{
			// The strings are wrapped in single quotes and playerId is not, so the output reads
			// like snName='a', ingameName='b', playerId=5.
			return "HeroMailEventDataConfirmInviteProtocolModel{snName='" + this.snName + '\'' + ", ingameName='" + this.ingameName + '\'' + ", playerId=" + this.playerId + "} " + base.ToString();
		}
	}
}
