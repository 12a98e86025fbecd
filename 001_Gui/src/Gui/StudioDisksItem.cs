/*
 * Shows up to three distinct pandora-box protos owned by the hero of the enclosing HeroForm. Each
 * data update, unless locked, rebuilds the list, fills the first three disk slots and hides the
 * unused ones. lockUpdate suspends these rebuilds, and unlocking invalidates data so the display
 * catches up.
 */
using System.Collections.Generic;

using Logic;

namespace Gui
{
  [TypeName("StudioDisksItem")]
  public class StudioDisksItem : Widget
  {
    [BindWidget("disk1")]
    protected StudioDiskItem disk1;
    [BindWidget("disk2")]
    protected StudioDiskItem disk2;
    [BindWidget("disk3")]
    protected StudioDiskItem disk3;

    #region Constructors
    public StudioDisksItem() : base() { }
    #endregion

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("Studio/StudioDisksItem");
    }

    public override void OnUpdateData()
    {
      base.OnUpdateData();
      if (!_lockUpdateItem)
      {
        UpdateItem();
      }
    }

    private void UpdateItem()
    {
      // Without an enclosing HeroForm nothing changes, and the disks keep their previous items and
      // visibility.
      HeroForm parentForm = FindAncestorByType<HeroForm>();
      if (parentForm != null)
      {
        bool disk1Active = false;
        bool disk2Active = false;
        bool disk3Active = false;

        HeroData heroData = parentForm.GetHeroData();
        // A missing or uninitialised hero hides all three disks.
        if (heroData != null && heroData.isInited())
        {
          List<ItemProto> itemProtoList = FindItem(heroData);

          if (itemProtoList.Count > 0)
          {
            disk1.SetItem(itemProtoList[0]);
            disk1Active = true;
          }
          if (itemProtoList.Count > 1)
          {
            disk2.SetItem(itemProtoList[1]);
            disk2Active = true;
          }
          if (itemProtoList.Count > 2)
          {
            disk3.SetItem(itemProtoList[2]);
            disk3Active = true;
          }
        }
        // Visibility is set every update, so a disk hides again when the list shrinks.
        disk1.Visible = disk1Active;
        disk2.Visible = disk2Active;
        disk3.Visible = disk3Active;
      }
    }

    static private List<ItemProto> FindItem(HeroData Hero)
    {
      List<ItemProto> result = new List<ItemProto>();
      if (Hero != null && Hero.items != null)
      {
        // The list is scanned from its end and protos are deduplicated by protoId. For example,
        // pandora items A, B, A give [A, B]; with more than three distinct protos, only the first
        // three found are shown.
        for (int index = Hero.items.Count - 1; index > -1; index--)
        {
          Item Item = Hero.items[index];
          if (Item.isPandora() && !result.Exists((ItemProto i) => i.id == Item.protoId))
          {
              result.Add(Item.proto);
          }
        }
      }
      return result;
    }

    internal void lockUpdate(bool flag)
    {
      // Only a real change of the flag acts; unlocking requests a data update to apply changes
      // skipped while locked.
      if (_lockUpdateItem != flag)
      {
        _lockUpdateItem = flag;
        if (!_lockUpdateItem)
        {
          InvalidateData();
        }
      }
    }
    bool _lockUpdateItem = false;
  }
}
