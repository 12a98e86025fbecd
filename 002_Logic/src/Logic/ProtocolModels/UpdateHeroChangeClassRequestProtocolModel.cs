/*
 * Asks to change the hero's class, sending one int class id in protobuf field 1 under key "cid".
 * The field has no optional flag, so it reads 0 when absent.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(Name = "UpdateHeroChangeClassRequestProtocolModel")]
	[ProtoContract]
	public sealed class UpdateHeroChangeClassRequestProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "cid")]
		public int classId;
	
		public UpdateHeroChangeClassRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("UpdateHeroChangeClassRequestProtocolModel")
				.Append("{")
				.Append("classId=").Append(classId)
				.Append("}")
				.ToString();
		}
	}
}
