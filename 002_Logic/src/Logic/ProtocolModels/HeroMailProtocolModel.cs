/*
 * Base mail header shared by the fight, quest, events and news subtypes: a type code, an integer
 * time and an optional importance flag. protobuf-net uses the ProtoInclude tags to record which
 * subtype a serialized mail carries.
 */
namespace Logic.ProtocolModels
{
	using System;
	using proto.protobuf.util;
	using ProtoBuf;

	/// <summary>
	/// Tags 0x3e9 to 0x3ec (1001 to 1004) must stay unique and unchanged, because protobuf-net
	/// writes each subtype under that field number and existing data would otherwise not map back.
	/// </summary>
	[DataModel, ProtoContract, ProtoInclude(0x3e9, typeof(HeroMailFightProtocolModel)), ProtoInclude(0x3ea, typeof(HeroMailQuestProtocolModel)), ProtoInclude(0x3eb, typeof(HeroMailEventsProtocolModel)), ProtoInclude(0x3ec, typeof(HeroMailNewsProtocolModel))]
	public class HeroMailProtocolModel : AbstractData
	{
		[DataModelProperty(1, "type", false, false, false, true), ProtoMember(1)]
		public sbyte type;
		[ProtoMember(2), DataModelProperty(2, "tm", false, false, false, false)]
		public int time;
		[ProtoMember(3), DataModelProperty(3, "im", true, false, false, false, "false")]
		public Nullable<bool> important;

		public HeroMailProtocolModel()
		{
		}

		public override string ToString()
		{
			// Forms the tail of each subtype's ToString; important prints empty when it has no
			// value.
			return "HeroMailProtocolModel{type=" + this.type + ", time=" + this.time + ", important=" + this.important + '}';
		}
	}
}
