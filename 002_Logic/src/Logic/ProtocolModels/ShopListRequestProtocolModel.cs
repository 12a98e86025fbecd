/*
 * Asks for a shop list by a signed byte type, from -128 to 127, and an int filter, in fields 1 and
 * 2.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class ShopListRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "type", false, false, false, false), ProtoMember(1)]
		public sbyte type;

		[DataModelProperty(2, "filter", false, false, false, false), ProtoMember(2)]
		public int filter;

		public override string ToString()
		{
			return "ShopListRequestProtocolModel{type=" + type + ", filter=" + filter + "}";
		}
	}
}
