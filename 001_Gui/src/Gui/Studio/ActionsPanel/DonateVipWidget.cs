/*
 * An action slot whose button opens the VIP donation form for this slot's hero. The press handler
 * is attached once in _OnConstructed, after the prototype has bound the button.
 */
using Logic;

namespace Gui.Studio.ActionsPanel
{
    public sealed class DonateVipWidget : HeroActionSlotWidget
    {
        [BindWidget("button")]
        ButtonWidget _button;

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Studio/DonateVipWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            
            _button.pressed += (b) => onDonateVip();
        }
        
        private void onDonateVip()
        {
            Widget.Spawn<DonateVipForm>().SetHeroData(GetHeroData());
        }
    }
}
