/*
 * Holds a full hero record as a protobuf-net contract: identity, appearance and equipment, studio
 * settings, slot counts, trophies, and three nested sub-models. Each field's ProtoMember number is
 * its wire tag. The first argument of DataModelProperty repeats that number next to a short key
 * string, which often differs from the C# field name (for example "nws" for lastNewsTime).
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class HeroProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int id;
		
		[ProtoMember(2)]
		[DataModelProperty(2, "name", false, false, false, false)]
		public string name;
		
		[ProtoMember(3)]
		[DataModelProperty(3, "sex", false, false, false, false)]
		public sbyte sex;
		
		[ProtoMember(4)]
		[DataModelProperty(4, "classID", false, false, false, false)]
		public int classId;
		
		[ProtoMember(5)]
		[DataModelProperty(5, "equip", true, false, false, false)]
		public List<short> equipment;
		
		[ProtoMember(6)]
		[DataModelProperty(6, "colors", false, false, false, false)]
		public sbyte[] equipColors;
		
		/// <summary>
		/// Tag 7 is skipped here, and so are 13 and 17 to 21. A new field must take a number not
		/// already present in this class. Renumbering an existing field moves its wire tag, so data
		/// written under the old tag will no longer land in it.
		/// </summary>
		[ProtoMember(8)]
		[DataModelProperty(8, "floor", false, false, false, false)]
		public sbyte studioFloor;
		
		[ProtoMember(9)]
		[DataModelProperty(9, "wall", false, false, false, false)]
		public sbyte studioWall;
		
		[ProtoMember(10)]
		[DataModelProperty(10, "ceil", false, false, false, false)]
		public sbyte studioCeil;
		
		[ProtoMember(11)]
		[DataModelProperty(11, "nws", false, false, false, false)]
		public int lastNewsTime;
		
		/// <summary>
		/// Nullable, so protobuf-net writes nothing while it is null, and the field stays null when
		/// the tag is absent on read. This keeps "not sent" apart from 0.
		/// </summary>
		[ProtoMember(12)]
		[DataModelProperty(12, "slots", true, false, false, false)]
		public int? backpackSlotCount;
		
		[ProtoMember(14)]
		[DataModelProperty(14, "bts", true, false, false, false)]
		public int? battleSlotCount;
		
		[ProtoMember(15)]
		[DataModelProperty(15, "trophies", true, false, false, false)]
		public List<TrophyProtocolModel> trophies;
		
		[ProtoMember(16)]
		[DataModelProperty(16, "ctm", false, false, false, false)]
		public int creationTime;
		
		[ProtoMember(22)]
		[DataModelProperty(22, "conversion", false, true, false, false)]
		public HeroConversionProtocolModel conversion;
		
		[ProtoMember(23)]
		[DataModelProperty(23, "header", false, true, false, false)]
		public HeroHeaderProtocolModel header;
		
		[ProtoMember(24)]
		[DataModelProperty(24, "body", false, true, false, false)]
		public HeroBodyProtocolModel body;
		
		/// <summary>
		/// Builds a debug string by plain concatenation. Null strings and null nullable values
		/// print as empty. List and array fields print their type name rather than their items, and
		/// nested models print through their own ToString.
		/// </summary>
		public override string ToString()
		{
			return "HeroProtocolModel{" +
				"id=" + id +
				", name=\'" + name + "\'" +
				", sex=" + sex +
				", classId=" + classId +
				", equipment=" + equipment +
				", equipColors=" + equipColors +
				", studioFloor=" + studioFloor +
				", studioWall=" + studioWall +
				", studioCeil=" + studioCeil +
				", lastNewsTime=" + lastNewsTime +
				", backpackSlotCount=" + backpackSlotCount +
				", battleSlotCount=" + battleSlotCount +
				", trophies=" + trophies +
				", creationTime=" + creationTime +
				", conversion=" + conversion +
				", header=" + header +
				", body=" + body +
				"}";
		}
	}
}
