/*
 * Describes one mech field snapshot: an identifier, a state number with its next state time, a
 * turn counter, and the units of the left and right teams. All of these are serialized through
 * protobuf-net and the data model attributes.
 */
using System.Text;
using JetBrains.Annotations;
using ProtoBuf;

namespace Logic.ProtocolModels {
	[DataModel, ProtoContract]
	public sealed class MechFieldProtocolModel : AbstractData {

		[ProtoMember(1), DataModelProperty(1, "id", false, false, false, false)]
		[CanBeNull]
		public string id;

		[ProtoMember(2), DataModelProperty(2, "st", false, false, false, false)]
		public int state;

		[ProtoMember(3), DataModelProperty(3, "sttm", false, false, false, false)]
		public long nextStateTime;

		[ProtoMember(4), DataModelProperty(4, "turn", false, false, false, false)]
		public int turn;

		/// <summary>
		/// Both team arrays are marked CanBeNull, so callers must check them before iterating.
		/// </summary>
		[ProtoMember(10), DataModelProperty(10, "left", false, false, false, false)]
		[CanBeNull]
		public MechUnitProtocolModel[] leftTeam;

		[ProtoMember(11), DataModelProperty(11, "right", false, false, false, false)]
		[CanBeNull]
		public MechUnitProtocolModel[] rightTeam;

		/// <summary>
		/// Team arrays appear as their type name, not as lists of units, and a null id prints as
		/// id=''.
		/// </summary>
		public override string ToString() {
			var sb = new StringBuilder();
			sb.Append("MechFieldProtocolModel{")
			  .Append("id='").Append(id).Append('\'')
			  .Append(", state=").Append(state)
			  .Append(", nextStateTime=").Append(nextStateTime)
			  .Append(", turn=").Append(turn)
			  .Append(", leftTeam=").Append(leftTeam)
			  .Append(", rightTeam=").Append(rightTeam)
			  .Append('}');
			return sb.ToString();
		}
	}
}
