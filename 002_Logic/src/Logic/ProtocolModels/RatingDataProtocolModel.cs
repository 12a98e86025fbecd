/*
 * Holds one row of a rating table: an id, a name and a rate, plus optional fame, level, class,
 * sex, equipment, colours, group and status. The nullable members can be null and tell an absent
 * value from zero. The plain ints id, rate and groupId start at 0 when they are not in the
 * message. Each ProtoMember number equals the first DataModelProperty argument, and changing
 * either breaks messages that are already encoded.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class RatingDataProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int id;

		[DataModelProperty(2, "name", true, false, false, false), ProtoMember(2)]
		public string name;

		[DataModelProperty(3, "rate", false, false, false, false), ProtoMember(3)]
		public int rate;

		[DataModelProperty(4, "fame", true, false, false, false), ProtoMember(4)]
		public long? fame;

		[DataModelProperty(5, "lvl", true, false, false, false), ProtoMember(5)]
		public int? level;

		[DataModelProperty(6, "classId", true, false, false, false), ProtoMember(6)]
		public int? classId;

		[DataModelProperty(7, "sex", true, false, false, false), ProtoMember(7)]
		public int? sex;

		/// <summary>
		/// Equipment codes are shorts, while their colours come as a separate int array.
		/// </summary>
		[DataModelProperty(8, "equip", true, false, false, false), ProtoMember(8)]
		public List<short> equipment;

		[DataModelProperty(9, "colors", true, false, false, false), ProtoMember(9)]
		public int[] equipColors;

		[DataModelProperty(10, "gid", false, false, false, false), ProtoMember(10)]
		public int groupId;

		[DataModelProperty(11, "gname", true, false, false, false), ProtoMember(11)]
		public string groupName;

		[DataModelProperty(12, "size", true, false, false, false), ProtoMember(12)]
		public int? size;

		[DataModelProperty(13, "st", true, false, false, false), ProtoMember(13)]
		public int? status;

		[DataModelProperty(14, "stm", true, false, false, false), ProtoMember(14)]
		public int? statusTime;

		public override string ToString()
		{
			// equipment and equipColors print as their type names rather than their elements, and
			// null nullables add empty text.
			return "RatingDataProtocolModel{id=" + id + ", name=" + name + ", rate=" + rate + ", fame=" + fame + ", level=" + level + ", classId=" + classId + ", sex=" + sex + ", equipment=" + equipment + ", equipColors=" + equipColors + ", groupId=" + groupId + ", groupName=" + groupName + ", size=" + size + ", status=" + status + ", statusTime=" + statusTime + "}";
		}
	}
}
