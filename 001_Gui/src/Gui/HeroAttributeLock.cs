/*
 * A lock-image button that, when pressed, shows the localized "HINT_ATTRIBUTE_UPGRADE_LOCK" hint
 * at its own screen position.
 */
using UnityEngine;
using Logic;
using Common;

namespace Gui
{
    [TypeName("HeroAttributeLock")]
    public sealed class HeroAttributeLock : ButtonWidget
    {
        public HeroAttributeLock()
            : base()
        {
        }

        protected override void _Construct()
        {
            base._Construct();
            ImageId = "textures/common/image_lock";
        }

        public override void OnPress()
        {
            base.OnPress();
            
            HintHelper.ShowSimpleHint(ScreenPos, TextManager.Singleton.GetText("HINT_ATTRIBUTE_UPGRADE_LOCK"));
        }
    }
}
