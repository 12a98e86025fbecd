/*
 * Character parameters; UNKNOWN is -1, so STRENGTH starts at 0.
 */
namespace Logic
{
	public enum CharsParam
	{
		UNKNOWN = -1,
		STRENGTH,
		DEXTERITY,
		VITALITY,
		TALENT
	}
}
