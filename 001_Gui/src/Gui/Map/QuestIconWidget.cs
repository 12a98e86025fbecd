/*
 * Base for map quest icons, which consume touches and break the gesture when the touch moves.
 */
namespace Gui.Map {
	public abstract class QuestIconWidget : ButtonWidget {

		protected override void _Construct() {
			base._Construct();
			ConsumeTouches = true;
			BreakGestureOnMove = true;
		}
	}
}
