/*
 * Shows a minigame board as an animation widget, creating and constructing the board object
 * through IMiniGameBoard with a false flag.
 */
using Animations;
using Geom2d;

namespace Gui
{
	[TypeName("minigame_board")]
	public class MinigameBoardWidget : AnimationWidget
	{
		public MinigameBoardWidget() : base() {}
		
		protected override AnimationObject CreateAnimationObject()
		{
			return IMiniGameBoard.Instantiate(false);
		}
		
		protected override void ConstructAnimation()
		{
			(mAnimation as IMiniGameBoard).Construct(false);
			base.ConstructAnimation();
		}
		
		protected override void _OnConstructed()
		{
			// The fixed 160 by 160 view rect is set before the base construction runs.
			ViewRect = new Rect(0, 0, 160, 160);
			base._OnConstructed();
		}
		
		public IMiniGameBoard GameBoard { get { return mAnimation as IMiniGameBoard; } }
	}
}
