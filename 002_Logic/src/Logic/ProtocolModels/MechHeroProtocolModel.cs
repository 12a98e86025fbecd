/*
 * Extends the unit model with hero-only data: mech id, equipment ids with their colors, class id
 * and sex, all tagged from 1001 upward.
 */
using System.Text;
using JetBrains.Annotations;
using ProtoBuf;

namespace Logic.ProtocolModels {
	[DataModel(1), ProtoContract]
	public sealed class MechHeroProtocolModel : MechUnitProtocolModel {

		[ProtoMember(1001), DataModelProperty(1001, "mechId", false, false, false, false)]
		public int mechId;

		[ProtoMember(1003), DataModelProperty(1003, "equip", false, false, false, false)]
		[CanBeNull]
		public short[] equip;

		/// <summary>
		/// The short and sbyte element types keep each entry small, and both arrays may be null.
		/// </summary>
		[ProtoMember(1004), DataModelProperty(1004, "colors", false, false, false, false)]
		[CanBeNull]
		public sbyte[] equipColors;

		[ProtoMember(1005), DataModelProperty(1005, "classID", false, false, false, false)]
		public int heroClassId;

		[ProtoMember(1006), DataModelProperty(1006, "sex", false, false, false, false, "-1")]
		public int sex;

		/// <summary>
		/// Hero fields are written first, then "} " and the base model's ToString, so one line
		/// shows both layers. Arrays print as type names.
		/// </summary>
		public override string ToString() {
			var sb = new StringBuilder();
			sb.Append("MechHeroProtocolModel{")
			  .Append("mechId=").Append(mechId)
			  .Append(", equip=").Append(equip)
			  .Append(", equipColors=").Append(equipColors)
			  .Append(", heroClassId=").Append(heroClassId)
			  .Append(", sex=").Append(sex)
			  .Append("} ").Append(base.ToString());
			return sb.ToString();
		}
	}
}
