/*
 * Stores a buff id with an optional set of unit changes and writes them as a short id, a presence
 * byte and the changes. Callers must set ver before readExternal, because it is passed on to the
 * nested ChangesSerializer.
 */
namespace BattleSerializer
{
    /// <summary>
    /// A buff that was applied or removed, with the changes it made to its unit.
    /// </summary>
    public class BuffChangeSerializer
    {
        public VersionKeeper ver;
        public short buffId;
        public ChangesSerializer change;

        /// <summary>
        /// Empty constructor for reading; readExternal fills the fields.
        /// </summary>
        public BuffChangeSerializer()
        {
        }

        public BuffChangeSerializer(short buffId, ChangesSerializer change)
        {
            this.buffId = buffId;
            this.change = change;
        }

        public void writeExternal(ObjectOutput outObj)
        {
            outObj.writeShort(buffId);
            outObj.writeByte(change == null ? 0 : 1);
            if (change != null)
            {
                change.writeExternal(outObj);
            }
        }

        public void readExternal(ObjectInput inObj)
        {
            buffId = inObj.readShort();
            // Any nonzero byte means changes follow; writeExternal uses 1.
            if (inObj.readByte() > 0)
            {
                change = new ChangesSerializer();
                change.ver = ver;
                change.readExternal(inObj);
            }
        }

        public override string ToString()
        {
            return "buff: " + buffId + ", change: (" + change + ")";
        }
    }
}
