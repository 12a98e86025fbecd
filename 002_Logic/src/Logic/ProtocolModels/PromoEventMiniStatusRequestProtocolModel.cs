/*
 * Request that names a promo event by a string. If eventName is null, ToString prints "eventName="
 * with no value.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class PromoEventMiniStatusRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "name", true, false, false, false), ProtoMember(1)]
		public string eventName;

		public override string ToString()
		{
			return "PromoEventMiniStatusRequestProtocolModel{eventName=" + eventName + "}";
		}
	}
}
