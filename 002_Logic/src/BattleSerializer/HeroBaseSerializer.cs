/*
 * Holds six hero base stats and serialises them as four ints, energy as a short and crit as a
 * byte. Reading chooses the width of the first four values from ver, so Ver must be assigned
 * before readExternal. Equality compares the six stats but not the version.
 */
using UnityEngine;

namespace BattleSerializer
{
    public class HeroBaseSerializer
    {
        VersionKeeper ver;
        int str;
        int dex;
        int vit;
        int talent;
        int energy;
        int crit;

        public HeroBaseSerializer() {
            str = 0;
            dex = 0;
            vit = 0;
            talent = 0;
            energy = 0;
            crit = 0;
        }

        public void writeExternal(ObjectOutput outObj)
        {
            outObj.writeInt(str);
            outObj.writeInt(dex);
            outObj.writeInt(vit);
            outObj.writeInt(talent);
            // The casts truncate, so energy and crit outside the short and byte ranges do not
            // round-trip; in an unchecked context crit 300 is written as 300 - 256 = 44.
            outObj.writeShort((short)energy);
            outObj.writeByte((byte)crit);
        }

        public void readExternal(ObjectInput inObj)
        {
            // Streams at MinorVersion_031_HeroBase2int or later hold four ints; older ones, or a
            // null ver, are read as four shorts. The writer always emits ints, so its own output
            // reads back correctly only when ver is at that version or later.
            if (ver != null && ver.minorVersion >= SerializeHelper.MinorVersion_031_HeroBase2int) {
                str = inObj.readInt();
                dex = inObj.readInt();
                vit = inObj.readInt();
                talent = inObj.readInt();
            } else {
                str = inObj.readShort();
                dex = inObj.readShort();
                vit = inObj.readShort();
                talent = inObj.readShort();
            }
            energy = inObj.readShort();
            crit = inObj.readByte();
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public override bool Equals(object obj) {
            if(this == obj) {
                return true;
            }
            if(obj == null || !(obj is HeroBaseSerializer)) {
                return false;
            }

            HeroBaseSerializer heroBase = (HeroBaseSerializer) obj;
            return   (str == heroBase.str) &&
                    (dex == heroBase.dex) &&
                    (vit == heroBase.vit) &&
                    (talent == heroBase.talent) &&
                    (energy == heroBase.energy) &&
                    (crit == heroBase.crit);
        }

        public VersionKeeper Ver
        {
            get
            {
                return ver;
            }
            set
            {
                ver = value;
            }
        }

        public int Str
        {
            get
            {
                return str;
            }
        }

        public int Dex
        {
            get
            {
                return dex;
            }
        }

        public int Vit
        {
            get
            {
                return vit;
            }
        }

        public int Talent
        {
            get
            {
                return talent;
            }
        }

        public int Energy
        {
            get
            {
                return energy;
            }
        }

        public int Crit
        {
            get
            {
                return crit;
            }
        }
    }

}
