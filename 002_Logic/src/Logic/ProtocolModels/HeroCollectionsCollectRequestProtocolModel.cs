/*
 * Protobuf request without fields; its type alone is carried.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HeroCollectionsCollectRequestProtocolModel : AbstractData
	{
	}
}
