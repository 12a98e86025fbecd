/*
 * Describes one bet: the hero backed, the event and the amount. It is the element type of every
 * stakes list in the tote request and response models.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// тотализатор. Модель одной ставки на тотализаторе.
	/// 
	/// </summary>
	[DataModel(Name = "ToteStakeProtocolModel")]
	[ProtoContract]
	public sealed class ToteStakeProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "id", DefaultValue = "0")]
		public int heroId;
		
		/// <summary>
		/// An sbyte, so the event id fits only the range -128 through 127.
		/// </summary>
		[ProtoMember(2)]
		[DataModelProperty(Order = 2, Name = "ev", DefaultValue = "0")]
		public sbyte eventId;
		
		[ProtoMember(3)]
		[DataModelProperty(Order = 3, Name = "vl", DefaultValue = "0")]
		public int value;
	
		public ToteStakeProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("ToteStakeProtocolModel")
				.Append("{")
				.Append("heroId=").Append(heroId)
				.Append(", eventId=").Append(eventId)
				.Append(", value=").Append(value)
				.Append("}")
				.ToString();
		}
	}
}
