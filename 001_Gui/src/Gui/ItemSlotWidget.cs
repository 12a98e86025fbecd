/*
 * Runs one inventory cell: it renders an item or bare prototype icon with its background,
 * requirement border and count label, and turns touches into drags, two-tap moves, action buttons
 * or hints. Setting Item, ItemProto or IsActive funnels into _fullUpdate, which redraws the icon,
 * border, background, slot index and label. Drag state is static, so all slots share one source,
 * one target and one floating image, and clearDragState resets them. Listeners of beginDrag and
 * endDrag receive the source and target slots to act on a move. ItemsFlyHelper flies icons into
 * the inventory or buffs panel while a static lock holds back that panel's updates until the
 * flight ends.
 */
using System;
using Logic;
using UnityEngine;
using Common;
using Audio;

namespace Gui
{
    /// <summary>
    /// Виджет непосредственно ячейки инвентаря. Содержит фон ячейки, иконку предмета, рамку
    /// логического состояния (когда предмет нельзя использовать), управляет своим состоянием взаимодействия с инвентарем
    /// Реализован интерфейс IUseItemSlot.
    /// </summary>
    [TypeName("item_slot")]
    public class ItemSlotWidget : AnchorWidget, HeroInventory.IUseItemSlot
    {
        /// <summary>
        /// Raised with the source slot and the target slot; the target is the source itself when a
        /// drag is released outside the remembered target.
        /// </summary>
        public event Action<ItemSlotWidget, ItemSlotWidget> endDrag
        {
            add { _endDragEvent += value; }
            remove { _endDragEvent -= value; }
        }

        /// <summary>
        /// Raised with the source slot when a drag starts, or when a tap marks a slot as the source
        /// of a two-tap move.
        /// </summary>
        public event Action<ItemSlotWidget> beginDrag
        {
            add { _beginDragEvent += value; }
            remove { _beginDragEvent -= value; }
        }

        /// <summary>
        /// Plain flags stored for callers; adding or removing handlers does not change them, and
        /// the slot itself never reads them.
        /// </summary>
        public bool HasBeginDragSubscriptions
        {
            get { return _inventorySubscribedBegin; }
            set { _inventorySubscribedBegin = value; }
        }
        public bool HasEndDragSubscriptions
        {
            get { return _inventorySubscribedEnd; }
            set { _inventorySubscribedEnd = value; }
        }

        /// <summary>
        /// Values double as frame indices of the background image, so their order must match the
        /// frames of that image.
        /// </summary>
        public enum Background
        {
            Empty = 0,
            Inactive = 1,
            CircleItem = 2,
            CircleWeapon = 3,
            CircleOther = 4,
            Weapon = 5,
            Acoustics = 6,
            Guitar = 7,
            Furniture = 8,
            Poster = 9,
            Safe = 10,
            Car = 11,
            Money = 12,
            Craft = 13
        }

        public Background bgType
        {
            get { return _bgType; }
            set { _bgType = value; }
        }

        /// <summary>
        /// Length in seconds of each shaking phase and of each resting phase of the selection
        /// animation.
        /// </summary>
        const float DELAY_TIME = 1;
        private Action<ItemSlotWidget, ItemSlotWidget> _endDragEvent;
        private Action<ItemSlotWidget> _beginDragEvent;
        private bool _inventorySubscribedBegin;
        private bool _inventorySubscribedEnd;

        /// <summary>
        /// Returns the slot to its defaults for reuse; it also wipes the shared static drag state,
        /// so resetting any slot cancels a drag in progress.
        /// </summary>
        public override void ResetOwnData()
        {
            base.ResetOwnData();
            clearDragState();
            _itemProto = null;
            _item = null;
            SetHightLight(false);
            _selected = false;
            _act = false;

            _canDrag = true;
            _canUse = true;
            _canShowTooltip = true;
            _itemImageAlpha = 1f;
        }
        private Geom2d.Vector _primary_pos = Geom2d.Vector.Empty;

        private Color _primary_hl_color = Color.white;
        /// <summary>
        /// Eight positions around the rest position that Select fills and OnFixedUpdate cycles
        /// through to shake the slot.
        /// </summary>
        private Geom2d.Vector[] _points = new Geom2d.Vector[8];

        /// <summary>
        /// Static, so these describe a single drag shared by all slots; starting a drag calls
        /// clearDragState first, so a new drag replaces any old one.
        /// </summary>
        static private bool _dragStarted = false;

        static private ItemSlotWidget _dragDst;
        /// <summary>
        /// The source is the slot a drag or tap began on; the destination is the last slot a moving
        /// touch passed over.
        /// </summary>
        static private ItemSlotWidget _dragSrc;
        static private GeometrySnapshot _dragImage;

        protected int index;

        [BindWidget("image_bg")] protected ImageWidget _bgImage;
        [BindWidget("item_image")] public GeometrySnapshot _itemImage;
        [BindWidget("image_highlight")] protected ImageWidget _highlightImage;
        [BindWidget("image_border_na")] protected ImageWidget _borderImage_na;
        [BindWidget("slot_index")] protected TextWidget _slotIndex;
        [BindWidget("num_label")] protected TextWidget _numLabel;

        /// <summary>
        /// Filled from the widget's layout attributes; ResetOwnData sets both back to true.
        /// </summary>
        [BindAttribute("enable_drag")] bool _canDrag = true;
        [BindAttribute("enable_use")] bool _canUse = true;
        [BindAttribute("background")] protected Background _bgType;

        bool _canShowTooltip = true;
        float _itemImageAlpha = 1f;

        public ItemSlotWidget()
        {
            _wantTouches = true;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("ItemSlotWidget");
        }

        protected override void _OnDestroy()
        {
            _endDragEvent = null;
            _beginDragEvent = null;
            // Drops any pending Pandora countdown subscription so the static server-time event no
            // longer calls into this destroyed slot.
            LogicSession.serverTimeEvent -= onServerTimePandora;
            base._OnDestroy();
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            _updateBG();
        }

        /// <summary>
        /// Shows the hint for the item or prototype, then selects and highlights the slot. Cleanup
        /// is tied to the hint's lifetime: when the hint closes, the highlight, the drag state and
        /// any open action buttons go away.
        /// </summary>
        private void _ShowTooltip()
        {
            if (!canShowTooltip)
                return;

            if (Item == null && ItemProto == null)
                return;
			
	
			ItemHintForm form = ItemHintForm.Show(ItemProto, Item, _hintParams);
			form.SetHintedPos(ScreenPos);
			_dragDst = null;
			
			HeroInventory.resetHighlight();
			Select();
			SetHightLight(true);
			
			form.destroying += delegate(Form f) {
				SetHightLight(false);
				clearDragState();
				if(_useForm != null) {
					_useForm.Destroy();
				}
			};
        }

        private void _OnInfoButton(InventoryUseButton w)
        {
            _ShowTooltip();
        }

        public void forceUpdate()
        {
            _currentBrokenState = null; //need this to update broken states on flying items
            _fullUpdate();
        }

        /// <summary>
        /// Picks one label: the stack count when stackable and above one, a countdown or "tc/mx"
        /// for Pandora boxes, or "+level" for upgraded items; when none applies, the label is
        /// hidden.
        /// </summary>
        void UpdateNumberLabel()
        {
            string labelString = null;
            if (_item != null)
            {
                if (_itemProto.canStack && _item.count > 1)
                {
                    labelString = _item.count.ToString();
                }
                else if (_item.isPandora())
                {
                    PandoraBox pb = _item as PandoraBox;
                    if (pb != null)
                    {
                        if (pb.tc == 0 && pb.ntm > 0)
                        {
                            // ntm is multiplied by 1000 to match the millisecond server time.
                            // Example: ntm 1000 with server time 400000 gives 600000, ten minutes,
                            // so both flags are true because it is under one day (86400000) and
                            // under one hour (3600000).
                            long timespan = pb.ntm*1000 - global::GameCore.LogicSession.serverTimeL;
                            labelString = TextHelper.MakeTimeDiff(timespan, timespan < 1000*60*60*24, timespan < 1000*60*60, true);
                            // Subscribes for one server-time tick; onServerTimePandora
                            // unsubscribes itself and redraws, which subscribes again while the
                            // countdown runs, giving one refresh per tick.
                            LogicSession.serverTimeEvent += onServerTimePandora;
                        }
                        else
                        {
                            // Used when the box has a nonzero tc or no ntm, shown as "tc/mx", for
                            // example "2/5".
                            labelString = pb.tc + "/" + pb.mx;
                        }
                    }
                }
                else
                {
                    if (_item.getUpgradedLevel() > 0)
                    {
                        labelString = "+" + _item.getUpgradedLevel();
                    }
                }
            }
            _numLabel.Visible = labelString != null;
            _numLabel.Text = labelString;

        }

        void onServerTimePandora(DateTime stm)
        {
            LogicSession.serverTimeEvent -= onServerTimePandora;
            if (_item != null && _item.isPandora())
                UpdateNumberLabel();
        }

        /// <summary>
        /// Redraws everything derived from the item. The icon is reloaded only when the item's
        /// broken flag differs from the cached _currentBrokenState, and a null cache forces a
        /// reload.
        /// </summary>
        private void _fullUpdate()
        {
            _borderImage_na.Visible = false;
            if (_itemProto != null)
            {
                string icon_id = _itemProto.getItemImageId();
                if (Item == null)
                {
                    _itemImage.SetTextureRect(ResourceManager.Singleton.GetImage(icon_id));
                    _currentBrokenState = null;
                }
                else
                {
                    if ((_currentBrokenState == null) || (Item.br != _currentBrokenState))
                    {
                        _currentBrokenState = Item.br;
                        if (_currentBrokenState.Value)
                        {
                            var img = ResourceManager.Singleton.GetImage(icon_id);
                            // Broken items get a gray, red-tinted copy written into _itemImage;
                            // the loaded source image is released once the copy is made.
                            Animations.ObjectPhotographer.MakeColoredGray(img, Color.red, _itemImage);
                            img.Release();
                        }
                        else
                        {
                            _itemImage.SetTextureRect(ResourceManager.Singleton.GetImage(icon_id));
                        }
                    }
                }
                // Reapplies the stored alpha, such as 0.5 while the item is being dragged.
                _itemImage.Color.a = _itemImageAlpha;
                
                HeroData heroData = GameData.hero;
                if (Item != null && Item.heroId > 0) // if item belong to someone else (e.g. hero's pet)...
                    heroData = Item.hero;

                // Requirements are checked against the hero chosen above, which is the item's
                // owner when it has one.
                if (heroData.isInited())
                {
                    int res = _itemProto.checkRequirements(heroData, Item);
                    // The border shows unless the requirement check returns 0 and the item is not
                    // broken; a bare prototype that passes the check shows no border.
                    _borderImage_na.Visible = ! (res == 0 && (Item == null || !Item.br));
                }
            }
            else
            {
                _currentBrokenState = null;
                _itemImage.SetTextureRect(null);
            }
            _updateBG();
            // Removes any countdown subscription before UpdateNumberLabel may add one, so repeated
            // updates keep at most one subscription.
            LogicSession.serverTimeEvent -= onServerTimePandora;
            UpdateNumberLabel();
		}
        
        /// <summary>
        /// Empty slots show the frame chosen by _bgType. Filled slots choose a circle frame by item
        /// type: weapons, pets and amulets get CircleWeapon, studio items get CircleItem, and
        /// anything else gets CircleOther.
        /// </summary>
        protected virtual void _updateBG()
        {
            if (_itemProto == null)
            {
                _bgImage.ImageFrame = (uint)_bgType;
            }
            else
            {
                switch (_itemProto.type)
                {
                    case GameEnum.eItems.ITEM_WEAPON:
                    case GameEnum.eItems.ITEM_PET:
                    case GameEnum.eItems.ITEM_AMULET:
                        _bgImage.ImageFrame = (uint)Background.CircleWeapon;
                        break;
                    case GameEnum.eItems.ITEM_STUDIO:
                        _bgImage.ImageFrame = (uint)Background.CircleItem;
                        break;
                    default:
                        _bgImage.ImageFrame = (uint)Background.CircleOther;
                        break;
                }
            }
            
            _updateSlotIndex();
        }

        protected virtual void _updateSlotIndex()
        {
            // Shows the 1-based position only on empty battle slots, so index 0 reads "1".
            _slotIndex.Visible = _itemProto == null && cellType == GameEnum.eInventoryType.INVENTORY_TYPE_BATTLE;
            _slotIndex.Text = (index+1).ToString();
        }
        
        public override void OnUpdateView()
        {
            base.OnUpdateView();

            // Inactive slots override the look set by _fullUpdate with the Inactive frame and hide
            // the highlight, border and label.
            if (_isActive == false)
            {
                _bgImage.ImageFrame = (uint)Background.Inactive;
                _highlightImage.Visible = false;
                _borderImage_na.Visible = false;
                _numLabel.Visible = false;
                return;
            }
        }

        /// <summary>
        /// Detaches and destroys the floating drag image; it does nothing when no image exists.
        /// </summary>
        public static void ClearDragImage()
        {
            if (_dragImage != null)
            {
                _dragImage.Detach();
                _dragImage.Destroy();
                _dragImage = null;
            }
        }

        /// <summary>
        /// Clears any previous drag and makes this slot the source. It floats a clone of the slot's
        /// icon at 1.5 times its size on the enclosing form, and dims the source icon to half alpha
        /// until the drag ends.
        /// </summary>
        void _startDrag()
        {
            clearDragState();
            _dragStarted = true;
            
            _dragSrc = this;
            _dragDst = null;

            _dragImage = _dragSrc._itemImage.Clone();
            _dragImage.Size = _dragImage.Size*1.5f;
            _dragImage.AttachTo(FindAncestorByType<Form>());
            	
			if (_beginDragEvent != null)
			{
				_beginDragEvent(this);
			}

            _dragSrc.itemImageAlpha = 0.5f;
        }

        /// <summary>
        /// Restores the source icon and reports source and target to endDrag listeners, then clears
        /// the shared drag state and plays the drop sound.
        /// </summary>
        void _endDrag(ItemSlotWidget target)
        {
            _dragSrc.itemImageAlpha = 1f;

            if (_endDragEvent != null)
            {
                _endDragEvent(_dragSrc, target);
            }
            
            if (_dragImage != null)
            {
                _dragImage.Position = _dragSrc._itemImage.ScreenPos; // setting it under finger make touching widget bad
                _dragImage.Size = _dragSrc._itemImage.Size;
            }
            
            clearDragState();

            SoundManager.PlaySoundCoroutine("icon_slot");
        }

        static public void clearDragState()
        {
            ClearDragImage();
            _dragSrc = null;
            _dragDst = null;
            _dragStarted = false;
        }

        /// <summary>
        /// Every slot runs this. The slot where the touch began (_touchBegin) drives the drag,
        /// while other slots only mark themselves as the drop target when a moving touch is over
        /// them.
        /// </summary>
        public override void HandleTouch(Touch touch)
        {
            Geom2d.Vector pos = LocalToScreen(touch.position);
            
            switch(touch.type)
            {
                case TouchType.Begin:
                    _touchBegin = true;
                    break;
                    
                case TouchType.Hold:
                case TouchType.Move:
                    if (_touchBegin)
                    {
                        // A drag starts only on the first Move, and only for a slot with a
                        // prototype and with dragging enabled; Hold alone never starts one.
                        if (touch.type == TouchType.Move && !_dragStarted && ItemProto != null && _canDrag)
                        {
                            _startDrag();
                            if (_dragImage != null)
                            {
                                Form parent = FindAncestorByType<Form>();
                                // Shifts the form's touch point by a quarter of the drag image
                                // height; it is reset to Empty when the touch ends.
                                if (parent != null) parent.touchShift = new Geom2d.Vector(0, - _dragImage.Height / 4);
                            }
                        }

                        if (_dragImage != null)
                        {
                            Widget parent = _dragImage.Parent;
                            if (parent != null)
                                _dragImage.Position = parent.ScreenToInner(pos) - _dragImage.Size*0.75f;
                        }
                    }
                    else if (_dragStarted)
                    {
                        if (HitTest(pos))
                        {
                            _dragDst = this;
                        }
                    }
                    break;
                    
                case TouchType.Break:
                case TouchType.End:
                    if (_touchBegin)
                    {
                        _touchBegin = false;

                        if (_dragStarted)
                        {
                            // The drop counts only if the release point is still inside the
                            // remembered target; otherwise the item goes back to its source.
                            if (_dragDst != null && _dragDst.HitTest(pos))
                            {
                                _endDrag(_dragDst);
                            }
                            else
                            {
                                _endDrag(_dragSrc);
                            }

                            Form parent = FindAncestorByType<Form>();
                            if (parent != null)
                            {
                                parent.touchShift = Geom2d.Vector.Empty;
                            }
                        }
                        else if (_dragSrc != null)
                        {
                            // Completes a tap-based move: an earlier tap on an item set _dragSrc
                            // without dragging, so this tap reports that source and this slot as
                            // the target.
                            if (_endDragEvent != null)
                            {
                                _endDragEvent(_dragSrc, this);
                            }
                            _dragSrc = null;

                            SoundManager.PlaySoundCoroutine("icon_slot");
                        }
                        else if (ItemProto != null)
                        {
                            if (_canDrag)
                            {
                                // Remembers this slot as the source for a possible second tap,
                                // then opens the action buttons.
                                _dragSrc = this;
                                if (_beginDragEvent != null)
                                {
                                    _beginDragEvent(this);
                                }
                            }
                            _ShowActionsForm();
                        }
                        else if(cellType == GameEnum.eInventoryType.INVENTORY_TYPE_BATTLE || cellType == GameEnum.eInventoryType.INVENTORY_TYPE_BAG)
                        {
                            // Empty battle or bag cells show a hint about the order of battle
                            // cells instead.
                            CommonHintForm chf = HintHelper.createHintForm(this);
                            chf.SetHintedPos(ScreenPos);
                            chf.addText("", Graphics.HorzAlign.Right).TextId = "STUDIO_INVENTORY_BATTLE_CELLS_ORDER_HINT";
                        }
                    }
					break;
            }
        }

        void _ShowActionsForm()
        {
            // Starts from info only. It becomes unpack for present items that can be used or are
            // bags, use for other usable items and bags, or charge for chargeable weapons.
            var action = InventoryUseButton.ItemAction.ITEM_INFO;
            if (canUse && Item != null)
            {
                // Only reached when ItemProto is set; a prototype-only slot has no Item and keeps info only.
                if (Item.canUse() || Item.isBag())
                {
                    if (Item.isPresent())
                    {
                        action = InventoryUseButton.ItemAction.ITEM_UNPACK;
                    }
                    else
                    {
                        action = InventoryUseButton.ItemAction.ITEM_USE;
                    }
                }   
                else if (Item is Weapon)    // Short-circut evaluated consequencely
                {
                    WeaponProto wp = Item.proto as WeaponProto;
                    if (wp!=null && wp.canCharge())
                        action = InventoryUseButton.ItemAction.ITEM_CHARGE;
                }
            }
            
            // The button form appears if dragging is allowed or a real action exists; otherwise
            // the hint opens directly.
            if (canDrag || action != InventoryUseButton.ItemAction.ITEM_INFO)
            {
                int xOffset = 0; //for studio slots to center it
                if (cellType == GameEnum.eInventoryType.INVENTORY_TYPE_STUDIO)
                {
                    // In studio cells, slots whose number is divisible by 3 shift 20 further left:
                    // slot 3 sits at ScreenPos minus (120, 124), slot 4 at ScreenPos minus (100,
                    // 124).
                    if (Item.slot % 3 == 0)
                        xOffset = 20;
                }
                _useForm = Spawn<InventoryUseButton>();
                _useForm.SetPos(ScreenPos - new Geom2d.Vector(100 + xOffset, 124));
                _useForm.SetShowInfoButton(true);
                _useForm.SetShowActionButton(action);

                _useForm.pressedAction += _OnInventoryUse;
                _useForm.pressedInfo += _OnInfoButton;
                // The reference is dropped when the form is destroyed, so the hint's cleanup only
                // destroys a form that still exists.
                _useForm.destroyed += delegate(Form f) { _useForm = null; };
            }
            else
            {
                _ShowTooltip();
            }
        }

        /// <summary>
        /// Carries out the button's action: bags open and return, chargeable weapons are charged,
        /// and usable items are then used, except the two named Pandora boxes when their tc is
        /// nonzero.
        /// </summary>
        void _OnInventoryUse(InventoryUseButton w)
        {
            if (!canUse)
                return;
            if (Item == null)
                return;

            if (Item.isBag())
            {
                Bag bag = Item as Bag;
                HeroInventory.openBag(bag, inventory);
                return;
            }
            
            if (Item is Weapon)    // Short-circut evaluated consequencely
            {
                WeaponProto wp = Item.proto as WeaponProto;
                if (wp != null && wp.canCharge())
                    HeroInventory.chargeWeapon(Item.id);
            }

            // Opening a Pandora box clears its "pandora" notification even when the use is skipped
            // just below.
            if (Item.isPandora()) GameData.notificationData.clearNotification("pandora");
            if (Item.isPandora() && (Item as PandoraBox).tc > 0 && ItemProto != null &&
                (ItemProto.shortName == "pdMindGames" || ItemProto.shortName == "pdFieldKitchen")) return;

            if (Item.canUse())
            {
                HeroInventory.useItem(Item, this);
            }
        }

        /// <summary>
        /// Determines if item selected.
        /// </summary>
        /// <returns><c>true</c> if this instance is selected; otherwise, <c>false</c>.</returns>
        public bool IsSelected { get { return _selected; } }
        /// <summary>
        /// Determines if item is highlighted.
        /// </summary>
        /// <returns><c>true</c> if this instance is highlighted; otherwise, <c>false</c>.</returns>
        public bool IsHighlighted { get { return _highlighted; } }
        /// <summary>
        /// Select item slot. Start animation.
        /// </summary>
        public void Select()
        {
            // Select does nothing while already selected. The original highlight colour and
            // position are saved so SetHightLight(false) can restore them.
            if (_selected)
            {
                return;
            }

            _selected = true;
            _primary_hl_color = _highlightImage.ImageColor;
            _highlightImage.ImageColor = new Color(0.58f, 0.84f, 0.28f);

            // Fills the eight neighbours at distance 2 in ring order, so stepping through them
            // circles the rest position; from (10,10) they run (8,12), (10,12), (12,12), (12,10)
            // and on around.
            int dist = 2;
            Geom2d.Vector pos = Position;

            _points[0] = new Geom2d.Vector(pos.x - dist, pos.y + dist);
            _points[1] = new Geom2d.Vector(pos.x, pos.y + dist);
            _points[2] = new Geom2d.Vector(pos.x + dist, pos.y + dist);
            _points[3] = new Geom2d.Vector(pos.x + dist, pos.y);
            _points[4] = new Geom2d.Vector(pos.x + dist, pos.y - dist);
            _points[5] = new Geom2d.Vector(pos.x, pos.y - dist);
            _points[6] = new Geom2d.Vector(pos.x - dist, pos.y - dist);
            _points[7] = new Geom2d.Vector(pos.x - dist, pos.y);

            _point_index = 0;
            _time = DELAY_TIME;
            _act = true;
            _primary_pos = Position;

            SoundManager.PlaySoundCoroutine("icon_pickup");
        }
        /// <summary>
        /// Frame update. Bind it with game Update.
        /// </summary>
        /// <param name="delta">Time passed since last call</param>
        public override void OnFixedUpdate(float delta)
        {
            base.OnFixedUpdate(delta);

            // Alternates two phases while selected: for DELAY_TIME the slot jumps to the next ring
            // point on each update, then it rests at _primary_pos for DELAY_TIME. With 0.1 second
            // updates it shakes for about ten steps, then pauses one second.
            if (_selected)
            {
                if (_act)
                {
                    if (_time > 0)
                    {
                        Position = _points[_point_index];

                        _point_index = (_point_index + 1)%_points.Length;
                        _time -= delta;
                    }
                    else
                    {
                        _act = false;
                        _time = DELAY_TIME;
                        Position = _primary_pos;
                    }
                }
                else
                {
                    if (_time > 0)
                    {
                        _time -= delta;
                    }
                    else
                    {
                        _act = true;
                        _time = DELAY_TIME;
                    }
                }
            }
        }
        /// <summary>
        /// Sets the HighlightState.
        /// </summary>
        /// <param name="highlight"><c>true</c> if this instance should be highlighted; otherwise, <c>false</c>.</param>
        public void SetHightLight(bool highlight)
        {
            // Turning the highlight off also ends selection, restoring the saved colour and rest
            // position and stopping the shake.
            _highlighted = highlight;
            _highlightImage.Visible = highlight;

            if (!_highlighted && _selected)
            {
                _selected = false;
                _highlightImage.ImageColor = _primary_hl_color;
                Position = _primary_pos;
            }
        }
        /// <summary>
        /// This method sets the index of this Slot
        /// </summary>
        /// <param name="index">The index to set.</param>
        public void setIndex(int index)
        {
            this.index = index;
        }
        /// <summary>
        /// This method returns the index of this Slot.
        /// </summary>
        /// <returns>The index of the Slot.</returns>
        public int getIndex()
        {
            return index;
        }

        protected ItemProto _itemProto;
        protected Item _item;

       protected bool _isActive = true;

        /// <summary>
        /// Clear slot, remove Item and ItemProto
        /// </summary>
        public void Clear()
        {
            // Going through the Item setter also clears the prototype and redraws.
            Item = null;
        }

        public int bagId;

        protected bool _touchBegin;

        public Logic.GameEnum.eInventoryType cellType = Logic.GameEnum.eInventoryType.INVENTORY_TYPE_NONE; //значение в зависимости от инвентаря( является ли данная ячейка слотом для студии)

        public InventoryWidget inventory; //ссылка на инвентарь, в котором лежит виджет

        /// <summary>
        /// prototype of current item
        /// </summary>
        public ItemProto ItemProto
        {
            get
            {
                return _itemProto;
            }
            set
            {
                // Setting a prototype drops any item, leaving a slot that shows only the prototype
                // icon; an unchanged value skips the redraw.
                if (_itemProto != value)
                {
                    _itemProto = value;
                    _item = null;
                    _fullUpdate();
                }
            }
        }

        public Item Item
        {
            get
            {
                return _item;
            }
            set
            {
                // The broken-state cache resets only for a different item, but the redraw always
                // runs, so assigning the same item again refreshes the slot after its data
                // changed.
                if (_item != value)
                    _currentBrokenState = null;
                _item = value;
                // The prototype is always taken from the item, so the two stay consistent.
                _itemProto = value != null ? value.proto : null;
                _fullUpdate();
            }
        }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    _fullUpdate();
                }
            }
        }

        private bool? _currentBrokenState;
        InventoryUseButton _useForm;     // inventory options form
        private HintParams _hintParams = new HintParams();
        
        public bool canDrag
        {
            get { return _canDrag; }
            set { _canDrag = value; }
        }
        public bool canUse
        {
            get { return _canUse; }
            set { _canUse = value; }
        }
        public bool canShowTooltip
        {
            get { return _canShowTooltip; }
            set { _canShowTooltip = value; }
        }
        public float itemImageAlpha
        {
            get { return _itemImageAlpha; }
            set
            {
                // Applied to the icon at once when it exists, and kept so _fullUpdate can reapply
                // it after the icon changes.
                if (_itemImageAlpha != value)
                {
                    _itemImageAlpha = value;
                    if (_itemImage != null)
                    {
                        _itemImage.Color.a = value;
                        _itemImage.InvalidateView();
                    }
                }
            }
        }

        /// <summary>
        /// Read-only access to the shared drag state for other code.
        /// </summary>
        public static ItemSlotWidget DragSrc
        {
            get
            {
                return _dragSrc;
            }
        }
        public static ItemSlotWidget DragDst
        {
            get
            {
                return _dragDst;
            }
        }
        public static bool DragStarted
        {
            get
            {
                return _dragStarted;
            }
        }

        bool _selected;
        bool _highlighted;
        float _time;
        bool _act;
        int _point_index;

        /// <summary>
        /// Stores a "shop" flag in the hint parameters passed to every hint this slot opens.
        /// </summary>
        public void SetShopParam(bool isShop)
        {
            _hintParams.SetParam("shop", isShop);
        }

        public virtual bool canTouchToSlot(Geom2d.Vector touchPos)
        {
            // The touch position arrives in screen coordinates and is converted to local ones
            // before testing the touch rectangle.
            return TouchRect().Contains(ScreenToLocal(touchPos));
        }

        public Geom2d.Vector getItemImageCenter()
        {
            return _itemImage.ScreenRect.Center;
        }

        /// <summary>
        /// Writes the icon id, icon size and slot screen position into the ref arguments and
        /// returns the enclosing form. Without an Item it returns null and leaves them unchanged.
        /// </summary>
        public Form GetFlyItemParams(ref String imageId, ref Geom2d.Size imageSize, ref Geom2d.Vector imagePos)
        {
            if (Item == null)
            {
                return null;
            }
            imageId = ItemProto.getItemImageId();
            imageSize = _itemImage.Size;
            imagePos = ScreenPos;
            return FindAncestorByType<Form>();
        }
    }

    /// <summary>
    /// While a flight runs, the matching static lock holds back updates of the inventory or buffs
    /// panel, and the end of the flight releases it.
    /// </summary>
    public static class ItemsFlyHelper
    {
        static bool _lockUpdateInventory = false;
        public static bool isUpdateInventoryLocked
        {
            get { return _lockUpdateInventory; }
        }

        /// <summary>
        /// Repeating the current value does nothing. The form is told only while it is not
        /// destroyed, and unlocking requests an inventory update.
        /// </summary>
        public static void lockUpdateInventoryPanel(IItemsFlyForm form, bool lockUpdate)
        {
            if (_lockUpdateInventory == lockUpdate)
            {
                return;
            }
            _lockUpdateInventory = lockUpdate;
            if (form != null && (form as Form).GetAge() != Widget.Age.Destroyed)
            {
                form.lockUpdateInventory(_lockUpdateInventory);
            }
            if (!_lockUpdateInventory)
            {
                Logic.HeroInventory.updateInventory();
            }
        }

        public static void flyItemToInventoryPanel(IItemsFlyForm form, Item item, String imageName, Geom2d.Size size, Geom2d.Vector startPos)
        {
            if (form == null)
            {
                // Without a form, or later without a slot for the item, there is nothing to fly
                // to, so the lock is released at once.
                _endFlyInventoryItem(form);
                return;
            }

            InventoryWidget inventory = form.getInventory();
            ItemSlotWidget slot = inventory.findItemSlot(item);
            if (slot == null)
            {
                _endFlyInventoryItem(form);
                return;
            }

            inventory.tryShowSlot(slot);
            Geom2d.Vector endPos = slot.getItemImageCenter();
            // The flight moves the icon's top-left corner, so half the size is subtracted to
            // centre it on the slot icon; a 64 by 64 icon ends 32 units less than the centre on
            // each axis.
            endPos.Offset(- size.Width / 2f, - size.Height / 2f);
            flyToPos(form as Form, imageName, size, startPos, endPos, delegate ()
            {
                _endFlyInventoryItem(form);
                Logic.HeroInventory.StartSparkleEffect(slot, endPos);
            });
        }
        static void _endFlyInventoryItem(IItemsFlyForm form)
        {
            SoundManager.PlaySoundCoroutine("click_plus");
            lockUpdateInventoryPanel(form, false);
        }

        static bool _lockUpdateBuffs = false;
        public static bool isUpdateBuffsLocked
        {
            get { return _lockUpdateBuffs; }
        }

        /// <summary>
        /// Same lock pattern as the inventory lock; the success flag is passed to the form,
        /// _endFlyBuffItem passes true, and unlocking shows intoxication.
        /// </summary>
        public static void lockUpdateBuffsPanel(IItemsFlyForm form, bool lockUpdate, bool success = false)
        {
            if (_lockUpdateBuffs == lockUpdate)
            {
                return;
            }
            _lockUpdateBuffs = lockUpdate;
            if (form != null && (form as Form).GetAge() != Widget.Age.Destroyed)
            {
                form.lockUpdateAttributes(_lockUpdateBuffs, success);
            }
            if (!_lockUpdateBuffs)
            {
                Logic.InventoryHandler.showIntoxication();
            }
        }

        public static void flyItemToBuffsPanel(IItemsFlyForm form, String imageName, Geom2d.Size size, Geom2d.Vector startPos)
        {
            if (form == null)
            {
                _endFlyBuffItem(form);
                return;
            }

            Geom2d.Vector endPos = form.getBuffsGridPosition();
            endPos.Offset(-size.Width / 2f, -size.Height / 2f);
            flyToPos(form as Form, imageName, size, startPos, endPos, delegate ()
            {
                _endFlyBuffItem(form);
            });
        }
        static void _endFlyBuffItem(IItemsFlyForm form)
        {
            SoundManager.PlaySoundCoroutine("click_plus");
            lockUpdateBuffsPanel(form, false, true);
        }

        /// <summary>
        /// Animates a spawned image on the form from startPos to endPos over 1.5 seconds, then
        /// destroys it and runs completeAction; with no form the action runs at once.
        /// </summary>
        public static void flyToPos(Form form, String imagePath, Geom2d.Size size, Geom2d.Vector startPos, Geom2d.Vector endPos, Action completeAction)
        {
            if (form == null)
            {
                if (completeAction != null)
                {
                    completeAction();
                }
                return;
            }
            GeometrySnapshot img = Widget.Spawn<GeometrySnapshot>();
            img.SetTextureRect(ResourceManager.Singleton.GetImage(imagePath));
            img.Size = size;
            img.AttachTo(form);
            img.Position = startPos;
            float duration = 1.5f;
            float time = 0f;
            float power = 2f;
            ContinuousInvoke.Enqueue(delegate ()
            {
                // If the form is destroyed mid-flight, the completion still runs so locks get
                // released, and the callback stops.
                if (form.GetAge() == Widget.Age.Destroyed)
                {
                    if (completeAction != null)
                    {
                        completeAction();
                    }
                    return false;
                }
                time += Time.smoothDeltaTime; //время анимации фиксируем даже в случае лагов, чтобы анимация выглядела плавно
                float k = Mathf.Clamp01(time / duration);
                // S-shaped easing with power 2: k = 0.25 gives 0.0625 / (0.0625 + 0.5625) = 0.1
                // and k = 0.5 gives 0.5, so the image starts slowly, speeds up, then slows into
                // place.
                float sigmoidK = Mathf.Pow(k, power) / (Mathf.Pow(k, power) + Mathf.Pow(1f - k, power));
                img.Position = startPos + (endPos - startPos) * sigmoidK;
                bool complete = time >= duration;
                if (complete)
                {
                    img.Detach();
                    img.Destroy();
                    if (completeAction != null)
                    {
                        completeAction();
                    }
                }
                // Returns true to keep running and false once the flight is complete.
                return !complete;
            });
        }
    }
}
