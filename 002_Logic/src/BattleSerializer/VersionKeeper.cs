/*
 * Two-byte format version of a battle stream. A new instance carries the current version for
 * writing, and readExternal overwrites both bytes with what the stream holds. Equality and hashing
 * use both bytes, so versions can be compared or used as dictionary keys.
 */
namespace BattleSerializer
{
    /// <summary>
    /// Format version of a battle stream, written at its head; readers gate version-dependent
    /// fields on minorVersion.
    /// </summary>
    public class VersionKeeper
    {
        public byte majorVersion;
        public byte minorVersion;

        public VersionKeeper()
        {
            majorVersion = SerializeHelper.CURRENT_MAJOR_VERSION;
            minorVersion = SerializeHelper.CURRENT_MINOR_VERSION;
        }

        public void writeExternal(ObjectOutput outObj)
        {
            outObj.writeByte(majorVersion);
            outObj.writeByte(minorVersion);
        }

        public void readExternal(ObjectInput inObj)
        {
            majorVersion = inObj.readByte();
            minorVersion = inObj.readByte();
        }

        public override int GetHashCode()
        {
            // Major goes in the high byte: version 1.14 hashes to 0x010E, which is 270.
            return (majorVersion << 8) | minorVersion;
        }

        public override bool Equals(object obj)
        {
            VersionKeeper o = obj as VersionKeeper;
            return o != null && o.majorVersion == majorVersion && o.minorVersion == minorVersion;
        }

        public override string ToString()
        {
            return string.Format("Ver {0}.{1}", majorVersion, minorVersion);
        }
    }
}
