/*
 * Holds bound id, priority, exp and name fields for one entry, and overrides getId so the
 * AbstractData base reads the bound id field.
 */
namespace Logic
{
    public class ConversionData : AbstractData
    {
        [PropertyBinder]
        public int id;
        [PropertyBinder]
        public int priority;
        [PropertyBinder]
        public int exp;
        [PropertyBinder]
        public string name;

        public ConversionData()
            : base()
        {
        }

        public override int getId()
        {
            return id;
        }
    }
}
