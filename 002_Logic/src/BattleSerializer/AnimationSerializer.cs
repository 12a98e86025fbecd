/*
 * Command under CMD_ANIMATION with no fields of its own; both overrides only delegate to the base
 * header handling.
 */
namespace BattleSerializer
{
	/// <summary>
	/// Animation serializer.
	/// </summary>
	public class AnimationSerializer : CommandSerializer
	{
		public AnimationSerializer () : base(SerializeCommand.CMD_ANIMATION)
		{			
		}
		
		public override void writeExternal (ObjectOutput outObj)
		{
			base.writeExternal (outObj);
		}
		
		public override void readExternal (ObjectInput inObj)
		{
			base.readExternal (inObj);
		}
	}
}
