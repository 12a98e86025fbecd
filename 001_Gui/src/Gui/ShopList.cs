/*
 * A base scrolling shop list. A server reply becomes ShopData records, which are sorted, wrapped
 * in ShopItemData and laid out as one slot per entry inside a stack within a ScrollView.
 * _shopItems and _slotWidgets are filled in the same order, so one index addresses both. When a
 * scroll bar is bound, bar and view keep each other in step through _scrollPos: the bar drives the
 * view via its moved event, and the view drives the bar in OnUpdate. Subclasses change slot type,
 * axes, parsing and sorting through the virtual members.
 */
using System.Collections.Generic;
using static GameCore;
using Logic;
using Common;
using Logic.ProtocolModels;
using Geom2d;

namespace Gui
{
	/// <summary>
	/// Pairs one shop record with an optional item to use. License slots skip shading for entries
	/// that have one.
	/// </summary>
	public class ShopItemData
	{
		public ShopItemData(AbstractData data)
		{
			ShopData = data;
		}

		public AbstractData ShopData { get; set; }
		
		public ItemUseData useItemData { get; set; }
		
		
		public class ItemUseData
		{
			public Item item;
		}
	}

	public abstract class ShopList : Widget
	{
		public enum SortTypes
		{
			SortOnLevel = 0,
			SortOnId,
			SortOnPrice,
		}
		
		#region Fields
		
		/// <summary>
		/// Size given to each slot and to the stack when it is created.
		/// </summary>
		[BindAttribute("item_size")]
		protected Size _itemSize = Size.Empty;

		/// <summary>
		/// Rect the scroll view takes once items are laid out; until then it covers the whole
		/// widget.
		/// </summary>
		[BindAttribute("scrollable_area")]
		protected Rect _scrollableArea = Rect.Empty;

		[BindWidget(name = "scrollbar")]
		protected ScrollBarWidget _scrollBarWidget = null;

		[BindWidget(name = "fade_anchor")]
		protected AnchorWidget _fadings = null;
		
		
		protected List<ShopItemData> _shopItems = new List<ShopItemData>();
		protected List<ShopSlotWidget> _slotWidgets = new List<ShopSlotWidget>();

		/// <summary>
		/// Last horizontal position shared by bar and view. Comparing against it keeps each side
		/// from echoing the other's change back.
		/// </summary>
		private float _scrollPos = 0;
		private ScrollView _scrollView = null;

		#endregion


		public override void OnUpdate(float delta)
		{
			base.OnUpdate(delta);

			if (_scrollBarWidget != null && _scrollView != null)
			{
				float scrollPos = _scrollView.GetScrollPos().x;
				if (_scrollPos != scrollPos)
				{
					_scrollPos = scrollPos;
					_scrollBarWidget.SetPos(_scrollPos);
				}
			}
		}

		/// <summary>
		/// Attaches an item to the entry at the given index and re-inits its slot with it. An index
		/// at or past the slot count is ignored. For example, index 2 with three slots re-inits the
		/// third slot.
		/// </summary>
		public void setUseItem(Item item, int index)
		{
			List<ShopSlotWidget> shopSlots = _slotWidgets;
			List<ShopItemData> shopItems = _shopItems;
			if (shopSlots == null || shopItems == null || shopSlots.Count <= index)
			{
				return;
			}

			ShopSlotWidget slot = shopSlots[index];
			ShopItemData shopData = shopItems[index];

			if (shopData != null)
			{
				int slotShopDataIndex = shopItems.IndexOf(shopData);
				if (slotShopDataIndex >= 0)
				{
					ShopItemData.ItemUseData useData = new ShopItemData.ItemUseData();
					useData.item = item;
					shopData.useItemData = useData;
					slot.Init(shopData, true);
				}
			}
		}


		/// <summary>
		/// The scroll view is created once and afterwards only emptied, so later calls reuse it.
		/// The bar's moved handler is attached here and detached in Clear. The returned stack
		/// auto-resizes and is not yet attached.
		/// </summary>
		private StackWidget _createScrollView()
		{
			if (_scrollView == null)
			{
				_scrollView = this.SpawnChild<ScrollView>();
				_scrollView.Rect = ScreenRect;
			}
			else
			{
				_scrollView.DestroyChilds();
			}

			if (_scrollBarWidget != null)
			{
				_scrollBarWidget.moved += _scrollBarWidget_moved;
			}
			
			StackWidget stackWidget = Widget.Spawn<StackWidget>();
			stackWidget.Size = _itemSize;
			stackWidget.AutoResize = true;

			return stackWidget;
		}

		/// <summary>
		/// Refreshes availability and price on each slot; the shop form calls this when the hero
		/// changes.
		/// </summary>
		public virtual void UpdateSlotsState()
		{
			foreach (ShopSlotWidget slot in _slotWidgets)
			{
				slot.updateAvailability();
				slot.updatePrice();
			}
		}

		/// <summary>
		/// Scrolling is horizontal only by default; subclasses override these two properties to
		/// change the axes.
		/// </summary>
		protected virtual bool _EnableXAxis
		{
			get
			{
				return true;
			}
		}
		protected virtual bool _EnableYAxis
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The form and stack are laid out before the stack is attached, so the scroll range is
		/// measured from their final sizes. The bar's range becomes 0 to the horizontal range, and
		/// both bar and view start at 0.
		/// </summary>
		private void _setUpScrollView(StackWidget stackWidget)
		{
			Form form = this.FindAncestorByType<Form>();

			if (form != null)
			{
				form.UpdateView(true);
			}
			
			//необходимо, чтобы нарисовались виджеты
			stackWidget.UpdateView(true);
			
			_scrollView.Rect = _scrollableArea;
			_scrollView.EnableScrollAxis(_EnableXAxis, _EnableYAxis);
			stackWidget.AttachTo(_scrollView);

			_scrollView.UpdateView(true);

			if (_scrollBarWidget != null)
			{
				Vector range = _scrollView.GetScrollRange();
				_scrollBarWidget.SetRange(0, range.x);
				_scrollBarWidget.SetPosForce(0);
			}

			_scrollView.SetScrollPos(Vector.Zero);
		}

		/// <summary>
		/// Only the horizontal axis follows the bar; y is held at 0.
		/// </summary>
		private void _scrollBarWidget_moved(ScrollBarWidget bar)
		{
			if (_scrollView != null && 
			    _scrollPos != bar.ScrollPos)
			{
				_scrollPos = bar.ScrollPos;
				_scrollView.SetScrollPos(new Vector(_scrollPos, 0));
			}
		}

		/// <summary>
		/// Clear keeps the data list, so destruction empties _shopItems as well.
		/// </summary>
		protected override void _OnDestroy()
		{
			Clear();
			_shopItems.Clear();
			base._OnDestroy();
		}


		/// <summary>
		/// Forgets slot references and detaches the bar handler but leaves the scroll view's
		/// children in place. Those children are destroyed on the next _createScrollView.
		/// </summary>
		public virtual void Clear()
		{
			_slotWidgets.Clear();
			
			if (_scrollBarWidget != null)
			{
				_scrollBarWidget.moved -= _scrollBarWidget_moved;
			}
			
			_scrollPos = 0;
		}

		/// <summary>
		/// Null input yields an empty list. Each entry becomes a record through the overridable
		/// _initShopData.
		/// </summary>
		protected List<AbstractData> _addItems(List<ItemPrototypeShopProtocolModel> items, bool isPromo)
		{
			List<AbstractData> datas = new List<AbstractData>();
			if (items != null)
			{
				foreach (ItemPrototypeShopProtocolModel item in items)
				{
					AbstractData shopData = _initShopData(isPromo, item);
					datas.Add(shopData);
				}
			}

			return datas;
		}

		/// <summary>
		/// Only shop list replies are handled here, sorted by level. Any other model, including a
		/// promo reply, is ignored unless a subclass overrides this method.
		/// </summary>
		public virtual void ParseItems(AbstractData protocol, bool promo)
		{
			if (protocol as ShopListResponseProtocolModel != null)
			{
				ShopListResponseProtocolModel mes = protocol as ShopListResponseProtocolModel;
				if (mes != null)
				{
					List<AbstractData> datas = _addItems(mes.items, promo);
					ParseItems(datas, SortTypes.SortOnLevel);
				}
			}
		}
		
		/// <summary>
		/// Rebuilds every slot from _shopItems: reuse and empty the scroll view, raise the fadings,
		/// add one slot per entry, then lay out and reset scrolling.
		/// </summary>
		private void _setItems()
		{
			_slotWidgets.Clear();
			StackWidget stackWidget = _createScrollView();
			if (_fadings != null)
			{
				_fadings.BringToTop();
			}
			_fillStackWithSlots(stackWidget);
			_setUpScrollView(stackWidget);
		}

		protected virtual void _fillStackWithSlots(StackWidget stackWidget)
		{
			for (int index = 0; index < _shopItems.Count; ++index)
			{
				addSlotWidget<ShopSlotWidget>(stackWidget, _shopItems[index]);
			}
		}
		
		/// <summary>
		/// Registering the slot in _slotWidgets keeps its index aligned with _shopItems when slots
		/// are added in order.
		/// </summary>
		protected T addSlotWidget<T>(StackWidget stackWidget, ShopItemData data = null) where T : ShopSlotWidget, new()
		{
			T slotWidget = Widget.Spawn<T>();
			slotWidget.Size = _itemSize;
			slotWidget.Init(data);
			slotWidget.AttachTo(stackWidget);

			_slotWidgets.Add(slotWidget);

			return slotWidget;
		}

		/// <summary>
		/// Marks the prototype as promo or not and sets its custom price from the parsed record. A
		/// record without a prototype is returned as parsed.
		/// </summary>
		protected virtual AbstractData _initShopData(bool promo, object itm)
		{
			ShopData shopData = new ShopData();
			shopData.parse(itm);
			ItemProto proto = shopData.proto;
			if (proto != null)
			{
				proto.promo = promo;
				proto.initCustomPrice(shopData);
			}
			return shopData;
		}
		
		
		/// <summary>
		/// Sorts the caller's list in place, replaces _shopItems wholesale and rebuilds the view.
		/// Null input leaves everything unchanged.
		/// </summary>
		public virtual void ParseItems(List<AbstractData> shopData, SortTypes type)
		{
			if (shopData == null)
			{
				return;
			}

			switch (type)
			{
			case SortTypes.SortOnLevel:
				shopData.Sort(_SortOnLevel);
				break;
			case SortTypes.SortOnId:
				shopData.Sort(_SortOnId);
				break;
			case SortTypes.SortOnPrice:
				shopData.Sort(_SortOnPrice);
				break;
			default:
				break;
			}
			_shopItems.Clear();
			foreach (AbstractData shop in shopData)
			{
				_shopItems.Add(new ShopItemData(shop));
			}
			_setItems();
		}

		protected virtual int _SortOnLevel(AbstractData left, AbstractData right)
		{
			return SortOnLevel(left, right);
		}

		/// <summary>
		/// Orders by required level, then cost, then localized name. A missing prototype counts as
		/// level 0, cost 0 and an empty name. For example, two level-3 items costing 50 and 20 put
		/// the 20 first.
		/// </summary>
		public static int SortOnLevel(AbstractData left, AbstractData right)
		{
			ShopData currentLeft = left as ShopData;
			ShopData currentRight = right as ShopData;

			ItemProto leftProto = GameData.getItemProto(currentLeft.id);
			ItemProto rightProto = GameData.getItemProto(currentRight.id);

			int leftLvl = (leftProto != null) ? leftProto.reqLvl : 0;
			int rightLvl = (rightProto != null) ? rightProto.reqLvl : 0;
			int leftCost = (leftProto != null) ? leftProto.cost : 0;
			int rightCost = (rightProto != null) ? rightProto.cost : 0;

			if (leftLvl != rightLvl)
			{
				return leftLvl.CompareTo(rightLvl);
			}
			else
			{
				if (leftCost != rightCost)
				{
					return leftCost.CompareTo(rightCost);
				}
				else
				{
					string leftName = (leftProto != null) ? TextManager.Singleton.GetText(leftProto.name) : string.Empty;
					string rightName = (rightProto != null) ? TextManager.Singleton.GetText(rightProto.name) : string.Empty;
					return string.Compare(leftName, rightName);
				}
			}
		}

		protected virtual int _SortOnPrice(AbstractData left, AbstractData right)
		{
			return SortOnPrice(left, right);
		}

		/// <summary>
		/// Each prototype's currency is its first nonzero of cost, ads1, ads2, ads3, stars, reals.
		/// Items are ordered by currency in that order first, then by amount, and both
		/// prototypes must exist.
		/// </summary>
		public static int SortOnPrice(AbstractData left, AbstractData right)
		{
			ShopData currentLeft = left as ShopData;
			ShopData currentRight = right as ShopData;

			ItemProto leftProto = GameData.getItemProto(currentLeft.id);
			ItemProto rightProto = GameData.getItemProto(currentRight.id);

			int leftCurrency = _priceCurrency(leftProto);
			int rightCurrency = _priceCurrency(rightProto);
			if (leftCurrency != rightCurrency)
			{
				return leftCurrency.CompareTo(rightCurrency);
			}

			int leftCost = 0;
			int rightCost = 0;
			// With equal currency index, the right prototype's first nonzero field picks which
			// amount both sides compare. When both are all zero, the amounts stay 0 and the names
			// decide.
			if (rightProto.cost != 0)
			{
				leftCost = leftProto.cost;
				rightCost = rightProto.cost;
			}
			else if (rightProto.ads1 != 0)
			{
				leftCost = leftProto.ads1;
				rightCost = rightProto.ads1;
			}
			else if (rightProto.ads2 != 0)
			{
				leftCost = leftProto.ads2;
				rightCost = rightProto.ads2;
			}
			else if (rightProto.ads3 != 0)
			{
				leftCost = leftProto.ads3;
				rightCost = rightProto.ads3;
			}
			else if (rightProto.stars != 0)
			{
				leftCost = leftProto.stars;
				rightCost = rightProto.stars;
			}
			else if (rightProto.reals != 0)
			{
				leftCost = leftProto.reals;
				rightCost = rightProto.reals;
			}

			if (leftCost != rightCost)
			{
				return leftCost.CompareTo(rightCost);
			}
			else
			{
				string leftName = (leftProto != null) ? TextManager.Singleton.GetText(leftProto.name) : string.Empty;
				string rightName = (rightProto != null) ? TextManager.Singleton.GetText(rightProto.name) : string.Empty;
				return string.Compare(leftName, rightName);
			}
		}

		/// <summary>
		/// Returns 6 when every price is zero, so unpriced items sort after all priced ones. A
		/// proto with only ads2 = 5 returns 2.
		/// </summary>
		private static int _priceCurrency(ItemProto proto)
		{
			int[] prices = { proto.cost, proto.ads1, proto.ads2, proto.ads3, proto.stars, proto.reals };
			for (int i = 0; i < prices.Length; ++i)
			{
				if (prices[i] != 0)
				{
					return i;
				}
			}
			return prices.Length;
		}

		protected virtual int _SortOnId(AbstractData left, AbstractData right)
		{
			return SortOnId(left, right);
		}

		/// <summary>
		/// Compares weighted ids, and treats the pair as equal if either prototype is missing.
		/// </summary>
		public static int SortOnId(AbstractData left, AbstractData right)
		{
			ShopData currentLeft = left as ShopData;
			ShopData currentRight = right as ShopData;

			ItemProto leftProto = GameData.getItemProto(currentLeft.id);
			ItemProto rightProto = GameData.getItemProto(currentRight.id);
			if (leftProto != null && rightProto != null)
			{
				return _protoWeight(leftProto).CompareTo(_protoWeight(rightProto));
			}

			return 0;
		}

		/// <summary>
		/// Milk and absorbent items move later by multiplying the id by 1000, and exp blockers move
		/// earlier by dividing it by 1000. For example, id 12 weighs 12000 as milk and 0.012 as an
		/// exp blocker.
		/// </summary>
		private static float _protoWeight(ItemProto proto)
		{
			float weight = proto.id;
			if (proto.isMilk() || proto.isAbsorbent())
			{
				weight *= 1000f;
			}
			if (proto.isExpBlocker())
			{
				weight /= 1000f;
			}

            return weight;
		}

		/// <summary>
		/// Dialog callback that closes the enclosing form only on a positive result.
		/// </summary>
		protected void _destroyOnCheckMoney(bool res)
		{
			if (res)
			{
				_destroyForm();
			}
		}

		/// <summary>
		/// Same as above, but always returns true to the caller.
		/// </summary>
		protected bool _destroyOnBuyUse(bool res)
		{
			if(res)
			{
				_destroyForm();
			}

			return true;
		}

		/// <summary>
		/// Destroys the nearest ancestor Form, not just this list, and does nothing when the list
		/// has no such ancestor.
		/// </summary>
		protected void _destroyForm()
		{
			Form form = this.FindAncestorByType<Form>();
			if (form != null)
			{
				form.Destroy();
			}
		}
	}
}
