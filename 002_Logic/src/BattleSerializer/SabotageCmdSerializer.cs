/*
 * Ability command under CMD_SABOTAGE that appends a weapon id int and a can-use byte after the
 * ability fields.
 */
using System;

namespace BattleSerializer
{
	/// <summary>
	/// Sabotage cmd serializer.
	/// </summary>
	public class SabotageCmdSerializer : AbilitySerializer
	{
		public int weaponId;
		public bool canUse;
		
		public SabotageCmdSerializer () : base(SerializeCommand.CMD_SABOTAGE)
		{			
		}
		
		public override void writeExternal (ObjectOutput outObj)
		{
			base.writeExternal (outObj);
			outObj.writeInt(this.weaponId);
			// canUse goes out as 1 or 0; on reading, any non-zero byte counts as true.
			outObj.writeByte(this.canUse? 1 : 0);
		}
		
		public override void readExternal (ObjectInput inObj)
		{
			base.readExternal (inObj);
			this.weaponId = inObj.readInt();
			this.canUse = inObj.readByte() != 0;
		}
	
		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}
		
		/// <summary>
		/// Requires the exact same runtime type and equal ability fields before comparing canUse
		/// and weaponId.
		/// </summary>
		public override bool Equals (object o)
		{
			if (this == o) return true;
			if (o == null || this.GetType() != o.GetType()) return false;
			if (!base.Equals(o)) return false;			
			SabotageCmdSerializer rhs = (SabotageCmdSerializer) o;
			if (this.canUse != rhs.canUse) return false;
			if (this.weaponId != rhs.weaponId) return false;
			return true;
		}
	}
}
