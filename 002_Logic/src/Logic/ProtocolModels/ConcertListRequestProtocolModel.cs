/*
 * Concert list request whose only content is a one-byte dummy value under key "d". It stays 0
 * unless a caller sets it.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class ConcertListRequestProtocolModel : AbstractData
	{
		public ConcertListRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertListRequestProtocolModel{dummy=" + dummy + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "d", false, false, false, false)]
		public sbyte dummy;
	}
}
