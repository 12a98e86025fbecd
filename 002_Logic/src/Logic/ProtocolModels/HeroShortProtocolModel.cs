/*
 * Holds a compact hero summary as a protobuf-net contract: identity, level, appearance, battle
 * statistics, group membership, a few optional counters and the body sub-model. It reuses several
 * field names and keys from HeroProtocolModel under different tag numbers, so the two contracts
 * are not interchangeable on the wire. Tags 18, 19 and 22 to 29 are unused.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class HeroShortProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int id;
		
		[ProtoMember(2)]
		[DataModelProperty(2, "lvl", false, false, false, false)]
		public int level;
		
		[ProtoMember(3)]
		[DataModelProperty(3, "name", false, false, false, false)]
		public string name;
		
		[ProtoMember(4)]
		[DataModelProperty(4, "sex", false, false, false, false)]
		public sbyte sex;
		
		[ProtoMember(5)]
		[DataModelProperty(5, "classID", false, false, false, false)]
		public int classId;
		
		/// <summary>
		/// Same "equip" key and element type as equipment in HeroProtocolModel, but here it is tag
		/// 6 with the first flag false, while the full model has tag 5 with that flag true.
		/// </summary>
		[ProtoMember(6)]
		[DataModelProperty(6, "equip", false, false, false, false)]
		public List<short> equipment;
		
		[ProtoMember(7)]
		[DataModelProperty(7, "colors", false, false, false, false)]
		public sbyte[] equipColors;
		
		[ProtoMember(8)]
		[DataModelProperty(8, "wins", false, false, false, false)]
		public int wins;
		
		[ProtoMember(9)]
		[DataModelProperty(9, "loss", false, false, false, false)]
		public int losses;
		
		[ProtoMember(10)]
		[DataModelProperty(10, "fame", false, false, false, false)]
		public int fame;
		
		[ProtoMember(11)]
		[DataModelProperty(11, "loot", false, false, false, false)]
		public int totalLoot;
		
		[ProtoMember(12)]
		[DataModelProperty(12, "lost", false, false, false, false)]
		public int totalLost;
		
		/// <summary>
		/// The key "acc" differs from the field name vip. Anything that reads by key must look for
		/// "acc".
		/// </summary>
		[ProtoMember(13)]
		[DataModelProperty(13, "acc", false, false, false, false)]
		public bool vip;
		
		[ProtoMember(14)]
		[DataModelProperty(14, "grId", false, false, false, false)]
		public int groupId;
		
		/// <summary>
		/// Marked with the first flag true, unlike groupId. A hero with a groupId may therefore
		/// still arrive with groupName null, and ToString then prints it as ''.
		/// </summary>
		[ProtoMember(15)]
		[DataModelProperty(15, "gr", true, false, false, false)]
		public string groupName;
		
		[ProtoMember(16)]
		[DataModelProperty(16, "rate", false, false, false, false)]
		public int rate;
		
		[ProtoMember(17)]
		[DataModelProperty(17, "bts", true, false, false, false)]
		public int? battleSlotCount;
		
		/// <summary>
		/// Nullable, so a missing tag 20 leaves this null instead of 0.
		/// </summary>
		[ProtoMember(20)]
		[DataModelProperty(20, "evtl", true, false, false, false)]
		public int? eventTitleLevel;
		
		[ProtoMember(21)]
		[DataModelProperty(21, "ctm", false, false, false, false)]
		public int creationTime;
		
		/// <summary>
		/// Tag 30 is well above the other tags, so fields added before it can take 22 to 29 without
		/// renumbering body.
		/// </summary>
		[ProtoMember(30)]
		[DataModelProperty(30, "body", false, true, false, false)]
		public HeroBodyProtocolModel body;
		
		/// <summary>
		/// The name and groupName values are wrapped in single quotes, so a null prints as '' and
		/// an empty string prints the same way.
		/// </summary>
		public override string ToString()
		{
			return "HeroShortProtocolModel{" +
				"id=" + id +
				", level=" + level +
				", name=\'" + name + "\'" +
				", sex=" + sex +
				", classId=" + classId +
				", equipment=" + equipment +
				", equipColors=" + equipColors +
				", wins=" + wins +
				", losses=" + losses +
				", fame=" + fame +
				", totalLoot=" + totalLoot +
				", totalLost=" + totalLost +
				", vip=" + vip +
				", groupId=" + groupId +
				", groupName=\'" + groupName + "\'" +
				", rate=" + rate +
				", battleSlotCount=" + battleSlotCount +
				", eventTitleLevel=" + eventTitleLevel +
				", creationTime=" + creationTime +
				", body=" + body +
				"}";
		}
	}
}
