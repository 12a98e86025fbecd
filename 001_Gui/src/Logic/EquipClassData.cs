/*
 * Holds the equipment types on offer for one equipment class. init fills types from a server equip
 * response through the customizer and raises EQUIP_UPDATE. findType then looks up a type by
 * number.
 */
using Logic.ProtocolModels;
using System.Collections.Generic;
using Units;

namespace Logic
{
    public class EquipClassData : AbstractData
    {

        public Units.UnitData.EquipClass equipClass;

        public List<EquipTypeData> types;


        public EquipClassData(UnitData.EquipClass equipClass)
        {
            this.equipClass = equipClass;
        }

        /// <summary>
        /// A NONE class, or types not yet set, counts as uninitialized.
        /// </summary>
        public bool isInited()
        {
            return equipClass != UnitData.EquipClass.NONE && types != null;
        }

        /// <summary>
        /// When the response has neither types nor purchased, types and listeners are left
        /// untouched.
        /// </summary>
        internal void init(GetEquipResponseProtocolModel protocol, int sex)
        {
            if (protocol.types != null || protocol.purchased != null)
            {
                types = GameRender.customizer.getEquipTypesData(protocol, sex, equipClass);
                dispatchEvent(new Event(GameEvent.EQUIP_UPDATE));
            }
        }

        /// <summary>
        /// This is a linear search; it returns null before init or when no type matches.
        /// </summary>
        public EquipTypeData findType(int typeNum)
        {
            if (isInited())
            {
                foreach (EquipTypeData et in types)
                {
                    if (typeNum == et.typeNum)
                        return et;
                }
            }
            return null;
        }
    }
}
