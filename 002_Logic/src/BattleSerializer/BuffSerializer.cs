/*
 * Stores a buff placed on a unit and always writes all six fields in the current layout.
 * readExternal reads the two later fields only when ver is set and new enough, so ver must be set
 * before reading. With ver null, level and caster are not read and keep their previous values.
 */
namespace BattleSerializer
{
    /// <summary>
    /// A buff put on a unit: its id, the ability that made it, target, turns left, and from
    /// minor version 5 its level, from 6 its caster.
    /// </summary>
    public class BuffSerializer
    {
        public VersionKeeper ver;
        public short buffId;
        public short abilityId;
        public byte target;
        public byte turns;
        public byte level;
        public byte caster;

        public void writeExternal(ObjectOutput outObj)
        {
            outObj.writeShort(buffId);
            outObj.writeShort(abilityId);
            outObj.writeByte(target);
            outObj.writeByte(turns);
            outObj.writeByte(level);
            outObj.writeByte(caster);
        }

        public void readExternal(ObjectInput inObj)
        {
            buffId = inObj.readShort();
            abilityId = inObj.readShort();
            target = inObj.readByte();
            turns = inObj.readByte();
            // Each field has its own version check, so a version 5 stream gives a level but leaves
            // caster untouched.
            if (ver != null && ver.minorVersion >= SerializeHelper.MinorVersion_005_BuffLevel)
            {
                level = inObj.readByte();
            }
            if (ver != null && ver.minorVersion >= SerializeHelper.MinorVersion_006_BuffCaster)
            {
                caster = inObj.readByte();
            }
        }

        public override string ToString()
        {
            return "buff: " + buffId + ", ability: " + abilityId + ", target: " + target + ", turns: " + turns + ", level: " + level + ", caster: " + caster;
        }
    }
}
