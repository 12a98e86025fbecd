/*
 * Carries seven fields marked with PropertyBinder, two of them strings and the rest integers, and
 * has no logic beyond forwarding construction to AbstractData.
 */
namespace Logic.Group
{
    public class ShortWarInfoData : AbstractData
    {
        [PropertyBinder]
        public int id;
        [PropertyBinder]
        public int tm;
        [PropertyBinder]
        public int atid;
        [PropertyBinder]
        public int dfid;
        [PropertyBinder]
        public string atn;
        [PropertyBinder]
        public string dfn;
        [PropertyBinder]
        public int rs;

        public ShortWarInfoData() : base()
        {
        }
    }
}
