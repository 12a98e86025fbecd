/*
 * Protobuf contract for one entry; each field's DataModelProperty index matches its ProtoMember
 * number, and the string beside that index is the field's short key.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class ActiveSnDataEntryProtocolModel : AbstractData
	{
		[DataModelProperty(1, "sn", false, false, false, false), ProtoMember(1)]
		public sbyte snIndex;

		[DataModelProperty(2, "name", true, false, false, false), ProtoMember(2)]
		public string snName;

		[DataModelProperty(3, "id", true, false, false, false), ProtoMember(3)]
		public string snId;

		public override string ToString()
		{
			return "ActiveSnDataEntryProtocolModel{snIndex=" + snIndex + ", snName=" + snName + ", snId=" + snId + "}";
		}
	}
}
