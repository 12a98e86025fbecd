/*
 * Rating rank request with an event name, a level and an optional rewards flag.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class PromoEventRatingRankRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "name", true, false, false, false), ProtoMember(1)]
		public string eventName;

		[DataModelProperty(2, "lvl", false, false, false, false), ProtoMember(2)]
		public int level;

		/// <summary>
		/// rewards is a bool?, so it has three states: true, false, and null when not sent. level
		/// is a plain int and reads as 0 when missing.
		/// </summary>
		[DataModelProperty(3, "rewards", true, false, false, false), ProtoMember(3)]
		public bool? rewards;

		public override string ToString()
		{
			return "PromoEventRatingRankRequestProtocolModel{eventName=" + eventName + ", level=" + level + ", rewards=" + rewards + "}";
		}
	}
}
