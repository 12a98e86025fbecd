/*
 * Static helpers for the battle stream: length-prefixed strings, byte and short arrays, and
 * polymorphic units, items and commands. Each polymorphic value is written as a type byte followed
 * by its body. The matching read helper passes that byte to a create method, gives the new object
 * the loaded version and lets it read its own body; null is written as the NONE code. Strings use
 * UTF-8, and empty and null values are written the same way, reading back as empty strings or null
 * arrays.
 */
using System;
using UnityEngine;

namespace BattleSerializer
{
    public static class SerializeUtil
    {
        /// <summary>
        /// Reads a short byte count, then that many UTF-8 bytes. A count of 0 yields string.Empty,
        /// so a null written by writeUTF comes back empty, and a negative count fails when the
        /// array is allocated.
        /// </summary>
        public static string readUTF(ObjectInput inObj)
        {
            short size = inObj.readShort();
            if(size == 0)
            {
                return string.Empty;
            }
            var bytes = new byte[size];
            inObj.readFully(bytes);
            return _getString(bytes);
        }


        /// <summary>
        /// Counterpart of writeStringAsByteArray with a one-byte length; a zero length gives null
        /// bytes and therefore string.Empty.
        /// </summary>
        public static string readByteArrayAsString(ObjectInput inObj)
        {
            var bytes = readByteArray(inObj);
            return _getString(bytes);
        }

        /// <summary>
        /// Decodes UTF-8 and maps null to string.Empty, which both string readers rely on for the
        /// zero-length case.
        /// </summary>
        static string _getString(byte[] bytes)
        {
            if(bytes == null)
            {
                return string.Empty;
            }
            return System.Text.Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Returns null for null or empty input, which the writers turn into a zero length.
        /// </summary>
        static byte[] _getBytes(string str)
        {
            if (string.IsNullOrEmpty(str)) {
                return null;
            }

            return new System.Text.UTF8Encoding().GetBytes(str);
        }

        /// <summary>
        /// Counterpart of readUTF: a short length, then the bytes. The length is the UTF-8 byte
        /// count, not the character count, so "é" gives 2.
        /// </summary>
        public static void writeUTF(string str, ObjectOutput outObj) {
            var bytes = _getBytes(str);
            short size = (short)(bytes != null ? bytes.Length : 0);
            outObj.writeShort(size);
            outObj.write(bytes);
        }

        public static void writeStringAsByteArray(string str, ObjectOutput outObj)
        {
            writeByteArray(_getBytes(str), outObj);
        }

        /// <summary>
        /// Takes a comma-separated string such as "1, 2, 300" and writes each entry as a byte. The
        /// count byte covers only the entries written; entries that fail byte.TryParse, like 300,
        /// are dropped.
        /// </summary>
        public static void writeStringArray(string array, ObjectOutput outObj)
        {
            if (array == null || array.Length == 0)
            {
                outObj.writeByte(0);
                return;
            }
            // Splits on ',' only. Trim removes spaces around each piece, and an empty piece such
            // as the middle one in "1,,2" fails TryParse and is dropped.
            string[] arrayData = array.Split(new char[]{","[0]});
            int len = arrayData == null ? 0 : arrayData.Length;
            // Sized for the case where every piece parses; count tracks how many slots are filled.
            byte[] parsed = new byte[len];
            int count = 0;
            if (arrayData != null) {
                for (int i = 0; i < len; i++) {
                    byte data = 0;
                    if (byte.TryParse(arrayData[i].Trim(), out data))
                    {
                        parsed[count++] = data;
                    }
                }
            }
            outObj.writeByte(count);
            for (int i = 0; i < count; i++) {
                outObj.writeByte(parsed[i]);
            }
        }

        /// <summary>
        /// A null array and an empty array both write a single 0 byte, and readByteArray turns 0
        /// into null.
        /// </summary>
        public static void writeByteArray(byte[] array, ObjectOutput outObj) {
            int size = array != null ? array.Length : 0;
            outObj.writeByte(size);
            if(size > 0)
            {
                outObj.write(array);
            }
        }

        /// <summary>
        /// Reads one length byte, then fills the whole buffer with readFully; a zero length returns
        /// null rather than an empty array.
        /// </summary>
        public static byte[] readByteArray(ObjectInput inObj) {
            int size = inObj.readByte();
            if(size == 0)
            {
                return null;
            }
            var bytes = new byte[size];
            inObj.readFully(bytes);
            return bytes;
        }

        /// <summary>
        /// Writes a length byte, then one short per element; readShortArray reverses this and
        /// returns null for length 0.
        /// </summary>
        public static void writeShortArray(short[] array, ObjectOutput outObj) {
            int len = array == null ? 0 : array.Length;
            outObj.writeByte(len);
            for(int i = 0; i < len; i++) {
                outObj.writeShort(array[i]);
            }
        }

        public static short[] readShortArray(ObjectInput outObj) {
            int len = outObj.readByte();
            if (len == 0) return null;

            short[] arr = new short[len];
            for(int i = 0; i < len; i++) {
                arr[i] = outObj.readShort();
            }
            return arr;
        }

        public static void writeUnit(UnitSerializer unit, ObjectOutput outObj)
        {
            if(unit != null) {
                // The type byte goes first because readUnit uses it to choose the class; a Type
                // that createUnit does not know (1 to 3) cannot be read back as a unit.
                outObj.writeByte(unit.Type);
                unit.writeExternal(outObj);
            } else {
                outObj.writeByte(SerializeHelper.TYPE_NONE);
            }
        }

        public static void writeItem(ItemSerializer item, ObjectOutput outObj)
        {
            if(item != null) {
                outObj.writeByte(item.type);
                item.writeExternal(outObj);
            } else {
                outObj.writeByte(SerializeHelper.ITEM_NONE);   
            }
        }

        /// <summary>
        /// A null item written as ITEM_NONE reads back as null but also logs an error, because
        /// createItem has no case for 0. The loaded version is assigned before readExternal runs.
        /// </summary>
        public static ItemSerializer readItem(
            ObjectInput inObj, 
            VersionKeeper loadedVersion)
        {
            int type = inObj.readByte();
            
            var res = createItem(type);
            if(res != null) {
                res.ver = loadedVersion;
                res.readExternal(inObj);
            } else {
                Debug.LogError("BattleSerializer: Fail while creation item: " + type);
            }

            return res;
        }

        /// <summary>
        /// Type 1, 2 and 3 select weapon, pet and amulet classes; 0 and any other code return null.
        /// </summary>
        public static ItemSerializer createItem(int type) {
            switch (type)
            {
            case SerializeHelper.ITEM_WEAPON:
                return  new WeaponSerializer(); 
            case SerializeHelper.ITEM_PET:
                return  new ItemPetSerializer();
            case SerializeHelper.ITEM_AMULET:
                return new AmuletSerializer();
            default:
                return null;
            }
        }

        /// <summary>
        /// Same pattern as readItem, but the version is passed through setVersion; a TYPE_NONE byte
        /// from writeUnit likewise returns null with an error logged.
        /// </summary>
        public static UnitSerializer readUnit(
            ObjectInput inObj, 
            VersionKeeper loadedVersion)
        {
            int type = inObj.readByte();
            var res = createUnit(type);
            if(res != null) {
                res.setVersion(loadedVersion);
                res.readExternal(inObj);
            } else {
                Debug.LogError("BattleSerializer: Fail while creation unit: " + type);
            }
            return res;
        }

        /// <summary>
        /// Type 1, 2 and 3 select hero, pet and NPC classes; anything else returns null.
        /// </summary>
        public static UnitSerializer createUnit(int type) {
            switch(type) 
            {
            case SerializeHelper.TYPE_HERO:
                return new HeroSerializer(); 
            case SerializeHelper.TYPE_PET:
                return new PetSerializer();
            case SerializeHelper.TYPE_NPC:
                return new NPCSerializer();
            default:
                return null;
            }
        }

        public static void writeCmd(CommandSerializer cmd, ObjectOutput outObj)
        {
            if(cmd != null) {
                outObj.writeByte(cmd.cmd);
                cmd.writeExternal(outObj);
            } else {
                outObj.writeByte(SerializeHelper.CMD_NONE);   
            }
        }

        /// <summary>
        /// CMD_NONE (0) from writeCmd fails both range checks in createCmd's default branch and
        /// returns null, so a null command also logs an error here.
        /// </summary>
        public static CommandSerializer readCmd(ObjectInput inObj, VersionKeeper loadedVersion)
        {
            int cmd = inObj.readByte();
            var result = createCmd(cmd);
            if(result != null) {
                result.ver = loadedVersion;
                result.readExternal(inObj);
            } else {
                Debug.LogError("BattleSerializer: Fail while creation comand: " + cmd);
            }
            return result;
        }

        /// <summary>
        /// Explicit cases pick a specialised class. The default branch builds a plain
        /// CommandSerializer for other codes 1 to 28, an AbilitySerializer for other codes 31 to
        /// 100, and null for anything else: 20 (CMD_ALL_CHANGES) gives a CommandSerializer and 29
        /// gives null.
        /// </summary>
        public static CommandSerializer createCmd(int cmd) {
            switch(cmd)
            {
            case SerializeHelper.CMD_IDLE:
            case SerializeHelper.CMD_WIN:
            case SerializeHelper.CMD_MOVE_BACK:
            case SerializeHelper.CMD_DEAD:
                return new CommandSerializer(cmd);
            case SerializeHelper.CMD_ABILITY:
                return new AbilitySerializer();
            case SerializeHelper.CMD_HIT:
                return new HitSerializer(cmd);
            // CMD_HIT_SECOND and CMD_HIT_BACK are both constructed with CMD_HIT rather than with
            // the code that was read.
            case SerializeHelper.CMD_HIT_SECOND:
            case SerializeHelper.CMD_HIT_BACK:
                return new HitSerializer(SerializeHelper.CMD_HIT);
            case SerializeHelper.CMD_THROW:
                return new ThrowSerializer();
            case SerializeHelper.CMD_TRASH_WEAPON:
                return new TrashSerializer();
            case SerializeHelper.CMD_TAKE_WEAPON:
                return new TakeWeaponSerializer();
            case SerializeHelper.CMD_SUMMON_PET:
                return new SummonSerializer();
            case SerializeHelper.CMD_ENTER_ARENA:
            case SerializeHelper.CMD_LEAVE_ARENA:
                return new ArenaCmdSerializer(cmd);
            case SerializeHelper.CMD_ANIMATION:
                return new AnimationSerializer();
            // CMD_HIT_BACK_MARKER and CMD_TURN both use EmptyCmdSerializer, each constructed with
            // its own code.
            case SerializeHelper.CMD_HIT_BACK_MARKER:
                return new EmptyCmdSerializer(cmd);
            case SerializeHelper.CMD_CHANGES:
                return new ChangesCmdSerialzer();
            // Same class as CMD_CHANGES, but constructed with the mana-restore code.
            case SerializeHelper.CMD_MANA_RESTORE_COM:
                return new ChangesCmdSerialzer(cmd);
            case SerializeHelper.CMD_ITEM_EFFECTS:
                return new ItemEffectsSerializer();
            case SerializeHelper.CMD_BUFF_ADDED:
                return new BuffsCmdSerializer();
            case SerializeHelper.CMD_BUFF_REMOVED:
                return new BuffsRemovedCmdSerializer();
            case SerializeHelper.CMD_BUFF_APPLIED:
                return new BuffsApplyCmdSerializer();
            case SerializeHelper.CMD_BUFF_EXTEND:
                return new BuffsExtendCmdSerializer();
            case SerializeHelper.CMD_TURN:
                return new EmptyCmdSerializer(cmd);
            //Abilities
            case SerializeHelper.ABIL_FAST_KICK:
            case SerializeHelper.ABIL_DRAGON_FLY :        
            case SerializeHelper.ABIL_UPPERCUT    :        
            case SerializeHelper.ABIL_DISARM      :        
            case SerializeHelper.ABIL_PETKILLER   :        
            case SerializeHelper.ABIL_PET_POISON  :        
            case SerializeHelper.ABIL_RESTLER     :        
            case SerializeHelper.ABIL_HOUSEWIFE   :        
                // ABIL_FAST_KICK through ABIL_HOUSEWIFE are read as hits that keep the ability
                // code itself, unlike the CMD_HIT_SECOND case above.
                return new HitSerializer(cmd);
            case SerializeHelper.ABIL_SABOTAGE    :        
                return new SabotageCmdSerializer();
            case SerializeHelper.ABIL_HYPNOSIS    :        
                return new HypnosisCmdSerializer();
            case SerializeHelper.ABIL_HUNTSMAN    :        
                return new HuntsmanCmdSerializer();
            case SerializeHelper.ABIL_ALIEN_JAWS :
                return new AlienJawsCmdSerializer();
            default:
                if(cmd > SerializeHelper.CMD_NONE && cmd <= SerializeHelper.CMD_MAX) {
                    return new CommandSerializer(cmd);
                } else if(cmd >= SerializeHelper.ABIL_FAST_KICK && cmd <= SerializeHelper.ABIL_MAX) {
                    return new AbilitySerializer(cmd);
                }
                return null;
            }
        }
    }
}
