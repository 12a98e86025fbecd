/*
 * Base record for battle commands: a command code, owner and target sides, and an optional list of
 * per-unit stat changes. writeExternal emits owner, target, a count byte and each change, and does
 * not write the cmd byte itself; subclasses call the base first and then append their own fields,
 * and their readExternal must mirror that order. The version keeper is copied into every change
 * before it is read, so it must be assigned before readExternal.
 */
using System;
using System.Collections.Generic;

namespace BattleSerializer
{
	/// <summary>
	/// Command serializer.
	/// </summary>
	public class CommandSerializer
	{
		public VersionKeeper ver;
		
		/// <summary>
		/// One-byte command code; the int constructor narrows its argument to a byte.
		/// </summary>
		public byte cmd;
		
		public byte owner;

		public byte target;
		
		public List<ChangesSerializer> changes;

		public CommandSerializer()
		{
			this.cmd = SerializeCommand.CMD_NONE;
			this.owner = 0;
			this.target = 0;
			this.changes = null;
		}

		public CommandSerializer(int cmd) : this()
		{
			this.cmd = (byte)cmd;
		}

		
		public void addChanges(ChangesSerializer c) 
		{
			if (this.changes == null) 
			{
				this.changes = new List<ChangesSerializer>();
			}

			this.changes.Add(c);
		}

		/// <summary>
		/// Returns the first change whose unit id matches, or null when there is no list or no
		/// match.
		/// </summary>
		public ChangesSerializer findChanges(int id) 
		{
			if(this.changes != null) 
			{
				foreach (ChangesSerializer entry in this.changes) 
				{
					if (entry.id == id) 
					{
						return entry;
					}
				}
			}

			return null;
		}
				
		/// <summary>
		/// The id is narrowed to a byte and each stat to a short before storing, so values are
		/// expected within those ranges; pass -1 for any stat that did not change.
		/// </summary>
		public void addChanges(int id, int hp, int hpMax, int mana, int manaMax)
		{
			ChangesSerializer changes = new ChangesSerializer();
			changes.id = (byte)id;
			changes.hp = (short)hp;
			changes.hpMax = (short)hpMax;
			changes.mana = (short)mana;
			changes.manaMax = (short)manaMax;
			
			this.addChanges(changes);
		}
		
		/// <summary>
		/// Writes the external.
		/// </summary>
		/// <param name='outObj'>
		/// Out object.
		/// </param>
		public virtual void writeExternal(ObjectOutput outObj) 
		{
			outObj.writeByte(this.owner);
			outObj.writeByte(this.target);
			int count = (this.changes == null ? 0 : this.changes.Count);
			outObj.writeByte(count);
			if (count > 0) 
			{
				foreach (ChangesSerializer entry in this.changes) 
				{
					entry.writeExternal(outObj);
				}
			}
		}

		/// <summary>
		/// Reads the external.
		/// </summary>
		/// <param name='inObj'>
		/// In object.
		/// </param>
		public virtual void readExternal(ObjectInput inObj) 
		{
			this.owner = inObj.readByte();
			this.target = inObj.readByte();
			// A count of 0 leaves changes null rather than an empty list.
			int count = inObj.readByte();
			if (count > 0) 
			{
				this.changes = new List<ChangesSerializer>();
				for (int i = 0; i < count; ++i) 
				{
					ChangesSerializer c = new ChangesSerializer();
					c.ver = this.ver;
					c.readExternal(inObj);
					this.changes.Add(c);
				}
			}
		}
        
		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}

		public override bool Equals (object obj)
		{
			if (this == obj)
				return true;
			
			if (obj == null || !(obj is CommandSerializer))
				return false;			
			
			CommandSerializer cmd = (CommandSerializer) obj;

			if (this.cmd != cmd.cmd)
				return false;
			
			if (this.owner != cmd.owner)
				return false;
			
			if (this.target != cmd.target)
				return false;
			
			if (this.changes != null) 
			{
				if(cmd.changes == null || this.changes.Count != cmd.changes.Count)
				{
					return false;
				}
				
				int count = this.changes.Count;
				
				for(int i = 0; i < count; i++)
				{
					ChangesSerializer change = this.changes[i];
					
					if(change == null || !change.Equals(cmd.changes[i]))
					{
						return false;
					}
				}
			}

			return true;	
		}
		
		/// <summary>
		/// Produces the runtime type name, followed by a comma and the subclass detail when
		/// toStringData returns text.
		/// </summary>
		public override string ToString ()
		{
			string addForm = this.toStringData();
			return GetType() + (addForm != null ? ", " + addForm : string.Empty);
		}
		
		public virtual string toStringData()
		{
			string addForm = "cmd: " + SerializeHelper.commandToString(cmd) + ", " +
				"owner: " + ownerToString(this.owner) +							
				", target: " + targetToString(this.target);
			if (this.changes != null) 
			{
				addForm += ", changes: (" + this.changes + ")";
			}
			else
			{
				addForm += ", no changes";
			}
		
			return addForm;
		}
		
		/// <summary>
		/// Maps side 0 to "left" and 1 to "right"; any other value is printed as its number, e.g. 2
		/// gives "2".
		/// </summary>
		public static string ownerToString(int owner) {
			if (owner == 0) {
				return "left";
			}
			if (owner == 1) {
				return "right";
			}
			return "" + owner;
		}
		
		public static string targetToString(int target) {
			if (target == 0) {
				return "left";
			}
			if (target == 1) {
				return "right";
			}
			return "" + target;
		}
    }
}
