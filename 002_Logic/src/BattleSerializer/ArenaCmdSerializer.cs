/*
 * Carries a pets byte array after the common command fields; the command code comes from the
 * caller, and the array is framed by SerializeUtil on both sides.
 */
namespace BattleSerializer
{
	/// <summary>
	/// Arena command serializer.
	/// </summary>
	public class ArenaCmdSerializer : CommandSerializer
	{
		public byte[] pets;
		
		public ArenaCmdSerializer (int cmdId) : base(cmdId)
		{			
		}
		
		public void setPets(byte[] pets)
		{
			this.pets = pets;
		}
				
		public override void writeExternal (ObjectOutput outObj)
		{
			base.writeExternal (outObj);
			SerializeUtil.writeByteArray(this.pets, outObj);					
		}
		
		public override void readExternal (ObjectInput inObj)
		{
			base.readExternal (inObj);
			this.pets = SerializeUtil.readByteArray(inObj);
			
		}				
	}
}
