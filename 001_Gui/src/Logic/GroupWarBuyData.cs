/*
 * Holds seven bound fields: an id, a buyer id, an int buff value, and four long values named like
 * the atm, dtm, abtm and dbtm fields of GroupWarMemberData.
 */
namespace Logic
{
    public class GroupWarBuyData : AbstractData
    {
        [PropertyBinder]
        public int id;
        [PropertyBinder]
        public int buyerId;
        [PropertyBinder]
        public long atm;
        [PropertyBinder]
        public long dtm;
        [PropertyBinder]
        public long abtm;
        [PropertyBinder]
        public long dbtm;
        [PropertyBinder]
        public int buff;

        public GroupWarBuyData()
            : base()
        {
        }
    }
}
