/*
 * The base widget for an action-panel item slot. SetItem stores the item and its proto and
 * invalidates data. OnUpdateData then rebuilds the count label through the overridable
 * _GetItemTextAndState. A tap spawns an InventoryUseButton near the slot, and that form's info and
 * action buttons call back into _ShowTooltip and _UseItem. The class also implements
 * HeroInventory.IUseItemSlot by supplying the image, size and form used to animate the item.
 */
using System;

using Logic;

namespace Gui.Studio.ActionsPanel
{
  public class ItemWidgetBase : ActionWidget, HeroInventory.IUseItemSlot
  {
    [BindWidget("count_label")] 
    protected TextWidget _countLabel;

    [BindWidget("item_image")] 
    protected ImageWidget _itemImage;

    protected Item _item;
    protected ItemProto _proto;
    protected HintParams _hintParams = new HintParams();

    #region Constructors
    public ItemWidgetBase():base()
    {}
    #endregion

    protected override void _OnConstructed()
    {
      base._OnConstructed();
      // Every tooltip opened from this slot shares this parameter set, with showWaitAction
      // switched on.
      _hintParams.SetParam("showWaitAction", true);
    }

    public override void OnUpdateData()
    {
      base.OnUpdateData();
      if (_item == null || _proto == null)
        return;

      _UpdateItemTextAndState();
    }

    protected virtual string _GetItemTextAndState()
    {
      var str = string.Empty;
      var count = _GetItemCount();
      // A count of 1, or 0 for a non-stackable item, leaves the text empty, and
      // _UpdateItemTextAndState then hides the label.
      if (count > 1)
        str = count.ToString();

      return str;
    }

    protected virtual int _GetItemCount()
    {
      if (_proto.canStack)
        return _item.count;
      return 0;
    }

    protected void _UpdateItemTextAndState()
    {
      string text = _GetItemTextAndState();
      _countLabel.Visible = !String.IsNullOrEmpty(text);
      _countLabel.Text = text;
    }

    protected override void _HandleTap()
    {
      _ShowActionsForm();
      Audio.SoundManager.PlaySoundCoroutine("icon_pickup");
    }

    protected virtual InventoryUseButton.ItemAction _GetItemAction()
    {
      return InventoryUseButton.ItemAction.ITEM_USE;
    }

    protected void _ShowActionsForm()
    {
      var actionsForm = Spawn<InventoryUseButton>();

      // The form is placed 100 left and 124 up from the slot's screen position.
      actionsForm.SetPos(ScreenPos - new Geom2d.Vector(100, 124));
      actionsForm.SetShowInfoButton(true);
      var action = _GetItemAction();
      actionsForm.SetShowActionButton(action);
      // A new form is spawned and wired on every tap, so each one's buttons call back into this
      // slot.
      actionsForm.pressedAction += _OnActionButton;
      actionsForm.pressedInfo += _OnInfoButton;
    }

    protected void _OnInfoButton(InventoryUseButton widget)
    {
      _ShowTooltip();
    }

    virtual protected bool _UseItem()
    {
      // True with no proto, or when the item can't be bought or used, tells subclasses the case is
      // already handled.
      if (_proto == null || !HeroInventory.canBuyOrUse(_proto, _item))
        return true;

      ClientMsg msg = HeroInventory.useItem(_item, this);

      if (msg != null)
      {
        // Only club items get the buy/use result processed and the confirmation sound; other items
        // return true without these.
        if (_item.isClub())
        {
          ShopBuyMessageForm._processUseBuyResult(msg, _proto.id);
          Audio.SoundManager.PlaySoundCoroutine("click_plus");
        }
        return true;
      }
      return false;
    }

    protected void _OnActionButton(InventoryUseButton widget)
    {
      _UseItem();
    }

    virtual protected void _ShowTooltip()
    {
      var itemHintForm = ItemHintForm.Show(_proto, _item, _hintParams);
      itemHintForm.SetHintedPos(ScreenPos);
    }

    public Item GetItem()
    {
      return _item;
    }

    virtual public void SetItem(Item item)
    {
      _item = item;
      // The proto is cleared together with the item, so the null guards in OnUpdateData and
      // GetFlyItemParams hold.
      if (_item != null)
        _proto = _item.proto;
      else
        _proto = null;
      InvalidateData();
    }

    public Form GetFlyItemParams(ref string imageId, ref Geom2d.Size imageSize, ref Geom2d.Vector imagePos)
    {
      // An empty slot returns null and leaves the ref arguments unchanged.
      if (_item == null || _proto == null)
        return null;
      imageId = _itemImage.ImageId;
      imageSize = _itemImage.Size;
      imagePos = ScreenPos;
      return FindAncestorByType<Form>();
    }
  }
}
