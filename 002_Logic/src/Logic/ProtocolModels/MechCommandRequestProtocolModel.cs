/*
 * Wraps one mech command with an optional identifier string for sending as a protobuf message, and
 * renders both for logs.
 */
using System.Text;
using JetBrains.Annotations;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract, DataModel]
	public sealed class MechCommandRequestProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "gpi", false, false, false, false)]
		[CanBeNull]
		public string gpiId;
		
		/// <summary>
		/// Tag 10 leaves tags 2 to 9 unused; command is marked NotNull while gpiId may be null.
		/// </summary>
		[ProtoMember(10), DataModelProperty(10, "command", false, true, false, false)]
		[NotNull]
		public MechCommandProtocolModel command;

		/// <summary>
		/// A null gpiId prints as empty quotes, gpiId='', and the command is formatted by its own
		/// ToString.
		/// </summary>
		public override string ToString() {
			var sb = new StringBuilder();
			sb.Append("MechCommandRequestProtocolModel{")
			  .Append("gpiId='").Append(gpiId).Append('\'')
			  .Append(", command=").Append(command)
			  .Append('}');
			return sb.ToString();
		}
	}
}
