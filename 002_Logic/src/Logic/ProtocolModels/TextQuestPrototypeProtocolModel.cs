/*
 * Holds a text quest prototype id under protobuf-net tag 1. ToString appends the id and a closing
 * brace.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract, Serializable]
	public sealed class TextQuestPrototypeProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int id;

		public override string ToString()
		{
			return "TextQuestPrototypeProtocolModel{id=" + id + '}';
		}
	}
}
