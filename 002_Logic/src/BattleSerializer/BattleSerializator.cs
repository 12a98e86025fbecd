/*
 * Binary encoding for battle commands and per-unit damage records, built on a growable big-endian
 * byte writer and a bounds-checked reader. Each command class writes its fields after the base
 * command header in a fixed order, and its reader walks the same order. Readers use the version in
 * ver to skip or reinterpret fields that older streams lack, so ver must hold the stream's version
 * by the time those fields are read. ObjectOutput collects bytes in memory and can save them to a
 * file, optionally raw-deflated through DeflateData after leading padding bytes. ObjectInput
 * reverses this: it strips the padding, inflates, and then serves reads from the start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using Ionic.Zlib;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BattleSerializer
{
    /// <summary>
    /// Command that carries a ChangesSerializer payload after the base header.
    /// </summary>
    public class ChangesCmdSerialzer : CommandSerializer
    {
        public ChangesSerializer change;

        /// <summary>
        /// The parameterless form uses command id 16.
        /// </summary>
        public ChangesCmdSerialzer()
            : this(16)
        {            
        }
        
        public ChangesCmdSerialzer(int cmd)
            : base(cmd)
        {
            // change is created up front so readExternal can fill it without a null check.
            change = new ChangesSerializer();
        }

        public override void writeExternal(ObjectOutput outObj)
        {
            // Header first, then the changes; readExternal consumes them in that same order.
            base.writeExternal(outObj);
            change.writeExternal(outObj);
        }

        public override void readExternal(ObjectInput inObj)
        {
            base.readExternal(inObj);
            // Copies the version into the nested reader before it reads, so its version-dependent
            // fields use the same layout as this command. Moving this after the read call would
            // leave change reading with its previous ver.
            change.ver = ver;
            change.readExternal(inObj);
        }

        public override int GetHashCode()
        {
            // Only the base part feeds the hash; change does not affect it.
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if(this == obj)
                return true;
            if (obj == null || !(obj is ChangesCmdSerialzer) || !base.Equals(obj))
                return false;

            ChangesCmdSerialzer o = (ChangesCmdSerialzer)obj;
            // When both are non-null their contents are compared; otherwise they match only when
            // both are null.
            if (change != null && o.change != null)
                return change.Equals(o.change);
            else
                return change == o.change;
        }
    }

    /// <summary>
    /// Command with no payload: neither method writes or reads any bytes, not even the base header,
    /// so it takes zero bytes in the stream.
    /// </summary>
    public class EmptyCmdSerializer : CommandSerializer
    {
        public EmptyCmdSerializer()
            : base(0)
        {

        }

        public EmptyCmdSerializer(int cmdId)
            : base(cmdId)
        {

        }

        public override void writeExternal(ObjectOutput outObj)
        {

        }

        public override void readExternal(ObjectInput inObj)
        {

        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;
            if (obj == null || !(obj is EmptyCmdSerializer))
                return false;

            EmptyCmdSerializer o = (EmptyCmdSerializer)obj;
            // Equality depends on cmd alone.
            return cmd == o.cmd;
        }
    }

    /// <summary>
    /// Command 27, listing item ids for an owner. Neither method calls the base, so the bytes start
    /// directly with the owner byte.
    /// </summary>
    public class ItemEffectsSerializer : CommandSerializer
    {
        public List<int> itemIds;

        public ItemEffectsSerializer()
            : base(27)
        {

        }

        public override void writeExternal(ObjectOutput outObj)
        {
            outObj.writeByte(owner);
            int sz = itemIds == null ? 0 : itemIds.Count;
            // The count goes out as one byte, followed by one big-endian int per id. A null or
            // empty list writes just the zero count.
            outObj.writeByte(sz);
            if (sz > 0)
            {
                for (int i = 0; i < sz; ++i)
                    outObj.writeInt(itemIds[i]);
            }
        }

        public override void readExternal(ObjectInput inObj)
        {
            owner = inObj.readByte();
            // Streams from minor version 33 use the count-prefixed list. A zero count leaves
            // itemIds unchanged.
            if (ver != null && ver.minorVersion >= 33)
            {
                int sz = inObj.readByte();
                if (sz > 0)
                {
                    itemIds = new List<int>(sz);
                    for (int i = 0; i < sz; ++i)
                        itemIds.Add(inObj.readInt());
                }
            }
            else
            {
                // Older streams hold a flag byte and, from version 17, one item id; a set flag
                // gives a one-element list. Before 17 the id stays 0. A null ver takes this branch
                // and reads only the flag.
                bool hasItem = inObj.readByte() != 0;
                int itemId = 0;
                if (ver != null && ver.minorVersion >= 17)
                    itemId = inObj.readInt();
                if(hasItem)
                {
                    itemIds = new List<int>();
                    itemIds.Add(itemId);
                }
            }
        }
    }

    /// <summary>
    /// Damage result for one unit in a mass hit, encoded compactly: flags say which optional values
    /// follow.
    /// </summary>
    public class MassDamage
    {
        /// <summary>
        /// Bit flags stored in flags; all five fit in the single byte written for it.
        /// </summary>
        public const int HIT = 1 << 0;
        public const int CRIT = 1 << 1;
        public const int MISS = 1 << 2;
        public const int DODGE = 1 << 3;
        public const int ARMOR = 1 << 4;
        

        /// <summary>
        /// Read only by readExternal to pick the damage width.
        /// </summary>
        public VersionKeeper ver;
        public byte id;         // unit id
        public int flags;
        public int damage;
        public int armorDamage;


        public MassDamage()
        {

        }

        public MassDamage(byte id, int flags, int damage, int armorDamage)
        {
            this.id = id;
            this.flags = flags;
            this.damage = damage;
            this.armorDamage = armorDamage;
        }

        public void setCrit(bool crit)
        {
            if (crit)
                flags |= CRIT;
            else
                flags &= ~CRIT;
        }

        public void setHit(bool hit)
        {
            if (hit)
                flags |= HIT;
            else
                flags &= ~HIT;
        }

        public void setMiss(bool mis)
        {
            if (mis)
                flags |= MISS;
            else
                flags &= ~MISS;
        }

        public void setDodge(bool dodge)
        {
            if (dodge)
                flags |= DODGE;
            else
                flags &= ~DODGE;
        }

        /// <summary>
        /// A zero or negative amount changes nothing: the ARMOR bit is not cleared and the old
        /// armorDamage stays.
        /// </summary>
        public void setArmorDamage(int armorDamage)
        {
            if (armorDamage > 0)
            {
                flags |= ARMOR;
                this.armorDamage = armorDamage;
            }
        }

        public bool isHit()
        {
            return (flags & HIT) != 0;
        }

        public bool isCrit()
        {
            return (flags & CRIT) != 0;
        }

        public bool isMiss()
        {
            return (flags & MISS) != 0;
        }

        public bool isDodge()
        {
            return (flags & DODGE) != 0;
        }

        public bool isArmored()
        {
            return (flags & ARMOR) != 0;
        }

        /// <summary>
        /// damage and armorDamage are written only when their bit is set. Example: id 5, flags
        /// HIT|CRIT (3) and damage 120 write 05 03 00 00 00 78, six bytes; a MISS with no armor
        /// writes only the two leading bytes.
        /// </summary>
        public void writeExternal(ObjectOutput outObj)
        {
            outObj.writeByte(id);
            outObj.writeByte(flags);
            if (isHit())
            {
                outObj.writeInt(damage);
            }
            if (isArmored())
            {
                outObj.writeInt(armorDamage);
            }
        }

        public void readExternal(ObjectInput inObj)
        {
            id = inObj.readByte();
            flags = inObj.readByte();
            // Before minor version 29 the damage was a 16-bit value; later streams and a null ver
            // read 4 bytes. Fields whose bit is clear keep what the object already held.
            if (isHit())
            {
                if (ver != null && ver.minorVersion < 29)
                    damage = inObj.readShort();
                else
                    damage = inObj.readInt();
            }
            if (isArmored())
            {
                armorDamage = inObj.readInt();
            }
        }

        public override int GetHashCode()
        {
            // XOR of the four compared fields, so objects that are Equals hash alike.
            return id ^ flags ^ damage ^ armorDamage;
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;
            if (obj == null || !(obj is MassDamage))
                return false;

            MassDamage o = (MassDamage)obj;
            return id == o.id && flags == o.flags && damage == o.damage && armorDamage == o.armorDamage;
        }

        public override string ToString()
        {
            var loc = toStringData();
            return GetType().ToString() + (loc != null ? ", " + loc : string.Empty);
        }

        public virtual string toStringData()
        {
            // armorDamage is not part of this text.
            return "id: " + id + ", flags: " + (flags) + ", damage: " + damage;
        }
    }

    /// <summary>
    /// Command 9, carrying a summoned pet unit after the base header.
    /// </summary>
    public class SummonSerializer : CommandSerializer
    {
        public PetSerializer pet;

        public SummonSerializer()
            : base(9)
        {
        }

        public override void writeExternal(ObjectOutput outObj)
        {
            base.writeExternal(outObj);
            // SerializeUtil handles the whole unit encoding.
            SerializeUtil.writeUnit(pet, outObj);
        }

        public override void readExternal(ObjectInput inObj)
        {
            base.readExternal(inObj);
            UnitSerializer src = SerializeUtil.readUnit(inObj, ver);
            // A unit read back whose Type is not 2 is dropped, and pet keeps its previous value
            // (null for a fresh object).
            if (src != null && src.Type == 2)
            {
                pet = (PetSerializer)src;
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;
            if (obj == null || !(obj is SummonSerializer) || !base.Equals(obj))
                return false;

            SummonSerializer o = (SummonSerializer)obj;
            // When both pets exist they are compared by content; otherwise they match only when
            // both are null.
            if (pet != null && o.pet != null)
            {
                if (!pet.Equals(o.pet))
                    return false;
            }
            else if (pet != o.pet)
                return false;
		
            return true;
        }

        public override string toStringData()
        {
            return base.toStringData() + ", pet: (" + pet + ")";
        }
    }

    /// <summary>
    /// Command 8: base header followed by one int weapon value.
    /// </summary>
    public class TakeWeaponSerializer : CommandSerializer
    {
        public int wpn;

        public TakeWeaponSerializer()
            : base(8)
        {
            wpn = 0;
        }

        public override void writeExternal(ObjectOutput outObj)
        {
            base.writeExternal(outObj);
            outObj.writeInt(wpn);
        }

        public override void readExternal(ObjectInput inObj)
        {
            base.readExternal(inObj);
            wpn = inObj.readInt();
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;
            if (obj == null || !(obj is TakeWeaponSerializer) || !base.Equals(obj))
                return false;

            TakeWeaponSerializer o = (TakeWeaponSerializer)obj;
            return wpn == o.wpn;
        }
    }

    /// <summary>
    /// Command 4: base header, then wpn, damage, the crit byte and armored, in that order.
    /// </summary>
    public class ThrowSerializer : CommandSerializer
    {
        public int wpn;
        public int damage;
        public int armored;
        public bool crit;

        public ThrowSerializer()
            : base(4)
        {
        }

        public override void writeExternal(ObjectOutput outObj)
        {
            base.writeExternal(outObj);
            outObj.writeInt(wpn);
            outObj.writeInt(damage);
            // The byte is 1 for a crit and 0 otherwise. The reader treats any nonzero byte as a
            // crit, so a written crit reads back as a crit.
            outObj.writeByte(crit ? 1 : 0);
            outObj.writeInt(armored);
        }

        public override void readExternal(ObjectInput inObj)
        {
            base.readExternal(inObj);
            wpn = inObj.readInt();
            // Before version 27, damage and crit share one short: bit 0 is crit and the rest is
            // damage. Example: 21 (binary 10101) gives crit true and damage 10. The shift keeps
            // the sign, so negative packed values stay negative.
            if (ver != null && ver.minorVersion < 27)
            {
                short damageSet = inObj.readShort();
                crit = (damageSet & 1) != 0;
                damage = (short)(damageSet >> 1);
            }
            else
            {
                // From 27 on, damage is a full int followed by the crit byte. For streams from 27
                // to 34, armored keeps its prior value.
                damage = inObj.readInt();
                crit = inObj.readByte() != 0;
                // ver is checked for null here, like the check above. The
                // armored field exists only from version 35.
                if (ver != null && ver.minorVersion >= 35)
                {
                    armored = inObj.readInt();
                }
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (this == obj) 
                return true;
            if (obj == null || !(obj is ThrowSerializer) || !base.Equals(obj)) 
                return false;

            ThrowSerializer o = (ThrowSerializer)obj;
            if (crit != o.crit) 
                return false;

            if (damage != o.damage) 
                return false;

            if (armored != o.armored)
                return false;

            if (wpn != o.wpn)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Command 7 with no fields of its own; it uses the base read and write unchanged.
    /// </summary>
    public class TrashSerializer : CommandSerializer
    {
        public TrashSerializer()
            : base(7)
        {
        }
    }
    
    /// <summary>
    /// Raw deflate helpers built on Ionic.Zlib DeflateStream. Every call copies through one static
    /// 1 KB buffer.
    /// </summary>
    static public class DeflateData
    {
        static int BUF_SIZE = 1024;
        static byte[] _deflateBuff = new byte[BUF_SIZE];

        static public void Decompress(Stream inp, Stream outp)
        {
            _internalCompressDecompres(inp, outp, true);
        }
        
        static public void Compress(Stream inp, Stream outp)
        {
            _internalCompressDecompres(inp, outp, false);
        }

        static private void _internalCompressDecompres(Stream inp, Stream outp, bool decompress)
        {
            // A null stream makes either call do nothing.
            if (inp == null || outp == null)
                return;

            // The input is rewound, so callers may pass a stream they have just written into; it
            // must be seekable.
            inp.Position = 0;

            // The deflate stream wraps the compressed side: the input when inflating, the output
            // when deflating. The true argument keeps that underlying stream open after Close.
            var zipStream = new DeflateStream((decompress ? inp: outp), 
                decompress ? CompressionMode.Decompress : CompressionMode.Compress, true);
            var input = decompress ? zipStream : inp;
            var output = decompress ? outp : zipStream;
            int readByte = 0;
            while ((readByte = input.Read(_deflateBuff, 0, _deflateBuff.Length)) > 0)
            {
                output.Write(_deflateBuff, 0, readByte);
            }

            // When compressing, closing flushes the last compressed block; without it outp would
            // lack the tail.
            zipStream.Close();                                               // Close the zip stream
        }
    }

    /// <summary>
    /// Growable in-memory writer that stores multi-byte values big-endian. The buffer stays null
    /// until the first write.
    /// </summary>
    public class ObjectOutput
    {
        byte[] _dataArray;
        int _writePos;
        
        public ObjectOutput()
        {
        }

        public int _getBuffSize()
        {
            if (_dataArray == null)
                return 0;
            return _dataArray.Length;
        }

        /// <summary>
        /// Number of bytes written so far, as opposed to the allocated size.
        /// </summary>
        public int getDataSize()
        {
            return _writePos;
        }

        /// <summary>
        /// Doubles the buffer until numBytes more fit after the write position. Example: 254 bytes
        /// used in a 256-byte buffer with a 4-byte int pending gives 258 &gt; 256, so it grows to
        /// 512.
        /// </summary>
        public void checkWrite(int numBytes)
        {
            while (_getBuffSize() < (_writePos + numBytes))
            {
                _reallocBuff();
            }
        }

        void _reallocBuff()
        {
            int newBuffSize = 0;
            if (_dataArray != null)
                newBuffSize = 2 * _dataArray.Length;
            // The first allocation is 256 bytes.
            newBuffSize = newBuffSize == 0 ? 0x100 : newBuffSize;

            byte[] reallocBuff = new byte[newBuffSize];

            if (_dataArray != null)
            {
                var dataArrLen = _dataArray.Length;
                for (int i = 0; i < dataArrLen; ++i)
                    reallocBuff[i] = _dataArray[i];
            }
            _dataArray = reallocBuff;
        }

        /// <summary>
        /// Returns a copy trimmed to the written length, or null if nothing was ever written.
        /// </summary>
        public byte[] getRawData()
        {
            byte[] raw = null;

            if (_dataArray != null)
            {
                raw = new byte[getDataSize()];
                var rawLen = raw.Length;
                for (int i = 0; i < rawLen; ++i)
                {
                    raw[i] = _dataArray[i];
                }
            }
            return raw;
        }
        
        public void writeByte(byte val)
        {
            checkWrite(1);
            _writeByteInternal(val);
        }

        /// <summary>
        /// Keeps only the low 8 bits of val.
        /// </summary>
        public void writeByte(int val)
        {
            checkWrite(1);
            _writeByteInternal((byte)val);
        }
        
        public void writeShort(short val)
        {
            checkWrite(2);
            _writeShortInternal(val);
        }

        public void write(byte[] array)
        {
            if (array == null)
                return;

            checkWrite(array.Length);

            foreach (byte b in array)
            {
                _writeByteInternal(b);
            }
        }

        public void writeInt(int val)
        {
            checkWrite(4);
            _writeIntInternal(val);
        }


        void _writeByteInternal(byte val)
        {
            _dataArray[_writePos++] = val;
        }

        void _writeShortInternal(short val)
        {
            _writeByteInternal((byte)((val & 0xFF00) >> 8));
            _writeByteInternal((byte)(val & 0x00FF));
        }

        /// <summary>
        /// Example: 0x01020304 is written as 01 02 03 04. The long mask lets the top byte come out
        /// right for negative values too.
        /// </summary>
        void _writeIntInternal(int val)
        {
            _writeByteInternal((byte)((val & 0xFF000000L) >> 24));
            _writeByteInternal((byte)((val & 0x00FF0000) >> 16));
            _writeByteInternal((byte)((val & 0x0000FF00) >> 8));
            _writeByteInternal((byte)(val & 0x000000FF));
        }
        
        /// <summary>
        /// Writes the bytes to a new file and returns false when nothing was written or the name is
        /// empty. With deflate, the compressed bytes are placed after offset zero bytes. Without
        /// deflate the data is written as is and offset is not used.
        /// </summary>
        public bool writeFile(string dataFileName, bool deflate, int offset)
        {
            if (_dataArray == null || string.IsNullOrEmpty(dataFileName))
                return false;

            var fs = System.IO.File.Create(dataFileName);
            if (fs == null)
                return false;

            var rawData = new byte[getDataSize()];
            for (int i = 0; i < getDataSize(); ++i)
                rawData[i] = _dataArray[i];

            if (deflate)
            {
                var inpMem = new MemoryStream();
                inpMem.Write(rawData, 0, getDataSize());
                var outpMem = new MemoryStream();
                DeflateData
                    .Compress(inpMem, outpMem);
                inpMem.Close();
                outpMem.Position = 0;
                // Example: 100 compressed bytes with offset 4 give a 104-byte array whose first 4
                // bytes are zero.
                rawData = new byte[outpMem.Length + offset];
                for (int i = 0; i < outpMem.Length; ++i)
                    rawData[i+offset] = (byte)outpMem.ReadByte();
            }

            fs.Write(rawData, 0, rawData.Length);
            fs.Close();

            return true;
        }

    }

    /// <summary>
    /// Big-endian reader over a byte array. It can read only after a successful init, since the
    /// read position is -1 until then.
    /// </summary>
    public class ObjectInput
    {
        byte[] _dataArray;
        int _readPos = -1;

        public ObjectInput()
        {
        
        }
        
        /// <summary>
        /// False before init and whenever fewer than numBytes remain.
        /// </summary>
        public bool canRead(int numBytes)
        {
            return (_readPos >= 0 && (_dataArray.Length > _readPos)
                && ((_dataArray.Length - _readPos) >= numBytes));
        }

        /// <summary>
        /// A read past the end returns 0 without moving the position, so a short stream yields
        /// zeros instead of an exception.
        /// </summary>
        public byte readByte()
        {
            if (!canRead(1))
                return 0;
            return _readByteInternal();
        }

        public short readShort()
        {
            if (!canRead(2))
                return 0;
            return _readShortInternal();
        }

        public int readInt()
        {
            if (!canRead(4))
                return 0;
            return _readIntInternal();
        }

        byte _readByteInternal()
        {
            return _dataArray[_readPos++];
        }

        short _readShortInternal()
        {
            short val = 0;
            val |= (short)(_readByteInternal() << 8);
            val |= _readByteInternal();
            return val;
        }

        int _readIntInternal()
        {
            int val = 0;
            // Each byte is promoted to int before shifting, so the four bytes rebuild the value
            // written by ObjectOutput.
            val |= (_readByteInternal() << 24);
            val |= (_readByteInternal() << 16);
            val |= (_readByteInternal() << 8);
            val |= (_readByteInternal());
            return val;
        }

        /// <summary>
        /// If too few bytes remain, array is left as it was and nothing is consumed.
        /// </summary>
        public void readFully(byte[] array)
        {
            if (!canRead(array.Length))
                return;
            for (int i = 0; i < array.Length; ++i)
            {
                array[i] = _readByteInternal();
            }
        }
        

        /// <summary>
        /// Resets state, drops the first offset bytes, optionally inflates, then reads from
        /// position 0. Returns false if the array is null or not longer than offset, or if the
        /// inflated data can't be copied out in full. Example: 10 bytes with offset 2 leave 8 bytes
        /// to inflate or read.
        /// </summary>
        public bool init(byte[] array, bool deflate, int offset)
        {
            _dataArray = null;
            _readPos = -1;
            if (array == null || array.Length <= offset)
                return false;

            if (offset > 0)
            {
                var newArray = new byte[array.Length - offset];
                for (int i = 0; i < newArray.Length; ++i)
                    newArray[i] = array[i + offset];
                array = newArray;
            }

            if (deflate)
            {
                var memInput = new MemoryStream();
                memInput.Write(array, 0 , array.Length);
                var memOutput = new MemoryStream();

                DeflateData.Decompress(memInput, memOutput);
                memInput.Close();

                memOutput.Position = 0;
                var outputArray = new byte[memOutput.Length];
                if (memOutput.Read(outputArray, 0, outputArray.Length) != outputArray.Length)
                {
                    memOutput.Close();
                    return false;
                }

                memOutput.Close();
                array = outputArray;
            }

            _dataArray = array;
            _readPos = _dataArray == null ? -1 : 0;

            return true;
        }

        /// <summary>
        /// Loads the whole file and passes it to the array overload with the same deflate and
        /// offset.
        /// </summary>
        public bool init(string dataFileName, bool deflate, int offset)
        {
            _dataArray = null;
            _readPos = -1;
            if (string.IsNullOrEmpty(dataFileName) || !System.IO.File.Exists(dataFileName))
                return false;

            var fs = System.IO.File.OpenRead(dataFileName);
            if (fs == null)
                return false;

            byte[] array = new byte[fs.Length];
            fs.Read(array, 0, array.Length);
            fs.Close();

            return init(array, deflate, offset);
        }
    }

}
