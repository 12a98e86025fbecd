/*
 * Describes one attack on top of the ability record: the weapon, a short flag set, and only those
 * damage and target fields that the flags announce. After the ability fields the writer emits wpn,
 * flags, then damage, covered unit, block damage and armor damage each only when its flag is set,
 * then mass-damage entries when MASS is set, and finally a count byte and each nested command
 * passed through SerializeUtil. readExternal walks the same order but bends it for older minor
 * versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BattleSerializer
{	
	/// <summary>
	/// Hit serializer.
	/// If you add new packet attribute, then you should check compatibility with older version 
	/// </summary>
	public class HitSerializer : AbilitySerializer
	{
		/// <summary>
		/// Single-bit masks stored in flags; each setter sets or clears one bit, e.g. setHit and
		/// setCrit together give 32 | 64 = 96. HIT, IS_PROTECTED, BLOCKED, ARMORED and MASS also
		/// decide which optional fields are present on the wire.
		/// </summary>
		public const short IS_COUNTERATTACK = (short)(1 << 0);		
		public const short IS_PROTECTED = (short)(1 << 1);	
		public const short NEED_MOVE = (short)(1 << 2);
		public const short DISARMED = (short)(1 << 3);
		public const short BLOCKED = (short)(1 << 4);
		public const short HIT = (short)(1 << 5);
		public const short IS_CRIT = (short)(1 << 6);
		public const short MISS = (short)(1 << 7);
		public const short DODGE = (short)(1 << 8);
		public const short MASS = (short)(1 << 9);
		public const short ARMORED = (short)(1 << 10);
		public int damage;
		
		public int blockDamage;
		
		public int armorDamage;
		
		public int wpn;
		
		public short flags;
		
		/// <summary>
		/// Unit id sent only when IS_PROTECTED is set; setProtected stores it even when clearing
		/// the flag.
		/// </summary>
		public byte coveredId;

		public List<MassDamage> targets;
		
		public List<CommandSerializer> hits;
			
		public HitSerializer (int cmd) : base(cmd)
		{		
			damage = 0;
		}
		
		public void setCounterAttacked(bool ca)
		{
			if (ca) flags |= IS_COUNTERATTACK; else	flags &= ~IS_COUNTERATTACK;
		}
				
		public void setProtected(bool protect, byte coveredId)
		{
			if (protect) flags |= IS_PROTECTED; else flags &= ~IS_PROTECTED;
			this.coveredId = coveredId;
		}
		
		public void setNeedMove(bool move)
		{
			if (move) flags |= NEED_MOVE; else flags &= ~NEED_MOVE;
		}
		
		public void setDisarmed(bool disarm)
		{
			if (disarm) flags |= DISARMED; else flags &= ~DISARMED;
		}
		
		public void setBlocked(bool blocked)
		{
			if (blocked) flags |= BLOCKED; else flags &= ~BLOCKED;
		}

		public void setArmored(bool armored)
		{
			if (armored) flags |= ARMORED; else flags &= ~ARMORED;
		}
		
		public void setCrit(bool crit)
		{
			if (crit) flags |= IS_CRIT; else flags &= ~IS_CRIT;
		}
		
		public void setHit(bool hit)
		{
			if (hit) flags |= HIT; else flags &= ~HIT;
		}

		public void setMiss(bool mis)
		{
			if (mis) flags |= MISS; else flags &= ~MISS;
		}
		
		public void setDodge(bool dodge)
		{
			if (dodge) flags |= DODGE; else flags &= ~DODGE;
		}
		
		public void setMass(bool mass)
		{
			if (mass) flags |= MASS; else flags &= ~MASS;
		}
		
		public bool isProtected()
		{
			return (flags & IS_PROTECTED) != 0;
		}
		
		public bool isCounterAttacked()
		{
			return (flags & IS_COUNTERATTACK) != 0;
		}
		
		public bool needMove()
		{
			return (flags & NEED_MOVE) != 0;
		}
		
		public bool isDisarmed()
		{
			return (flags & DISARMED) != 0;
		}
		
		public bool isBlocked()
		{
			return (flags & BLOCKED) != 0;
		}
		
		public bool isArmored()
		{
			return (flags & ARMORED) != 0;
		}
		
		public bool isHit()
		{
			return (flags & HIT) != 0;
		}
				
		public bool isCrit()
		{
			return (flags & IS_CRIT) != 0;
		}
		
		public bool isMiss()
		{
			return (flags & MISS) != 0;
		}
		
		public bool isDodge()
		{
			return (flags & DODGE) != 0;
		}
		
		public bool isMass()
		{
			return (flags & MASS) != 0;
		}
		
		/// <summary>
		/// Creates the target list on first use; this overload builds the entry, the other ignores
		/// a null one.
		/// </summary>
		public void addMassDamage(byte unitId, byte flags, int damage, int armor)
		{
			if (targets == null)
			{
				targets = new List<MassDamage>();
			}
			
			targets.Add(new MassDamage(unitId, flags, damage, armor));
		}

		public void addMassDamage(MassDamage data)
		{
			if (data != null)
			{
				if (targets == null)
				{
					targets = new List<MassDamage>();
				}
				
				targets.Add(data);
			}
		}
		
		/// <summary>
		/// Nested commands are kept in call order and later written through SerializeUtil; null is
		/// ignored.
		/// </summary>
		public void addSuccessHit(CommandSerializer cmd)
		{
			if (cmd != null)
			{
				if (this.hits == null)
				{
					this.hits = new List<CommandSerializer>();
				}
			
				this.hits.Add(cmd);
			}
		}
					
		public override void writeExternal (ObjectOutput outObj)
		{
			base.writeExternal (outObj);
			outObj.writeInt(this.wpn);
			outObj.writeShort(this.flags);
			
			if (isHit()) outObj.writeInt(this.damage);
			
			if (isProtected()) outObj.writeByte(this.coveredId);

			if (isBlocked()) outObj.writeInt(this.blockDamage);
			
			if (isArmored()) outObj.writeInt(this.armorDamage);
			
			// With MASS set but no targets, a count byte of 0 is still written so the reader stays
			// aligned.
			if (isMass())
			{			
				int count = this.targets == null ? 0 : this.targets.Count;
				outObj.writeByte(count);
				if (count > 0)
				{
					foreach (MassDamage md in this.targets)
					{
						md.writeExternal(outObj);
					}
				}
			}
						
			int cmdCount = this.hits == null ? 0 : this.hits.Count;
			outObj.writeByte(cmdCount);
			if (cmdCount > 0)
			{
				foreach (CommandSerializer cmd in this.hits)
				{
					SerializeUtil.writeCmd(cmd, outObj);
				}
			}
        }

		public override void readExternal (ObjectInput inObj)
		{
			base.readExternal (inObj);	

			// Before minor version 3 the result came as an attack-type byte ahead of wpn, with a
			// short damage value when it was a hit or crit; it is turned into the HIT, IS_CRIT,
			// MISS and DODGE bits.
			if (this.ver != null && this.ver.minorVersion < 3)
			{						
				int attackType = inObj.readByte();
				
				this.setHit(attackType == SerializeHitType.HIT || attackType == SerializeHitType.CRIT);
				this.setCrit(attackType == SerializeHitType.CRIT);
				this.setMiss(attackType == SerializeHitType.MISS);
				this.setDodge(attackType == SerializeHitType.DODGE);				
				
				if (this.isHit())
				{
					this.damage = inObj.readShort();
				}
			}
			
			this.wpn = inObj.readInt();

			if (this.ver != null && this.ver.minorVersion < 3)
			{
				// Old streams send the remaining flags as one byte; it is OR-ed onto the four bits
				// derived above, e.g. a crit (96) plus a byte of 1 gives 97.
				this.flags = (short)((this.flags & (HIT | IS_CRIT | MISS | DODGE)) | inObj.readByte());
			}
			else
			{				
				this.flags = inObj.readShort();
				
				if (this.isHit())
				{
					// Damage is a short before minor version 27 and an int from then on.
					if (this.ver != null && this.ver.minorVersion < 27)
					{
						this.damage = inObj.readShort();
					}
					else
					{
						this.damage = inObj.readInt();
					}
				}
			}

			if (this.isProtected()) this.coveredId = inObj.readByte();

			// The nested if makes the block run only when the version is at least 2 and BLOCKED is
			// set; block damage follows the same short/int split at version 27.
			if (this.ver != null && this.ver.minorVersion >= 2)
			
				if (this.isBlocked()) 

			{
				if (this.ver.minorVersion < 27)
				{
					this.blockDamage = inObj.readShort();
				}
				else
				{
					this.blockDamage = inObj.readInt();
				}
			}
			
			// Armor damage has no version gate and is always an int when ARMORED is set.
			if (this.isArmored())
			{
				this.armorDamage = inObj.readInt();
			}
			
			// Mass-damage entries exist only from minor version 3 and are read only when MASS is
			// set; each entry gets the version before reading.
			if (this.ver != null && this.ver.minorVersion >= 3)
			
				if (this.isMass())
							
			{
				int tcount = inObj.readByte();
				if (tcount > 0)
				{
					this.targets = new List<MassDamage>(tcount);
					for (int j = 0; j < tcount; ++j)
					{
						MassDamage target = new MassDamage();
						target.ver = this.ver;
						target.readExternal(inObj);
						this.targets.Add(target);
					}
				}
			}
			
			// Nested commands exist only from minor version 7; readCmd receives the version so
			// each one is decoded with the same rules.
			if (this.ver != null && this.ver.minorVersion >= 7)
			{
				int cmdCount = inObj.readByte();
				if (cmdCount > 0)
				{
					this.hits = new List<CommandSerializer>(cmdCount);
					for (int i = 0; i < cmdCount; ++i)
					{
						CommandSerializer cmd = SerializeUtil.readCmd(inObj, this.ver);
						this.hits.Add(cmd);
					}
				}
			}
        }
		
		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}

		public override bool Equals (object o)
		{
			if (this == o) return true;
			// Requires the exact same runtime type, then the ability fields, every scalar and both
			// lists.
			if (o == null || this.GetType() != o.GetType()) return false;
			if (!base.Equals(o)) return false;
			
			HitSerializer b = (HitSerializer)o;

			if (this.armorDamage != b.armorDamage) return false;
			if (this.blockDamage != b.blockDamage) return false;
			if (this.coveredId != b.coveredId) return false;
			if (this.damage != b.damage) return false;
			if (this.flags != b.flags) return false;
			if (this.wpn != b.wpn) return false;
			// Lists are compared element by element.
			if (this.hits == null ? b.hits != null : (b.hits == null || !this.hits.SequenceEqual(b.hits))) return false;
			if (this.targets == null ? b.targets != null : (b.targets == null || !this.targets.SequenceEqual(b.targets))) return false;

			return true;
		}
		
		/// <summary>
		/// Appends damage, weapon, flag and cover values to the base text, then each target and
		/// nested command in brackets, or a "no targets" or "no hits" marker.
		/// </summary>
		public override string toStringData ()
		{
			string addForm = base.toStringData () + ", damage: " + this.damage + ", " + 
				"blockDamage: " + this.blockDamage + ", " + 
				"armorDamage: " + this.armorDamage + ", " + 
				"wpn: " + this.wpn + ", " + 
				"flags: " +	this.flags + ", " +
				"coveredId: " + this.coveredId;
			if (this.targets != null)
			{
				addForm += ", targets: [";
				foreach (MassDamage target in this.targets)
				{
					addForm += " (" + target + ")";
				}
				addForm += " ]";
			}
			else
			{
				addForm += ", no targets";
			}
			
			if (this.hits != null)
			{
				addForm += ", hits: [";
				foreach (CommandSerializer hit in this.hits)
				{
					addForm += " (" + hit + ")";
				}
				addForm += " ]";
			}
			else
			{
				addForm += ", no hits";
			}
			
			return addForm;
		}
	}
}
