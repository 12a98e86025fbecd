/*
 * Sends a list of full buff records after the common command fields: a count byte, then each buff
 * written by its own serializer.
 */
using System.Collections.Generic;

namespace BattleSerializer
{	
	/// <summary>
	/// Buffs command serializer.
	/// </summary>
	public class BuffsCmdSerializer : CommandSerializer
	{
		public List<BuffSerializer> buffs;
		
		public BuffsCmdSerializer () : base(SerializeCommand.CMD_BUFFS)
		{
			this.buffs = null;
		}
				
		public void addBuff(BuffSerializer buff)
		{
			if (this.buffs == null)
			{
				this.buffs = new List<BuffSerializer>();
			}
			
			this.buffs.Add(buff);
		}
				
		public override void writeExternal (ObjectOutput outObj)
		{
			base.writeExternal (outObj);

			int count = this.buffs == null ? 0 : this.buffs.Count;
			outObj.writeByte(count);
			if (count > 0)
			{
				foreach (BuffSerializer buff in this.buffs)
				{
					buff.writeExternal(outObj);
				}
			}
		}
		
		public override void readExternal (ObjectInput inObj)
		{
			base.readExternal (inObj);
			// Each buff gets this command's version before reading, so its nested fields follow
			// the same format rules; a count of 0 leaves buffs null.
			int count = inObj.readByte();
			if (count > 0)
			{
				this.buffs = new List<BuffSerializer>();
				for (int i = 0; i < count; ++i)
				{
					BuffSerializer buff = new BuffSerializer();
					buff.ver = this.ver;
					buff.readExternal(inObj);
					this.buffs.Add(buff);
				}
			}
		}
	}
}
