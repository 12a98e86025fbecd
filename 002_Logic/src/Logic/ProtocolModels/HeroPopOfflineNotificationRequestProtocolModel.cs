/*
 * Request record carrying a single long notification id under protobuf number 1 and key id;
 * ToString prints it as notificationId=<value>.
 */
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[global::ProtoBuf.ProtoContract, DataModel]
	public sealed class HeroPopOfflineNotificationRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), global::ProtoBuf.ProtoMember(1)]
		public long notificationId;

		public HeroPopOfflineNotificationRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "HeroPopOfflineNotificationRequestProtocolModel{notificationId=" + this.notificationId + '}';
		}
	}
}
