/*
 * Reports removed buffs, each with the stat changes tied to its removal, plus a separate list of
 * short buff ids collected by addDecBuff. writeExternal always emits both sections, each as a
 * count byte and its entries, while readExternal picks the layout by stream version.
 */
using System.Collections.Generic;

namespace BattleSerializer
{
	/// <summary>
	/// Buffs remove command serializer.
	/// </summary>
	public class BuffsRemovedCmdSerializer : CommandSerializer
	{
		public List<BuffChangeSerializer> removedBuffs;
		
		public List<short> decBuffs;
		
		public BuffsRemovedCmdSerializer () : base(SerializeCommand.CMD_REMOVED_BUFFS)
		{			
		}
		
		public void addDeletedBuff(short id, ChangesSerializer changes)
		{
			if (this.removedBuffs == null)
			{
				this.removedBuffs = new List<BuffChangeSerializer>();
			}

			this.removedBuffs.Add(new BuffChangeSerializer(id, changes));
		}
		
		public void addDecBuff(short id)
		{
			if (this.decBuffs == null)
			{
				this.decBuffs = new List<short>();
			}

			this.decBuffs.Add(id);
		}

		public override void writeExternal (ObjectOutput outObj)
		{
			base.writeExternal (outObj);
			
			int count = this.removedBuffs == null ? 0 : this.removedBuffs.Count;
			outObj.writeByte(count);
			if (count > 0)
			{
				foreach (BuffChangeSerializer bcs in this.removedBuffs)
				{
					bcs.writeExternal(outObj);
				}
			}
			
			count = this.decBuffs == null ? 0 : this.decBuffs.Count;
			outObj.writeByte(count);
			if (count > 0)
			{
				foreach (short id in this.decBuffs)
				{
					outObj.writeShort(id);
				}
			}
		}
		
		public override void readExternal (ObjectInput inObj)
		{
			base.readExternal (inObj);
			
			// A count of 0 leaves removedBuffs null.
			int count = inObj.readByte();
			if (count > 0)
			{
				this.removedBuffs = new List<BuffChangeSerializer>();
				
				// From minor version 32 each removed buff is a full id-plus-changes record; older
				// streams hold only short ids, which are wrapped with null changes so consumers
				// see one list type.
				if (this.ver != null && this.ver.minorVersion >= 32)
				{
					for (int i = 0; i < count; ++i)
					{
						BuffChangeSerializer bcs = new BuffChangeSerializer();
						bcs.ver = this.ver;
						bcs.readExternal(inObj);
						this.removedBuffs.Add(bcs);
					}
				}
				else
				{
					for (int i = 0; i < count; ++i)
					{
						short id = inObj.readShort();
						this.removedBuffs.Add(new BuffChangeSerializer(id, null));
					}
				}
			}

			// The second list exists only from minor version 4; without a version set it is not
			// read at all, and decBuffs stays null.
			if (this.ver != null && this.ver.minorVersion >= 4)
			{
				count = inObj.readByte();
				if (count > 0)
				{
					this.decBuffs = new List<short>();
					for (int i = 0; i < count; ++i)
					{
						short id = inObj.readShort();
						this.decBuffs.Add(id);
					}
				}
			}
		}
	}
}
