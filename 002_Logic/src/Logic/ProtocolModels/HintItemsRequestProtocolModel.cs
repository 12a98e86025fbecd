/*
 * Protobuf request without members, identified by its type only.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HintItemsRequestProtocolModel : AbstractData
	{
	}
}
