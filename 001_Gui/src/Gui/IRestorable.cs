/*
 * An object that can store its state as a History RestoreAction.
 */
namespace Gui
{
	using static Gui.History;

	public interface IRestorable
	{
		RestoreAction Store();
	}

}
