/*
 * Button that, when pressed, shows the map hint for the hero class chosen by its Style attribute.
 */
namespace Gui
{
    [TypeName("StyleHintButton")]
    public sealed class StyleHintButton : ButtonWidget
    {
        [BindAttribute("Style")]
        private Logic.HeroStyle style;

        public override void OnPress()
        {
            base.OnPress();
            Logic.HintHelper.showMapClassHint(this, Logic.GameData.getClass((int)style));
        }
    }
}
