/*
 * Groups the items of one equipment type and keeps them sorted by price when built. getFirst picks
 * the cheapest item or one of a requested color. findEquip finds the item a unit currently wears.
 */
using System;
using System.Collections.Generic;
using Logic;
using Units;

namespace Logic
{
    public class EquipTypeData 
    {
        public int typeNum;
        public string typeName;
        public List<EquipData> equips;


        public EquipTypeData(int typeNum, string typeName, List<EquipData> equips)
        {
            this.typeNum = typeNum;
            this.typeName = typeName;
            this.equips = equips;
            // Sorts the caller's list in place, so the caller sees the new order.
            equips.Sort(onPrice);
        }

        /// <summary>
        /// Discounted items come first: with x at discount 10 and y at 0, ptr is -10 and x sorts
        /// earlier. Otherwise the order is ascending by reals if either item has reals, then by
        /// stars, then by money. Ties are broken by color, and null items compare as equal.
        /// </summary>
        int onPrice(EquipData x, EquipData y)
        {
            int ptr = 0;
            if (x != null && y != null)
            {
                if (((x.discount > 0) != (y.discount > 0)))
                    ptr = y.discount - x.discount;
                else
                    if (x.reals > 0 || y.reals > 0)
                        ptr = x.reals - y.reals;
                    else
                        if (x.stars > 0  || y.stars > 0)
                            ptr = x.stars - y.stars;
                        else
                            ptr = x.money - y.money;
                if (ptr == 0)
                    ptr = x.color - y.color;
            }
            return ptr;
        }

        /// <summary>
        /// With a null def it returns the cheapest item; otherwise it returns the first item whose
        /// color equals def.num, or null.
        /// </summary>
        public EquipData getFirst(EquipmentColor def)
        {
            if (equips == null || equips.Count == 0)
                return null;

            if (def == null)
                return equips[0];
            foreach (EquipData ed in equips)
            {
                if (ed.color == def.num)
                    return ed;
            }
            return null;
        }

        /// <summary>
        /// The worn item's key must equal typeName. Its color then comes from packedEquipColors at
        /// the index given by class2id.
        /// </summary>
        public EquipData findEquip(UnitData data, UnitData.EquipClass equipClass)
        {
            if (equips != null && data != null && data.equip != null && data.equip.ContainsKey(equipClass))
            {
                if (data.equip[equipClass].Key == typeName)
                {
                    int color = data.packedEquipColors[UnitData.class2id(equipClass)];
                    foreach (EquipData ed in equips)
                    {
                        if (ed.color == color)
                            return ed;
                    }

                }
            }
            return null;
        }

    }
}
