/*
 * Carries one achievement as a partial response under protobuf-net tag 100. ToString prints the
 * achievement, then the base class text.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(40), ProtoContract, Serializable]
	public sealed class PartialAchievementProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(100, "achievement", false, true, false, false), ProtoMember(100)]
		public AchievementProtocolModel achievement;

		public override string ToString()
		{
			return "PartialAchievementProtocolModel{achievement=" + achievement + "} " + base.ToString();
		}
	}
}
