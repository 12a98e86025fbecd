/*
 * Keeps the hero's own inventory in static tables and links them with inventory widgets, bag
 * widgets and the server. updateInventory clears and rebuilds the battle, studio, backpack and
 * waiting tables from the hero's item list, then refreshes every registered bag widget. Drag
 * handling checks highlight and dressing rules before it sends a move query. Use, repack and slot
 * purchases send their own queries and add listeners to the returned message that run the visual
 * effects. All state is static, so every caller and widget shares one set of tables and
 * registries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using static GameCore;
using Gui;
using Logic.ProtocolModels;

namespace Logic
{
    public class HeroInventory
    {
		public const int BATTLE_INV_DEFAULT_SIZE = 6;
		public const int BATTLE_INV_MAX_SIZE = 9;
		public const int STUDIO_INV_SIZE = 6;
		/// <summary>
		/// Floor for invSlotsCount in updateInventory and the initial capacity of invBattle.
		/// </summary>
		public const int BASE_INV_SIZE = 7;
		public const int BASE_INV_MIN_CELLS = 12;
		public const int MAX_WAIT_CELLS = 10;
		
        /// <summary>
        /// Backpack items keyed by their non-negative slot index; removeItem can leave a key mapped
        /// to null.
        /// </summary>
        public static readonly Dictionary<int, Item> invBackPack = new Dictionary<int, Item>();
        /// <summary>
        /// Items that are not equipped, are outside any bag and have a negative slot.
        /// </summary>
        public static readonly List<Item> invWait = new List<Item>();
        /// <summary>
        /// Equipped studio items keyed by slot. Only items with bag 0 are stored here.
        /// </summary>
        public static readonly Dictionary<int, Item> invStudio = new Dictionary<int, Item>(6);
        /// <summary>
        /// Equipped battle items keyed by slot. HasFreeBattleOrStudioSlots compares the count of
        /// this table with battleSlotsCount.
        /// </summary>
        public static readonly Dictionary<int, Item> invBattle = new Dictionary<int, Item>(BASE_INV_SIZE);
        /// <summary>
        /// Set by updateInventory to the hero's slot count, but never below BASE_INV_SIZE.
        /// </summary>
        public static int invSlotsCount = 0;
        public static int battleSlotsCount = 0;

        /// <summary>
        /// Registries of live widgets, filled and emptied only through the Add and Remove methods
        /// below. Loops over _bags do not skip null entries, while most loops over _inventories do.
        /// </summary>
        private static List<InventoryWidget> _inventories = new List<InventoryWidget>();
        private static List<InventoryBagWidget> _bags = new List<InventoryBagWidget>();

        public static void AddInventory(InventoryWidget inv)
        {
            _inventories.Add(inv);
        }

        public static void RemoveInventory(InventoryWidget inv)
        {
            _inventories.Remove(inv);
        }

        public static void AddBag(InventoryBagWidget bag)
        {
            _bags.Add(bag);
        }

        public static void RemoveBag(InventoryBagWidget bag)
        {
            _bags.Remove(bag);
        }

        /// <summary>
        /// Forwards the drag to the first registered widget whose isSelf is true and stops there,
        /// so at most one widget handles it.
        /// </summary>
        public static void OnDragSlot(ItemSlotWidget from, ItemSlotWidget to)
        {
            foreach (InventoryWidget inventory in _inventories)
            {
                if (inventory != null && inventory.isSelf())
                {
                    inventory.handleSlotDrag(from, to);
                    break;
                }
            }
        }

        public static void updateSelfInventory()
        {
            updateInventory(GameData.hero);
        }

        public static void clear()
        {
            invBackPack.Clear();
            invBattle.Clear();
            invStudio.Clear();
            invWait.Clear();
        }

        /// <summary>
        /// Rebuilds all four tables from scratch. A null hero leaves the tables untouched, but a
        /// null item list leaves them empty and skips the bag refresh. Items with a non-zero bag
        /// are not placed in any table here; the bag widgets read them from the hero in
        /// _updateBags. Example: hero.slots 5 gives invSlotsCount 7, and hero.slots 10 gives 10.
        /// </summary>
        public static void updateInventory(HeroData hero)
        {
            if (hero == null)
                return;

            clear();

            invSlotsCount = hero.slots > BASE_INV_SIZE ? hero.slots : BASE_INV_SIZE;
            battleSlotsCount = hero.bts;

            List<Item> items = hero.items;
            if (items == null)
                return;

            foreach (Item item in items)
            {
                // Equipped items go to the battle or studio table by kind. An equipped item that
                // is neither kind is dropped.
                if (item.isOn)
                {
                    if (item.bag == 0)
                    {
                        if (item.isBattle())
                            invBattle[item.slot] = item;
                        else if (item.isStudio())
                            invStudio[item.slot] = item;
                    }
                }
                else
                {
                    if (item.bag == 0)
                    {
                        // A negative slot marks an unequipped item as waiting rather than in the
                        // backpack.
                        if (item.slot >= 0)
                            invBackPack[item.slot] = item;
                        else
                            invWait.Add(item);
                    }
                }
            }

            _updateBags(hero);
        }

        private static void _updateBags(HeroData hero)
        {
            foreach (InventoryBagWidget bag in _bags)
            {
                bag.updateItems(hero);
            }
        }

        /// <summary>
        /// Move between main-inventory slots; the bag ids of 0 leave both bag fields unset.
        /// </summary>
        public static void requestInventoryMove(int fromSlotIndex, int toSlotIndex,
            GameEnum.eInventoryType fromSlotType, GameEnum.eInventoryType toSlotType)
        {
            requestInventoryMove(fromSlotIndex, toSlotIndex, fromSlotType, toSlotType, 0, 0);
        }

        /// <summary>
        /// Slot indexes and inventory types are narrowed to sbyte, so they must fit in -128..127. A
        /// bag id is written only when it is positive; 0 or less means the main inventory.
        /// </summary>
        public static void requestInventoryMove(int fromSlotIndex, int toSlotIndex,
            GameEnum.eInventoryType fromSlotType, GameEnum.eInventoryType toSlotType, int fromBag, int toBag)
        {
            InventoryMoveExItemRequestProtocolModel moveParams = new InventoryMoveExItemRequestProtocolModel();
            moveParams.slotFrom = (sbyte)fromSlotIndex;
            moveParams.inventoryFrom = (sbyte)fromSlotType;
            moveParams.slotTo = (sbyte)toSlotIndex;
            moveParams.inventoryTo = (sbyte)toSlotType;
            if (fromBag > 0)
                moveParams.bagIdFrom = fromBag;
            if (toBag > 0)
                moveParams.bagIdTo = toBag;
            NetworkClient.SendQuery("inv.mvx", moveParams);
        }

        /// <summary>
        /// Returns the first equipped studio item whose br flag is false and whose money is above
        /// zero, or null if there is none. It casts to StudioItem, so every item that passes
        /// isStudio must be a StudioItem.
        /// </summary>
        public static StudioItem findSafe()
        {
            List<Item> items = GameData.hero.items;
            if (items == null)
                return null;

            foreach (Item item in items)
            {
                if (item != null && !item.br && item.isStudio() && item.isOn)
                {
                    StudioItem safe = (StudioItem)item;
                    if (safe.money > 0)
                        return safe;
                }
            }
            return null;
        }

        /// <summary>
        /// Maps an item to the table updateInventory would use for it: equipped studio items to
        /// studio, other equipped items to battle, unequipped items with a negative slot to
        /// waiting, and the rest to backpack. Null gives NONE.
        /// </summary>
        public static GameEnum.eInventoryType getSlotType(Item item)
        {
            if (item != null)
            {
                return item.isOn ? (item.isStudio() 
                    ? GameEnum.eInventoryType.INVENTORY_TYPE_STUDIO
                    : GameEnum.eInventoryType.INVENTORY_TYPE_BATTLE)
                    : (item.slot < 0 ? GameEnum.eInventoryType.INVENTORY_TYPE_WAITING : GameEnum.eInventoryType.INVENTORY_TYPE_BACKPACK);
            }
            return GameEnum.eInventoryType.INVENTORY_TYPE_NONE;
        }

        // Проверяет, имеется ли в данный момент выбранный предмет в боевом инвентаре
        public static bool hasDuplicateBattleItem(Item item, Item exclude)
        {
            if (item == null || !item.isBattle())
                return false;
            foreach (Item batInvItem in GameData.hero.items)
            {
                if (batInvItem == null || !batInvItem.isOn || !batInvItem.isBattle())
                    continue;

                if (exclude != batInvItem && batInvItem.protoId == item.protoId)
                    return true;
            }
            return false;
        }

        public static void highlightItemAll(Item item)
        {
            foreach (InventoryWidget inventory in _inventories)
            {
                inventory.highlightItem(item);
            }
        }
        
        /// <summary>
        /// Unlike OnDragSlot, this refreshes every registered widget whose isSelf is true, not only
        /// the first.
        /// </summary>
        public static void updateInventory()
        {
            foreach (InventoryWidget inventory in _inventories)
            {
                if (inventory != null && inventory.isSelf())
                    inventory.updateInventory();
            }
        }

        /// <summary>
        /// The Has*Subscriptions flags make repeated calls for the same slots safe, because each
        /// handler is attached at most once per slot. Slots already flagged keep their earlier
        /// handler, even if different delegates are passed.
        /// </summary>
        public static void SubscribeSlots(List<ItemSlotWidget> container,
            Action<ItemSlotWidget, ItemSlotWidget> handleSlotDrag, Action<ItemSlotWidget> highlight)
        {
            if (container != null)
            {
                foreach (ItemSlotWidget slot in container)
                {
                    if (slot != null)
                    {
                        if (!slot.HasEndDragSubscriptions)
                        {
                            slot.endDrag += handleSlotDrag;
                            slot.HasEndDragSubscriptions = true;
                        }
                        if (!slot.HasBeginDragSubscriptions)
                        {
                            slot.beginDrag += highlight;
                            slot.HasBeginDragSubscriptions = true;
                        }
                    }
                }
            }
        }

        // Обработка использования предмета
        public static void handleUse(UseResultData result)
        {
            // The used item is removed first. A non-zero ky names a second item that is also
            // consumed, such as a key.
            removeItem(result.id);
            if (result.ky != 0)
                removeItem(result.ky);

            // The server's copy of the used item, if sent, is parsed back into hero data.
            // updateSelfInventory then rebuilds the tables from the updated list.
            if (result.usedItem != null)
            {
                GameData.parseItem(GameData.hero.id, result.usedItem, true);
            }
            updateSelfInventory();
        }

        // Удаляет предмет из списка сумки
        public static Item removeItem(int itemId)
        {
            // The local table entry is cleared only when no units remain and the item is not a
            // pandora box, so a stack that still has units keeps its slot. The removed item is
            // returned in every case, so the caller can inspect it.
            Item removedItem = GameData.removeSelfItem(itemId, false);
            if (removedItem != null && removedItem.count <= 0 && !removedItem.isPandora())
            {
                int index = removedItem.slot;
                if (index >= 0)
                {
                    // Sets the key to null instead of removing it, so the backpack slot index
                    // stays in the dictionary.
                    invBackPack[index] = null;
                }
                else
                {
                    foreach (Item item in invWait)
                    {
                        if (item != null && item.id == removedItem.id)
                        {
                            // Removing during foreach is followed straight away by break, so the
                            // enumerator is never advanced after the change.
                            invWait.Remove(item);
                            break;
                        }
                    }
                }
            }
            return removedItem;
        }

        /// <summary>
        /// Linear search of the waiting list by item id. With remove set, the match is also taken
        /// out of the list.
        /// </summary>
        private static Item findWaitItem(int id, bool remove)
        {
            foreach (Item item in invWait)
            {
                if (item != null && item.id == id)
                {
                    if (remove)
                        invWait.Remove(item);
                    return item;
                }
            }
            return null;
        }

        public static void highlightAll(bool highlight)
        {
            foreach (InventoryWidget inventory in _inventories)
            {
                if (inventory != null && inventory.isSelf())
                {
                    inventory.highlightAll(highlight);
                }
            }
        }

        public interface IUseItemSlot
        {
            Form GetFlyItemParams(ref string imageId, ref Geom2d.Size imageSize, ref Geom2d.Vector imagePos);
        }

        /// <summary>
        /// Sends the use query and returns its message, or null when no query applies. Stimulators
        /// also get a visual effect. If the slot's form is an IItemsFlyForm, the icon flies to the
        /// buffs panel; otherwise sparkles play on the form. The buffs panel is locked before the
        /// reply arrives, and the listener unlocks it when the query fails or the form has been
        /// destroyed.
        /// </summary>
        public static ClientMsg useItem(Item item, IUseItemSlot useSlot)
        {
            if (item == null)
                return null;

            ClientMsg msg = SendQueryUseItem(item);
            if (msg == null)
                return msg;

            if (useSlot == null)
                return msg;

            string imageName = string.Empty;
            Geom2d.Size size = Geom2d.Size.Empty;
            Geom2d.Vector pos = Geom2d.Vector.Empty;
            // GetFlyItemParams fills the image name, size and position through ref and returns the
            // form that hosts the slot.
            Form form = useSlot.GetFlyItemParams(ref imageName, ref size, ref pos);

            // Example: a stimulator used from a form that is not an IItemsFlyForm gives needFly
            // false and needSparkles true. A non-stimulator gives both false and returns at once.
            bool needFly = item.isStimulator();
            bool needSparkles = needFly;

            IItemsFlyForm flyForm = form as IItemsFlyForm;
            needFly &= flyForm != null;
            needSparkles &= flyForm == null;

            if (!needFly && !needSparkles)
                return msg;

            if (needFly)
                ItemsFlyHelper.lockUpdateBuffsPanel(flyForm, true);

            msg.addEventListener(delegate(Event e)
            {
                NetworkQueryEvent nqEvent = e as NetworkQueryEvent;
                // The effect runs only on success and while the form still exists; the listener
                // returns true in that case and false otherwise.
                if (nqEvent.isSuccess && form != null && form.GetAge() != Widget.Age.Destroyed)
                {
                    if (needFly)
                        ItemsFlyHelper.flyItemToBuffsPanel(flyForm, imageName, size, pos);
                    else if (needSparkles)
                    {
                        Audio.SoundManager.PlaySoundCoroutine("click_plus");
                        StartSparkleEffect(form, pos);
                    }

                    return true;
                }

                if (needFly)
                    ItemsFlyHelper.lockUpdateBuffsPanel(flyForm, false);

                return false;
            });

            return msg;
        }

        /// <summary>
        /// Spawns a 330x330 glow animation attached to the owner. The callback passed to
        /// ResetAnimation destroys it. Nothing happens if the owner is null or destroyed.
        /// </summary>
        public static void StartSparkleEffect(Widget owner, Geom2d.Vector position)
        {
            if (owner == null || owner.GetAge() == Widget.Age.Destroyed)
                return;

            var sparkle = Widget.Spawn<AnimationWidget>(
                delegate(AnimationWidget widget)
                {
                    widget.Animation = "gui_slot_glow";
                }
            );
            sparkle.Size = new Geom2d.Size(330.0f, 330.0f);
            sparkle.ResetAnimation(delegate
            {
                sparkle.Destroy();
            });
            var view = sparkle.AnimObject.GetChildBBox(string.Empty);
            // Shrinks the animation's bounding box by an eighth of its width and height to form
            // the visible view rect.
            view = view.Inflate(-view.Width / 8, -view.Height / 8);
            sparkle.ViewRect = view;
            // position is a screen point; subtracting the owner's screen position makes it
            // relative to the owner, then a fixed offset is applied.
            sparkle.Position = position - owner.ScreenPos - new Geom2d.Vector(110, 108);
            sparkle.AttachTo(owner);
        }

        /// <summary>
        /// Sends the repack query with the item's id and current slot. Unlike useItem, the
        /// inventory panel is locked for every item once a slot is given. The listener flies the
        /// item to the inventory panel on success, or unlocks the panel on failure or when the form
        /// is gone.
        /// </summary>
        public static ClientMsg repackItem(Item item, IUseItemSlot useSlot)
        {
            var msg = NetworkClient.SendQuery("inv.repack", new InventoryRepackItemRequestProtocolModel { itemId = item.id, slot = item.slot });
            if (msg == null)
                return msg;

            if (useSlot == null)
                return msg;

            string imageName = string.Empty;
            Geom2d.Size size = Geom2d.Size.Empty;
            Geom2d.Vector pos = Geom2d.Vector.Empty;
            Form form = useSlot.GetFlyItemParams(ref imageName, ref size, ref pos);

            IItemsFlyForm flyForm = form as IItemsFlyForm;
            ItemsFlyHelper.lockUpdateInventoryPanel(flyForm, true);

            msg.addEventListener(delegate(Event e)
            {
                NetworkQueryEvent nqEvent = e as NetworkQueryEvent;
                if (nqEvent.isSuccess && form != null && form.GetAge() != Widget.Age.Destroyed)
                {
                    ItemsFlyHelper.flyItemToInventoryPanel(flyForm, item, imageName, size, pos);
                    return true;
                }

                ItemsFlyHelper.lockUpdateInventoryPanel(flyForm, false);
                return false;
            });

            return msg;
        }

        /// <summary>
        /// Applies a repack reply: the waiting item with this id leaves the waiting list and takes
        /// backpack slot to, with its ex, isOn and slot updated. If no waiting item matches, only
        /// the widget refresh runs.
        /// </summary>
        public static void handleRepack(int id, int to, bool isOn, long ex)
        {
            Item item = findWaitItem(id, true);
            if (item != null)
            {
                item.ex = ex;
                invBackPack[to] = item;
                item.isOn = isOn;
                item.slot = (sbyte)to;
            }
            updateInventory();
        }

        /// <summary>
        /// Club items always go to club.use. Other items are sent to inv.use only if canUse is
        /// true, so null is also returned for items that cannot be used.
        /// </summary>
        public static ClientMsg SendQueryUseItem(Item item)
        {
            if (item == null)
                return null;

            ClientMsg msg = null;
            if (item.isClub())
            {
                msg = NetworkClient.SendQuery("club.use", new ClubUseRequestProtocolModel { id = item.id }, true, 15);
            }
            else if (item.canUse())
            {
                msg = NetworkClient.SendQuery("inv.use", new InventoryUseItemRequestProtocolModel { itemId = item.id }, true, 15);
            }

            return msg;
        }

        /// <summary>
        /// Clears any drag and highlight first. If a widget for a bag with the same id is already
        /// registered, it is brought to the front instead of opening a second one.
        /// </summary>
        public static void openBag(Bag bag, InventoryWidget inventory)
        {
            if (inventory == null || bag == null)
                return;

            ItemSlotWidget.clearDragState();
            resetHighlight();
            foreach (InventoryBagWidget bagWidget in _bags)
            {
                if (bagWidget.bag.id == bag.id)
                {
                    bagWidget.BringToTop();
                    return;
                }
            }
            InventoryBagWidget.show(bag, GameData.hero, inventory);
        }

        public static void chargeWeapon(int weaponId)
        {
            ItemSlotWidget.clearDragState();
            resetHighlight();
            ChargeForm.show(weaponId);
        }

        /// <summary>
        /// Closes only the first registered widget whose bag id matches.
        /// </summary>
        public static void closeBag(Bag bag)
        {
            for(int i = 0; i < _bags.Count; ++i)
            {
                InventoryBagWidget bagWidget = _bags[i];
                if (bagWidget.bag.id == bag.id)
                {
                    bagWidget.Close();
                    return;
                }
            }
        }

        public static void closeAllBags()
        {
            // The index stays at zero, so the loop ends only once _bags has no entries left.
            int cnt = 0;
            while (cnt < _bags.Count)
            {
                InventoryBagWidget bagWidget = _bags[cnt];
                bagWidget.Close();
            }
        }

        public static bool canTouchToAnyBagSlot(Geom2d.Vector touchPos)
        {
            foreach (InventoryBagWidget bag in _bags)
            {
                if (bag.canTouchToAnySlot(touchPos))
                    return true;
            }
            return false;
        }

        // Можно купить или использовать объект 
        public static bool canBuyOrUse(ItemProto proto, Item item, bool showError = true)
        {
            if (proto == null)
                return false;
            string errorStr = string.Empty;

            if (item != null && item.isPandora())
            {
                var pboxProto = proto as PandoraBoxProto;
                if (pboxProto != null && pboxProto.rare)
                {
                    PandoraBox box = (PandoraBox)item;
                    if (box.tc > 0 && pboxProto.shortName == "pdSantaSock")
                    {
                        return false;
                    }
                    // Speaker использовать нельзя, если мы в группе
                    if (box.tc > 0 && pboxProto.shortName == "pdSpeaker" && GameData.heroGroup.id != 0)
                        return false;
                }
            }

            // Клубный объект
            if (proto.type == GameEnum.eItems.ITEM_CLUB)
            {
                ClubItemProto clubProto = (ClubItemProto)proto;
                if (clubProto.isFights())
                {
                    if (GameData.hero.fights >= 100)
                        errorStr = "ERROR_TOO_MUCH_FIGHTS";
                }
                else if (clubProto.isEnergy())
                {
                    if (GameData.hero.energy >= 100)
                        errorStr = Strings.GetErrorTag(eErrors.CLUB_LIMIT_ENERGY);
                }
                else if (clubProto.isToxic())
                {
                    if (GameData.hero.toxic <= 0 && proto.isMilk())
                        errorStr = Strings.GetErrorTag(eErrors.CLUB_LIMIT_TOXIC);
                }
                else if (clubProto.isDailyExp())
                {
                    if (GameData.hero.dexp != 0)
                        errorStr = Strings.GetErrorTag(eErrors.CLUB_LIMIT_DAILY_EXP);
                }
            }
            // Стимулятор
            else if (proto.type == GameEnum.eItems.ITEM_STIMULATOR)
            {
                StimProto stim = proto as StimProto;
                // Toxicity of 100 or more counts as poisoned. Absorbents need a poisoned hero and
                // other stimulators need one who is not poisoned. Example: toxic 100 with a
                // non-absorbent gives INVENTORY_INTOXICATION. If that check passes, a buff already
                // active with the stimulator's id refuses the use.
                bool isPoisoned = GameData.hero.toxic >= 100;
                if (!isPoisoned && proto.isAbsorbent())
                {
                    errorStr = Strings.GetErrorTag(eErrors.INVENTORY_NO_INTOXICATION);
                }
                else if (isPoisoned && !proto.isAbsorbent())
                {
                    errorStr = Strings.GetErrorTag(eErrors.INVENTORY_INTOXICATION);
                }
                else
                {
                    foreach (Buff buf in GameData.hero.buffs)
                    {
                        if (buf.protoId == stim.id)
                        {
                            errorStr = Strings.GetErrorTag(eErrors.INVENTORY_HAS_BUFF);
                            break;
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(errorStr))
            {
                if (showError)
                    Gui.MessageForm.Warning(errorStr);
                return false;
            }

            return true;
        }

        public static void highlightAvailable(ItemSlotWidget from)
        {
            foreach (InventoryWidget inventory in _inventories)
            {
                if (inventory != null && inventory.isSelf())
                {
                    inventory.highlightAvailable(from);
                }
            }
            foreach (InventoryBagWidget bag in _bags)
            {
                bag.highlightAvailable(from);
            }
        }

        public static void resetHighlight()
        {
            foreach (InventoryWidget inventory in _inventories)
            {
                if (inventory != null && inventory.isSelf())
                {
                    inventory.resetHighlight();
                }
            }
            foreach (InventoryBagWidget bag in _bags)
            {
                bag.resetHighlight();
            }
        }

        /// <summary>
        /// Handles a drop. needToMove is read before the highlight is reset, so it holds the
        /// highlight at drop time. Only a highlighted target leads to a move query. For a target
        /// that is not highlighted, the battle checks below only choose which warning explains the
        /// refusal.
        /// </summary>
        public static void handleSlotDrag(ItemSlotWidget fromSlot, ItemSlotWidget toSlot)
        {
            bool needToMove = toSlot != null && toSlot.IsHighlighted;
            resetHighlight();
            if (fromSlot == null || toSlot == null || fromSlot == toSlot)
                return;
            if (!Item.isInventoryCellType(fromSlot.cellType)
                || !Item.isInventoryCellType(toSlot.cellType))
                return;
            // Взяли из слота
            Item itemFrom = fromSlot.Item;
            Item itemTo = toSlot.Item;
            if (itemFrom == null)
                return;
            ItemSlotWidget.ClearDragImage();

            // Уникальность предметов для боевого слота
            if (itemFrom.isBattle() && fromSlot.cellType != toSlot.cellType &&
                (toSlot.cellType == GameEnum.eInventoryType.INVENTORY_TYPE_BATTLE ||
                    (fromSlot.cellType == GameEnum.eInventoryType.INVENTORY_TYPE_BATTLE && itemTo != null && itemTo.isBattle())))
            {
                // The item that would become equipped is checked: the dragged item if it is not
                // equipped, otherwise the item it is swapped with.
                Item checkingItem = !itemFrom.isOn ? itemFrom : itemTo;

                if (!needToMove && checkingItem != null && !checkingItem.canDress(GameData.hero, null))
                {
                    if (HeroInventory.hasDuplicateBattleItem(checkingItem, null))
                    {
                        Gui.MessageForm.Warning("ERR_DRESS_NOT_UNIQUE");
                        return;
                    }
                    // Если амулет не кольцо, то нельзя одновременно в бой и студию, если это
                    // приведет к тому, что в бою будет 3 амулета
                    else if (checkingItem.type == GameEnum.eItems.ITEM_AMULET)
                    {
                        Amulet amulet = new Amulet();
                        amulet.parse(checkingItem, false);
                        // A non-ring amulet is refused when the hero already has two or more
                        // amulets counted.
                        if (!amulet.isRing() && GameData.hero.calcAmuletsCount() >= 2)
                        {
                            Gui.MessageForm.Warning("ERR_DRESS_AMULET_LIMIT");
                            return;
                        }
                    }

                }
            }

            if (!needToMove)
            {
                return;
            }

            int bagIdFrom = fromSlot.bagId;
            int bagIdTo = toSlot.bagId;

            requestInventoryMove(fromSlot.getIndex(), toSlot.getIndex(),
                fromSlot.cellType, toSlot.cellType, bagIdFrom, bagIdTo);
        }

        public static bool isBagItem(Bag bag, Item item)
        {
            if (bag == null || item == null)
                return false;
            return item.bag == bag.id;
        }

        /// <summary>
        /// True if another item in the same bag has the same protoId. The same instance is skipped
        /// by reference.
        /// </summary>
        public static bool hasSameBagItem(Bag bag, Item item)
        {
            if (bag == null || item == null)
                return false;

            foreach (Item invItem in GameData.hero.items)
            {
                if (invItem != item &&
                    isBagItem(bag, invItem) &&
                    invItem.protoId == item.protoId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Opens a balance form priced with the battle-slot or storage-slot price. Pressing OK
        /// calls the matching purchase method.
        /// </summary>
        public static void showBuySlotForm(bool isBattleSlot)
        {
            Gui.MessageForm_CurrencyBalance balanceForm = Gui.MessageForm_CurrencyBalance.Show();
            balanceForm.setCurrencyText(
                        "YOU_HAVE_CURRENCY", new object[] { GameRender.getCost(GameData.hero.reals, GameRender.CurrencyType.RUBY,
                                                                                GameRender.IconSize.MEDIUM, true, true) }
                    ).setTitlePlainText(Gui.FormattedText.changeFontSize(TextManager.Singleton.ParseAndFormat("SHOP_BUY_TITLE_2"), 4)
                    ).setActionPlainText(
                       Gui.FormattedText.changeFontSize(GameRender.getColoredCost(isBattleSlot ? GameData.battleSlotPrice : GameData.invSlotPrice, GameData.hero.reals, GameRender.CurrencyType.RUBY,
                                                                                    GameRender.IconSize.BIG, true, true, 0xFF0000, true, true), 4)
                    ).setMessagePlainText(Gui.FormattedText.changeFontSize(TextManager.Singleton.ParseAndFormat("INVENTORY_BUY_SLOT"), 2)
                    ).setOkButtonSound("buy_shop").setActionHandler(delegate(bool isOk)
                                                     {
                                                         if (isOk)
                                                         {
                                                             if (isBattleSlot)
                                                                 _onBuyBattleSlot();
                                                             else
                                                                 _onBuyStorageSlot();
                                                         }
                                                     });
        }

        private static void _onBuyBattleSlot()
        {
            // A price of zero or less always sends the purchase query. Otherwise, too few reals
            // opens the buy-reals prompt instead.
            if (GameData.battleSlotPrice > 0 && GameData.hero.reals < GameData.battleSlotPrice)
                Gui.MessageForm.BuyReals(Strings.GetErrorTag(eErrors.INVENTORY_CANNOT_BUY_SLOT_NOT_ENOUGHT_RESOURCES));
            else
                NetworkClient.SendQuery("inv.bbs");
        }

        private static void _onBuyStorageSlot()
        {
            if (GameData.invSlotPrice > 0 && GameData.hero.reals < GameData.invSlotPrice)
                Gui.MessageForm.BuyReals(Strings.GetErrorTag(eErrors.INVENTORY_CANNOT_BUY_SLOT_NOT_ENOUGHT_RESOURCES));
            else
                NetworkClient.SendQuery("inv.buyslot");
        }

        /// <summary>
        /// For weapons, pets and amulets there must be fewer battle items than battleSlotsCount;
        /// for example, 6 slots with 6 items gives false. Then a temporary item with the proto's id
        /// is built only to ask canDress. A studio proto is refused when an equipped studio item
        /// shares its category. Any other type gives false.
        /// </summary>
        internal static bool HasFreeBattleOrStudioSlots(ItemProto proto)
        {
            if (proto == null)
                return false;

            switch (proto.type)
            {
                case GameEnum.eItems.ITEM_WEAPON:
                case GameEnum.eItems.ITEM_PET:
                case GameEnum.eItems.ITEM_AMULET:
                    {
                        if (battleSlotsCount <= invBattle.Count)
                            return false;

                        Item test = Item.createItem(proto.type);
                        test.protoId = proto.id;
                        return test.canDress(GameData.hero, null);
                    }

                case GameEnum.eItems.ITEM_STUDIO:
                    {
                        StudioItemProto studioProto = proto as StudioItemProto;

                        foreach (KeyValuePair<int, Item> kvp in invStudio)
                        {
                            StudioItemProto invStudioProto = kvp.Value.proto as StudioItemProto;
                            if (invStudioProto != null && invStudioProto.category == studioProto.category)
                                return false;
                        }

                        return true;
                    }
            }

            return false;
        }
    }
}
