/*
 * Protobuf response declaring no fields, so only its type is carried.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HeroCollectionsGameFieldResponseProtocolModel : AbstractData
	{
	}
}
