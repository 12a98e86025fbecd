
/*
 * A hero slot. A tap opens a new mail form addressed by the hero's name and id, and nothing
 * happens when there is no hero data. Long hold does nothing.
 */
using Logic;

namespace Gui.Studio.ActionsPanel
{
  public sealed class SendMailWidget : HeroActionSlotWidget
  {
    #region Constructors
    public SendMailWidget():base()
    {}
    #endregion

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("Studio/SendMailWidget");
    }

    protected override void _HandleTap()
    {
      if (_heroData != null)
      {
        NewMailForm.show(_heroData.name, _heroData.id);
      }
    }

    protected override void _HandleLongHold()
    {}
  }
}
