/*
 * Holds a unit's base attack, defence and crit as plain ints serialized under tags 1 to 3, with a
 * ToString for logs.
 */
using System.Text;
using JetBrains.Annotations;
using ProtoBuf;

namespace Logic.ProtocolModels {
	[DataModel, ProtoContract]
	public sealed class MechUnitBaseProtocolModel : AbstractData {

		[ProtoMember(1), DataModelProperty(1, "atk", false, false, false, false)]
		public int attack;

		[ProtoMember(2), DataModelProperty(2, "def", false, false, false, false)]
		public int defence;

		[ProtoMember(3), DataModelProperty(3, "crit", false, false, false, false)]
		public int crit;

		/// <summary>
		/// All three fields are non-nullable, so each always prints as a number, 0 when never set.
		/// </summary>
		public override string ToString() {
			var sb = new StringBuilder();
			sb.Append("MechUnitBaseProtocolModel{")
			  .Append("attack=").Append(attack)
			  .Append(", defence=").Append(defence)
			  .Append(", crit=").Append(crit)
			  .Append('}');
			return sb.ToString();
		}
	}
}
