/*
 * Holds the common state of a battle unit and reads and writes it in a fixed order: id, name, hit
 * points, mana, level, visibility, an optional statistic behind a presence byte, and the native
 * weapons behind a count byte. setVersion must be called before readExternal. The hp width,
 * whether hpMax is present and the statistic's own fields all depend on minorVersion, and that
 * version is passed on to the statistic and to each item read. Both methods are virtual, so
 * subclasses can add their fields around these.
 */
using System.Collections.Generic;

namespace BattleSerializer
{
    /// <summary>
    /// A unit of a battle record: its id in the battle, name, points, level, statistic and native
    /// weapons. The type byte written before it (SerializeUtil.writeUnit) picks the subclass.
    /// </summary>
    public class UnitSerializer
    {
        /// <summary>
        /// The values equal SerializeHelper's TYPE_ codes, the same codes kept in the type byte.
        /// </summary>
        public enum UnitType
        {
            None = SerializeHelper.TYPE_NONE,
            Hero = SerializeHelper.TYPE_HERO,
            Pet = SerializeHelper.TYPE_PET,
            NPC = SerializeHelper.TYPE_NPC,
        }

        protected VersionKeeper ver;
        /// <summary>
        /// Set only by the constructor and never written by writeExternal; isHero, isPet and isNpc
        /// test it.
        /// </summary>
        protected byte type;
        protected byte id;
        protected string name;
        protected int hp;
        protected int hpMax;
        protected short mana;
        protected short manaMax;
        protected byte lvl;
        /// <summary>
        /// A unit built in code is visible until told otherwise.
        /// </summary>
        protected bool visible = true;
        protected StatisticSerializer statistic;
        protected List<ItemSerializer> nativeWeapons;

        public UnitSerializer(int type)
        {
            this.type = (byte)type;
        }

        public void setVersion(VersionKeeper ver)
        {
            this.ver = ver;
        }

        /// <summary>
        /// Always writes the newest layout: hp and hpMax as ints, followed by the mana shorts.
        /// </summary>
        public virtual void writeExternal(ObjectOutput outObj)
        {
            outObj.writeByte(id);
            SerializeUtil.writeUTF(name, outObj);
            outObj.writeInt(hp);
            outObj.writeInt(hpMax);
            outObj.writeShort(mana);
            outObj.writeShort(manaMax);
            outObj.writeByte(lvl);
            outObj.writeByte(visible ? 1 : 0);
            // Presence byte, 1 when a statistic follows, so the reader knows whether to build one.
            outObj.writeByte(statistic == null ? 0 : 1);
            if (statistic != null)
            {
                statistic.writeExternal(outObj);
            }
            writeItems(nativeWeapons, outObj);
        }

        /// <summary>
        /// Hit points are shorts before minor version 12; the maximum is stored from version 28.
        /// </summary>
        public virtual void readExternal(ObjectInput inObj)
        {
            id = inObj.readByte();
            name = SerializeUtil.readUTF(inObj);
            // A null ver counts as an old stream: hp is read as a short and hpMax is skipped.
            if (ver != null && ver.minorVersion >= SerializeHelper.MinorVersion_012_intHp)
            {
                hp = inObj.readInt();
            }
            else
            {
                hp = inObj.readShort();
            }
            // Older streams have no maximum, so hpMax keeps its earlier value, 0 on a fresh unit.
            if (ver != null && ver.minorVersion >= SerializeHelper.MinorVersion_028_MaxHP)
            {
                hpMax = inObj.readInt();
            }
            mana = inObj.readShort();
            manaMax = inObj.readShort();
            lvl = inObj.readByte();
            // Any nonzero byte means visible.
            visible = inObj.readByte() != 0;
            // When no statistic is present, a statistic already on this instance is left in place.
            if (inObj.readByte() != 0)
            {
                statistic = new StatisticSerializer();
                statistic.ver = ver;
                statistic.readExternal(inObj);
            }
            // Always replaced by a new list, empty when the count byte is 0.
            nativeWeapons = readItems(inObj, ver);
        }

        protected static void writeItems(List<ItemSerializer> items, ObjectOutput outObj)
        {
            // A null list is written as zero items and reads back as an empty list, not null.
            int count = items == null ? 0 : items.Count;
            outObj.writeByte(count);
            for (int i = 0; i < count; ++i)
            {
                SerializeUtil.writeItem(items[i], outObj);
            }
        }

        protected static List<ItemSerializer> readItems(ObjectInput inObj, VersionKeeper ver)
        {
            // The count is a single byte, 0 to 255.
            int count = inObj.readByte();
            List<ItemSerializer> items = new List<ItemSerializer>(count);
            for (int i = 0; i < count; ++i)
            {
                ItemSerializer item = SerializeUtil.readItem(inObj, ver);
                // Null results from readItem are dropped, so the list can hold fewer entries than
                // count.
                if (item != null)
                {
                    items.Add(item);
                }
            }
            return items;
        }

        public bool isHero() { return type == SerializeHelper.TYPE_HERO; }
        public bool isPet() { return type == SerializeHelper.TYPE_PET; }
        public bool isNpc() { return type == SerializeHelper.TYPE_NPC; }
        /// <summary>
        /// Heroes and NPCs fight; pets do not.
        /// </summary>
        public bool isFighter() { return isHero() || isNpc(); }

        public byte Type { get { return type; } }
        /// <summary>
        /// The setters narrow silently: Id and Lvl keep one byte and Mana and ManaMax keep two, so
        /// Id = 300 stores 44.
        /// </summary>
        public int Id { get { return id; } set { id = (byte)value; } }
        public string Name { get { return name; } set { name = value; } }
        public int Hp { get { return hp; } set { hp = value; } }
        public int HpMax { get { return hpMax; } set { hpMax = value; } }
        public int Mana { get { return mana; } set { mana = (short)value; } }
        public int ManaMax { get { return manaMax; } set { manaMax = (short)value; } }
        public int Lvl { get { return lvl; } set { lvl = (byte)value; } }
        public bool Visible { get { return visible; } set { visible = value; } }
        public StatisticSerializer Statistic { get { return statistic; } set { statistic = value; } }
        public List<ItemSerializer> NativeWeapons { get { return nativeWeapons; } set { nativeWeapons = value; } }

        public override string ToString()
        {
            // Shows hp against hpMax, which stays 0 for streams older than version 28.
            return SerializeHelper.unitTypeToString(type) + " #" + id + " " + name + ", lvl: " + lvl + ", hp: " + hp + "/" + hpMax + ", mana: " + mana + "/" + manaMax;
        }
    }
}
