/*
 * Mail subtype whose body holds fight data under protobuf-net member 10. The base class registers
 * it with ProtoInclude 0x3e9, and ToString yields text such as
 * HeroMailFightProtocolModel{body=...} HeroMailProtocolModel{type=...}.
 */
namespace Logic.ProtocolModels
{
	using proto.protobuf.util;
	using ProtoBuf;

	[DataModel(1), ProtoContract]
	public sealed class HeroMailFightProtocolModel : HeroMailProtocolModel
	{
		[DataModelProperty(10, "desc", false, false, false, false), ProtoMember(10)]
		public HeroMailFightDataProtocolModel body;

		public HeroMailFightProtocolModel()
		{
		}

		public override string ToString()
		{
			return "HeroMailFightProtocolModel{body=" + this.body + "} " + base.ToString();
		}
	}
}
