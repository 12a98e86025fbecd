/*
 * Reports a title group id as a partial response under protobuf-net tag 100. ToString prints the
 * id, then the base class text.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(32), ProtoContract, Serializable]
	public sealed class PartialEventTitleGroupProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(100, "gid", false, false, false, false), ProtoMember(100)]
		public int titleGroupId;

		public override string ToString()
		{
			return "PartialEventTitleGroupProtocolModel{titleGroupId=" + titleGroupId + "} " + base.ToString();
		}
	}
}
