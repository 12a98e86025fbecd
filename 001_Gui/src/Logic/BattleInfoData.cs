/*
 * A battle record bound from short keys. It notes whether any data arrived at all, builds a group
 * emblem from the "em" field, and reports the result through rs, which is true until data says
 * otherwise.
 */
using Logic.Group;

namespace Logic
{
    public class BattleInfoData : AbstractData
    {
        [PropertyBinder] public int id;
        [PropertyBinder] public int hid;
        [PropertyBinder] public string n;
        [PropertyBinder] public int l;
        [PropertyBinder] public int grId;
        [PropertyBinder] public string gn;
        [PropertyBinder] public int gsub;
        public GroupEmblemData emblem;
        public int concertId;

        /// <summary>
        /// Starts true and is cleared by _parseData for any non-null input, even if the base parse
        /// then fails.
        /// </summary>
        public bool isEmpty = true;
        [PropertyBinder] public bool rs = true;



        public BattleInfoData(int concertId)
        {
            this.concertId = concertId;
        }

        protected override bool _parseData(object obj, bool ignoreTargetInlines, bool warningUnknown)
        {
            if (obj != null)
                isEmpty = false;
            return base._parseData(obj, ignoreTargetInlines, warningUnknown);
        }

        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            // The emblem is rebuilt on each non-null "em", and the field is still passed to the
            // base handler afterwards.
            if (fieldName == "em" && fieldValue != null)
            {
                emblem = new GroupEmblemData();
                emblem.parse(fieldValue);
            }
            return base._parseElement(fieldName, fieldValue);
        }

        public bool isWin()
        {
            return rs;
        }
    }
}
