/*
 * Weapon item for battle, typed ITEM_WEAPON, that reuses the base conversion and also copies a
 * charge item prototype id into the logic Weapon when one is set. isUsed starts false and isNative
 * true; HeroView's slot filter accepts a weapon only when both are false.
 */
using Logic;

namespace Battle
{
    public class BattleWeapon : BattleItem
    {
        public enum eWeaponAttackType
        {
            MEELE = 0,
            MIDDLE,
            RANGED,
        }

        public bool isUsed;
        public bool isNative;

        public BattleWeapon(BattleSerializer.ItemSerializer item) : base(item)
        {
            isUsed = false;
            isNative = true;
            type = GameEnum.eItems.ITEM_WEAPON;
        }

        public BattleSerializer.WeaponSerializer wpnData
        {
            get { return this.itemData as BattleSerializer.WeaponSerializer; }
        }

        public override Logic.Item makeItem()
        {
            Weapon logicItem = (base.makeItem() as Weapon);
            
            // A charge id of 0 means no charge item, so chrgId keeps the value the created Weapon
            // already holds.
            if (logicItem != null
                && wpnData.chargeItemPrototypeId != 0)
            {
                // Inject charge item id into item
                logicItem.chrgId = wpnData.chargeItemPrototypeId;
            }
            
            return logicItem;
        }
    }
}
