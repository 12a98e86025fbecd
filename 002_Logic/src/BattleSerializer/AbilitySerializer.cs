/*
 * Extends the common command record with an ability id and, only for positive ids, a short mana
 * value. Each constructor chains down to the base with a command code, defaulting to CMD_ABILITY
 * and ability id 0.
 */
using System;

namespace BattleSerializer
{
	/// <summary>
	/// Ability serializer.
	/// </summary>
	public class AbilitySerializer : CommandSerializer
	{
		public int abilityId;
		public short mana;
		
		public AbilitySerializer () : this(SerializeCommand.CMD_ABILITY, 0)
		{			
		}
		
		public AbilitySerializer (int cmd) : this(cmd, 0)
		{			
		}
		
		public AbilitySerializer (int cmd, int abilityId) : base(cmd)
		{
			this.abilityId = abilityId;
		}
		
		public AbilitySerializer (int cmd, int abilityId, short mana) : base(cmd)
		{
			this.abilityId = abilityId;
			this.mana = mana;
		}
		
		/// <summary>
		/// Writes the base fields first; mana follows only when abilityId is above zero, so an id
		/// of 0 or below ends the record after the int.
		/// </summary>
		public override void writeExternal (ObjectOutput outObj)
		{
			base.writeExternal (outObj);
			outObj.writeInt (this.abilityId);	
			if (this.abilityId > 0)
			{
				outObj.writeShort(this.mana);
			}
		}
		
		public override void readExternal (ObjectInput inObj)
		{
			base.readExternal (inObj);
			this.abilityId = inObj.readInt ();
			if (this.abilityId > 0)
			{
				this.mana = inObj.readShort();
			}
		}
		
		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}

		/// <summary>
		/// Equality adds only abilityId to the base comparison; mana is not compared.
		/// </summary>
		public override bool Equals (object obj)
		{
			if (this == obj)
				return true;
			
			if (obj == null || !(obj is AbilitySerializer))
				return false;
			
			if (!base.Equals (obj))
				return false;
			
			AbilitySerializer cmb = (AbilitySerializer) obj;
			
			if (this.abilityId != cmb.abilityId)
				return false;
			
			return true;
		}
		
		public virtual int hashCode ()
		{
			return 0;
		}

	}
}
