/*
 * Carries one item id for a mail event, as DataModel 36 under base include tag 1036. It has the
 * same shape as DataModel 34 but is a different subtype.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(36)]
	[ProtoContract]
	public sealed class HeroMailEventDataItemWillLostProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "iid", false, false, false, false)]
		[ProtoMember(11)]
		public int itemId;
		
		public override string ToString()
		{
			return "HeroMailEventDataItemWillLostProtocolModel{" +
			       "itemId=" + itemId +
			       "} " + base.ToString();
		}
	}
}
