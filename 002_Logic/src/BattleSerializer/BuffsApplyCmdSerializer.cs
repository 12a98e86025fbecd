/*
 * Sends added or updated buffs, each as an id with its stat changes, plus an optional weapon
 * effect. addBuff creates the list on first use, and writeExternal emits a count byte, the buffs,
 * then a presence byte and the effect.
 */
using System.Collections.Generic;

namespace BattleSerializer
{
	/// <summary>
	/// Buffs command serializer.
	/// </summary>
	public class BuffsApplyCmdSerializer : CommandSerializer
	{
		public List<BuffChangeSerializer> buffs; // added or updated buffs
		
		public ChangesSerializer weaponEffect;
		
		public BuffsApplyCmdSerializer () : base(SerializeCommand.CMD_APPLY_EFFECT)
		{			
		}
		
		public void addBuff(short id, ChangesSerializer changes)
		{
			if (this.buffs == null)
			{
				this.buffs = new List<BuffChangeSerializer>();
			}

			this.buffs.Add(new BuffChangeSerializer(id, changes));
		}
		
		public void setWeaponEffectChanges(ChangesSerializer changes)
		{
			this.weaponEffect = changes;
		}
				
		public override void writeExternal (ObjectOutput outObj)
		{
			base.writeExternal (outObj);
			
			int count = this.buffs == null ? 0 : this.buffs.Count;			
			outObj.writeByte(count);
			if (count > 0)
			{
				foreach (BuffChangeSerializer bcs in this.buffs)
				{
					bcs.writeExternal(outObj);
				}
			}
			
			// Presence byte: 0 when there is no weapon effect, 1 when its changes follow.
			outObj.writeByte(this.weaponEffect == null ? 0 : 1);
			if (this.weaponEffect != null)
			{
				this.weaponEffect.writeExternal(outObj);
			}
		}
		
		public override void readExternal (ObjectInput inObj)
		{
			base.readExternal (inObj);
			// A count of 0 leaves buffs null; each entry read gets this command's version so its
			// nested changes decode with the same rules.
			int count = inObj.readByte();
			if (count > 0)
			{
				this.buffs = new List<BuffChangeSerializer>();
				for (int i = 0; i < count; ++i)
				{
					BuffChangeSerializer buff = new BuffChangeSerializer();
					buff.ver = this.ver;
					buff.readExternal(inObj);
					this.buffs.Add(buff);
				}
			}
			
			// Streams below minor version 9, or read with no version set, carry no weapon-effect
			// section, so weaponEffect is left null.
			if (this.ver != null && this.ver.minorVersion >= 9)
			{
				bool has = inObj.readByte() > 0;
				if (has)
				{
					this.weaponEffect = new ChangesSerializer();
					this.weaponEffect.ver = this.ver;
					this.weaponEffect.readExternal(inObj);
				}
			}
		}
	}
}
