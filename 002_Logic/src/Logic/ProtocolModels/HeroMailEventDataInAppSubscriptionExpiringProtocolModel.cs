/*
 * Holds an item id, an in-app name and an int time for a mail event, as DataModel 39 under base
 * include tag 1039. Its first two fields use the same tags as the DataModel 40 payload, and time
 * is added at tag 13.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(39)]
	[ProtoContract]
	public sealed class HeroMailEventDataInAppSubscriptionExpiringProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "iid", false, false, false, false)]
		[ProtoMember(11)]
		public int itemId;
		
		[DataModelProperty(12, "ian", false, false, false, false)]
		[ProtoMember(12)]
		public string inAppName;
		
		[DataModelProperty(13, "tm", false, false, false, false)]
		[ProtoMember(13)]
		public int time;
		
		public override string ToString()
		{
			return "HeroMailEventDataInAppSubscriptionExpiringProtocolModel{" +
			       "itemId=" + itemId +
			       ", inAppName='" + inAppName + '\'' +
			       ", time=" + time +
			       "} " + base.ToString();
		}
	}
}
