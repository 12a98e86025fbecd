/*
 * Describes how one unit's stats changed, using -1 (or false and 0 for the last four fields) to
 * mean untouched. write turns every set field into a bit of an int mask, writes the mask, then the
 * set values in a fixed order; read decodes the mask and pulls the same values, with widths and
 * fields chosen by the stream's minor version. The External methods add the unit id byte only when
 * some bit was set, so an empty change costs just the mask.
 */
using System;

namespace BattleSerializer
{
	/// <summary>
	/// Abstract changes serializer.
	/// </summary>
	public class ChangesSerializer
	{
		/// <summary>
		/// Bit positions within the flag mask, not masks themselves; isChanged shifts 1 by them, so
		/// ARMORED (11) tests 2048.
		/// </summary>
		public const int HP_CHANGED = 0;
		public const int HP_MAX_CHANGED = 1;
		public const int MANA_CHANGED = 2;
		public const int MANA_MAX_CHANGED = 3;
		public const int STRENGTH_CHANGED = 4;
		public const int DEXTERITY_CHANGED = 5;
		public const int VITALITY_CHANGED = 6;
		public const int TALENT_CHANGED = 7;
		public const int DISARMED = 8;
		public const int CRIT = 9;
		public const int BLOCKED = 10;
		public const int ARMORED = 11;
		
		/// <summary>
		/// Must be set before readExternal; it decides mask width and field sizes, and a null
		/// version falls back to the oldest layout.
		/// </summary>
		public VersionKeeper ver;
		
		public byte id;
		
		/// <summary>
		/// A value of 0 or more marks a field as changed, so 0 is a real value, not "no change".
		/// </summary>
		public int hp = -1;
		public int hpMax = -1;
		public short mana = -1;
		public short manaMax = -1;
		public int str = -1;
		public int dex = -1;
		public int vit = -1;
		public int tal = -1;
		public bool disarmed = false;
		public bool crit = false;
		public int blockedDamage = 0;
		public int armoredDamage = 0;
		
		public ChangesSerializer()
		{
			this.id = 0;
			this.hp = -1;
			this.hpMax = -1;
			this.mana = -1;
			this.manaMax = -1;
			this.str = -1;
			this.dex = -1;
			this.vit = -1;
			this.tal = -1;
		}
		
		/// <summary>
		/// Check if flag bit is setted or not
		/// </summary>
		/// <param name='flags'>
		/// Flags.
		/// </param>
		/// <param name='bit'>
		/// Bit.
		/// </param>
		private static bool isChanged(int flags, int bit) 
		{
			return (flags & (1 << bit)) != 0;
		}

		/// <summary>
		/// Only hp, hpMax, mana and manaMax count here; a change limited to attributes or flags
		/// reports false.
		/// </summary>
		public bool isChanged()
		{
			return (this.hp >= 0 || this.hpMax >= 0 || this.mana >= 0 || this.manaMax >= 0);
		}

		/// <summary>
		/// True only when a new hp is present and lower than curHP; e.g. hp 30 against curHP 50 is
		/// true, hp -1 is false.
		/// </summary>
		public bool isHurted(int curHP)
		{
			return (this.hp >= 0 && this.hp < curHP);
		}

		/// <summary>
		/// Writes the external.
		/// </summary>
		/// <param name='outObj'>
		/// Out object.
		/// </param>
        public void writeExternal(ObjectOutput outObj)
		{
			// The id byte is written only when the mask was non-zero, matching readExternal, which
			// reads the id only after a non-zero mask.
			if (this.write(outObj))
			{
				outObj.writeByte(this.id);
			}
		}
		
		/// <summary>
		/// Worked example: hp 50, mana 10 and everything else at defaults gives flags 1 | 4 = 5, so
		/// the stream gets int 5, int 50, short 10.
		/// </summary>
		public bool write(ObjectOutput outObj)
		{
	   		int flags = 0;

			if(this.hp >= 0)
			{
				flags |= 1 << HP_CHANGED;
			}

			if(this.hpMax >= 0)
			{
				flags |= 1 << HP_MAX_CHANGED;
			}

			if(this.mana >= 0)
			{
				flags |= 1 << MANA_CHANGED;
			}

			if(this.manaMax >= 0)
			{
				flags |= 1 << MANA_MAX_CHANGED;
			}

			if (this.str >= 0)
			{
				flags |= 1 << STRENGTH_CHANGED;
			}
			
			if (this.dex >= 0)
			{
				flags |= 1 << DEXTERITY_CHANGED;
			}

			if (this.vit >= 0)
			{
				flags |= 1 << VITALITY_CHANGED;
			}

			if (this.tal >= 0)
			{
				flags |= 1 << TALENT_CHANGED;
			}

			if (this.disarmed)
			{
				flags |= 1 << DISARMED;
			}
			
			if (this.crit)
			{
				flags |= 1 << CRIT;
			}

			if (this.armoredDamage > 0)
			{
				flags |= 1 << ARMORED;
			}
			
			if (this.blockedDamage > 0)
			{
				flags |= 1 << BLOCKED;
			}
			
			outObj.writeInt (flags);
			
			if (flags != 0)
			{				
				if(this.hp >= 0)
				{
					outObj.writeInt (this.hp);
				}
	
				if(this.hpMax >= 0)
				{
					outObj.writeInt (this.hpMax);
				}
	
				if(this.mana >= 0)
				{
					outObj.writeShort (this.mana);
				}
	
				if(this.manaMax >= 0)
				{
					outObj.writeShort (this.manaMax);
				}
	
				if (this.str >= 0)
				{
					outObj.writeInt (this.str);
				}
				
				if (this.dex >= 0)
				{
					outObj.writeInt (this.dex);
				}
				
				if (this.vit >= 0)
				{
					outObj.writeInt (this.vit);
				}
				
				if (this.tal >= 0)
				{
					outObj.writeInt (this.tal);
				}
				
				// Armored damage is written before blocked damage even though its bit is higher;
				// read keeps the same order, so both must change together.
				if (this.armoredDamage > 0)
				{
					outObj.writeInt (this.armoredDamage);
				}
				
				if (this.blockedDamage > 0)
				{
					outObj.writeInt (this.blockedDamage);
				}
			}
			
			return (flags != 0);
		}
		
		public bool read(ObjectInput inObj)
		{
			int flags = 0;
			
			// Newer streams send the mask as an int; older ones as a single byte, which can only
			// hold bits 0 to 7.
			if (this.ver != null && this.ver.minorVersion >= 34)
			{
				flags = inObj.readInt();
			}
			else
			{
				flags = inObj.readByte();
			}
			
			if (flags != 0)
			{								
				// hp and hpMax were shorts before minor version 12 and are widened into the int
				// fields.
				if (this.ver != null && this.ver.minorVersion >= 12)
				{					
					if(isChanged(flags, HP_CHANGED))
					{
						this.hp = inObj.readInt ();
					}
					
					if(isChanged(flags, HP_MAX_CHANGED))
					{
						this.hpMax = inObj.readInt ();
					}	
				}
				else
				{
					if(isChanged(flags, HP_CHANGED))
					{
						this.hp = inObj.readShort ();
					}
					
					if(isChanged(flags, HP_MAX_CHANGED))
					{
						this.hpMax = inObj.readShort ();
					}
				}
				

				if(isChanged(flags, MANA_CHANGED))
				{
					this.mana = inObj.readShort ();
				}

				if(isChanged(flags, MANA_MAX_CHANGED))
				{
					this.manaMax = inObj.readShort ();
				}
	
				// From minor version 31 attributes are ints and the disarmed, crit, armored and
				// blocked bits are decoded; earlier streams carry the four attributes as shorts
				// and leave those four fields at their defaults.
				if (this.ver != null && this.ver.minorVersion >= 31)
				{
					if(isChanged(flags, STRENGTH_CHANGED))
					{
						this.str = inObj.readInt ();
					}
		
					if(isChanged(flags, DEXTERITY_CHANGED))
					{
						this.dex = inObj.readInt ();
					}

					if(isChanged(flags, VITALITY_CHANGED))
					{
						this.vit = inObj.readInt ();
					}

					if(isChanged(flags, TALENT_CHANGED))
					{
						this.tal = inObj.readInt ();
					}
					
					this.disarmed = isChanged(flags, DISARMED);

					this.crit = isChanged(flags, CRIT);
					
					if (isChanged(flags, ARMORED))
					{
						this.armoredDamage = inObj.readInt();
					}
					
					if (isChanged(flags, BLOCKED))
					{
						this.blockedDamage = inObj.readInt();
					}
				}
				else
				{					
					if(isChanged(flags, STRENGTH_CHANGED))
					{
						this.str = inObj.readShort ();
					}
					if(isChanged(flags, DEXTERITY_CHANGED))
					{
						this.dex = inObj.readShort ();
					}
					if(isChanged(flags, VITALITY_CHANGED))
					{
						this.vit = inObj.readShort ();
					}
					if(isChanged(flags, TALENT_CHANGED))
					{
						this.tal = inObj.readShort ();
					}				
				}
			}
			
			return (flags != 0);
		}

        public void readExternal(ObjectInput inObj)
        {
			if (this.read(inObj))
			{
				this.id = inObj.readByte();
			}
        }
		
		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}
		
		/// <summary>
		/// Compares id and the eight stat values; disarmed, crit and the two damage amounts do not
		/// take part.
		/// </summary>
		public override bool Equals (object obj)
		{			
			if (this == obj)
				return true;
			
			if (obj == null || !(obj is ChangesSerializer))
				return false;			
			
			ChangesSerializer cmd = (ChangesSerializer) obj;
				
			if (this.hp != cmd.hp)
				return false;
			
			if (this.hpMax != cmd.hpMax)
				return false;
			
			if (this.mana != cmd.mana)
				return false;
			
			if (this.manaMax != cmd.manaMax)
				return false;
			
			if (this.str != cmd.str)
				return false;
			
			if (this.dex != cmd.dex)
				return false;
			
			if (this.vit != cmd.vit)
				return false;
			
			if (this.tal != cmd.tal)
				return false;
			
			if (this.id != cmd.id)
				return false;
			
			return true;
		}
	}
}
