/*
 * Fills one studio room slot for one item category. On each data update it looks for the worn
 * studio item of that category on the hero shown by the enclosing HeroForm, and spawns its widget
 * from a prototype id. When the player's own hero has none, it shows the next available item as a
 * half-transparent phantom with a buy button that opens the city shop on the matching tab.
 * lockUpdate suspends these refreshes and requests one again on unlock.
 */
using UnityEngine;

using Logic;

namespace Gui
{
    [TypeName]
    public class StudioRoomItem : Widget
    {
        /// <summary>
        /// Item shown in the slot, owned or phantom; null when nothing matches.
        /// </summary>
        protected StudioItemProto ItemPrototype;

        /// <summary>
        /// Filled from the widget's Category attribute; subclasses may set it in _Construct.
        /// </summary>
        [BindAttribute("Category")]
        protected StudioItemProto.eCategory Category;

        [BindWidget("BuyButton")]
        protected ButtonWidget BuyButton;

        /// <summary>
        /// Holder child made in _ConstructHierarchy; its children are destroyed on each display, so
        /// it holds at most one item widget.
        /// </summary>
        private Widget ItemWidgetSocket;

        private Widget ItemWidget;

        private bool _lockUpdateItem;

        public StudioRoomItem()
        {
        }

        /// <summary>
        /// True only when ItemPrototype came from the phantom list rather than the hero's items.
        /// </summary>
        protected bool IsPhantom
        {
            get;
            set;
        }

        /// <summary>
        /// Virtual so subclasses can change the path; a resId of chair gives Studio/Room/chair.
        /// Null when no item is set.
        /// </summary>
        protected virtual string ItemWidgetPrototypeId
        {
            get
            {
                string ItemWidgetPrototypeId = null;

                if(ItemPrototype != null)
                {
                    ItemWidgetPrototypeId = "Studio/Room/" + ItemPrototype.resId;
                }

                return ItemWidgetPrototypeId;
            }
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ItemWidgetSocket = this.SpawnChild<Widget>();
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            if(BuyButton != null)
            {
                BuyButton.Visible = false;

                BuyButton.pressed += HandleBuyButtonPress;
            }
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();

			// While locked, both steps are skipped; lockUpdate(false) requests them again.
			if(!_lockUpdateItem)
			{
				UpdateItem();
				DisplayItem();
			}
        }

        private void HandleBuyButtonPress(ButtonWidget Button)
        {
			CityShopForm shop = Widget.Spawn<CityShopForm>();
			ShopCategoryButtons shopCategory = MapToShopTab(Category);
			// The shop still opens for a category with no mapped tab; only the tab switch is
			// skipped.
			if(shopCategory != ShopCategoryButtons.Invalid)
			{
				shop.SwitchToCategory(shopCategory);
			}
        }

        private void UpdateItem()
        {
            // Reset first, so a missing form or an uninitialized hero leaves the slot empty.
            ItemPrototype = null;
            IsPhantom = false;

            HeroForm Form = this.FindAncestorByType<HeroForm>();

            if(Form != null)
            {
                HeroData Hero = Form.GetHeroData();

                if(Hero != null && Hero.isInited())
                {
                    ItemPrototype = FindItem(Hero, Category);

                    // Phantoms are offered only for the player's own hero, never when viewing
                    // someone else.
                    if(ItemPrototype == null && Hero.id == GameData.hero.id)
                    {
                        ItemPrototype = FindPhantomItem(Category);
                        IsPhantom = (ItemPrototype != null);
                    }
                }
            }
        }

        private void DisplayItem()
        {
            if(BuyButton != null)
            {
                BuyButton.Visible = false;
            }
            
            // The old item widget is always removed, even when nothing new is spawned.
            ItemWidgetSocket.DestroyChilds();

            if(!string.IsNullOrEmpty(this.ItemWidgetPrototypeId))
            {
                ItemWidget = ItemWidgetSocket.SpawnChild(this.ItemWidgetPrototypeId);

                if(IsPhantom)
                {
                    ImageWidget Image = ItemWidget as ImageWidget;

                    if(Image != null)
                    {
                        Color NewColor = Color.white;
                        // Phantoms get a white tint at half alpha, and only phantoms show the buy
                        // button.
                        NewColor.a = 0.5f;
                        Image.ImageColor = NewColor;
                    }

                    if(BuyButton != null)
                    {
                        BuyButton.Visible = true;
                    }
                }
            }
        }

        private static StudioItemProto FindItem(HeroData Hero, StudioItemProto.eCategory Category)
        {
            StudioItemProto Item = null;

            if(Hero != null && Hero.items != null)
            {
                // Scans from the end, so if several worn studio items share a category, the last
                // one in the list wins; only switched-on items in a slot (slot > -1) count.
                for(int i = Hero.items.Count - 1; i > -1; i--)
                {
                    Logic.Item OwnedItem = Hero.items[i];

                    if(OwnedItem.slot > -1 && OwnedItem.isOn && OwnedItem.isStudio())
                    {
                        StudioItemProto ItemProto = OwnedItem.proto as StudioItemProto;
                        
                        if(ItemProto.category == Category)
                        {
                            Item = ItemProto;
                            break;
                        }
                    }
                }
            }

            return Item;
        }

        private static StudioItemProto FindPhantomItem(StudioItemProto.eCategory Category)
        {
            StudioItemProto Item = null;
            Logic.ProtocolModels.NextAvailableListResponseProtocolModel PhantomItems = GameData.phantomStudioItems;

            if(PhantomItems != null)
            {
                // 0 means no phantom; any category not listed below keeps 0.
                int ItemID = 0;

                if(Category == StudioItemProto.eCategory.ACCOUSTIC)
                {
                    ItemID = PhantomItems.acoustics;
                }
                else if(Category == StudioItemProto.eCategory.FURNITURE)
                {
                    ItemID = PhantomItems.furniture;
                }
                else if(Category == StudioItemProto.eCategory.INSTRUMENTS)
                {
                    ItemID = PhantomItems.instruments;
                }
                else if(Category == StudioItemProto.eCategory.LUXURY)
                {
                    ItemID = PhantomItems.luxury;
                }
                else if(Category == StudioItemProto.eCategory.POSTER)
                {
                    ItemID = PhantomItems.poster;
                }
                else if(Category == StudioItemProto.eCategory.SAFES)
                {
                    ItemID = PhantomItems.safes;
                }

                if(ItemID > 0)
                {
                    Item = GameData.getItemProto(ItemID) as StudioItemProto;
                }
            }

            return Item;
        }

        private static ShopCategoryButtons MapToShopTab(StudioItemProto.eCategory Category)
        {
            if(Category == StudioItemProto.eCategory.ACCOUSTIC)
            {
                return ShopCategoryButtons.Acoustics;
            }
            else if(Category == StudioItemProto.eCategory.FURNITURE)
            {
                return ShopCategoryButtons.Furniture;
            }
            else if(Category == StudioItemProto.eCategory.INSTRUMENTS)
            {
                return ShopCategoryButtons.Instruments;
            }
            else if(Category == StudioItemProto.eCategory.LUXURY)
            {
                return ShopCategoryButtons.Luxury;
            }
            else if(Category == StudioItemProto.eCategory.POSTER)
            {
                return ShopCategoryButtons.Posters;
            }
            else if(Category == StudioItemProto.eCategory.SAFES)
            {
                return ShopCategoryButtons.Safes;
            }

            return ShopCategoryButtons.Invalid;
        }

        internal void lockUpdate(bool flag)
        {
            // A repeated flag does nothing; unlocking calls InvalidateData to request the refresh
            // that was skipped.
            if(_lockUpdateItem == flag)
                return;

            _lockUpdateItem = flag;

            if(!_lockUpdateItem)
            {
                InvalidateData();
            }
        }
    }
}
