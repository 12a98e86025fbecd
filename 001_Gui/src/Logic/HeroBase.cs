/*
 * Hero base stats, filled from a battle serializer.
 */
using System;

namespace Logic
{
    public class HeroBase : Base_RPG_Params
    {

        public HeroBase() : base()
        {
        }

        public virtual void init(BattleSerializer.HeroBaseSerializer data)
        {
            // A null serializer leaves the current stats unchanged.
            if (data == null)
                return;

            str = data.Str;
            dex = data.Dex;
            vit = data.Vit;
            talent = data.Talent;
        }

        /// <summary>
        /// Returns the largest of str, dex, vit and talent; for example, 3, 9, 5 and 2 give 9.
        /// </summary>
        public int maxParamValue()
        {
            return Math.Max(Int32.MinValue, Math.Max(str, Math.Max(dex, Math.Max(vit, talent))));
        }

        /// <summary>
        /// True only when all four stats are zero.
        /// </summary>
        public bool isEmpty()
        {
            return (str == 0 && dex == 0 && vit == 0 && talent == 0);
        }
    }
}
