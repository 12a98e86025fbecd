/*
 * Ability command under CMD_ALIENJAWS that appends one acid byte after the ability fields.
 */
namespace BattleSerializer
{
	/// <summary>
	/// Alien jaws cmd serializer.
	/// </summary>
	public class AlienJawsCmdSerializer : AbilitySerializer
	{
		public byte isAcid = 0;
		
		public AlienJawsCmdSerializer () : base(SerializeCommand.CMD_ALIENJAWS)
		{			
		}
		
		/// <summary>
		/// Stores true as 1 and false as 0; readExternal keeps whatever byte arrives.
		/// </summary>
		public void setAcid(bool val)
		{
			this.isAcid = (byte)(val ? 1 : 0);	
		}	
		
		public override void writeExternal (ObjectOutput outObj)
		{
			base.writeExternal (outObj);
			outObj.writeByte(this.isAcid);
		}
		
		public override void readExternal (ObjectInput inObj)
		{
			base.readExternal (inObj);
			this.isAcid = inObj.readByte();
		}
	}
}
