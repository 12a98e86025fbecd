/*
 * Shows one hero's inventory in three slot groups: battle slots in a fixed 3x3 grid, studio slots
 * taken from prebuilt child widgets, and backpack slots in a scrolled grid. UpdateItems asks
 * HeroInventory to refresh for the current hero and then fills each group from HeroInventory's
 * item dictionaries, growing slot lists and re-attaching slots plus an optional buy-slot button.
 * SetHero listens for HERO_CHANGED on the shown hero, so hero changes lead to a refresh. Dragging,
 * buying and highlighting act only when the shown hero is the player's own hero. A scroll bar and
 * a scroll area are kept in step, and either one moves the backpack grid.
 */
namespace Gui
{
using System;
using System.Collections.Generic;

using GameObject = UnityEngine.GameObject;

using Geom2d;
using Logic;
using static Logic.GameEnum;

[TypeName("inventory")]
public sealed class InventoryWidget : AnchorWidget
{
	const string CEIL_PLACE = "ceiling";	// потолок
	const string FLOOR_PLACE = "floor";		// пол
	const string WALL_PLACE = "wall";		// стена
	// виджеты обычного инвентаря

	[BindWidget("batlle_slots")]
	GridWidget _battleSlotsContainer;

	[BindWidget("studio_slots")]
	Widget _studioSlotsContainer;

	[BindWidget("backpack_slots")]
	GridWidget _backpackSlotsGrid;

	[BindWidget("label_no_backpack")]
	TextWidget _noBackpackLabel;

	[BindWidget("scroll_iventory")]
	ScrollBarWidget _backpackSlotsScroll;

	[BindWidget("scroll_area")]
	ScrollAreaWidget _backpackSlotsScrollArea;

	/// <summary>
	/// Battle slot widgets spawned by _resizeContainer; list position equals the slot index that
	/// items use.
	/// </summary>
	List<ItemSlotWidget> _itemsBattleBox;
	/// <summary>
	/// Studio slots read from the children of _studioSlotsContainer; rebuilt on each UpdateItems
	/// while the list is null or empty.
	/// </summary>
	List<ItemSlotWidget> _itemsStudioBox;

	List<ItemSlotWidget> _itemsBox;

	/// <summary>
	/// Buy buttons are spawned on first need, detached on every rebuild and destroyed when buying
	/// is no longer offered.
	/// </summary>
	InventoryAddSlotButton _buyBattleSlotBtn = null;
	InventoryAddSlotButton _buyInvSlotBtn = null;

	/// <summary>
	/// The player's own hero; isSelf compares curHero with it by reference to decide whether the
	/// inventory may be edited.
	/// </summary>
	public static HeroData selfHero { get { return GameData.hero; } }
	HeroData curHero = null;
	bool _isShopInv = false;

	public delegate void selectItemDelegate(Item itm);
	/// <summary>
	/// Called with the dragged item when highlightAvailable starts and with null from
	/// resetHighlight.
	/// </summary>
	public selectItemDelegate onSelectItem = null;

	protected override void _ConstructHierarchy()
	{
		base._ConstructHierarchy();

		// A "shop" hint makes _SetItems pass shop parameters to every filled slot.
		if (Hint == "shop") {
			_isShopInv = true;
		}

		ApplyProto("InventoryWidget");
	}
	
	protected override void _OnConstructed()
	{
		base._OnConstructed();
		// Registration with HeroInventory is undone in _OnDestroy.
		HeroInventory.AddInventory(this);
		_backpackSlotsScroll.moved += _OnBackpackSlotsScrollMoved;
		_backpackSlotsScrollArea.moved += _OnBackpackSlotsScrollAreaMoved;
	}

	protected override void _OnDestroy()
	{
		// Clearing the callback and the hero listener keeps events from reaching a destroyed
		// widget.
		onSelectItem = null;

		HeroInventory.RemoveInventory(this);
		DestroySnapshots();

		if (curHero != null)
			curHero.removeEventListener(GameEvent.HERO_CHANGED, onHero);

		base._OnDestroy();
	}

	public override void ResetOwnData()
	{
		base.ResetOwnData();
	}

	public InventoryWidget()
	{
		_wantTouches = true;
	}

	/// <summary>
	/// Set by lockUpdateInventory; while true, UpdateItems returns at once and slots, scroll bar
	/// and scroll area take no touches.
	/// </summary>
	bool _lockUpdateInventory = false;

	public void UpdateItems() {
		if (_lockUpdateInventory)
			return;

		HeroInventory.updateInventory(curHero);

		if (_itemsStudioBox == null || _itemsStudioBox.Count == 0)
			_itemsStudioBox = _GetSlots(_studioSlotsContainer, eInventoryType.INVENTORY_TYPE_STUDIO);

		// True only when the shown hero has the player's hero id; it turns on dragging and use in
		// all three groups.
		var money = curHero != null && GameData.hero != null && curHero.id == GameData.hero.id;
		_SetItems(_itemsStudioBox, HeroInventory.invStudio, _isShopInv, money, money);
		_SetBackpackItems(HeroInventory.invBackPack, money);
		_SetBattleItems(HeroInventory.invBattle, money);

	}

	public override void OnUpdateView() {
		base.OnUpdateView();
		// Another hero's backpack is hidden and the label is shown in its place.
		_noBackpackLabel.Visible = !(curHero == GameData.hero);
		_backpackSlotsGrid.Visible = !_noBackpackLabel.Visible;
	}

	/// <summary>
	/// The slot lists are created during UpdateItems, so subscribing before the first update passes
	/// null lists.
	/// </summary>
	public void SubscribeStudioSlots(Action<ItemSlotWidget, ItemSlotWidget> handleSlotDrag, Action<ItemSlotWidget> handleHighlight)
	{
		HeroInventory.SubscribeSlots(_itemsStudioBox, handleSlotDrag, handleHighlight);
	}

	public void SubscribeBattleSlots(Action<ItemSlotWidget, ItemSlotWidget> handleSlotDrag, Action<ItemSlotWidget> handleHighlight)
	{
		HeroInventory.SubscribeSlots(_itemsBattleBox, handleSlotDrag, handleHighlight);
	}
	
	public void SubscribeBackPackSlots(Action<ItemSlotWidget, ItemSlotWidget> handleSlotDrag, Action<ItemSlotWidget> handleHighlight)
	{
		HeroInventory.SubscribeSlots(_itemsBox, handleSlotDrag, handleHighlight);
	}

	/// <summary>
	/// Returns null when the container is missing or has no children. Indices are given in child
	/// order to every child, but only active slots are returned, so an inactive child makes list
	/// positions and slot indices differ.
	/// </summary>
	static List<ItemSlotWidget> _GetSlots(Widget container, eInventoryType cellType) 
	{
		if (container == null || container.ChildCount < 1)
			return null;

		List<ItemSlotWidget> result = new List<ItemSlotWidget>(container.ChildCount);
		int index = 0;
		for (LinkedListNode<Widget> child = container.FirstChild; child != null; child = child.Next) {
			ItemSlotWidget slot = child.Value as ItemSlotWidget;
			slot.setIndex(index++);
			slot.cellType = cellType;
			if (slot != null && slot.IsActive) {
				result.Add((ItemSlotWidget)child.Value);
			}
		}
		return result;
	}
	
	/// <summary>
	/// Empties every slot, then places each item at slots[item.slot]; items whose slot is Count or
	/// more are skipped. canDrag is combined with its old value, so this can turn dragging off but
	/// never back on. With a null dictionary all slots are just emptied.
	/// </summary>
	void _SetItems(List<ItemSlotWidget> slots, Dictionary<int, Item> items, bool isShop, bool enableDrag, bool enableUse)
	{
		if (slots == null || slots.Count < 1)
			return;
		if (items != null)
		{
			for (int i = 0; i < slots.Count; ++i)
				slots[i].Item = null;
			
			foreach (KeyValuePair<int, Item> itemPair in items)
			{
				if (itemPair.Value != null && slots.Count > itemPair.Value.slot && itemPair.Value.slot < slots.Count)
				{
					ItemSlotWidget slot = slots[(int)itemPair.Value.slot];
					if (slot != null)
					{
						slot.Item = itemPair.Value;
						slot.SetShopParam(isShop);
						slot.canDrag = enableDrag && slot.canDrag;
						slot.canUse = enableUse;
						slot.inventory = this;
					}
				}
			}
		}
		else
			for (int i = 0; i < slots.Count; ++i)
				slots[i].Item = null;
	}

#region hero
	/// <summary>
	/// Switching heroes moves the HERO_CHANGED listener; the same hero again is a no-op. It does
	/// not refresh the items, so the caller still has to call UpdateItems.
	/// </summary>
	public void SetHero(HeroData hero) {
		if (curHero == hero)
			return;
		if (curHero != null)
			curHero.removeEventListener(GameEvent.HERO_CHANGED, onHero);
		curHero = hero;
		if (curHero != null)
			curHero.addEventListener(GameEvent.HERO_CHANGED, onHero);
	}
	public void lockUpdateInventory(bool flag) {
		_lockUpdateInventory = flag;
		_backpackSlotsScroll.WantTouches = !_lockUpdateInventory;
		_backpackSlotsScrollArea.WantTouches = !_lockUpdateInventory;
		if (_itemsBattleBox != null)
			foreach (var slot in _itemsBattleBox)
				slot.WantTouches = !_lockUpdateInventory;
		if (_itemsStudioBox != null)
			foreach (var slot in _itemsStudioBox)
				slot.WantTouches = !_lockUpdateInventory;
		if (_itemsBox != null)
			foreach (var slot in _itemsBox)
				slot.WantTouches = !_lockUpdateInventory;
	}
	/// <summary>
	/// For the player's own hero, hero.slots is copied to HeroInventory.invSlotsCount before the
	/// refresh, so the backpack grid resizes. Always returns false.
	/// </summary>
	bool onHero(Event evt) {
		HeroData hero = evt.owner as HeroData;
		if (hero != null) {
			if (hero.isChanged(2)) {
				if (isSelf())
					HeroInventory.invSlotsCount = hero.slots;
				updateInventory();
			}
		}
		return false;
	}
#endregion
	
	/// <summary>
	/// The list only grows to battleSlotsCount, and only the first battleSlotsCount slots are
	/// attached. All slots and the button are detached first so that reattaching in index order
	/// leaves the buy button after the last slot.
	/// </summary>
	void _SetBattleItems(Dictionary<int, Item> items, bool isOwnHero) {
		int slotsCount = HeroInventory.battleSlotsCount;
		if (_itemsBattleBox == null || _itemsBattleBox.Count != slotsCount)
			_itemsBattleBox = _resizeContainer(_itemsBattleBox, slotsCount, eInventoryType.INVENTORY_TYPE_BATTLE);
		_detachSlots(_itemsBattleBox);
		_detachBuyButton(ref _buyBattleSlotBtn);
		_battleSlotsContainer.Rows = _battleSlotsContainer.Cols = 3;
		_SetItems(_itemsBattleBox, items, _isShopInv, isOwnHero, isOwnHero);
		for (int i = 0; i < _itemsBattleBox.Count; i++) {
			if (i < HeroInventory.battleSlotsCount)
				_itemsBattleBox [i].AttachTo(_battleSlotsContainer);
		}
		_SetAddBattleButton();
	}

	void _SetBackpackItems(Dictionary<int, Item> items, bool isOwnHero) {
		int slotsCount = HeroInventory.invSlotsCount;
		if (_itemsBox == null || _itemsBox.Count != slotsCount)
			_itemsBox = _resizeContainer(_itemsBox, slotsCount, eInventoryType.INVENTORY_TYPE_BACKBACK);
		_detachSlots(_itemsBox);
		_detachBuyButton(ref _buyInvSlotBtn);
		// Rows are counted for slotsCount + 1 cells so the buy button has room. Example: 10 slots
		// and 4 columns give 11 / 4 = 2 plus one for remainder 3, so 3 rows.
		_backpackSlotsGrid.Rows = (slotsCount+1)/_backpackSlotsGrid.Cols + ((0 < (slotsCount+1) % _backpackSlotsGrid.Cols) ? 1 : 0);
		// Grid height is rows times item height; the scroll range below is taken from this height.
		_backpackSlotsGrid.Size = new Size(_backpackSlotsGrid.Size.Width, _backpackSlotsGrid.Rows * _backpackSlotsGrid.itemSize.Height);
		_SetItems(_itemsBox, items, _isShopInv, isOwnHero, isOwnHero);
		for (int i = 0; i < _itemsBox.Count; i++) {
			if (i < HeroInventory.invSlotsCount)
				_itemsBox[i].AttachTo(_backpackSlotsGrid);
		}

		_SetAddButton();
		_backpackSlotsGrid.UpdateView(true);
		_backpackSlotsScrollArea.ScrollLength = _backpackSlotsGrid.Size.Height;
		_backpackSlotsScrollArea.SetRange(0.0f, _backpackSlotsScrollArea.ScrollLength);
		_backpackSlotsScroll.SetRange(0.0f, _backpackSlotsScrollArea.ScrollLength);
		// The scroll bar shows only past three rows; the scroll area stays hidden, and _OnScroll
		// reapplies the current position to the resized grid.
		_backpackSlotsScroll.Visible = _backpackSlotsGrid.Rows > 3;
		_backpackSlotsScrollArea.Visible = false;
		_OnScroll(_backpackSlotsScroll.ScrollPos);
	}

	void _detachSlots(List<ItemSlotWidget> items) {
		if (items == null)
			return;
		foreach (var item in items) {
			item.Detach();
		}
	}
	void _detachBuyButton(ref InventoryAddSlotButton btn) {
		if (btn == null)
			return;
		btn.Detach();
	}
	void _destroyBuyButton(ref InventoryAddSlotButton btn) {
		if (btn == null)
			return;
		btn.Destroy();
		btn = null;
	}

	/// <summary>
	/// Only appends new slots, each with its own index and, for battle, the weapon background;
	/// existing slots are kept and a smaller count never removes any.
	/// </summary>
	List<ItemSlotWidget> _resizeContainer(List<ItemSlotWidget> container, int count, eInventoryType type) {
		if (container == null)
			container = new List<ItemSlotWidget>(count);
		for (int i = 0; i < count; i++)
		{
			if (i >= container.Count)
			{
				ItemSlotWidget itemSlot = Spawn<ItemSlotWidget> ();
				itemSlot.setIndex(i);
				itemSlot.cellType = type;
				if (type == eInventoryType.INVENTORY_TYPE_BATTLE)
					itemSlot.bgType = ItemSlotWidget.Background.Weapon;
				itemSlot.IsActive = true;
				itemSlot.ConsumeTouches = true;
				container.Add(itemSlot);
			}
		}
		return container;
	}

	/// <summary>
	/// Returns true only when the button is newly spawned, so callers hook pressed exactly once.
	/// The size is copied from the last slot, so the list must not be empty.
	/// </summary>
	bool _AddBuySlotBtnTo(Widget container, List<ItemSlotWidget> containerInternals, ref InventoryAddSlotButton btnAddSlot) {
		bool firstTime = false;
		if (btnAddSlot == null) {
			btnAddSlot = Spawn<InventoryAddSlotButton>();
			btnAddSlot.ImageId = "textures/common/inventory/button_slot";
			btnAddSlot.ImageCols = 3;
			btnAddSlot.Size = containerInternals[containerInternals.Count - 1].Size;

			firstTime = true;
		}
		btnAddSlot.AttachTo(container);
		return firstTime;
	}
	
	void _SetAddBattleButton() {
		// The battle buy button appears for the player's own hero while fewer than 9 battle slots
		// exist, which is the capacity of the 3x3 grid.
		if (HeroInventory.battleSlotsCount < 9 && isSelf()) {
			if (_AddBuySlotBtnTo(_battleSlotsContainer, _itemsBattleBox, ref _buyBattleSlotBtn)) {
				_buyBattleSlotBtn.SetBackState(InventoryButtonBackState.Blue);
				_buyBattleSlotBtn.pressed += _OnAddBattleSlot;
			}
		}
		else {
			_destroyBuyButton(ref _buyBattleSlotBtn);
		}
	}

	void _SetAddButton()
	{
		// The backpack buy button is offered only while the slot price is positive; otherwise it
		// is destroyed.
		bool b = ( GameData.invSlotPrice <= 0 );
		if ( !b )
		{
			if ( _AddBuySlotBtnTo(_backpackSlotsGrid, _itemsBox, ref _buyInvSlotBtn) ) {
				_buyInvSlotBtn.SetBackState(InventoryButtonBackState.Orange);
				_buyInvSlotBtn.pressed += _OnAddSlot;
			}
		}
		else {
			_destroyBuyButton(ref _buyInvSlotBtn);
		}
	}
	
	public void highlightItem(Item item)
	{
		if (item == null) return;
		ItemSlotWidget slot = findItemSlot(item);
		if (slot != null) slot.SetHightLight(true);
	}
	
	/// <summary>
	/// Equipped battle items are searched in battle slots, other equipped items in studio slots,
	/// and all others in the backpack.
	/// </summary>
	public ItemSlotWidget findItemSlot (Item item)
	{
		ItemSlotWidget result = null;
		if(item != null)
		{
			List<ItemSlotWidget> items;
	
			items = _itemsBox;
			if (item.isOn)
			{
				items = item.isBattle() ? _itemsBattleBox : _itemsStudioBox;
			}
			if (items != null && items.Count > 0)
			{
				// A non-negative slot value is used directly as an index when it is in range.
				// Otherwise the slot is looked up by item id.
				if(item.slot >= 0)
				{
					if (item.slot < items.Count)
						result = items[(int)item.slot];
				}
				else if(item.id > 0)
				{
					for(int ind = 0; ind < items.Count; ++ind)
					{
						ItemSlotWidget slot = items[ind];
						Logic.Item itm = (slot != null) ? slot.Item : null;
						if(itm != null && itm.id == item.id) {
							result = slot;
							break;
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// curHero must be set, since it is notified after the refresh.
	/// </summary>
	public void updateInventory() {
		UpdateItems();

		curHero.notify();
	}
	
	public bool isSelf() { return curHero == selfHero; }

	public void handleSlotDrag(ItemSlotWidget fromSlot, ItemSlotWidget toSlot)
	{
		// Re-enables scroll-area dragging, which highlightAvailable turns off when a drag starts.
		_backpackSlotsScrollArea.IgnoreMove = false;
		if (!isSelf())
			return;
		HeroInventory.handleSlotDrag(fromSlot, toSlot);
	}

	private bool hasFreeSlots()
	{
		if (!isSelf())
			return false;
		for (int i = 0; i < HeroInventory.invSlotsCount; ++i)
		{
			if (HeroInventory.invBackPack[i] == null)
				return true;
		}
		return false;
	}
	
	public void resetHighlight()
	{
		if (!isSelf())
			return;
		if (onSelectItem != null)
			onSelectItem(null);
		ItemSlotWidget slot = null;
		for (int i = 0; i < _itemsBox.Count; i++) {
			slot = _itemsBox [i];
			if (null != slot)
				slot.SetHightLight (false);
		}
		for (int i = 0; i < _itemsBattleBox.Count; i++) {
			slot = _itemsBattleBox [i];
			if (null != slot)
				slot.SetHightLight (false);
		}
		for (int i = 0; i < _itemsStudioBox.Count; i++) {
			slot = _itemsStudioBox [i];
			if (null != slot)
				slot.SetHightLight (false);
		}
	}
	
	/// <summary>
	/// Highlights the slots the item from a slot may be dropped into. Nothing is lit and the drag
	/// image is cleared for another hero or an empty slot.
	/// </summary>
	public void highlightAvailable(ItemSlotWidget from)
	{
		_backpackSlotsScrollArea.IgnoreMove = true;
		Item itm = null;
		if (from != null) {
			itm = from.Item;
		}
		if (!isSelf() || itm == null || from == null) {
			ItemSlotWidget.ClearDragImage();
			return;
		}
		if (onSelectItem != null)
			onSelectItem(itm);
		from.Select();

		ItemSlotWidget slot = null;
		Item itm2 = null;

		// An item with a negative slot lights only the empty backpack slots.
		if (itm.slot < 0)
		{
			for (int i = 0; i < HeroInventory.invSlotsCount; ++i)
			{
				slot = _itemsBox[i];
				if (null != slot)
					slot.SetHightLight((HeroInventory.invBackPack[i] == null));
			}
		}
		else
		{
			// Dragging from the backpack lights every backpack slot. From elsewhere, a slot is lit
			// when empty, when it holds the same type for bag items, or when its item can swap
			// with the dragged one.
			bool directSlots = isInvSlot(from);
			for (int i = 0; i < HeroInventory.invSlotsCount; ++i)
			{
				if (i < _itemsBox.Count)
					slot = _itemsBox [i];
				if (null == slot)
					continue;

				itm2 = slot.Item;

				if (directSlots) {
					slot.SetHightLight (true);
				} else {
					bool highlight = itm2 == null;
					if (!highlight && itm.bag > 0) {
						slot.SetHightLight(itm2.type == itm.type);
					}
					else {
						if (!highlight)
							highlight = itm2.canSwap (selfHero, itm);
						slot.SetHightLight (highlight);
					}
				}
			}
			if (itm.isBattle())
			{
				// Whether the item can be dressed is worked out once and used for every battle
				// slot.
				bool canDress = itm.canDress(selfHero, itm.isOn ? itm : null);
				for (int i = 0; i < _itemsBattleBox.Count; ++i)
				{
					bool canSwap = false;
					slot = _itemsBattleBox[i];
					if (null == slot)
						continue;

					itm2 = slot.Item;

					// itm is on battle slot
					if (itm.isOn) {
						// An equipped bag item lights empty slots and slots holding the same type.
						if (itm.bag > 0) {
							slot.SetHightLight((itm2 == null || ((itm2 != null) && itm2.type == itm.type)));
							continue;
						}
					} else if (!canDress && itm.bag == 0 && itm.type == eItems.ITEM_PET) {
						slot.SetHightLight (HeroInventory.hasSameBagItem (itm2 as Bag, itm));
						continue;
					}

					canSwap = (itm2 != null) && itm2.canSwap(selfHero, itm);
					bool setHighlight = itm.isOn || (canDress || canSwap);
					slot.SetHightLight(setHighlight);
				}
			}
			else if (itm.isStudio()) {
				from.SetHightLight(true);
				if (isInvSlot(from) && itm.canDress (selfHero, null)) {
					// Studio categories are 1-based, so category 1 maps to the first studio slot.
					slot = _itemsStudioBox [(int)((itm.proto as StudioItemProto).category) - 1];
					slot.SetHightLight (true);
				}
			}
		}
	}

	public bool isInvSlot(ItemSlotWidget slot) {
		return slot != null && slot.cellType == eInventoryType.INVENTORY_TYPE_BACKBACK;
	}
	public bool isBagSlot(ItemSlotWidget slot) {
		return slot != null && slot.cellType == eInventoryType.INVENTORY_TYPE_BAG;
	}
	void _OnBackpackSlotsScrollMoved(ScrollBarWidget widget)
	{
		_OnScroll(widget.ScrollPos);
	}

	void _OnBackpackSlotsScrollAreaMoved(ScrollAreaWidget widget)
	{
		// Updating only on a difference keeps the bar and area from re-triggering each other.
		if ((widget != null) && _backpackSlotsScroll.ScrollPos != widget.ScrollPos)
		{
			_backpackSlotsScroll.SetPos(widget.ScrollPos);
		}
	}

	void _OnScroll(float scPos)
	{
		if (_backpackSlotsScrollArea.ScrollPos != scPos)
		{
			_backpackSlotsScrollArea.SetPos(scPos);
		}
		// Converts the bar position into pixels of grid overflow. Example: grid 400, bar 200,
		// range 0 to 100, position 50 gives 200 / 100 * 50 = 100.
		float shift = (_backpackSlotsGrid.Size.Height - _backpackSlotsScroll.Size.Height) / (_backpackSlotsScroll.MaxScrollPos - _backpackSlotsScroll.MinScrollPos) * scPos;
		_ShiftItems(shift);
	}

	void _ShiftItems(float shift)
	{
		// A negative y moves the grid up, revealing lower rows.
		_backpackSlotsGrid.Position = new Vector(_backpackSlotsGrid.Position.x, -shift);
	}

	private void _OnAddBattleSlot(ButtonWidget button)
	{
		// True opens the buy form for a battle slot; false, in _OnAddSlot, opens it for a backpack
		// slot.
		HeroInventory.showBuySlotForm(true);
	}
	void _OnAddSlot(ButtonWidget button)
	{
		HeroInventory.showBuySlotForm(false);
	}

	/// <summary>
	/// Empties every slot's item; also run from _OnDestroy.
	/// </summary>
	public void DestroySnapshots()
	{
		if (_itemsBox != null)
			foreach (ItemSlotWidget itemSlot in _itemsBox)
				itemSlot.Item = null;
		if (_itemsBattleBox != null)
			foreach (ItemSlotWidget itemSlot in _itemsBattleBox)
				itemSlot.Item = null;
		if (_itemsStudioBox != null)
			foreach (ItemSlotWidget itemSlot in _itemsStudioBox)
				itemSlot.Item = null;	
	}
	
	public void highlightAll(bool highlight) 
	{
		foreach (ItemSlotWidget itemSlot in _itemsBox) {
			itemSlot.SetHightLight (highlight);
		}
		foreach (ItemSlotWidget itemSlot in _itemsBattleBox) {
			itemSlot.SetHightLight (highlight);
		}
		foreach (ItemSlotWidget itemSlot in _itemsStudioBox) {
			itemSlot.SetHightLight (highlight);
		}
	}
	
	bool _canTouchToAnySlot(List<ItemSlotWidget> items, Vector touchPos)
	{
		if (items != null) {
			foreach (ItemSlotWidget itemSlot in items) {
				if (itemSlot.canTouchToSlot(touchPos))
					return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Backpack, battle and studio slots are checked in that order; the first hit returns true.
	/// </summary>
	public bool canTouchToAnySlot(Vector touchPos)
	{
		if (_canTouchToAnySlot(_itemsBox, touchPos))
			return true;
		if (_canTouchToAnySlot(_itemsBattleBox, touchPos))
			return true;
		if (_canTouchToAnySlot(_itemsStudioBox, touchPos))
			return true;
		return false;
	}
	
	/// <summary>
	/// Scrolls so a backpack slot below the first three rows comes into view. Example: 4 columns
	/// and index 13 give row 4; with 20 slots there are 5 rows, so the position is ScrollLength *
	/// (4 - 3) / (5 - 3), half the length.
	/// </summary>
	internal void tryShowSlot(ItemSlotWidget slot) {
		if (slot == null || slot.cellType != eInventoryType.INVENTORY_TYPE_BACKBACK)
			return ;
		const int ROWS_COUNT = 3;
		int rest = slot.getIndex() + 1;
		int totalRows = HeroInventory.invSlotsCount / _backpackSlotsGrid.Cols  + ((0 < HeroInventory.invSlotsCount % _backpackSlotsGrid.Cols) ? 1 : 0);

		int row = (rest / _backpackSlotsGrid.Cols + ((0 < rest % _backpackSlotsGrid.Cols) ? 1 : 0));
		if (row <= ROWS_COUNT)
			return ;
		float newTopScrollPos = _backpackSlotsScrollArea.ScrollLength*(row - ROWS_COUNT) / (totalRows - ROWS_COUNT);
		_backpackSlotsScroll.ScrollPos = newTopScrollPos;
	}
}

}
