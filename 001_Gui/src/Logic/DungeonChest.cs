/*
 * Binds a dungeon chest's proto id, read from the id field, and its count c, which dc returns.
 */
namespace Logic
{
    public class DungeonChest : AbstractData
    {
        [PropertyBinder("id")]
        public int protoId;

        [PropertyBinder]
        public int c;

        public int dc()
        {
            return this.c;
        }
    }
}
