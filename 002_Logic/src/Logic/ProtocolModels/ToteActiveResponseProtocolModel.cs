/*
 * Wraps the list of active totes the server returns. Each element is a
 * ToteActiveInfoProtocolModel, serialized in the repeated protobuf field 1.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// тотализатор. Ответ тотализаторов.
	/// 
	/// </summary>
	[DataModel(Name = "ToteActiveResponseProtocolModel")]
	[ProtoContract]
	public sealed class ToteActiveResponseProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "tts")]
		public List<ToteActiveInfoProtocolModel> totes;
	
		public ToteActiveResponseProtocolModel()
		{
		}
		
		/// <summary>
		/// Appending the list prints the List type name rather than its items. A null list prints
		/// nothing after "totes=".
		/// </summary>
		public override string ToString()
		{
			return new StringBuilder()
				.Append("ToteActiveResponseProtocolModel")
				.Append("{")
				.Append("totes=").Append(totes)
				.Append("}")
				.ToString();
		}
	}
}
