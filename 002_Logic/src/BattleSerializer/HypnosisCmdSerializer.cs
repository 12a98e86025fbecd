/*
 * Ability command under CMD_HYPNOSIS that appends a turns byte after the ability fields and reads
 * it back in the same position.
 */
namespace BattleSerializer
{
	/// <summary>
	/// Hypnosis cmd serializer.
	/// </summary>
	public class HypnosisCmdSerializer : AbilitySerializer
	{
		public byte turns;
		
		public HypnosisCmdSerializer () : base(SerializeCommand.CMD_HYPNOSIS)
		{			
		}
		
		public override void writeExternal (ObjectOutput outObj)
		{
			base.writeExternal (outObj);
			outObj.writeByte(this.turns);
		}
		
		public override void readExternal (ObjectInput inObj)
		{
			base.readExternal (inObj);
			this.turns = inObj.readByte();
		}
	}
}
