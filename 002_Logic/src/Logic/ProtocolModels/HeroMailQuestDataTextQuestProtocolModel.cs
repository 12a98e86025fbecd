/*
 * Subclass of HeroMailQuestDataProtocolModel, tagged DataModel(2), that adds no fields.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(2), ProtoContract]
	public sealed class HeroMailQuestDataTextQuestProtocolModel : HeroMailQuestDataProtocolModel
	{
	}
}
