/*
 * Reports the hero's energy after a restore request, together with a restore time and a current
 * time value.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Ответ от сервера. Результат запроса на восстановления энергии
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "UpdateHeroEnergyResponseProtocolModel")]
	public sealed class UpdateHeroEnergyResponseProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "energy")]
		public int energy;
		
		[ProtoMember(2)]
		[DataModelProperty(Order = 2, Name = "ret")]
		public int restoreEnergyTime;
		
		/// <summary>
		/// Typed long, unlike the other two fields. An int caps at 2,147,483,647, which counted in
		/// milliseconds is only about 24.8 days; 64 bits reach far beyond that.
		/// </summary>
		[ProtoMember(3)]
		[DataModelProperty(Order = 3, Name = "tm")]
		public long currentTimeMillis;
	
		public UpdateHeroEnergyResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("UpdateHeroEnergyResponseProtocolModel")
				.Append("{")
				.Append("energy=").Append(energy)
				.Append(", restoreEnergyTime=").Append(restoreEnergyTime)
				.Append(", currentTimeMillis=").Append(currentTimeMillis)
				.Append("}")
				.ToString();
		}
	}
}
