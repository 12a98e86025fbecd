/*
 * Carries per-unit stat and damage changes as a protobuf-net contract and data model, with
 * optional buff and absorb arrays and a readable ToString for logs. The id and flags fields are
 * plain values, while every stat and damage field is a nullable int that protobuf-net leaves off
 * the wire when null.
 */
using System.Text;
using JetBrains.Annotations;
using ProtoBuf;

namespace Logic.ProtocolModels {
	[DataModel, ProtoContract]
	public sealed class MechChangeProtocolModel : AbstractData {

		/// <summary>
		/// Each ProtoMember tag is the field's identity in the serialized form and matches the
		/// DataModelProperty index here; renumbering one breaks reading data written under the old
		/// number.
		/// </summary>
		[ProtoMember(1), DataModelProperty(1, "id", false, false, false, false)]
		public int id;

		[ProtoMember(2), DataModelProperty(2, "flags", false, false, false, false)]
		public long flags;

		[ProtoMember(3), DataModelProperty(3, "hp", true, false, false, false, "-1")]
		public int? hp;

		[ProtoMember(4), DataModelProperty(4, "hpMax", true, false, false, false, "-1")]
		public int? hpMax;

		[ProtoMember(5), DataModelProperty(5, "mana", true, false, false, false, "-1")]
		public int? mana;

		[ProtoMember(6), DataModelProperty(6, "manaMax", true, false, false, false, "-1")]
		public int? manaMax;

		[ProtoMember(7), DataModelProperty(7, "attack", true, false, false, false, "-1")]
		public int? attack;

		[ProtoMember(8), DataModelProperty(8, "defence", true, false, false, false, "-1")]
		public int? defence;

		/// <summary>
		/// The data model name "hit" differs from the field name hitDamage, and unlike the stat
		/// fields above, no extra string argument follows.
		/// </summary>
		[ProtoMember(9), DataModelProperty(9, "hit", true, false, false, false)]
		public int? hitDamage;

		[ProtoMember(10), DataModelProperty(10, "absorbed", true, false, false, false)]
		public int? absorbedDamage;

		[ProtoMember(11), DataModelProperty(11, "armored", true, false, false, false)]
		public int? armoredDamage;

		[ProtoMember(12), DataModelProperty(12, "reflected", true, false, false, false)]
		public int? reflectedDamage;

		/// <summary>
		/// The two array fields use tags 30 and 31, apart from the scalar tags 1 to 12.
		/// </summary>
		[ProtoMember(30), DataModelProperty(30, "buffs", true, false, false, false)]
		public MechBuffProtocolModel[] buffs;

		[ProtoMember(31), DataModelProperty(31, "absorbs", true, false, false, false)]
		public int[] absorbs;

		/// <summary>
		/// A null nullable field reaches StringBuilder.Append(object) as null and adds nothing, so
		/// an unset hp prints as "hp=,". Arrays print their type name, such as System.Int32[], not
		/// their elements.
		/// </summary>
		public override string ToString() {
			var sb = new StringBuilder();
			sb.Append("MechChangeProtocolModel{").Append("id=").Append(id).Append(", flags=").Append(flags).Append(", hp=")
			  .Append(hp).Append(", hpMax=").Append(hpMax).Append(", mana=").Append(mana).Append(", manaMax=").Append(manaMax)
			  .Append(", attack=").Append(attack).Append(", defence=").Append(defence).Append(", hitDamage=").Append(hitDamage)
			  .Append(", absorbedDamage=").Append(absorbedDamage).Append(", armoredDamage=").Append(armoredDamage).Append(", reflectedDamage=")
			  .Append(reflectedDamage).Append(", buffs=").Append(buffs).Append(", absorbs=").Append(absorbs).Append('}');
			return sb.ToString();
		}

	}
}
