/*
 * Shows a confirmation dialog for buying, gifting, selling, dropping or upgrading an item, and
 * sends the matching server query when OK is pressed. A static Show overload spawns the form,
 * resets it, and runs init, which sets the title and button texts by mode, resolves the item
 * prototype, and builds the question, price, balance and icon. The caller's handler is asked first
 * on OK; if it declines, nothing is sent. Purchase queries get a listener that plays a reward
 * effect on success. Closing or Escape reports false to the handler and destroys the form, and
 * each path clears the handler so it runs at most once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Logic;
using Gui;

namespace Gui
{
    public sealed class ShopBuyMessageForm : DialogForm
    {
        /// <summary>
        /// Values start at 1 and skip 7. MODE_BUY_ADS is fixed at 8, so the three members after it
        /// are 9, 10 and 11.
        /// </summary>
        public enum BuyMode
        {
            MODE_BUY = 1,
            MODE_SELL,
            MODE_BUY_FIGHT,
            MODE_DRACULA,
            MODE_MUSBOX,
            MODE_DROP,
            MODE_BUY_ADS = 8,
            MODE_BUY_CONCERT_TICKET,
            MODE_GIFT,
            MODE_GENETICS
        }
        
        #region Fields

        [BindWidget("main_anchor")]
        private ResizerWidget _resizer;
        
        [BindWidget("label_currency")]
        private TextWidget lblCurrency;
        
        [BindWidget("title_text")]
        private TextWidget lblTitle;

        [BindWidget("label_text")]
        private TextWidget _messageLabel;
        
        [BindWidget("label_warn_text")]
        private TextWidget _warnMessageLabel;
        
        [BindWidget("button_close")]
        private ButtonWidget _closeButton;

        [BindWidget("button_ok")]
        private ButtonWidget _okButton;

        [BindWidget("item_icon")]
        private ImageWidget _itemIcon;

        /// <summary>
        /// This is the prototype shown and bought. In sell, drop and upgrade modes it comes from
        /// the item, so a null here makes init skip all text and icon setup and makes OK just close
        /// the form.
        /// </summary>
        private ItemProto proto = null;
        /// <summary>
        /// This holds the inventory item that sell, drop and upgrade modes act on. Buy modes leave
        /// it null.
        /// </summary>
        private Item sellItem = null;
        /// <summary>
        /// Extra mode data passed to Show: MusBoxShopData in music box mode, or the Item to upgrade
        /// in Dracula mode.
        /// </summary>
        private AbstractData customData = null;

        private BuyMode _mode = BuyMode.MODE_BUY;
        /// <summary>
        /// When true, proto.altPrice replaces proto for the displayed price, the balance line and
        /// the money check on OK.
        /// </summary>
        private bool alternativePrice;
        
        #endregion
        
        
        
        public ShopBuyMessageForm()
        {
            
        }

        #region Private properties

        /// <summary>
        /// The handler is called with true on OK and with false on close or Escape. Its return
        /// value only matters on OK, where false stops the purchase.
        /// </summary>
        private event Func<bool, bool> _handler = null;

        /// <summary>
        /// This is passed on to the not-enough-currency forms as their action handler, so the
        /// caller learns how the user responded.
        /// </summary>
        private event Action<bool> _checkMoneyHandler = null;
        
        #endregion

        #region Constructing and subscribing to events

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("ShopBuyMessageForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            _subscribeOnButtonEvents();
        }

        private void _subscribeOnButtonEvents()
        {
            _closeButton.pressed += _OnCloseButtonPressed;
            _okButton.pressed += _OnOkButtonPressed;
        }

        #endregion

        #region Static methods
        
        /// <summary>
        /// The shorter Show overloads each forward to the next longer one. They default the
        /// handlers and custom data to null and the flags to false.
        /// </summary>
        public static ShopBuyMessageForm Show(BuyMode buyMode, AbstractData data)
        {
            return ShopBuyMessageForm.Show(buyMode, data, null);
        }

        public static ShopBuyMessageForm Show(BuyMode buyMode, AbstractData data, Func<bool, bool> handler)
        {
            return ShopBuyMessageForm.Show(buyMode, data, handler, null);
        }
        
        public static ShopBuyMessageForm Show(BuyMode buyMode, AbstractData data, Func<bool, bool> handler,
            Action<bool> checkForMomeyhandler)
        {
            return ShopBuyMessageForm.Show(buyMode ,data, handler, checkForMomeyhandler, false);
        }

        public static ShopBuyMessageForm Show(BuyMode buyMode, AbstractData data, Func<bool, bool> handler,
            Action<bool> checkForMomeyhandler, bool showBalance)
        {
            return ShopBuyMessageForm.Show(buyMode, data, handler, checkForMomeyhandler, showBalance, null);
        }

        public static ShopBuyMessageForm Show(BuyMode buyMode, AbstractData data, Func<bool, bool> handler,
            Action<bool> checkForMomeyhandler, bool showBalance, AbstractData custom)
        {
            return ShopBuyMessageForm.Show(buyMode, data, handler, checkForMomeyhandler, showBalance, custom, false);
        }

        public static ShopBuyMessageForm Show(BuyMode buyMode, AbstractData data, Func<bool, bool> handler,
            Action<bool> checkForMomeyhandler, bool showBalance, AbstractData custom, bool alternativePrice)
        {
            // Every field is set before init because init reads customData and alternativePrice.
            // UpdateSize runs after init so the resizer picks up any height init added.
            ShopBuyMessageForm messageForm = Widget.Spawn<ShopBuyMessageForm>();
            if (messageForm != null)
            {
                // Only proto is reset here. The other fields are assigned directly below.
                messageForm.clear();
                messageForm.customData = custom;
                messageForm.alternativePrice = alternativePrice;
                messageForm.init(data, buyMode);
                if (handler != null)
                {
                    // The handler is added with += while the money handler is assigned with =. A
                    // null argument leaves either one as it is.
                    messageForm._handler += handler;
                }
                if (checkForMomeyhandler != null)
                {
                    messageForm._checkMoneyHandler = checkForMomeyhandler;
                }
                messageForm.lblCurrency.Visible = showBalance;
                messageForm._resizer.UpdateSize();
            }
            // The OK button gets the "buy_shop" sound in every mode except drop.
            if (buyMode != BuyMode.MODE_DROP)
            {
                messageForm.setOkButtonSound("buy_shop");
            }
            return messageForm;
        }

        /// <summary>
        /// Step one picks the texts for the mode and resolves proto. Buy-style modes cast data to
        /// ItemProto. Sell and drop look up the prototype by the item's protoId, and Dracula reads
        /// the item's own proto. Step two builds the message and price for the mode, but only if
        /// proto was resolved.
        /// </summary>
        private void init(AbstractData data, BuyMode buyMode)
        {
            _mode = buyMode;
            switch (_mode)
            {
                case BuyMode.MODE_BUY:
                case BuyMode.MODE_BUY_FIGHT:
                case BuyMode.MODE_MUSBOX:
                case BuyMode.MODE_BUY_ADS:
                case BuyMode.MODE_BUY_CONCERT_TICKET:
                case BuyMode.MODE_GENETICS:
                    if (lblTitle != null)
                    {
                        lblTitle.TextId = "SHOP_BUY_TITLE_2";
                    }
                    // If data is not an ItemProto, proto stays null and the rest of init is
                    // skipped.
                    proto = data as ItemProto;
                    break;
                case BuyMode.MODE_GIFT:
                    if (_okButton != null)
                    {
                        _okButton.TextId = "SHOP_BTN_GIFT";
                    }
                    if (lblTitle != null)
                    {
                        lblTitle.TextId = "SHOP_GIFT_TITLE";
                    }
                    proto = data as ItemProto;
                    break;
                case BuyMode.MODE_SELL:
                    if (lblTitle != null)
                    {
                        lblTitle.TextId = "SHOP_SELL_TITLE_2";
                    }
                    sellItem = data as Item;
                    if (sellItem != null)
                    {
                        proto = GameData.getItemProto(sellItem.protoId);
                    }
                    break;
                case BuyMode.MODE_DRACULA:
                    if (_okButton != null)
                    {
                        _okButton.TextId = "LAB_UPGRADE_LABEL";
                    }
                    if (lblTitle != null)
                    {
                        lblTitle.TextId = "SHOP_UPGRADE_DRACULA_TITLE";
                    }
                    if (data is Item)
                    {
                        sellItem = (Item)data;
                        proto = sellItem.proto;
                    }
                    break;
                case BuyMode.MODE_DROP:
                    if (_okButton != null)
                    {
                        _okButton.TextId = "SHOP_DROP_BTN_LABEL";
                    }
                    if (lblTitle != null)
                    {
                        lblTitle.TextId = "SHOP_DROP_TITLE";
                    }
                    sellItem = data as Item;
                    if (sellItem != null)
                    {
                        proto = GameData.getItemProto(sellItem.protoId);
                    }
                    break;
            }
            if (proto != null)
            {
                string message = string.Empty;
                if ((_mode == BuyMode.MODE_BUY) || (_mode == BuyMode.MODE_BUY_FIGHT)
                    || (_mode == BuyMode.MODE_BUY_ADS) || (_mode == BuyMode.MODE_BUY_CONCERT_TICKET) 
                    || (_mode == BuyMode.MODE_MUSBOX) || (_mode == BuyMode.MODE_GENETICS) || (_mode == BuyMode.MODE_GIFT))
                {
                    // A duplicate or amulet-limit warning takes priority. The level-requirement
                    // text is shown only when checkItem returns nothing.
                    string warn = ShopBuyMessageForm.checkItem(proto.id);
                    if (!string.IsNullOrEmpty(warn))
                    {
                        _warnMessageLabel.TextId = warn;
                        // The message label gives up the warning label's height so the two fit
                        // inside the same frame.
                        _messageLabel.Height -= _warnMessageLabel.Height;
                    }
                    else
                    {
                        string content = ItemWarning(proto, data);
                        if (!string.IsNullOrEmpty(content))
                        {
                            // The requirement text is added only for items with a positive
                            // required level, and only when ItemWarning found the requirement
                            // unmet.
                            if (proto.reqLvl > 0)
                            {
                                _warnMessageLabel.Text += content;
                                _messageLabel.Height -= _warnMessageLabel.Height;
                            }
                        }
                    }
                    
                    string price = string.Empty;
                    // Music box prices are in tokens and are checked against MusBoxForm.coins, not
                    // the hero's wallet. Every other buy mode builds the price from the prototype
                    // or its altPrice.
                    if ((_mode == BuyMode.MODE_MUSBOX) && customData is MusBoxShopData)
                    {
                        MusBoxShopData musBoxShopData = customData as MusBoxShopData;
                        price = GameRender.getColoredCost(musBoxShopData.cost, MusBoxForm.coins,
                            GameRender.CurrencyType.TOKEN, GameRender.IconSize.BIG, true, true, 0xFF0000u);
                    }
                    else
                    {
                        price = GameRender.BuildItemPrice(alternativePrice ? proto.altPrice : proto, GameData.hero, GameRender.IconSize.BIG,
                            0xFF0000u);
                    }

                    message = TextManager.Singleton.ParseAndFormat("SHOP_BUY_QUESTION_2", 
                        FormattedText.getBold(TextManager.Singleton.GetText(proto.name)));
                    if (lblCurrency != null)
                    {
                        string currencyText = string.Empty;

                        if (_mode == BuyMode.MODE_MUSBOX)
                        {
                            currencyText = GameRender.BuildHeroCurrency(customData as MusBoxShopData, GameData.hero,
                                GameRender.IconSize.MEDIUM, true, true);
                        }
                        else
                        {
                            currencyText = GameRender.BuildHeroCurrency(alternativePrice ? proto.altPrice : proto, GameData.hero,
                                GameRender.IconSize.MEDIUM, true, true);
                        }
                        
                        lblCurrency.Text = TextManager.Singleton.ParseAndFormat("YOU_HAVE_CURRENCY",
                            currencyText);
                    }
                    if (_okButton != null)
                    {
                        // The price goes on the OK button itself, four font steps larger, so the
                        // button shows what the press costs.
                        _okButton.Text = FormattedText.changeFontSize(price, 4);
                    }

                    if (_mode == BuyMode.MODE_BUY_CONCERT_TICKET)
                    {
                        // The ticket hint is added after a break, four font steps smaller than the
                        // question.
                        message += "<br=20>" + FormattedText.changeFontSize(TextManager.Singleton.GetText("CONCERTS_TICKET_BUY_HINT"), -4);
                    }
                }
                else if (_mode == BuyMode.MODE_SELL && sellItem != null)
                {
                    // The sale price comes from the item instance (sellItem.sell), not the
                    // prototype, and is shown in money.
                    string price = GameRender.FormatAsMoney(sellItem.sell, 9);
                    price += GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, GameRender.IconSize.BIG);
                    message = TextManager.Singleton.ParseAndFormat("SHOP_SELL_QUESTION_2", 
                        FormattedText.getBold(TextManager.Singleton.GetText(proto.name)));
                    if (lblCurrency != null)
                    {
                        lblCurrency.Text = TextManager.Singleton.ParseAndFormat("YOU_HAVE_CURRENCY", 
                            GameRender.getCost(GameData.hero.money, GameRender.CurrencyType.MONEY, GameRender.IconSize.MEDIUM, true, true));
                    }
                    if (_okButton != null)
                    {
                        _okButton.Text = FormattedText.changeFontSize(price, 4);
                    }
                }
                else if (_mode == BuyMode.MODE_DROP && sellItem != null)
                {
                    message = TextManager.Singleton.ParseAndFormat("SHOP_DROP_QUESTION", 
                        FormattedText.getBold(TextManager.Singleton.GetText(proto.name)));
                }
                else if (_mode == BuyMode.MODE_DRACULA)
                {
                    string price = proto.reals.ToString();
                    price += GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY, GameRender.IconSize.MEDIUM);
                    if (lblCurrency != null)
                    {
                        lblCurrency.Text = TextManager.Singleton.ParseAndFormat("YOU_HAVE_CURRENCY", 
                            GameRender.getCost(GameData.hero.reals, GameRender.CurrencyType.RUBY, GameRender.IconSize.MEDIUM, true, true));
                    }
                    // Dracula mode reuses the drop question text, filled with the bold ruby cost
                    // in place of an item name.
                    message = TextManager.Singleton.ParseAndFormat("SHOP_DROP_QUESTION", FormattedText.getBold(price));
                }
                
                Graphics.Image res = ResourceManager.Singleton.GetImage(GameRender.GetItemIconTagBig(proto.resId));
                _itemIcon.Image = res;
                // On non-HD screens the icon frame is doubled. For example, a 64×64 frame is shown
                // at 128×128.
                Geom2d.Size frameSize = res.FrameSize * (GuiScreenInfo.IsHd() ? 1.0f : 2.0f);                
                _itemIcon.Size = frameSize;
                
                if (_mode == BuyMode.MODE_GENETICS)
                {
                    GeneticsShopSlotWidget.CreateTextCounter(_itemIcon, proto);
                }
                    
                
                if (_messageLabel != null)
                {
                    _messageLabel.Text = message;
                    // offsetHeight is how far the text overflows the label. For example, text
                    // needing 120 in an 80-high label gives 40, so the label and the resizer's
                    // initial height both grow by 40. A text that fits leaves both unchanged.
                    float offsetHeight = _messageLabel.GetActualSize().Height - _messageLabel.Height;
                    if (offsetHeight > 0)
                    {
                        _messageLabel.Height += offsetHeight;
                        Geom2d.Size size = _resizer.InitialSize;
                        size.Height += offsetHeight;
                        _resizer.InitialSize = size;
                    }
                }
            }
        }

        private void clear()
        {
            proto = null;
        }

        /// <summary>
        /// checkRequirements returns a flag set. Bit 0 set, as in 1 or 3, gives the "required
        /// level: N" text in the requirement colour. Any value without it, such as 0 or 2, gives
        /// null, which init treats as no warning.
        /// </summary>
        private string ItemWarning(ItemProto proto, AbstractData data)
        {
            Item item = data as Item;
            int wearOut = proto.checkRequirements(GameData.hero, item);
            string res = TextManager.Singleton.ParseAndFormat("LABEL_REQ_LEVEL_SHORT") +
                         ": " + proto.reqLvl;
            
            if ((wearOut & 1) != 0)
            {
                res = FormattedText.getColored(res, HintHelper.REQ_COLOR);
            }
            else
            {
                res = null;
            }

            return res;
        }

        /// <summary>
        /// This returns a text id for a warning, or an empty string when there is none. The result
        /// is empty when there is no hero, and also when the prototype lookup yields null, because
        /// every type test then fails.
        /// </summary>
        public static string checkItem(int itemId)
        {
            if (GameData.hero == null)
            {
                return string.Empty;
            }

            ItemProto proto = GameData.getItemProto(itemId);
            if ((proto is PetProto) || (proto is AmuletProto) || (proto is WeaponProto) 
                || proto is StudioItemProto)
            {
                // For pets, amulets, weapons and studio items, owning any item of the same
                // prototype triggers a warning. Studio items get their own text id.
                foreach (Item item in GameData.hero.items)
                {
                    if (item.protoId == proto.id)
                    {
                        if(proto is StudioItemProto)
                        {
                            return "SHOP_WARNING_SAME_STUDIO_ITEM";
                        }

                        return "SHOP_WARNING_SAME_BATTLE_ITEM";
                    }
                }
                // The amulet limit applies only to non-ring amulets, and only once the hero
                // already has two or more.
                if ((proto is AmuletProto) && (!((AmuletProto)proto).ring) && (GameData.hero.calcAmuletsCount() >= 2))
                {
                    return "SHOP_WARNING_TWO_AMULETS";
                }
            }
            return string.Empty;
        }

        public void setOkButtonSound(string soundId)
        {
            if (_okButton != null)
            {
                _okButton.sound = soundId;
            }
        }      

        #endregion

        #region _handleAndDestroy
        /// <summary>
        /// The handler runs first. If it returns false, the form closes with no query sent. Either
        /// way it is cleared so close or Escape cannot call it a second time.
        /// </summary>
        private void _OnOkButtonPressed(ButtonWidget button)
        {
            if (_handler != null)
            {
                if (!_handler(true))
                {
                    _handler = null;
                    Destroy();   
                    return;
                }
                _handler = null;
            }
            
            // A missing prototype or a non-positive id means there is nothing to send, so the form
            // just closes.
            if (proto == null || proto.id <= 0)
            {
                Destroy();
                return;
            }
                
            ClientMsg msg = null;
            
            HeroData heroData = GameData.hero;
            // Regular, genetics and ads purchases check the hero's currencies first. A shortfall
            // shows the matching "not enough" form and closes this one.
            if (_mode == BuyMode.MODE_BUY || _mode == BuyMode.MODE_GENETICS || _mode == BuyMode.MODE_BUY_ADS)
            {
                if (!checkForMoney(alternativePrice ? proto.altPrice : proto, _checkMoneyHandler, true))
                {
                    Destroy();
                    return;
                }
                
                // The query is chosen by prototype type. Promo items go to "promo.buy" with the
                // alternative-price flag, club and stim items go to "club.buy", and everything
                // else goes to "shop.buy". Each gets the reward-effect listener.
                if (proto.promo)
                {
                    msg = GameCore.NetworkClient.SendQuery("promo.buy",  new Logic.ProtocolModels.PromoEventBuyItemRequestProtocolModel
                    {
                        itemId = proto.id,
                        alternativePrice = alternativePrice
                    });
                    _processUseBuyResult(msg, proto.id);
                }
                else if (proto is ClubItemProto || proto is StimProto)
                {
                    msg = GameCore.NetworkClient.SendQuery("club.buy", new Logic.ProtocolModels.ClubBuyRequestProtocolModel
                    {
                        itemId = proto.id
                    });
                    _processUseBuyResult(msg, proto.id);
                }
                else
                {
                    msg = GameCore.NetworkClient.SendQuery("shop.buy", new Logic.ProtocolModels.ShopBuyRequestProtocolModel
                    {
                        itemPrototypeId = proto.id,
                    });
                    _processUseBuyResult(msg, proto.id);
                }
            }
            else if (_mode == BuyMode.MODE_SELL && sellItem!=null)
            {
                GameCore.NetworkClient.SendQuery("shop.sell", new Logic.ProtocolModels.ShopSellRequestProtocolModel
                {
                    itemId = sellItem.id,
                });
            }
            else if (_mode == BuyMode.MODE_DROP && sellItem != null)
            {
                GameCore.NetworkClient.SendQuery("inv.drop", new Logic.ProtocolModels.ShopSellRequestProtocolModel
                {
                    itemId = sellItem.id,
                });
            }
            else if (_mode == BuyMode.MODE_DRACULA)
            {
                // Dracula mode upgrades the Item passed as custom data, not the data item, and the
                // reward effect is keyed by that item's id.
                Logic.Item item = customData as Logic.Item;
                if (item != null)
                {
                    msg = global::GameCore.NetworkClient.SendQuery("iup.drup", new Logic.ProtocolModels.ItemUpgradeRequestProtocolModel
                    {
                        itemId = item.id,
                    });
                    _processUseBuyResult(msg, item.id);
                }
            }
            else if (_mode == BuyMode.MODE_BUY_FIGHT)
            {
                // Fight purchases check stars and then money directly, instead of calling
                // checkForMoney. Only a club item that reports isFights is sent as "update.fbuy".
                // Any other prototype in this mode sends nothing.
                if (proto.stars > 0 && heroData.stars < proto.stars)
                {
                    MessageForm.BuyStars(Strings.GetErrorTag(eErrors.CLUB_INSUFFICIENT_STARS)).setActionHandler(_checkMoneyHandler);
                }
                else if (proto.cost > 0 && heroData.money < proto.cost)
                {
                    MessageForm.Warning(Strings.GetErrorTag(eErrors.CLUB_INSUFFICIENT_MONEY)).setActionHandler(_checkMoneyHandler);
                }
                else if ((proto is ClubItemProto) && ((ClubItemProto)proto).isFights())
                {                    
                    msg = GameCore.NetworkClient.SendQuery("update.fbuy", new Logic.ProtocolModels.UpdateHeroFbuyRequestProtocolModel
                    {
                        id = proto.id,
                    });
                    _processUseBuyResult(msg, proto.id);                    
                }
            }
            else if (_mode == BuyMode.MODE_MUSBOX)
            {
                MusBoxShopData musBoxShopData = customData as MusBoxShopData;
                // The music box check uses MusBoxForm.coins. The coins are deducted locally only
                // when the server reports success, in _OnMusBoxBuy.
                if (musBoxShopData.cost > MusBoxForm.coins)
                {
                    MessageForm.Warning(Strings.GetErrorTag(eErrors.MATCH3_NOT_ENOUGH_COINS));
                }
                else
                {
                    msg = GameCore.NetworkClient.SendQuery("m3.buy", new Logic.ProtocolModels.Match3BuyRequestProtocolModel
                    {
                        id = musBoxShopData.id,
                    });
                    msg.addEventListener(_OnMusBoxBuy);
                    _processUseBuyResult(msg, musBoxShopData.protoId);
                }
            }

            // Gift and concert-ticket modes match no branch above, so for them OK only runs the
            // handler and closes. For every mode, the form is destroyed right after sending, and
            // the query listeners still fire on their own later.
            Destroy();
        }

        /// <summary>
        /// A null query or a zero proto id attaches nothing. Otherwise the listener shows the
        /// reward effect only when the query succeeds.
        /// </summary>
        public static void _processUseBuyResult(ClientMsg msg, int protoId)
        {
            if (msg == null || protoId == 0)
            {
                return;
            }
            
            msg.addEventListener(evt =>
            {
                NetworkQueryEvent e = evt as NetworkQueryEvent;
                if (e.isSuccess)
                {
                    _showRewardEffect(protoId);
                }
                return true;
            });
        }

        /// <summary>
        /// A reward is built holding a single item with a count change of one, which plays the
        /// standard reward animation for that prototype.
        /// </summary>
        public static void _showRewardEffect(int protoId)
        {
            RewardData reward = new RewardData();
            reward.items = new List<Logic.ProtocolModels.ItemProtocolModel>();
            Logic.ProtocolModels.ItemProtocolModel item = new Logic.ProtocolModels.ItemProtocolModel();
            reward.items.Add(item);
            item.protoId = protoId;
            item.countDelta = 1;
            RewardEffectsForm.ShowRewardEffects().SetReward(reward);
        }

        /// <summary>
        /// On success, the cost is taken from MusBoxForm.coins and the open music box form, if
        /// there is one, refreshes its shop info.
        /// </summary>
        private bool _OnMusBoxBuy(Logic.Event evt)
        {
            Logic.NetworkQueryEvent e = evt as Logic.NetworkQueryEvent;
            if (e.isSuccess)
            {
                MusBoxShopData musBoxShopData = customData as MusBoxShopData;
                if (musBoxShopData != null)
                {
                    MusBoxForm.coins -= musBoxShopData.cost;
                    MusBoxForm musBoxForm = MusBoxForm.Get();
                    if (musBoxForm != null)
                    {
                        musBoxForm.UpdateShopInfo();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Currencies are checked in a fixed order: stars, money, reals, then the three ad scores.
        /// Only the first shortfall gets a form. For example, a price of 500 money and no stars,
        /// with a hero holding 300 money, opens the money warning, attaches the handler and returns
        /// false. A price with all amounts met returns true.
        /// </summary>
        public static bool checkForMoney(IItemPrice itemPrice, Action<bool> handler = null, bool showNotEnoughScreens = true)
        {
            HeroData heroData = GameData.hero;
            MessageForm message = null;
                
            if ((itemPrice.Stars() > 0) && (heroData.stars < itemPrice.Stars()))
            {
                if (showNotEnoughScreens)
                {
                    message = MessageForm.BuyStars(Strings.GetErrorTag(eErrors.CLUB_INSUFFICIENT_STARS));
                }
            }
            else if ((itemPrice.Money() > 0) && (heroData.money < itemPrice.Money()))
            {
                if (showNotEnoughScreens)
                {
                    message = MessageForm.Warning(Strings.GetErrorTag(eErrors.CLUB_INSUFFICIENT_MONEY));
                }
            }
            else if ((itemPrice.Reals() > 0) && (heroData.reals < itemPrice.Reals()))
            {
                if (showNotEnoughScreens)
                {
                    message = MessageForm.BuyReals(Strings.GetErrorTag(eErrors.UPDATE_NOT_ENOUGH_REALS));
                }
            }
            else if ((itemPrice.Ads1() > 0) && (heroData.ads1 < itemPrice.Ads1()))
            {
                if (showNotEnoughScreens)
                {
                    message = MessageForm.Warning(Strings.GetErrorTag(eErrors.SHOP_NOT_ENOUGH_ADSCORES1));
                }
            }
            else if ((itemPrice.Ads2() > 0) && (heroData.ads2 < itemPrice.Ads2()))
            {
                if (showNotEnoughScreens)
                {
                    message = MessageForm.Warning(Strings.GetErrorTag(eErrors.SHOP_NOT_ENOUGH_ADSCORES2));
                }
            }
            else if ((itemPrice.Ads3() > 0) && (heroData.ads3 < itemPrice.Ads3()))
            {
                if (showNotEnoughScreens)
                {
                    message = MessageForm.Warning(Strings.GetErrorTag(eErrors.SHOP_NOT_ENOUGH_ADSCORES3));
                }
            }

            if (message != null)
            {
                if (handler != null)
                {
                    message.setActionHandler(handler);
                }
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Escape and the close button both report false to the handler and then destroy the form.
        /// </summary>
        protected override void OnEscape()
        {
            _handleAndDestroy(false);
        }

        private void _handleAndDestroy(bool res)
        {
            if (_handler != null)
            {
                _handler(res);
            }
            _handler = null;
            Destroy();
        }

        protected override void _OnDestroy()
        {
            // The money handler is released on destroy. The OK and close paths already clear
            // _handler.
            _checkMoneyHandler = null;
            base._OnDestroy();
        }

        private void _OnCloseButtonPressed(ButtonWidget button)
        {
            _handleAndDestroy(false);
        }
        #endregion
    }
}
