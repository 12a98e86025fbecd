/*
 * Holds an item id and its in-app name for a mail event, as DataModel 40 under base include tag
 * 1040. It matches the first two fields and tags of the DataModel 39 payload but has no time.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(40)]
	[ProtoContract]
	public sealed class HeroMailEventDataInAppSubscriptionExpiredProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "iid", false, false, false, false)]
		[ProtoMember(11)]
		public int itemId;
		
		[DataModelProperty(12, "ian", false, false, false, false)]
		[ProtoMember(12)]
		public string inAppName;
		
		public override string ToString()
		{
			return "HeroMailEventDataInAppSubscriptionExpiredProtocolModel{" +
			       "itemId=" + itemId +
			       ", inAppName='" + inAppName + '\'' +
			       "} " + base.ToString();
		}
	}
}
