/*
 * Adds one TaskQuestProtocolModel under tag 20 to the partial response base; ToString prints it
 * followed by the base text.
 */
namespace Logic.ProtocolModels
{
	[DataModel(6)]
	[ProtoBuf.ProtoContract]
	public sealed class PartialTaskQuestProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "quest", false, true, false, false)]
		[ProtoBuf.ProtoMember(20)]
		public TaskQuestProtocolModel quest;

		public override string ToString()
		{
			return "PartialTaskQuestProtocolModel{quest=" + quest + "} " + base.ToString();
		}
	}
}
