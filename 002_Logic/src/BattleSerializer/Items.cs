/*
 * Serialized item records. Every item writes the same header of a level byte, a resource id string
 * and a prototype id int, and subclasses append their own fields after it, read in the same order
 * they are written. Each constructor sets the type code (weapon 1, pet 2, amulet 3), but the type
 * is not written to the stream. Readers use ver to skip fields that older streams lack, so the
 * caller sets it before readExternal.
 */
namespace BattleSerializer
{
    /// <summary>
    /// Amulet adds nothing to the common header; only the type code differs.
    /// </summary>
    public class AmuletSerializer : ItemSerializer
    {
        public AmuletSerializer()
        {
            type = 3;
        }
    }
    
    /// <summary>
    /// Pet item: seven level bytes, three stat ints and a list of effects, each made of an int id,
    /// a level byte and a type byte.
    /// </summary>
    public class ItemPetSerializer : ItemSerializer
    {
        public byte strLevel;
        public byte dexLevel;
        public byte vitLevel;
        public byte wpnLevel;
        public byte ability1Level;
        public byte ability2Level;
        public byte ability3Level;
        public int str;
        public int dex;
        public int vit;
        public int[] effectIds;
        public byte[] effectLevels;
        public byte[] effectTypes;

        public ItemPetSerializer()
        {
            type = 2;
        }

        public override void writeExternal(ObjectOutput outObj)
        {
            base.writeExternal(outObj);
            outObj.writeByte(strLevel);
            outObj.writeByte(dexLevel);
            outObj.writeByte(vitLevel);
            outObj.writeByte(wpnLevel);
            outObj.writeByte(ability1Level);
            outObj.writeByte(ability2Level);
            outObj.writeByte(ability3Level);
            outObj.writeInt(str);
            outObj.writeInt(dex);
            outObj.writeInt(vit);
            // The effect count is one byte. effectLevels and effectTypes are indexed alongside
            // effectIds, so they must be at least as long.
            int effects = effectIds != null ? effectIds.Length : 0;
            outObj.writeByte(effects);
            for(int i = 0; i < effects; ++i)
            {
                outObj.writeInt(effectIds[i]);
                outObj.writeByte(effectLevels[i]);
                outObj.writeByte(effectTypes[i]);
            }
        }

        public override void readExternal(ObjectInput inObj)
        {
            base.readExternal(inObj);
            // Layout by version: the level bytes appear from 8, the stats and effects from 23, and
            // each effect's type byte from 26. With a null ver only the header is read. For
            // versions 23 to 25 effectTypes is allocated but stays all zero.
            if (ver != null && ver.minorVersion >= 8)
            {
                strLevel = inObj.readByte();
                dexLevel = inObj.readByte();
                vitLevel = inObj.readByte();
                wpnLevel = inObj.readByte();
                ability1Level = inObj.readByte();
                ability2Level = inObj.readByte();
                ability3Level = inObj.readByte();
                if (ver != null && ver.minorVersion >= 23)
                {
                    str = inObj.readInt();
                    dex = inObj.readInt();
                    vit = inObj.readInt();
                    int effects = inObj.readByte();
                    // A zero count leaves the three effect arrays unchanged.
                    if (effects > 0)
                    {
                        effectIds = new int[effects];
                        effectLevels = new byte[effects];
                        effectTypes = new byte[effects];
                        for (int i = 0; i < effects; ++i)
                        {
                            effectIds[i] = inObj.readInt();
                            effectLevels[i] = inObj.readByte();
                            if(ver.minorVersion >= 26)
                                effectTypes[i] = inObj.readByte();
                        }
                    }
                }
            }
        }

        public bool hasEffects()
        {
            return effectIds != null && effectIds.Length > 0;
        }

        /// <summary>
        /// True when any of the three stats is nonzero.
        /// </summary>
        public bool hasCustomChars()
        {
            return str != 0 || dex != 0 || vit != 0;
        }
    }
    
    /// <summary>
    /// Common base: type code, header fields and the version used when reading.
    /// </summary>
    public abstract class ItemSerializer
    {
        public VersionKeeper ver;
        public byte type;
        public byte level;
        public string resId;
        public int protoId;

        public ItemSerializer()
        {
            type = 0;
            level = 0;
            resId = string.Empty;
            protoId = 0;
        }

        public virtual void writeExternal(ObjectOutput outObj)
        {
            outObj.writeByte(level);
            SerializeUtil.writeStringAsByteArray(resId, outObj);
            outObj.writeInt(protoId);
        }

        public virtual void readExternal(ObjectInput inObj)
        {
            level = inObj.readByte();
            resId = SerializeUtil.readByteArrayAsString(inObj);
            protoId = inObj.readInt();
        }
        
        /// <summary>
        /// Uses the usual 31-multiplier hash over the compared fields, and unchecked lets it wrap.
        /// Example: type 1, level 2, a null resId and protoId 5 give ((1*31+2)*31+0)*31+5 = 31718.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = type;
                hash = hash * 31 + level;
                hash = hash * 31 + (resId != null ? resId.GetHashCode() : 0);
                hash = hash * 31 + protoId;
                return hash;
            }
        }
        
        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;
            if (obj == null || !(obj is ItemSerializer))
                return false;
            
            ItemSerializer o = (ItemSerializer) obj;
            if (this.type != o.type)
                return false;
            if (this.level != o.level)
                return false;
            // String != compares contents, so equal ids held in different instances match.
            if (this.resId != o.resId)
                return false;
            if (this.protoId != o.protoId)
                return false;
            return true;
        }
    }
    
    /// <summary>
    /// Weapon item: the header plus frame, size, anim and attack type bytes, and a charge item
    /// prototype id.
    /// </summary>
    public class WeaponSerializer : ItemSerializer
    {
        public byte frame;
        public short size;
        public byte anim;
        public byte attackType;
        public int chargeItemPrototypeId;
        
        public WeaponSerializer()
        {
            type = 1;
            frame = 0;
            size = 0;
            anim = 0;
            attackType = 0;
            chargeItemPrototypeId = 0;
        }
        
        public override void writeExternal(ObjectOutput outObj)
        {
            base.writeExternal(outObj);
            outObj.writeByte(frame);
            // size is a short but goes through writeByte(int), so only its low 8 bits are stored
            // and it reads back as 0 to 255.
            outObj.writeByte(size);
            outObj.writeByte(anim);
            outObj.writeByte(attackType);
            outObj.writeInt(chargeItemPrototypeId);
        }
        
        public override void readExternal(ObjectInput outObj)
        {
            base.readExternal(outObj);
            frame = outObj.readByte();
            size = outObj.readByte();
            anim = outObj.readByte();
            attackType = outObj.readByte();
            // The charge prototype id exists only from minor version 36; older streams leave it at
            // its prior value.
            if (ver.minorVersion >= 36)
            {
                chargeItemPrototypeId = outObj.readInt();
            }
        }
        
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        
        /// <summary>
        /// Checks the header through base.Equals, then every weapon field. GetHashCode covers only
        /// the header fields.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;
            if (obj == null || !(obj is WeaponSerializer) || !base.Equals(obj))
                return false;
            
            WeaponSerializer o = (WeaponSerializer) obj;
            if (frame != o.frame)
                return false;
            if (size != o.size)
                return false;
            if (anim != o.anim)
                return false;
            if (attackType != o.attackType)
                return false;
            if (chargeItemPrototypeId != o.chargeItemPrototypeId)
                return false;
            return true;
        }
    }
}
