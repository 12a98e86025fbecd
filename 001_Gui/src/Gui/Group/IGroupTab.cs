/*
 * Contract for a tab that is notified when it is switched in or out.
 */
namespace Gui.Group
{
	using Geom2d;

	public interface IGroupTab
	{
		void OnSwitchIn();
		
		void OnSwitchOut();
	}
}
