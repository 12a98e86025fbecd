/*
 * Holds one character stat: base and total values, a localized name and description looked up at
 * construction, and the hints that add bonuses to it.
 */
namespace Logic
{
    using System.Collections.Generic;

    using Common;

    public class CharacterData
    {
        public int baseVal;
        public int totalVal;
        public string name;
        public string desc;

        public List<CharsHintData> hints;

        public CharacterData(string nameId, string descId)
        {
            this.name = TextManager.Singleton.GetText(nameId);
            this.desc = TextManager.Singleton.GetText(descId);
        }

        /// <summary>
        /// Sums count over the hints whose type is in types, and the break counts each hint once
        /// even if a type repeats. Types (1,2) over hints of type 1 count 5, type 3 count 2 and
        /// type 2 count 4 give 9. Null types or hints give 0.
        /// </summary>
        public int calcTotalBonus(params int[] types)
        {
            int bonus = 0;
            if(types != null && hints != null)
            {
                foreach(CharsHintData hint in hints)
                {
                    foreach(int itype in types)
                    {
                        if(hint.type == itype)
                        {
                            bonus += hint.count;
                            break;
                        }
                    }
                }
            }
            return bonus;
        } // calcTotalBonus
    }
}
