/*
 * Special button kinds start at 1, so zero matches no member.
 */
namespace Gui
{
	public enum SpecialButtonsType
	{
		MULTI = 1,
		DESTROY,
		KICK
	}
}
