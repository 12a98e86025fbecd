/*
 * Carries one factory id, resource id and count, and writes them as three ints in that order;
 * readExternal reads them back in the same order, which PrizeSerializer depends on for each entry
 * of its resource list.
 */
using BattleSerialiser;

namespace BattleSerialiser
{
    public class ResourceSerializer
    {
        /// <summary>
        /// Assigned by PrizeSerializer before reading; the methods here do not use it.
        /// </summary>
        public BattleSerializer.VersionKeeper ver;

        public int factoryId = 0;
        public int resourceId = 0;
        public int count = 0;

        public ResourceSerializer()
        {

        }

        public ResourceSerializer(int factoryId, int resourceId, int count)
        {
            this.factoryId = factoryId;
            this.resourceId = resourceId;
            this.count = count;

        }

        public virtual void writeExternal(BattleSerializer.ObjectOutput outObj)
        {
            outObj.writeInt(factoryId);
            outObj.writeInt(resourceId);
            outObj.writeInt(count);
        }

        public virtual void readExternal(BattleSerializer.ObjectInput inObj)
        {
            factoryId = inObj.readInt();
            resourceId = inObj.readInt();
            count = inObj.readInt();
        }
    }
}
