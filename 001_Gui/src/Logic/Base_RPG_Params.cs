/*
 * Carries the strength, dexterity, vitality and talent values bound from data and exposes them
 * through the IHeroBase getters. getId returns -1 because the record has no identity of its own.
 */
namespace Logic
{
    public class Base_RPG_Params : AbstractData, IHeroBase
    {   
		[PropertyBinder] public int		str;
		[PropertyBinder] public int		dex;
		[PropertyBinder] public int		vit;
        [PropertyBinder] public int     talent;

        public Base_RPG_Params()
        {   }

        public override int getId() { return -1; }

		public int getStrength()
		{
			return str;
		}

		public int getDexterity()
		{
			return dex;
		}

		public int getVitality()
		{
			return vit;
		}

		public int getTalent()
		{
			return talent;
		}
    }
}
