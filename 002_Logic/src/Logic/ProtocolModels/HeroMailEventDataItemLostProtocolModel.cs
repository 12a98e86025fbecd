/*
 * Carries one item id for a mail event, as DataModel 34, which the base class includes under
 * protobuf tag 1034.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(34)]
	[ProtoContract]
	public sealed class HeroMailEventDataItemLostProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "iid", false, false, false, false)]
		[ProtoMember(11)]
		public int itemId;
		
		public override string ToString()
		{
			return "HeroMailEventDataItemLostProtocolModel{" +
			       "itemId=" + itemId +
			       "} " + base.ToString();
		}
	}
}
