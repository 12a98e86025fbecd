namespace BattleSerializer
{
	/// <summary>
	/// Huntsman cmd serializer.
	/// </summary>
	public class HuntsmanCmdSerializer : AbilitySerializer
	{
		/// <summary>
		/// Adds no fields, so the command id alone distinguishes it from a plain ability.
		/// </summary>
		public HuntsmanCmdSerializer () : base(SerializeCommand.CMD_HUNTSMAN)
		{			
		}
	}
}
