/*
 * Collects the stats, item, ability and packed equipment of a hero being created. Server data is
 * merged in, and the getters expose the stats.
 */
using Logic.ProtocolModels;

namespace Logic
{
	public class HeroCreationData : IHeroBase
	{
		public int		itemId;
		public int		abilityId;
		public int		strength;
		public int		dexterity;
		public int		vitality;
		public int		talent;
		public short[]	packedEquip;
		public byte[]	packedEquipColors;

		public HeroCreationData()
		{
		}

		public void MergeData(HeroCreateDataProtocolModel data)
		{
			// On nullable values, > 0 is false for null, so the stats, item and ability are copied
			// only when all four stats are present and positive. If any stat is missing, all six
			// fields keep their old values.
			if (data.str > 0 &&
				data.dex > 0 &&
                data.talent > 0 &&
                data.vit > 0)
			{
                itemId = data.itemId != null ? data.itemId.Value : 0;
                abilityId = data.abilityId != null ? data.abilityId.Value : 0;
                
				strength = data.str != null ? data.str.Value : 0;
				dexterity = data.dex != null ? data.dex.Value : 0;
                talent = data.talent != null ? data.talent.Value : 0;
				vitality = data.vit != null ? data.vit.Value : 0;
			}

            // A missing equip list leaves the previous packedEquip in place; the colors list
            // follows the same rule below.
            if (data.equip != null)
            {
                packedEquip = new short[data.equip.Count];
                for(int i=0; i<data.equip.Count; i++)
                {
                    packedEquip[i] = data.equip[i];
                }
            }

            if (data.colors != null)
            {
                packedEquipColors = new byte[data.colors.Count];
                for (int i = 0; i < data.colors.Count; i++)
                {
                    packedEquipColors[i] = (byte)data.colors[i];
                }
            }
		}

		/// <summary>
		/// Clears every field, so the next MergeData starts from empty stats and no equipment.
		/// </summary>
		public void ResetData()
		{
			itemId = 0;
			abilityId = 0;
			strength = 0;
			dexterity = 0;
			vitality = 0;
			talent = 0;

			packedEquip = null;
            packedEquipColors = null;
		}

		public int getStrength()
		{
			return strength;
		}
		
		public int getDexterity()
		{
			return dexterity;
		}
		
		public int getVitality()
		{
			return vitality;
		}

		public int getTalent()
		{
			return talent;
		}
	}
}
