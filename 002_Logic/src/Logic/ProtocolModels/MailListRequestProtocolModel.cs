/*
 * Mail list request with an int skip value and an sbyte type.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class MailListRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "skip", false, false, false, false), ProtoMember(1)]
		public int skip;

		/// <summary>
		/// Because type is an sbyte, its value must fit in -128..127.
		/// </summary>
		[DataModelProperty(2, "type", false, false, false, false), ProtoMember(2)]
		public sbyte type;

		public override string ToString()
		{
			return "MailListRequestProtocolModel{skip=" + skip + ", type=" + type + "}";
		}
	}
}
