/*
 * Battle step response wrapping one managed battle data model, which ToString prints through that
 * model's own ToString.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class BattleNextStepResponseProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "managedBattleData", true, isComplexProperty:true)]
		public ManagedBattleDataProtocolModel managedBattleData;

		public BattleNextStepResponseProtocolModel()
		{
		}

		/// <summary>
		/// A null managedBattleData prints as an empty value.
		/// </summary>
		public override string ToString()
		{
			return "BattleNextStepResponseProtocolModel{" +
				"managedBattleData=" + managedBattleData +
				'}';
		}
	}
}
