/*
 * A shop slot that shows either an item for sale or an owned item to use, tints itself by state
 * and handles buy, use and info presses. Init clears the slot, stores the ShopItemData and takes
 * one of two paths. An entry without useItemData goes through init: a blue slot with a price. An
 * entry with useItemData goes through initItem: a yellow slot with a use label. A null entry stays
 * grey. _onBuyBtnPressed then chooses, from that state, between a custom handler, the upgrade
 * form, the buy dialog and a use query. While a touch is held, the slot eases down in scale
 * through ContinuousInvoke.
 */
using System;
using UnityEngine;
using Logic;
using Common;

namespace Gui
{
    [TypeName("shop_slot")]
    public class ShopSlotWidget : Widget
    {
        /// <summary>
        /// Grey marks a cleared or empty slot, blue an item for sale and yellow an owned item to
        /// use; each state has its own button and star colours.
        /// </summary>
        protected static readonly Color32 GREY_SLOT_COLOR = new Color32(128, 128, 128, 255);
        protected static readonly Color32 GREY_STAR_COLOR = new Color32(160, 160, 160, 255);
        protected static readonly Color32 BLUE_SLOT_COLOR = new Color32(68, 223, 255, 255);
        protected static readonly Color32 BLUE_STAR_COLOR = new Color32(231, 255, 254, 255);
        protected static readonly Color32 YELLOW_SLOT_COLOR = new Color32(255, 179, 58, 255);
        protected static readonly Color32 YELLOW_STAR_COLOR = new Color32(255, 250, 23, 255);

        /// <summary>
        /// Set only through setPrototype and reset by Clear; most price and name methods
        /// dereference it and need a successful Init first.
        /// </summary>
        protected Logic.ItemProto _proto;
		protected ShopItemData _data;

        [BindWidget("buy_item_btn")]
        protected ButtonWidget _buyButton;
        [BindWidget("buy_item_btn_image")]
        protected ImageWidget _buyButtonImage;
        [BindWidget("image_star")]
        protected ImageWidget _starImage;
        [BindWidget("item_icon_big")]
        protected ImageWidget _itemIconBig;
        [BindWidget("item_icon_small")]
        protected ImageWidget _itemIconSmall;
        [BindWidget("item_name_text_box")]
        protected TextWidget _itemNameTextBox;
        [BindWidget("price_text_box")]
        protected TextWidget _priceTextBox;
        [BindWidget("in_store_text_box")]
        protected TextWidget _inStoreTextBox;
        [BindWidget("button_info")]
        protected ButtonWidget _infoButton;
		
		/// <summary>
		/// The "shop" parameter is true for sale entries and false for use entries; this object is
		/// passed to the item hint form.
		/// </summary>
		protected HintParams _hintParams = new HintParams ();
		/// <summary>
		/// Passed on to the buy dialog, and called with true after a use query is sent.
		/// </summary>
		protected Func<bool, bool> _buyUseHandler;
		protected Action<bool> _checkMoneyHandler;
        protected bool _bUseAlternativePrice = false;
		/// <summary>
		/// A scale ease lasts 0.04 seconds and moves between 1 (normal) and 0.95 (pressed).
		/// </summary>
		private static readonly float SLOT_SCALE_EASE_DURATION = 0.04f;
        private static readonly float SLOT_SCALE_PRESSED = 0.95f;
        private static readonly float SLOT_SCALE_NORMAL = 1f;

        private bool isTouched;
        /// <summary>
        /// Current scale, applied around the slot centre in ApplyLocalTransform.
        /// </summary>
        private float slotScale = 1f;
        /// <summary>
        /// The ease currently queued in ContinuousInvoke, or null when none is running.
        /// </summary>
        private Func<bool> slotScaleEase;

        /// <summary>
        /// When a custom handler is set, it replaces all built-in buy and use logic for this slot.
        /// </summary>
        public delegate void customBuy(ShopSlotWidget slot);
        private customBuy _customBuyFunction;

		public event Func<bool, bool> buyUseHandler
		{
			add { _buyUseHandler += value; }
			remove { _buyUseHandler -= value; }
		}

		public event Action<bool> checkMoneyHandler
		{
			add { _checkMoneyHandler += value; }
			remove { _checkMoneyHandler -= value; }
		}

        public Logic.ItemProto proto
        {
            get { return _proto; }
        }

        public Logic.ItemProto Proto
        {
            get { return _proto; }
        }

        public ShopSlotWidget()
        {
            // Without this the slot would not receive HandleTouch calls, so the press scaling
            // would not happen.
            WantTouches = true;
        }

        public bool isUseItem()
        {
			return _data != null && _data.useItemData != null;	
		}

        public ButtonWidget buyButton
        {
            get { return _buyButton; }
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("ShopSlotWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
			SetButtonColor(GREY_SLOT_COLOR, GREY_STAR_COLOR);
            _subscribeOnButtonEvents();
			_infoButton.pressed += _OnInfoButton;
        }

        /// <summary>
        /// Only one ease runs at a time, because the previous one is dequeued first. The new one
        /// starts from the current slotScale, so a release in the middle of a press continues from
        /// where the press stopped. The per-frame step is capped at 0.02 s, so the ease takes at
        /// least two frames. For example, pressing from 1 gives 0.975 after 0.02 s and 0.95 after
        /// 0.04 s, and then the function returns false.
        /// </summary>
        private void StartSlotScaleEase(float targetScale)
        {
            if (slotScaleEase != null)
            {
                ContinuousInvoke.Dequeue(slotScaleEase);
            }

            var initialScale = slotScale;
            float time = 0f;
            Func<bool> easeFunc = delegate()
            {
                time += Mathf.Min(Time.smoothDeltaTime, SLOT_SCALE_EASE_DURATION / 2f);
                slotScale = Mathf.Lerp(initialScale, targetScale, time / SLOT_SCALE_EASE_DURATION);
                InvalidateView();
                return time < SLOT_SCALE_EASE_DURATION;
            };
            Action removeEaseFunc = delegate()
            {
                // The field is cleared only if it still refers to this ease, so a newer ease
                // queued in the meantime stays tracked.
                if (slotScaleEase == easeFunc)
                {
                    slotScaleEase = null;
                }
            };
            slotScaleEase = ContinuousInvoke.Enqueue(easeFunc, removeEaseFunc);
        }

        public override void ApplyLocalTransform(ref Animations.Matrix2D userTransform)
        {
            base.ApplyLocalTransform(ref userTransform);

            // At scale 1 no matrix is added; otherwise the slot is scaled about the centre of its
            // local rect.
            if (slotScale != 1f)
            {
                var center = LocalRect.Center;
                userTransform = userTransform.Mult(Animations.Matrix2D.PivotScale(center.x, center.y, slotScale, slotScale));
            }
        }

        /// <summary>
        /// A slot becomes touched only on a Begin touch and stays touched while touches carry the
        /// Move or Hold bits; any other type releases it. The ease starts only when the state
        /// changes: toward pressed on touch and back to normal on release.
        /// </summary>
        public override void HandleTouch(global::Touch touch)
        {
            base.HandleTouch(touch);

            var isWasTouched = isTouched;
            if (isTouched)
            {
                isTouched = (touch.type & (TouchType.Move | TouchType.Hold)) != 0;
            }
            else
            {
                isTouched = touch.type == TouchType.Begin;
            }

            if (isWasTouched)
            {
                if (!isTouched)
                {
                    StartSlotScaleEase(SLOT_SCALE_NORMAL);
                }
            }
            else if (isTouched)
            {
                StartSlotScaleEase(SLOT_SCALE_PRESSED);
            }
        }

        private void _subscribeOnButtonEvents()
        {
            if (_buyButton != null)
            {
                _buyButton.pressed += _onBuyBtnPressed;
            }
        }

        public void addCustomBuyHandler(customBuy func)
        {
            _customBuyFunction = func;
        }

        protected Logic.Item _getUsedItem()
        {
            if (_data != null && _data.useItemData != null)
            {
                return _data.useItemData.item;
            }
            return null;
        }
        
        /// <summary>
        /// Обаботчик нажатия кнопки покупки в слоте 
        /// </summary>
        protected virtual void _onBuyBtnPressed(ButtonWidget button)
        {
            ShopItemData localData = _data;
            if (localData == null)
            {
                return;
            }
            
            // The custom handler runs before the buy/use availability check and skips it entirely.
            if (_customBuyFunction != null)
            {
                _customBuyFunction(this);
                return;
            }

			if (!HeroInventory.canBuyOrUse(_proto, _getUsedItem(), true))
            {
                return;    
            }
            if (localData.useItemData == null)
            {
                Logic.Item upgradableItem = GameData.hero.findItemForUpgrade(proto.id);
				// The free-space check applies only to sale items that are not clubs, stimulators
				// or presents, cannot upgrade an owned item and have no free battle or studio slot
				// available.
				if (_proto.type != GameEnum.eItems.ITEM_CLUB && _proto.type != GameEnum.eItems.ITEM_STIMULATOR
					&& _proto.type != GameEnum.eItems.ITEM_PRESENT && upgradableItem == null 
					&& !HeroInventory.HasFreeBattleOrStudioSlots(_proto))
                {
                    // Captured before the warning opens: confirming with OK offers to buy an
                    // inventory slot only when a slot has a positive price.
                    bool canBuyInvSlot = (GameData.invSlotPrice > 0);
				    if (HeroInventory.invSlotsCount <= HeroInventory.invBackPack.Count)
				    {
					    MessageForm.Warning("STUDIO_NOT_ENOUGH_PLACE_IN_INV")
						    .setActionHandler(
							    (bool isOk) =>
								    {
									    if (canBuyInvSlot && isOk)
									    {
										    HeroInventory.showBuySlotForm(false);
									    }
								    });
					    return;
				    }
                }
                
				if (GameData.hero != null)
				{
                    // An owned item that this purchase would upgrade opens the upgrade form
                    // instead of the normal buy dialog.
                    if (upgradableItem != null)
                    {
                        UpgradeUniqueItemsForm.Show(upgradableItem);
                    }
                    else
                    {
                        ShopBuyMessageForm.Show(getBuyMode(), _proto, _buyUseHandler, _checkMoneyHandler, true, localData.ShopData, this.canUseAlternativePrice());
                    }
				}
			}
			else
			{				
				_onUseItem(localData.useItemData);
			}
		}

        /// <summary>
        /// Clubs whose isFights returns true are bought in fight mode; every other item uses the
        /// plain buy mode.
        /// </summary>
        protected virtual ShopBuyMessageForm.BuyMode getBuyMode()
        {
            var mode = ShopBuyMessageForm.BuyMode.MODE_BUY;
            if (_proto.type == GameEnum.eItems.ITEM_CLUB)
            {
                var club = _proto as ClubItemProto;
                if (club.isFights())
                    mode = ShopBuyMessageForm.BuyMode.MODE_BUY_FIGHT;
            }
            return mode;
        }

        /// <summary>
        /// A null entry or an entry with a null item does nothing. Otherwise the use query is sent
        /// and its result goes through the buy form's result processing. Then the sound plays and
        /// the handlers are told with true.
        /// </summary>
        protected virtual void _onUseItem(ShopItemData.ItemUseData useItem)
		{
			if (useItem != null && useItem.item != null)
			{
				ClientMsg msg = HeroInventory.SendQueryUseItem(useItem.item);
                ShopBuyMessageForm._processUseBuyResult(msg, useItem.item.protoId);
                
                Audio.SoundManager.PlaySoundCoroutine("click_plus");
				if (_buyUseHandler != null)
				{
					_buyUseHandler(true);
				}
			}
		}
		
		/// <summary>
		/// Opens the item hint for this slot's prototype, passing the owned item for use entries.
		/// The hint is placed at the info button's local origin converted to screen coordinates.
		/// </summary>
		private void _OnInfoButton(ButtonWidget widget)
		{
			ShopItemData localData = _data;
			if (localData == null)
			{
				return;
			}
			Item upgradeItem = null;
			if (localData.useItemData != null && localData.useItemData.item != null)
			{
				upgradeItem = localData.useItemData.item;
			}
			
			ItemHintForm infoForm = ItemHintForm.Show(_proto, upgradeItem, _hintParams);
			infoForm.SetHintedPos(widget.LocalToScreen(Geom2d.Vector.Zero));
		}
		
        /// <summary>
        /// Clear runs first, so nothing from a previous entry remains. Passing null leaves the slot
        /// grey and empty.
        /// </summary>
        public virtual void Init(ShopItemData localData, bool fullShow = true)
		{
			Clear();
			_data = localData;
			if (localData != null)
			{
				if (localData.useItemData == null)
				{
					Logic.ShopData data = localData.ShopData as Logic.ShopData;
					init(data);
				}
				else
				{
					initItem(localData.useItemData);
				}
                updateShadingState(localData);
			}
		}

        /// <summary>
        /// Has an effect only for subclasses that implement IShadableSlot.
        /// </summary>
        public void updateShadingState(ShopItemData localData)
        {
            IShadableSlot shadedSlot = this as IShadableSlot;
            if (shadedSlot != null)
                shadedSlot.SetShading(shadedSlot.NeedShading(localData));
        }
		
		private void init(Logic.ShopData data)
		{
            SetButtonColor(BLUE_SLOT_COLOR, BLUE_STAR_COLOR);
            Logic.HeroData hero = null;
            // The hero may be null here; the price is still built with a null hero.
            if (Logic.GameData.hero != null) // Герой может отвалиться, если идет обновление магазина после смены активного героя
				hero  = Logic.GameData.hero;
			
			// A missing prototype logs an error and leaves the slot blue but without image, name
			// or price.
			if (!setPrototype(data.proto))
                return;
			
			_hintParams.SetParam("shop", true);
            if (_proto != null)
                _proto.initCustomPrice(data);
			_setItemImage(hero);
		}
		
		protected void _setItemImage(Logic.HeroData hero)
		{
			_setItemImageAndName();
			_updateNameColor();
			_setCost(hero);
		}

        public void updateAvailability()
        {
            _updateNameColor();
        }

        /// <summary>
        /// The name turns red when the item cannot be bought or used, or when the hero fails its
        /// requirements; otherwise it is white.
        /// </summary>
        private void _updateNameColor()
        {
            var retCode = _proto.checkRequirements(Logic.GameData.hero, null);
            bool bCanBuy = HeroInventory.canBuyOrUse(_proto, _getUsedItem(), false);
            _itemNameTextBox.TextColor = (!bCanBuy || retCode != Logic.ItemProto.REQ_OK) ? Color.red : Color.white;
        }
		public void updatePrice()
		{
			_setCost(Logic.GameData.hero);
		}
		
		protected virtual void _setCost(Logic.HeroData hero)
		{
			IItemPrice iip = _proto;
            if (canUseAlternativePrice())
            {
                iip = _proto.altPrice;
            }

			string costText = Logic.GameRender.BuildItemPrice(iip, hero, Logic.GameRender.IconSize.BIG, 0xFF0000);
			_SetTextAdjustFontSize(_priceTextBox, costText);
			_priceTextBox.Visible = true;
		}
		
		/// <summary>
		/// The full text is set first. Then, for sizes -2, -4, -6 and -8, the original text is
		/// reformatted at that size whenever the measured height still exceeds the widget height.
		/// Each attempt starts from the original text, not the previous result. After the -8
		/// attempt there is no further check.
		/// </summary>
		private void _SetTextAdjustFontSize(TextWidget widget, string text)
		{
			widget.Text = text;
			for (int fontSize = -2; fontSize >= -8; fontSize-= 2)
			{
				if (widget.GetActualSize().Height > widget.Height)
				{
					widget.Text = FormattedText.changeFontSize(text, fontSize);
				}
			}
		}
		
		private void initItem(ShopItemData.ItemUseData useItemData)
		{
			SetButtonColor(YELLOW_SLOT_COLOR, YELLOW_STAR_COLOR);
			// A null item or a missing prototype leaves the slot yellow but without image or name.
			if (useItemData == null || useItemData.item == null || !setPrototype(useItemData.item.proto))
                return;			

            _inStoreTextBox.Visible = true;
			_hintParams.SetParam("shop", false);
			_setItemImageAndName();			
			// The use label is shrunk by 6 only under the Russian locale.
			_priceTextBox.Text = FormattedText.changeFontSize(TextManager.Singleton.GetText("CLUB_LABEL_USE"), Logic.GameData.isRussianLocale ? -6 : 0);
			_priceTextBox.Visible = true;
		}

        /// <summary>
        /// When the small and big icon tags match, the small icon widget is used; otherwise the big
        /// one is used. On non-HD screens the icon is shown at twice its frame size.
        /// </summary>
        protected virtual void _setItemImageAndName()
        {
            _buyButton.Visible = true;
            _setItemName();
            _itemNameTextBox.Visible = true;

            string iconSmall = Logic.GameRender.GetItemIconTag(_proto.resId);
            string iconBig = Logic.GameRender.GetItemIconTagBig(_proto.resId);

            // для честера и ржавой монеты иконка одна и та же, для всех остальных нужно 
            // использовать ту иконку которая правильная, для каждого отдельно
			if (iconBig == iconSmall)
			{
				if (_itemIconSmall != null)
				{
					Graphics.Image imageSmall = ResourceManager.Singleton.GetImage(iconSmall);
					if (imageSmall != null)
					{
						if (_itemIconSmall != null)
						{
							_itemIconSmall.Image = imageSmall;
                            _itemIconSmall.Size = imageSmall.FrameSize * (GuiScreenInfo.IsHd() ? 1 : 2);
							_itemIconSmall.Visible = true;
						}
					}
				}
			}
			else
			{
				if (_itemIconBig != null)
				{
					Graphics.Image image = ResourceManager.Singleton.GetImage(iconBig);
					if (image != null)
					{
						if (_itemIconBig != null)
						{
							_itemIconBig.Image = image;
                            _itemIconBig.Size = image.FrameSize * (GuiScreenInfo.IsHd() ? 1 : 2);
							_itemIconBig.Visible = true;
						}
					}
				}
			}
		}

        /// <summary>
        /// Returns the rect of whichever icon setup made visible, falling back to the big icon.
        /// </summary>
        public Geom2d.Rect getItemImageRect()
        {
            if (_itemIconSmall != null && _itemIconSmall.Visible)
            {
                return _itemIconSmall.Rect;
            }
            return _itemIconBig.Rect;
        }

        private void _setItemName()
        {
            string itemName = TextManager.Singleton.GetText(_proto.name);
            _SetTextAdjustFontSize(_itemNameTextBox, itemName);
        }

        protected void SetButtonColor(Color buttonColor, Color starColor)
        {
            if (_buyButtonImage != null)
            {
                _buyButtonImage.ImageColor = buttonColor;
            }
            if (_starImage != null)
            {
                _starImage.ImageColor = starColor;
            }
        }

        /// <summary>
        /// Stores the prototype even when it is null, so later code sees a null _proto after a
        /// failed lookup.
        /// </summary>
        private bool setPrototype(ItemProto proto)
        {
            _proto = proto;
            if (_proto == null)
            {
                Log.e(string.Format("Can't find item prototype"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hides the name, price, icons and in-store label and resets the slot to grey.
        /// _itemIconBig must be bound here, because it is used without a null check.
        /// </summary>
        public virtual void Clear()
        {
            _proto = null;
            _itemNameTextBox.Visible = false;
            _priceTextBox.Visible = false;
            _itemIconBig.Visible = false;
            if (_itemIconSmall != null)
            {
                _itemIconSmall.Visible = false;
            }
            SetButtonColor(GREY_SLOT_COLOR, GREY_SLOT_COLOR);
			_inStoreTextBox.Visible = false;
        }
		
		protected override void _OnDestroy()
		{
			// The handlers are dropped before base teardown so no buy or use callback keeps the
			// slot's listeners.
			_buyUseHandler = null;
			_checkMoneyHandler = null;
            _customBuyFunction = null;
			base._OnDestroy();
		}

        /// <summary>
        /// True only when the alternative price was requested and the prototype has a non-empty
        /// alternative price; it needs _proto to be set.
        /// </summary>
        public bool canUseAlternativePrice()
        {
            return _bUseAlternativePrice && (_proto.altPrice != null && !_proto.altPrice.isEmpty());
        }
		
        public void useAlternativePrice(bool bUse)
        {
            _bUseAlternativePrice = bUse;

            // Redraws the price immediately, so a prototype must already be set.
            updatePrice();
        }
    }
}
