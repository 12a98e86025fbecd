/*
 * Holds a text quest reward id under protobuf-net tag 1. For id 4, ToString gives
 * TextQuestRewardProtocolModel{id=4}.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract, Serializable]
	public sealed class TextQuestRewardProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int id;

		public override string ToString()
		{
			return "TextQuestRewardProtocolModel{id=" + id + '}';
		}
	}
}
