/*
 * Describes one active tote as an id plus a battle time. It is the element type of the list in
 * ToteActiveResponseProtocolModel.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// тотализатор. Модель тотализатора
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "ToteActiveInfoProtocolModel")]
	public sealed class ToteActiveInfoProtocolModel : AbstractData
	{
		
		[DataModelProperty(Order = 1, Name = "id", DefaultValue = "0")]
		[ProtoMember(1)]
		public int id;
		
		/// <summary>
		/// Its protobuf tag is 3, matching its DataModel Order. The wire format matches fields by
		/// these numbers, so they must not be renumbered.
		/// </summary>
		[ProtoMember(3)]
		[DataModelProperty(Order = 3, Name = "bt", DefaultValue = "0")]
		public int battleTime;
	
		public ToteActiveInfoProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("ToteActiveInfoProtocolModel")
				.Append("{")
				.Append("id=").Append(id)
				.Append(", battleTime=").Append(battleTime)
				.Append("}")
				.ToString();
		}
	}
}
