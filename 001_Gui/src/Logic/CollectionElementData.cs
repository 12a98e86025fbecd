/*
 * Binds one collection element record's id, protoId and pos, and reports id as its identifier
 * through getId.
 */
namespace Logic
{
    public class CollectionElementData : AbstractData
    {
        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public int protoId;

        [PropertyBinder]
        public int pos;

        public CollectionElementData()
        {
        }

        public override int getId()
        {
            return this.id;
        }
    }
}
