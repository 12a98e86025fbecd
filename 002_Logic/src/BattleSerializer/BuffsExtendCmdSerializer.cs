/*
 * Sends buff extensions, each built from a short buff id and a byte turn count, after the common
 * command fields. Both addBuff overloads create the list on first use; the wire form is a count
 * byte followed by each entry.
 */
using System.Collections.Generic;

namespace BattleSerializer
{
	/// <summary>
	/// Buffs extend cmd serializer.
	/// </summary>
	public class BuffsExtendCmdSerializer : CommandSerializer
	{
		public List<BuffExtendSerializer> buffs;
		
		public BuffsExtendCmdSerializer () : base(SerializeCommand.CMD_EXTEND_BUFFS)
		{
			this.buffs = null;
		}
		
		public void addBuff(short buffId, byte turns)
		{
			if (this.buffs == null)
			{
				this.buffs = new List<BuffExtendSerializer>();
			}
			
			this.buffs.Add(new BuffExtendSerializer(buffId, turns));
		}
		
		public void addBuff(BuffExtendSerializer buff)
		{
			if (this.buffs == null)
			{
				this.buffs = new List<BuffExtendSerializer>();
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
				foreach (BuffExtendSerializer buff in this.buffs)
				{
					buff.writeExternal(outObj);
				}
			}
		}
		
		public override void readExternal (ObjectInput inObj)
		{
			base.readExternal (inObj);
			// A count of 0 leaves buffs null; otherwise the list is sized to the count before the
			// entries are read in order.
			int count = inObj.readByte();
			if (count > 0)
			{
				this.buffs = new List<BuffExtendSerializer>(count);
				for (int i = 0; i < count; ++i)
				{
					BuffExtendSerializer buff = new BuffExtendSerializer();
					buff.readExternal(inObj);
					this.buffs.Add(buff);
				}
			}
		}
	}
}
