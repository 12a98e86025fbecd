/*
 * Turns a serialized battle item record into a logic-layer Item. makeItem looks up the prototype
 * by protoId and creates an item of the prototype's type. It returns the item only when that type
 * matches the type field set by subclass constructors. Subclasses override makeItem, call this
 * base version first, and then copy their own extra fields onto the result.
 */
using Logic;

namespace Battle
{
    public class BattleItem
    {
        public GameEnum.eItems type;
        public string name = string.Empty;
        public string desc = string.Empty;

        public BattleItem(BattleSerializer.ItemSerializer item)
        {
            itemData = item;
        }

        public BattleSerializer.ItemSerializer itemData { get; private set; }

        public virtual Logic.Item makeItem()
        {
            if (itemData == null)
            {
                return null;
            }

            ItemProto logicProto = GameData.getItemProto(itemData.protoId);
            if (logicProto == null)
                return null;

            Item logicItem = Item.createItem(logicProto.type);
            if (logicItem == null) return null;

            // The created item and the prototype must both agree with this.type; for example, a
            // BattleWeapon whose protoId points at a pet prototype logs the three types and yields
            // null.
            if (this.type != logicItem.type
                || this.type != logicProto.type)
            {
                Log.e("Miracle!!! Item type habra-cadabra type = {0}, proto.type = {1}, item.type = {2}",
                    this.type, logicProto.type, logicItem.type);
                return null;
            }

            // essential item parameters
            logicItem.protoId = logicProto.id;
            // Level comes from the serialized record, not from the prototype.
            logicItem.lvl = itemData.level;

            logicItem.isOn = true;

            return logicItem;
        }
    }
}
