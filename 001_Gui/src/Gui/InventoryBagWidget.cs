/*
 * Draggable popup that shows one bag's six item slots over the inventory form. show spawns it
 * under the inventory's form, positions it and fills the slots from the hero's items. Construction
 * registers the popup with HeroInventory and hooks the slots to its shared drag and highlight
 * handlers; destroy unregisters it. A tap that hits no bag or inventory slot clears drag state and
 * highlights, unless a drag is in progress.
 */
using System;
using System.Collections.Generic;
using Common;
using Logic;
using UnityEngine;
using Gui;
using Gui.Animation;

namespace Gui
{
  public class InventoryBagWidget : Widget
  {
    public const Int32 BAG_INV_MAX_SIZE = 6;

    [BindWidget("button_close")]
    private ButtonWidget _btnClose;

		[BindWidget("title")]
		private TextWidget _titleLabel;

		[BindWidget("inventory_deselector")]
		private TouchAreaWidget _inventoryDeselector;

		[BindWidget("form_drag")]
		private TouchAreaWidget _form_drag;

    public Logic.Bag bag;
    public InventoryWidget inventory;
    /// <summary>
    /// Filled in _OnConstructed with slot_0 to slot_5 in order, so each list position equals its
    /// slot index.
    /// </summary>
    private List<ItemSlotWidget> _bagSlots = new List<ItemSlotWidget>(BAG_INV_MAX_SIZE);

    public InventoryBagWidget()
      : base()
    {
    }

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("InventoryBagWidget");
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();
      HeroInventory.AddBag(this);
      _btnClose.pressed += ButtonHandler;

			if (_inventoryDeselector != null) {
				_inventoryDeselector.touched += (TouchAreaWidget area) => {
						BringToTop();
						_clearInventorySelection(area.LastTouchPos);
				};
			}

			if (_form_drag != null) {
				_form_drag.move += (TouchAreaWidget area) => {
					this.Position = this.Position - area.LastMoveDelta;
				};
			}

			for (Int32 i = 0; i < BAG_INV_MAX_SIZE; i++) {
				String slotName = "slot_" + i;
				// Slots are found by name, so index i matches the item slot number that
				// updateItems uses.
				BagSlotWidget bagSlot = FindDescendant<BagSlotWidget>((BagSlotWidget w) => w.Name == slotName);
				bagSlot.setIndex(i);
				_bagSlots.Add(bagSlot);
			}
			HeroInventory.SubscribeSlots(_bagSlots, HeroInventory.handleSlotDrag, HeroInventory.highlightAvailable);
		}

    protected override void _OnDestroy()
    {
			HeroInventory.RemoveBag(this);
      base._OnDestroy();
    }

    void ButtonHandler(ButtonWidget button)
    {
      if (button == _btnClose)
      {
        Close();
      }
    }

    public void Close()
    {
      Detach();
      Destroy();
    }

		public static InventoryBagWidget show(Bag bag, HeroData hero, InventoryWidget inventory) {
			Form parentForm = inventory.FindAncestorByType<Form>();
			InventoryBagWidget bagInventory = parentForm.SpawnChild<InventoryBagWidget>();
			bagInventory.init(bag, hero, inventory);
			// Centers the popup on the parent form, then shifts it by -260 on y.
			Geom2d.Vector coords = parentForm.Rect.Center - bagInventory.Rect.Center;
			coords.Offset(0, -260);
			bagInventory.Position = coords;
			return bagInventory;
		}

		private void init(Bag bag, HeroData hero, InventoryWidget inventory) {
			this.bag = bag;
			this.inventory = inventory;
			if (bag != null && bag.proto != null) {
				// The title uses the bag prototype's name id only when both the bag and its
				// prototype exist.
				this._titleLabel.TextId = bag.proto.name;
			}
			updateItems(hero);
		}

		internal void updateItems(HeroData hero) {
			for(Int32 i = 0; i < _bagSlots.Count; i++) {
				BagSlotWidget bagSlot = _bagSlots[i] as BagSlotWidget;
				if(bagSlot == null)
					continue;
				// Every slot is cleared first. Slots at or beyond bag.size stay inactive; for
				// example, a bag of size 4 leaves slots 4 and 5 inactive.
				bagSlot.Item = null;
				bagSlot.IsActive = (i < bag.size);
				bagSlot.bagId = bag.id;
			}
			foreach (Item item in hero.items) {
				// Items are skipped if their slot is negative, they belong to another bag, or
				// their slot is past the list; each remaining item is placed in its slot.
				if (item == null || item.slot < 0)
					continue;

				if (item.bag != bag.id)
					continue;

				BagSlotWidget slot = null;
				if (item.slot >= 0 && item.slot < _bagSlots.Count) {
					slot = _bagSlots[(int)item.slot] as BagSlotWidget;
				}
				if (slot != null) {
					slot.Item = item;
				}
			}
		}

		public bool canTouchToAnySlot(Geom2d.Vector touchPos) {
			foreach (ItemSlotWidget slot in _bagSlots) {
				if (slot.canTouchToSlot(touchPos)) {
					return true;
				}
			}
			return false;
		}

		private void _clearInventorySelection(Geom2d.Vector touchPos) {
			// Taps during a drag are ignored.
			if (ItemSlotWidget.DragStarted) {
				return;
			}
			
			Boolean hasSlot = HeroInventory.canTouchToAnyBagSlot(touchPos);
			if (!hasSlot) {
				hasSlot = inventory.canTouchToAnySlot(touchPos);
			}
			if (!hasSlot) {
				ItemSlotWidget.clearDragState();
				HeroInventory.resetHighlight();
			}
		}

		public void highlightAvailable(ItemSlotWidget from) {
			Item item = null;
			if (from != null) {
				item = from.Item;
			}
			// With no source slot or no item, the drag image is cleared and nothing is
			// highlighted.
			if (item == null || from == null) {
				ItemSlotWidget.ClearDragImage();
				return;
			}
			from.Select();

			// Only pets get slot highlighting. A slot lights up when it is active and the pet
			// already lives in this bag, or no slot here holds the same proto, or it is the slot
			// that does. For example, a pet from another bag whose proto sits in slot 2 here
			// lights only slot 2.
			if (item.type == GameEnum.eItems.ITEM_PET) {
				ItemSlotWidget mixSlot = _bagSlots.Find ((itm) => itm.Item != null && itm.Item.protoId == item.protoId);
				foreach (ItemSlotWidget slot in _bagSlots) {
					Boolean isActive = slot.IsActive && (item.bag == bag.id || mixSlot == null || mixSlot == slot);
					slot.SetHightLight(isActive);
				}
			}
		}

		internal void resetHighlight() {
			foreach (ItemSlotWidget slot in _bagSlots) {
				if (slot != null) {
					slot.SetHightLight(false);
				}
			}
		}
	} // class InventoryBagWidget
} // namespace Gui
