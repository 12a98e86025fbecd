/*
 * Holds five integer values for a level-up: strength, dexterity, vitality, talent, and an ability
 * id. None is nullable, so any missing tag reads as 0.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class LevelUpProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "str", false, false, false, false)]
		public int strength;
		
		[ProtoMember(2)]
		[DataModelProperty(2, "dex", false, false, false, false)]
		public int dexterity;
		
		[ProtoMember(3)]
		[DataModelProperty(3, "vit", false, false, false, false)]
		public int vitality;
		
		[ProtoMember(4)]
		[DataModelProperty(4, "talent", false, false, false, false)]
		public int talent;
		
		/// <summary>
		/// The serialized key is "protoId" although the field is abilityId. Key-based readers must
		/// use "protoId".
		/// </summary>
		[ProtoMember(5)]
		[DataModelProperty(5, "protoId", false, false, false, false)]
		public int abilityId;
		
		public override string ToString()
		{
			return "LevelUpProtocolModel{" +
				"strength=" + strength +
				", dexterity=" + dexterity +
				", vitality=" + vitality +
				", talent=" + talent +
				", abilityId=" + abilityId +
				"}";
		}
	}
}
