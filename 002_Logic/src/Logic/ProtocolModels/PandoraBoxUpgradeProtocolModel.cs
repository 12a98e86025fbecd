/*
 * Adds no fields of its own to ItemUpgradeProtocolModel. It exists as the subtype registered under
 * include tag 1011, and its ToString prints an empty brace pair followed by the base string.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(11)]
	[ProtoContract]
	public sealed class PandoraBoxUpgradeProtocolModel : ItemUpgradeProtocolModel
	{
		public override string ToString()
		{
			return "PandoraBoxUpgradeProtocolModel{" +
				"} " + base.ToString();
		}
	}
}
