/*
 * Extends the common unit record with hero data, writing it after the base unit fields in one
 * fixed order that readExternal mirrors. Reading adapts to the stream's version, held in ver.
 * Older equipment is widened from bytes to shorts, and buff ids are read only when the stream has
 * them. The nested base characteristics and weapons get the same version, so they pick their
 * layout consistently.
 */
using System.Collections.Generic;

namespace BattleSerializer
{
    /// <summary>
    /// A hero unit: hero id, look (sex, class, equipment and colours), base characteristics,
    /// weapons and, from minor version 21, the ids of its battle buffs.
    /// </summary>
    public class HeroSerializer : UnitSerializer
    {
        int hid;
        byte sex;
        byte classID;
        short[] equip;
        byte[] colors;
        HeroBaseSerializer baseSerialiser = new HeroBaseSerializer();
        List<ItemSerializer> weapons;
        int[] battleBuffs;

        public HeroSerializer() : base(SerializeHelper.TYPE_HERO)
        {
        }

        public override void writeExternal(ObjectOutput outObj)
        {
            base.writeExternal(outObj);
            outObj.writeInt(hid);
            outObj.writeByte(sex);
            outObj.writeByte(classID);
            SerializeUtil.writeShortArray(equip, outObj);
            SerializeUtil.writeByteArray(colors, outObj);
            baseSerialiser.writeExternal(outObj);
            writeItems(weapons, outObj);
            // A null buff array is written as a count byte of 0 with no ids after it.
            int count = battleBuffs == null ? 0 : battleBuffs.Length;
            outObj.writeByte(count);
            for (int i = 0; i < count; ++i)
            {
                outObj.writeInt(battleBuffs[i]);
            }
        }

        /// <summary>
        /// Equipment ids are bytes before minor version 11.
        /// </summary>
        public override void readExternal(ObjectInput inObj)
        {
            base.readExternal(inObj);
            hid = inObj.readInt();
            sex = inObj.readByte();
            classID = inObj.readByte();
            if (ver != null && ver.minorVersion >= SerializeHelper.MinorVersion_011_shortEquip)
            {
                equip = SerializeUtil.readShortArray(inObj);
            }
            else
            {
                byte[] bytes = SerializeUtil.readByteArray(inObj);
                // Each byte becomes a short of the same value, so {3, 200} reads as {3, 200}; a
                // null array stays null.
                equip = bytes == null ? null : System.Array.ConvertAll(bytes, b => (short)b);
            }
            colors = SerializeUtil.readByteArray(inObj);
            baseSerialiser = new HeroBaseSerializer();
            baseSerialiser.Ver = ver;
            baseSerialiser.readExternal(inObj);
            weapons = readItems(inObj, ver);
            // Older streams carry no buff list, so battleBuffs keeps whatever it held, which is
            // null on a new instance.
            if (ver != null && ver.minorVersion >= SerializeHelper.MinorVersion_021_BattleBuffs)
            {
                int count = inObj.readByte();
                battleBuffs = new int[count];
                for (int i = 0; i < count; ++i)
                {
                    battleBuffs[i] = inObj.readInt();
                }
            }
        }

        public int Hid { get { return hid; } set { hid = value; } }
        /// <summary>
        /// The setter keeps only the low byte of the value, so 257 is stored as 1.
        /// </summary>
        public int Sex { get { return sex; } set { sex = (byte)value; } }
        public int ClassID { get { return classID; } set { classID = (byte)value; } }
        public short[] Equip { get { return equip; } set { equip = value; } }
        public byte[] Colors { get { return colors; } set { colors = value; } }
        /// <summary>
        /// Read-only: readExternal replaces the instance, so a reference taken before a read no
        /// longer belongs to this hero afterwards.
        /// </summary>
        public HeroBaseSerializer BaseSerialiser { get { return baseSerialiser; } }
        public List<ItemSerializer> Weapons { get { return weapons; } set { weapons = value; } }
        public int[] BattleBuffs { get { return battleBuffs; } set { battleBuffs = value; } }
    }
}
