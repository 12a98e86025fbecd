/*
 * Friend note data extended with a nullable atm value bound from data.
 */
namespace Logic
{
	public class NoteEnemyData : NoteFriendData
	{
		[PropertyBinder]		public long? atm;
	}
}
