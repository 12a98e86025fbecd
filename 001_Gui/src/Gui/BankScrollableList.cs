/*
 * A list that scrolls only vertically and rebuilds its contents from bank item data. SetItems
 * removes every existing child, creates one Y-axis stack at the bound stack offset, and spawns one
 * slot widget per item at the bound item size. BankItemData wraps a single bank prototype for a
 * slot.
 */
using System.Collections.Generic;

namespace Gui
{
  [TypeName("bank_scroll_list")]
  public class BankScrollableList : ScrollView
  {
    [BindAttribute("stack_offset")]
    protected Geom2d.Vector _stackOffset = Geom2d.Vector.Empty;

    [BindAttribute("item_size")]
    protected Geom2d.Size _itemSize = Geom2d.Size.Empty;

    protected override void _OnConstructed()
    {
      base._OnConstructed();
      EnableScrollAxis(false, true);
    }

    public void ClearItems()
    {
      DestroyChilds();
    }

    public void SetItems(List<BankItemData> items)
    {
      ClearItems();

      var stack = SpawnChild<StackWidget>();
      stack.Axis = StackWidget.StackAxis.Y;
      stack.Position = _stackOffset;
      stack.Size = _itemSize;
      // The stack starts one item in size with AutoResize on, and UpdateView(true) runs after all
      // slots exist.
      stack.AutoResize = true;

      for(int i = 0; i < items.Count; ++i)
      {
        var item = stack.SpawnChild<BankSlotWidget>();
        item.Size = _itemSize;

        item.Init(items[i], true);
      }

      stack.UpdateView(true);
    }

    public BankScrollableList()
    {}
  }

  public class BankItemData : ScrollableItemData
  {
    public BankItemData(BankItemProto data)
    {
      BillingData = data;
    }

    public BankItemProto BillingData
    {
      get;
      set;
    }
  }
}
