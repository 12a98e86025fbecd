/*
 * Wraps an event body as a mail subtype. The body is typed as the base event model, so any of its
 * subclasses can be assigned, and ToString chains to the mail header text.
 */
namespace Logic.ProtocolModels
{
	using proto.protobuf.util;
	using ProtoBuf;

	[DataModel(3), ProtoContract]
	public sealed class HeroMailEventsProtocolModel : HeroMailProtocolModel
	{
		[DataModelProperty(10, "desc", false, false, false, false), ProtoMember(10)]
		public HeroMailEventDataProtocolModel body;

		public HeroMailEventsProtocolModel()
		{
		}

		public override string ToString()
		{
			return "HeroMailEventsProtocolModel{body=" + this.body + "} " + base.ToString();
		}
	}
}
