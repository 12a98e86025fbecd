/*
 * Extends the common unit record with NPC data: prototype, base characteristics and weapons, then
 * the equipment fields, name id and seed, in that order. writeExternal always writes every field.
 * readExternal reads each later group only when ver shows the stream has it. Fields that a stream
 * predates keep their earlier values, which are zero or null on a new instance.
 */
using System.Collections.Generic;

namespace BattleSerializer
{
    /// <summary>
    /// An NPC unit: its prototype, base characteristics and weapons; from minor version 18 the
    /// generated equipment (id, look), from 25 a name id, from 37 the equipment seed.
    /// </summary>
    public class NPCSerializer : UnitSerializer
    {
        int protoId;
        int nameId;
        int equipId;
        int equipSeed;
        short[] equip;
        byte[] colors;
        HeroBaseSerializer baseSerialiser = new HeroBaseSerializer();
        List<ItemSerializer> weapons;

        public NPCSerializer() : base(SerializeHelper.TYPE_NPC)
        {
        }

        /// <summary>
        /// The order differs from HeroSerializer: weapons come before equipment here, and both
        /// methods must keep the same sequence.
        /// </summary>
        public override void writeExternal(ObjectOutput outObj)
        {
            base.writeExternal(outObj);
            outObj.writeInt(protoId);
            baseSerialiser.writeExternal(outObj);
            writeItems(weapons, outObj);
            outObj.writeInt(equipId);
            SerializeUtil.writeShortArray(equip, outObj);
            SerializeUtil.writeByteArray(colors, outObj);
            outObj.writeInt(nameId);
            outObj.writeInt(equipSeed);
        }

        public override void readExternal(ObjectInput inObj)
        {
            base.readExternal(inObj);
            protoId = inObj.readInt();
            // The version is set on the new instance before reading, so the base characteristics
            // follow the same layout rules.
            baseSerialiser = new HeroBaseSerializer();
            baseSerialiser.Ver = ver;
            baseSerialiser.readExternal(inObj);
            weapons = readItems(inObj, ver);
            if (ver != null && ver.minorVersion >= SerializeHelper.MinorVersion_018_NPCEquip)
            {
                equipId = inObj.readInt();
                // From version 18, equipment is read as shorts with no byte form, unlike the
                // hero's older layout.
                equip = SerializeUtil.readShortArray(inObj);
                colors = SerializeUtil.readByteArray(inObj);
            }
            // Each later field has its own threshold, so a version 25 stream gives a name id but
            // no seed.
            if (ver != null && ver.minorVersion >= SerializeHelper.MinorVersion_025_NPCNameId)
            {
                nameId = inObj.readInt();
            }
            if (ver != null && ver.minorVersion >= SerializeHelper.MinorVersion_037_NPCEquipSeed)
            {
                equipSeed = inObj.readInt();
            }
        }

        public int ProtoId { get { return protoId; } set { protoId = value; } }
        public int NameId { get { return nameId; } set { nameId = value; } }
        public int EquipId { get { return equipId; } set { equipId = value; } }
        public int EquipSeed { get { return equipSeed; } set { equipSeed = value; } }
        public short[] Equip { get { return equip; } set { equip = value; } }
        public byte[] Colors { get { return colors; } set { colors = value; } }
        public HeroBaseSerializer BaseSerialiser { get { return baseSerialiser; } }
        public List<ItemSerializer> Weapons { get { return weapons; } set { weapons = value; } }
    }
}
