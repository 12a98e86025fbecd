/*
 * Binds a concert nomination row and derives its localization name and description keys from the
 * id.
 */
using static Logic.GameRender;

namespace Logic
{
    public class NominationData : AbstractData
    {
        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public int type;

        [PropertyBinder]public bool showBattle; 
        [PropertyBinder]public string resId;

        public override int getId()
        {
            return this.id;
        }

        /// <summary>
        /// Ids of zero or below give an empty string; others are padded to six digits, so 12 gives
        /// TBL_CONCERT_NOMINATION_000012_NAME.
        /// </summary>
        public static string getNominationTagName(int id)
        {
            string result;
            if (id <= 0)
            {
                result = string.Empty;
            }
            else
            {
                result = string.Format("TBL_CONCERT_NOMINATION_{0:D6}_NAME", id);
            }
            return result;
        }

        /// <summary>
        /// Same rule as the name key, with a DESCRIPTION suffix.
        /// </summary>
        public static string getNominationTagDesc(int id)
        {
            string result;
            if (id <= 0)
            {
                result = string.Empty;
            }
            else
            {
                result = string.Format("TBL_CONCERT_NOMINATION_{0:D6}_DESCRIPTION", id);
            }
            return result;
        }

        public string name
        {
            get
            {
                return NominationData.getNominationTagName(this.id);
            }
        }

        public string desc
        {
            get
            {
                return NominationData.getNominationTagDesc(this.id);
            }
        }
    }
}
