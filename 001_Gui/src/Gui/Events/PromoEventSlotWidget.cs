/*
 * Shows one purchasable promo item: its name, big icon, price on one or two buy buttons, an
 * optional count and a prize picture. InitData stores the PromoShopData and then refreshes name,
 * icon, cost and count, in that order, because every helper reads _data. Buy presses become the
 * onBuy event, which carries the stored data and whether the alternative button was used. The info
 * button opens an item hint at the button. SetPrizeImageIndex adds a prize image under
 * superprize_place, with the texture chosen from the index and the event type.
 */
using System;
using Logic;

namespace Gui.Events
{
    public class PromoEventSlotWidget : AnchorWidget
    {
        private const string PRIZE_PREFIX = "prize";
        private const string COMMON_EVENT_PATH = "textures/events/";
        
        [BindWidget("image_count")]
        protected ImageWidget _imageCount = null;

        [BindWidget("label_count")]
        protected TextWidget _lblCount = null;
        
        [BindWidget("item_name")]
        protected TextWidget _lblName = null;
        
        [BindWidget("button_buy1")]
        protected ButtonWidget _buyButton = null;

        [BindWidget("button_buy2")]
        protected ButtonWidget _buyAlternativeButton = null;
        
        [BindWidget("superprize_place")]
        protected AnchorWidget _superPrizePlace = null;

        [BindWidget("button_info")]
        protected ButtonWidget _infoBtn = null;

        [BindWidget("item_icon")]
        protected ImageWidget _imageIcon = null;

        /// <summary>
        /// Set by InitData. The info and buy handlers read it, so InitData must run before those
        /// buttons are pressed.
        /// </summary>
        private PromoShopData _data;
        public EventType type;
        
        /// <summary>
        /// The same instance is reused across InitData calls, and each call sets its shop parameter
        /// again.
        /// </summary>
        protected HintParams _hintParams = new HintParams();
        [BindAttribute("path_to_prize_textures")]
        protected string _pathToPrizeTextures = String.Empty;
        
        public event Action<PromoShopData, bool> onBuy;

        public PromoEventSlotWidget()
        {
        }
        
        protected override void _OnConstructed()
        {
            base._OnConstructed();
            
            // Each button is optional in the layout; a missing one is simply not wired.
            if (_buyButton != null)
                _buyButton.pressed += (w) => { _BuyHandler(false); };

            if (_buyAlternativeButton != null)
                _buyAlternativeButton.pressed += (w) => { _BuyHandler(true); };

            if (_infoBtn != null)
                _infoBtn.pressed += _OnInfoButton;
        }
        
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("events/CommonEventSlotWidget");
        }
        
        private void _OnInfoButton(ButtonWidget widget)
        {
            ItemHintForm hint = ItemHintForm.Show(_data.proto, null, _hintParams);
            // The hint is placed at the screen position of the pressed button's local origin.
            hint.SetHintedPos((widget as Widget).LocalToScreen(Geom2d.Vector.Zero));
        }
        
        private void _BuyHandler(bool alternate)
        {
            // alternate is false when it comes from button_buy1 and true when it comes from
            // button_buy2.
            if (onBuy != null)
                onBuy(_data, alternate);
        }

        public void InitData(PromoShopData data)
        {
            _data = data;
            _hintParams.SetParam("shop", true);
            
            if (_lblName != null)
                _lblName.Text = Common.TextManager.Singleton.GetText(_data.proto.name);

            _setItemIcon();
            _setCost();
            _setCount(_data.c);
        }
        
        private void _setCount(int count)
        {
            // The count image and label are used without a null check, so the layout must contain
            // them. A negative count hides the image, but the label text is set either way. Buying
            // is enabled only for a count above zero or exactly -1. For example, c = 3 enables the
            // buttons, c = 0 shows "0" and disables them, and c = -1 hides the image and enables
            // them.
            _imageCount.Visible = (count >= 0);
            _lblCount.Text = count.ToString();
            
            if (_buyButton != null)
                _buyButton.SetState((count > 0 || count == -1) ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
            
            if (_buyAlternativeButton != null)
            {
                // The alternative button shows only when an alternative price exists and is not
                // empty.
                _buyAlternativeButton.Visible = _data.alternative != null && !(_data.alternative.isEmpty());
                _buyAlternativeButton.SetState((count > 0 || count == -1) ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
            }
        }
        
        private void _setItemIcon()
        {
            string path = GameRender.GetItemIconTagBig(_data.proto.resId);

            if (_imageIcon != null)
            {
                Graphics.Image i = ResourceManager.Singleton.GetImage(path);

                // If the image is not found, the icon keeps its previous image, size and
                // visibility.
                if (i != null)
                {
                    _imageIcon.Image = i;
                    // The frame size is used as is on HD screens and doubled otherwise.
                    _imageIcon.Size = i.FrameSize * (GuiScreenInfo.IsHd() ? 1.0f : 2.0f);
                    _imageIcon.Visible = true;
                }
            }
        }
        
        private void _setCost()
        {
            if (_buyButton != null)
                _buyButton.Text = GameRender.BuildItemPrice(_data.proto, Logic.GameData.hero, GameRender.IconSize.BIG, UInt32.Parse("FF0000", System.Globalization.NumberStyles.AllowHexSpecifier));
                
            if (_buyAlternativeButton != null)
                _buyAlternativeButton.Text = (_data.alternative != null && !(_data.alternative.isEmpty())) ? 
                    GameRender.BuildItemPrice(_data.alternative, Logic.GameData.hero, GameRender.IconSize.BIG, UInt32.Parse("FF0000", System.Globalization.NumberStyles.AllowHexSpecifier)) : String.Empty;
        }
        
        protected override void _OnDestroyed()
        {
            // Subscribers are dropped before base teardown, so the destroyed slot no longer holds
            // the list's handler.
            onBuy = null;
            base._OnDestroyed();
        }

        public void SetPrizeImageIndex(int index)
        {
            // The path is COMMON_EVENT_PATH, then the path_to_prize_textures attribute, then
            // "prize" plus the index, then an event suffix. For example, index 2 with
            // MutantInvasion ends in prize2_mi. Summer adds _ex only at index 3 and gets no suffix
            // for any other index.
            string path = COMMON_EVENT_PATH + _pathToPrizeTextures + PRIZE_PREFIX + index.ToString();

            if (type == EventType.Summer && index == 3)
                path += "_ex";
            else if (type == EventType.MutantInvasion)
                path += "_mi";
            else if (type == EventType.ZombieMusic)
                path += "_zm";
            else if (type == EventType.Nigtmare)
                path += "_nm";
            else if (type == EventType.PatrikDay)
                path += "_pd";
            else if (type == EventType.MayEaster)
                path += "_me";

            Graphics.Image i = ResourceManager.Singleton.GetImage(path);

            // A missing texture adds nothing. Each texture that is found spawns a new image, so
            // repeated calls stack images in superprize_place.
            if (i != null)
            {
                ImageWidget prize = Spawn<ImageWidget>();
                prize.Image = i;
                prize.VertAnchor = WidgetVertAnchor.Center;
                prize.HorzAnchor = WidgetHorzAnchor.Center;
                prize.Size = i.FrameSize * (GuiScreenInfo.IsHd() ? 1.0f : 2.0f);
                prize.AttachTo(_superPrizePlace);
            }
        }
    }
}
