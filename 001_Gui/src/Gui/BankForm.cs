/*
 * Shows the list of bank offers and keeps a scroll bar and the scroll list in step. Construction
 * queues a logic-session task that waits, on iOS devices, until the store product list has loaded,
 * then fills the list from GameData bank items. The shared _scrollPos field holds the last synced
 * position: bar moves push it to the list, and each OnUpdate pulls the list position back to the
 * bar. Comparing against _scrollPos first stops each direction from echoing the other. Destroying
 * the form clears the items and zeroes the bar range.
 */
using System.Collections.Generic;
using Logic;
using Tablets.Billing.Apple;

namespace Gui
{
  public sealed class BankForm : MainForm
  {
    [BindWidget("scroll_list")]
    private BankScrollableList _scrollList;

    [BindWidget("scrollbar")]
    private ScrollBarWidget _scrollBarWidget;

    /// <summary>
    /// This is the last position applied in either direction; a value is pushed only when it
    /// differs from this one.
    /// </summary>
    private float _scrollPos = -1.0f;

    public BankForm()
    {}

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("BankForm");
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();

      // Off iOS devices the condition is true at once. The GetAge check skips filling if the form
      // is no longer in the Constructed age when the task runs.
      GameCore.LogicSession.addTask(new CustomTask(() => ((Config.Platform.iOS_Device && StoreHandler.ProductListLoaded) || !Config.Platform.iOS_Device),
        () => {if(GetAge() == Age.Constructed) _FillData();}, true, "BankForm._FillData"));

      _scrollBarWidget.moved += this._scrollBarWidget_moved;
      Audio.SoundManager.PlayAmbientSound(Audio.SoundManager.AmbientType.Shop);
    }

    protected override void _OnDestroy()
    {
      Clear();
      base._OnDestroy();
    }

    void Clear()
    {
      _scrollList.ClearItems();

      if(_scrollBarWidget != null)
        _scrollBarWidget.SetRange(0.0f, 0.0f);
    }

    void _scrollBarWidget_moved(ScrollBarWidget bar)
    {
      if(_scrollList != null)
      {
        if(_scrollPos != bar.ScrollPos)
        {
          _scrollPos = bar.ScrollPos;
          _scrollList.SetScrollPos(new Geom2d.Vector(0.0f, _scrollPos));
        }
      }
    }

    /// <summary>
    /// Builds the item list, then sets the bar range to the list's vertical scroll range and moves
    /// the bar to position 0.
    /// </summary>
    void _FillData()
    {
      List<BankItemData> items = new List<BankItemData>();

      foreach (var item in GameData.getBankItems())
      {
        // On iOS devices an item is kept only if it has an in-app record and the store reports its
        // product available. Skipped items are logged.
        if(Config.Platform.iOS_Device)
        {
          InAppItemProto proto = GameData.getInAppItem(item.Value.shortName);
          if(proto == null)
          {
            Log.e("InApp item with shortName {0} not found", item.Value.shortName);
            continue;
          }
          if(!StoreHandler.ProductAvailable(proto.storeId))
          {
            Log.e("Product with id {0} not available for purchase", proto.storeId);
            continue;
          }
        }

        items.Add(new BankItemData(item.Value));
      }

      UpdateView();
      _scrollList.SetItems(items);
      _scrollList.UpdateView(true);

      if(_scrollBarWidget != null)
      {
        Geom2d.Vector range = _scrollList.GetScrollRange();

        _scrollBarWidget.SetRange(0.0f, range.y);
        _scrollBarWidget.SetPos(0.0f);
      }
    }

    public override void OnUpdate(float delta)
    {
      base.OnUpdate(delta);

      if(_scrollBarWidget != null && _scrollList != null)
      {
        float latsScrollPos = _scrollList.GetScrollPos().y;

        if(_scrollPos != latsScrollPos)
        {
          _scrollPos = latsScrollPos;
          _scrollBarWidget.SetPos(_scrollPos);
        }
      }
    }

    /// <summary>
    /// Restoring from history spawns a fresh form, so the list refills and scrolling starts again
    /// at 0.
    /// </summary>
    protected override History.RestoreAction Store()
    {
      return new History.RestoreAction(() => {Spawn(); return true;});
    }

    static public BankForm Spawn()
    {
      return Spawn<BankForm>();
    }
  }
}
