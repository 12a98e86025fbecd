/*
 * A chat notice of a superprize that always gives the hero's id and name, plus an optional box id,
 * item id and level. The three optional values are nullable and print as empty text in ToString
 * when they are absent.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class SuperprizeChatMessageProtocolModel : AbstractData
	{
		[DataModelProperty(1, "hid", false, false, false, false), ProtoMember(1)]
		public int heroId;

		[DataModelProperty(2, "name", true, false, false, false), ProtoMember(2)]
		public string heroName;

		[DataModelProperty(3, "box", true, false, false, false), ProtoMember(3)]
		public int? boxId;

		[DataModelProperty(4, "item", true, false, false, false), ProtoMember(4)]
		public int? itemId;

		[DataModelProperty(5, "lvl", true, false, false, false), ProtoMember(5)]
		public int? level;

		public override string ToString()
		{
			return "SuperprizeChatMessageProtocolModel{heroId=" + heroId + ", heroName=" + heroName + ", boxId=" + boxId + ", itemId=" + itemId + ", level=" + level + "}";
		}
	}
}
