/*
 * Mail subtype whose body holds quest data under protobuf-net member 10. The base class registers
 * it with ProtoInclude 0x3ea, and ToString appends the header text after the body.
 */
namespace Logic.ProtocolModels
{
	using proto.protobuf.util;
	using ProtoBuf;

	[DataModel(2), ProtoContract]
	public sealed class HeroMailQuestProtocolModel : HeroMailProtocolModel
	{
		[ProtoMember(10), DataModelProperty(10, "desc", false, false, false, false)]
		public HeroMailQuestDataProtocolModel body;

		public HeroMailQuestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "HeroMailQuestProtocolModel{body=" + this.body + "} " + base.ToString();
		}
	}
}
