/*
 * Protobuf response pairing a CollectionItemProtocolModel with xElement, a nullable int under the
 * key "x"; a null xElement stays null and prints as empty text.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HeroCollectionsXelemResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "element", true, false, false, false), ProtoMember(1)]
		public CollectionItemProtocolModel element;

		[DataModelProperty(2, "x", true, false, false, false), ProtoMember(2)]
		public int? xElement;

		public override string ToString()
		{
			return "HeroCollectionsXelemResponseProtocolModel{element=" + element + ", xElement=" + xElement + "}";
		}
	}
}
