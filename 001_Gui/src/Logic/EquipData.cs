/*
 * Describes one equipment item: its type, its color, its prices in the three currencies, its
 * discount and whether it is owned. One constructor builds shop entries from a price model; the
 * other builds owned items with no cost. from reads the item a unit is wearing in a given class.
 */
using Logic.ProtocolModels;
using System.Collections.Generic;
using Units;

namespace Logic
{
    public class EquipData 
    {
        public int id;
        public string typeName;
        public short typeNum;
        public byte color;
        public int money;
        public int stars;
        public int reals;
        public int discount;
        public bool purchased;


        /// <summary>
        /// This is a shop entry. A missing color, price or discount becomes 0, and purchased starts
        /// false.
        /// </summary>
        public EquipData(int id, string type, short typeNum, EquipColorCostProtocolModel equipColor)
        {
            this.id = id;
            this.typeName = type;
            this.typeNum = typeNum;
            this.color = (byte) equipColor.color.GetValueOrDefault();
            this.money = equipColor.moneyCost.GetValueOrDefault();
            this.stars = equipColor.starsCost.GetValueOrDefault();
            this.reals = equipColor.realsCost.GetValueOrDefault();
            this.discount = equipColor.discount.GetValueOrDefault();
            this.purchased = false;
        }

        /// <summary>
        /// This is an owned item. All costs and the discount are 0, and purchased is true.
        /// </summary>
        public EquipData(int id, string type, short typeNum, byte equipColor)
        {
            this.id = id;
            this.typeName = type;
            this.typeNum = typeNum;
            this.color = equipColor;
            this.money = 0;
            this.stars = 0;
            this.reals = 0;
            this.discount = 0;
            this.purchased = true;
        }

        /// <summary>
        /// Matches on typeNum, and on color only when checkColor is set; id and typeName are
        /// ignored.
        /// </summary>
        public bool equal(EquipData data, bool checkColor)
        {
            return (data != null) && (data.typeNum == typeNum) && (!checkColor || data.color == color);
        }

        public static EquipData from(UnitData.EquipClass equipClass, UnitData data)
        {
            // Returns null for NONE, for null data, and when data.equip has no entry for
            // equipClass.
            if (equipClass != UnitData.EquipClass.NONE && data != null && data.equip != null && data.equip.ContainsKey(equipClass))
            {
                // Id is 0, and costs are zero because the second constructor marks the item
                // purchased.
                return new EquipData(0, data.equip[equipClass].Key, data.getEquipType(equipClass), data.getEquipColorNum(equipClass));
            }
            return null;
        }
    }
}
