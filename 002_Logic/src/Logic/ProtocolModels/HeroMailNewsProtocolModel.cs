/*
 * Mail subtype whose body holds news data under protobuf-net member 10. The base class registers
 * it with ProtoInclude 0x3ec, and ToString appends the header text after the body.
 */
namespace Logic.ProtocolModels
{
	using proto.protobuf.util;
	using ProtoBuf;

	[DataModel(4), ProtoContract]
	public sealed class HeroMailNewsProtocolModel : HeroMailProtocolModel
	{
		[DataModelProperty(10, "desc", false, false, false, false), ProtoMember(10)]
		public HeroMailNewsDataProtocolModel body;

		public HeroMailNewsProtocolModel()
		{
		}

		public override string ToString()
		{
			return "HeroMailNewsProtocolModel{body=" + this.body + "} " + base.ToString();
		}
	}
}
