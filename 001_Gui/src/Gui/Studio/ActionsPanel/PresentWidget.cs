
/*
 * A hero slot with a bound button that opens the donate-gift shop targeted at the hero from
 * GetHeroData. The press handler is attached after base construction.
 */
using Logic;

namespace Gui.Studio.ActionsPanel
{
  public sealed class PresentWidget : HeroActionSlotWidget
  {
    [BindWidget("button")] ButtonWidget _button;

    #region Constructors
    public PresentWidget():base()
    {}
    #endregion

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("Studio/PresentWidget");
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();
      _button.pressed += (ButtonWidget b) => onDonatePresent();
    }

    private void onDonatePresent()
    {
      Widget.Spawn<DonateGiftShopForm>().SetTargetHero(GetHeroData());
    }
  }
}
