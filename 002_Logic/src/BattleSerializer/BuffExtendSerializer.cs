/*
 * Stores a buff id and a number of turns, written as a short then a byte and read the same way for
 * every version.
 */
namespace BattleSerializer
{
    /// <summary>
    /// A buff whose duration grew by some turns.
    /// </summary>
    public class BuffExtendSerializer
    {
        public short buffId;
        /// <summary>
        /// One byte, so turns range from 0 to 255.
        /// </summary>
        public byte turns;

        public BuffExtendSerializer()
        {
        }

        public BuffExtendSerializer(short buffId, byte turns)
        {
            this.buffId = buffId;
            this.turns = turns;
        }

        public void writeExternal(ObjectOutput outObj)
        {
            outObj.writeShort(buffId);
            outObj.writeByte(turns);
        }

        public void readExternal(ObjectInput inObj)
        {
            buffId = inObj.readShort();
            turns = inObj.readByte();
        }

        public override string ToString()
        {
            return "buff: " + buffId + ", turns: " + turns;
        }
    }
}
