/*
 * Response with one total count that cannot be null; a missing total reads as 0.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class MailCountImportantResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "total", false, false, false, false), ProtoMember(1)]
		public int total;

		public override string ToString()
		{
			return "MailCountImportantResponseProtocolModel{total=" + total + "}";
		}
	}
}
