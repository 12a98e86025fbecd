/*
 * Gives one participant's row in a tote's results: hero id, finishing place, two 64-bit event
 * values, and that participant's battles as ToteBattleProtocolModel entries.
 * ToteResultResponseProtocolModel carries a list of these rows.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// тотализатор. Одна строка результата боя.
	/// 
	/// </summary>
	[DataModel(Name = "ToteParticipantProtocolModel")]
	[ProtoContract]
	public sealed class ToteParticipantProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "id", DefaultValue = "0")]
		public int heroId;
		
		/// <summary>
		/// A short, so a place is limited to the range -32768 through 32767.
		/// </summary>
		[ProtoMember(2)]
		[DataModelProperty(Order = 2, Name = "pl", DefaultValue = "0")]
		public short place;
		
		[ProtoMember(3)]
		[DataModelProperty(Order = 3, Name = "ev", DefaultValue = "0")]
		public long toteEvents;
		
		[ProtoMember(4)]
		[DataModelProperty(Order = 4, Name = "ae", DefaultValue = "0")]
		public long commonHeroEvents;
		
		/// <summary>
		/// Unlike the scalar fields, this one declares no DefaultValue. The constructor does not
		/// create the list, so it is null until a value is assigned or decoded.
		/// </summary>
		[DataModelProperty(Order = 5, Name = "bt")]
		[ProtoMember(5)]
		public List<ToteBattleProtocolModel> battles;
	
		public ToteParticipantProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("ToteParticipantProtocolModel")
				.Append("{")
				.Append("heroId=").Append(heroId)
				.Append(", place=").Append(place)
				.Append(", toteEvents=").Append(toteEvents)
				.Append(", commonHeroEvents=").Append(commonHeroEvents)
				.Append(", battles=").Append(battles)
				.Append("}")
				.ToString();
		}
	}
}
