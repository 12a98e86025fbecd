/*
 * An action-panel slot for an inventory item. It shows the item's texture and a label holding the
 * stack count, the upgrade level or the pandora-box state, and it chooses the action offered on
 * tap. A pandora box whose tc is 0 and whose ntm is set shows a countdown. That countdown
 * subscribes to the server time event, and the handler unsubscribes itself and refreshes, which
 * keeps the text updating. The subscription is also removed in SetItem and on destroy. Using a
 * rare box that is in disabled mode shows a warning. When the base use produces no message, the
 * item is repacked, unless the backpack is full.
 */
using System;

using Logic;

namespace Gui.Studio.ActionsPanel
{
  public sealed class ItemWidget : ItemWidgetBase
  {
    private const string ITEM_IMAGE_PATH = @"textures/items/";

    public ItemWidget()
    {}

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("Studio/ItemWidget");
    }

    protected override void _OnDestroy()
    {
      LogicSession.serverTimeEvent -= _OnServerTimePandora;
      base._OnDestroy();
    }

    public override void OnUpdateData()
    {
      base.OnUpdateData();
      if (_item == null || _proto == null)
        return;

      // The image id is the texture folder prefix followed by the proto's resId.
      _itemImage.ImageId = ITEM_IMAGE_PATH + _proto.resId;
    }

    protected override string _GetItemTextAndState()
    {
      var str = base._GetItemTextAndState();
      if (String.IsNullOrEmpty(str))
      {
        // The base text (the stack count) takes precedence; the box or upgrade text is used only
        // when that text is empty.
        if (_item.isPandora())
        {
          var pandoraBox = _item as PandoraBox;
          if (pandoraBox != null)
          {
            if (pandoraBox.tc == 0 && pandoraBox.ntm > 0)
            {
              // ntm is multiplied by 1000 to compare it with serverTimeL in milliseconds. The two
              // flags are true below 24 hours (86,400,000 ms) and below one hour (3,600,000 ms).
              var timeLeft = pandoraBox.ntm * 1000L - GameCore.LogicSession.serverTimeL;
              str = Common.TextHelper.MakeTimeDiff(timeLeft, timeLeft < 24 * 60 * 60 * 1000, timeLeft < 60 * 60 * 1000);
              // Each refresh during the countdown subscribes again. The handler removes itself
              // first, so each server-time event causes one refresh.
              LogicSession.serverTimeEvent += _OnServerTimePandora;
            }
            else
              str = pandoraBox.tc.ToString() + "/" + pandoraBox.mx.ToString();
          }
        }
        else if (_item.getUpgradedLevel() > 0)
          str = "+" + _item.getUpgradedLevel().ToString();
      }
      return str;
    }

    void _OnServerTimePandora(DateTime stm)
    {
      // Unsubscribing before the refresh matters because _UpdateItemTextAndState subscribes again
      // while the countdown still runs.
      LogicSession.serverTimeEvent -= _OnServerTimePandora;
      if (_item != null && _item.isPandora())
      {
        _UpdateItemTextAndState();
      }
    }

    protected override InventoryUseButton.ItemAction _GetItemAction()
    {
      // Unusable items get Move, usable presents get Unpack, and other usable items get the base
      // action (Use).
      return _item.canUse() ? (_item.isPresent() ? InventoryUseButton.ItemAction.ITEM_UNPACK : base._GetItemAction())
        : InventoryUseButton.ItemAction.ITEM_MOVE;
    }

    protected override bool _UseItem()
    {
      var mode = getMode();
      if (mode == ItemState.MODE_DISABLED)
      {
        _showDisabledWarning();
        // Returning true here stops any further handling, so a disabled box is neither used nor
        // repacked.
        return true;
      }

      // False from the base means HeroInventory.useItem returned no message. Only that case goes
      // on to the slot check and the repack.
      if (!base._UseItem())
      {
        if (!HeroInventory.HasFreeBattleOrStudioSlots(_proto))
        {
          bool canBuyInvSlot = GameData.invSlotPrice > 0;
          // The warning appears only when the backpack holds at least as many items as there are
          // slots; otherwise control falls through to the repack.
          if (HeroInventory.invSlotsCount <= HeroInventory.invBackPack.Count)
          {
            MessageForm.Warning("STUDIO_NOT_ENOUGH_PLACE_IN_INV")
              .setActionHandler((bool isOk)=>
              {
                // The buy-slot form opens only if slots have a positive price and the player
                // confirmed.
                if (canBuyInvSlot && isOk)
                {
                  HeroInventory.showBuySlotForm(false);
                }
              });
            return true;
          }
        }
        HeroInventory.repackItem(_item, this);
        return true;
      }
      return false;
    }

    public override void SetItem(Item item)
    {
      base.SetItem(item);
      // This drops any countdown subscription left from the previous item.
      LogicSession.serverTimeEvent -= _OnServerTimePandora;
    }

    public ItemState getMode()
    {
      if (_item != null && _item.isPandora())
      {
        var pandoraBox = _item as PandoraBox;
        var proto = _proto as PandoraBoxProto;
        // Only rare box protos get special modes. A tc of 0 or less is disabled, a tc below mx is
        // active, and anything else is full. For example, 2/5 is active and 5/5 is full.
        if (proto != null && proto.rare)
        {
          if (pandoraBox.tc <= 0)
            return ItemState.MODE_DISABLED;

          if (pandoraBox.tc < pandoraBox.mx)
            return ItemState.MODE_ACTIVE;
          return ItemState.MODE_ACTIVE_FULL;
        }
      }
      return ItemState.MODE_NORMAL;
    }

    private void _showDisabledWarning()
    {
      var mF = MessageForm.Warning("TIMEOUT");
    }

    public enum ItemState
    {
      MODE_NORMAL = 1,
      MODE_ACTIVE = 2,
      MODE_DISABLED = 3,
      MODE_ACTIVE_FULL = 100
    };
  }
}
