/*
 * Animation widget that plays the gui_ship animation and can be frozen. Freezing switches the
 * ship's rotating part to its active label and calls Play with 0; unfreezing calls Play with 1.
 * The LOD threshold is read from config, falling back to 0.9.
 */
using UnityEngine;
using Animations;
using Logic;

namespace Gui
{
	internal class YachtAnimationWidget : AnimationWidget
	{
		public YachtAnimationWidget() : base()
		{
		}
		
		protected override void _Construct()
		{
			base._Construct();
			
			Animation = "gui_ship";
			
			LodThreshold = Config.GetValue(ConfigParam.LOD_WIDGET_SNOW_SPEED, 0.9f);
			
			AllowFreeze = FreezePolicy.FreezeUnfreeze;
		}
		
		protected override void OnFreeze()
		{
			// If the animation or its rotating child is missing, freezing and unfreezing do
			// nothing.
			if (mAnimation != null)
			{
				ISymbol shipRotate = mAnimation.FindChild(new SearchPath("ship_up.ship_rotate", 1));
				if (shipRotate != null)
				{
					shipRotate.CurLabel = "active";
					shipRotate.Play(0, false);
				}
			}
		}
		
		protected override void OnUnfreeze()
		{
			if (mAnimation != null)
			{
				ISymbol shipRotate = mAnimation.FindChild(new SearchPath("ship_up.ship_rotate", 1));
				if (shipRotate != null)
				{
					shipRotate.Play(1, false);
				}
			}
		}
	}
}
