/*
 * Base for left-panel bonus buttons. Each state update hides the button unless hero data is
 * initialised, belongs to the player's own hero and passes _visibilityCheck, which is false unless
 * a subclass overrides it. When visibility changes it invalidates StudioForm and HudForm, and the
 * base timer-bar update runs only while the button is visible.
 */
namespace Gui.Hud
{
    public class LeftPartBonusButton: FlyBarWithTimerWidget
    {
        public LeftPartBonusButton():base()
        {
        }

        protected override void _UpdateState()
        {
            bool newVisibility = false;


            if ((_heroData == null) || !_heroData.isInited() || !_IsSelfHero())
            {
                newVisibility = false;
            }
            else
            {
                newVisibility = _visibilityCheck();
            }

            // Invalidation happens only on an actual change, not on every tick.
            if (Visible != newVisibility)
            {
                Visible = newVisibility;
                StudioForm.InvalidateForm();
                HudForm.InvalidateForm();
            }
            
            if (!newVisibility)
                return;
            
            base._UpdateState();
        }

        protected virtual bool _visibilityCheck()
        {
            return false;
        }
    }
}
