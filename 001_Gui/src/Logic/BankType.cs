/*
 * A bank type record whose fields are filled by name from parsed data; getId exposes id so it can
 * be looked up.
 */
namespace Logic
{
    public class BankType : AbstractData
    {
        [PropertyBinder] public int  id;
        [PropertyBinder] public int  stars1;
        [PropertyBinder] public int  stars2;
        [PropertyBinder] public int  stars3;
        [PropertyBinder] public int  stars4;
        [PropertyBinder] public int  value;
        [PropertyBinder] public string name;

        public BankType()
        {  }

        public override int getId() { return id; }
    }
}
