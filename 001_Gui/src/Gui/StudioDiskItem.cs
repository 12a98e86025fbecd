
/*
 * Shows one disk: the switch widget selects the child named by the proto's shortName. The info
 * button opens an item hint for the stored proto at the widget, and only does so when a proto has
 * been set.
 */
using Logic;

namespace Gui
{
  [TypeName("StudioDiskItem")]
  public class StudioDiskItem : Widget
  {
    [BindWidget("disk")]
    protected SwitchWidget diskSwitch;

    [BindWidget("info")]
    protected ButtonWidget infoButton;

    protected ItemProto item;

    #region Constructors
    public StudioDiskItem() : base() { }
    #endregion

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("Studio/StudioDiskItem") ;
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();
      // The handler is attached only if the layout has an info button.
      if (infoButton != null)
      {
        infoButton.pressed += HandleInfoButtonPress;
      }
    }

    public void SetItem(ItemProto item)
    {
      this.item = item;
      // item is dereferenced here, so SetItem expects a non-null proto.
      diskSwitch.Switch(item.shortName);
    }

    private void HandleInfoButtonPress(ButtonWidget Button)
    {
      if (item != null)
      {
        ItemHintForm form = ItemHintForm.Show(item, null, null);
        form.SetHintedPos(ScreenPos);
      }
    }
  }
}
