/*
 * A collapsible, scrollable panel of action slots for the hero screen. For the player's own studio
 * it shows mail, ticket and level-up slots, followed by widgets for the hero's pending items. For
 * another hero's studio it shows mail, note, attack, VIP donation and present slots, built only on
 * the first update. Primary slots are laid out first, then item widgets, in rows of _items_in_row
 * each; unless the panel is expanded, only the first row is attached. Slots and rows are kept
 * between updates and reattached, and are destroyed only with the panel. While collapsed, a
 * looping animation makes the first row's action slots jump one after another.
 */
namespace Gui.Studio {
    using UnityEngine;
	using System.Collections.Generic;
	using Logic;
	using GameUtils;

	[TypeName("studio_actions_panel")]
	public sealed class ActionsPanelWidget : AnchorWidget
	{
        /// <summary>
        /// Height of one row; the content also shifts up by this amount for each extra visible row.
        /// </summary>
        [BindAttribute("row_height")]
        int _rowHeight = 100;

        /// <summary>
        /// Number of rows shown when expanded, capped by the rows that exist. It is also the row
        /// count above which vertical scrolling is enabled.
        /// </summary>
        [BindAttribute("expanded_rows")]
        int _expanded_rows = 2;

        /// <summary>
        /// Slots per row. _getRowNum divides by this value, so it must not be zero.
        /// </summary>
        [BindAttribute("items_in_row")]
        int _items_in_row = 10;

        [BindWidget("content")]
        private AnchorWidget _contentWidget;

        [BindWidget("actions_bg")]
        private ImageWidget _bgImage;

        [BindWidget("actions_expand_button")]
        private ActionsExpandButtonWidget _expandButton;

        [BindWidget("actions")]
        private StackWidget _actionsStack;

        [BindWidget("actions_view")]
        private ScrollView _scrollView;

        [BindAttribute("bg_anchor_margin")]
        private Geom2d.RectIndent _bgAnchorMargin = Geom2d.RectIndent.Empty;

        [BindWidget("slots_scroll")]
        private ScrollBarWidget _scrollBarWidget;

        /// <summary>
        /// Primary action slots, keyed by the order constants below. The own-studio and
        /// other-studio sets reuse the same key numbers.
        /// </summary>
        Dictionary<int, ActionsPanel.ActionWidget> _primaryItems  = new Dictionary<int, ActionsPanel.ActionWidget>();
        List<ActionsPanel.ItemWidget> _items = new List<ActionsPanel.ItemWidget>();
        
        List<StackWidget> _itemStacks = new List<StackWidget>();

        /// <summary>
        /// 1 means collapsed; a value above 1 means expanded with that many rows attached.
        /// </summary>
        int _visibleLines = 1;
        bool _canExpand = false;
        /// <summary>
        /// When true, the next _initScroll moves the scroll bar to the start; otherwise it keeps
        /// the previous position.
        /// </summary>
        bool _scrollToBegin = true;

        const int NEWMAIL_ITEM_ORDER = 0;
        const int TICKET_ITEM_ORDER  = 1;
        const int LEVELUP_ITEM_ORDER = 2;

        const int SENDMAIL_ITEM_ORDER   = 0;
        const int NOTE_ITEM_ORDER       = 1;
        const int ATTACK_ITEM_ORDER     = 2;
        const int DONATEVIP_ITEM_ORDER  = 3;
        const int PRESENT_ITEM_ORDER    = 4;

        /// <summary>
        /// Each slot rises up to AMPLITUDE over JUMP_PERIOD seconds and then rests. A full cycle is
        /// FULL_PERIOD = 5.2 s, and neighbouring slots start DELTA_PERIOD = 0.05 s apart.
        /// </summary>
        const float AMPLITUDE = 20f;
        const float PAUSE_PERIOD = 5f;
        static readonly float FULL_PERIOD = 5f + 0.200f;
        const float JUMP_PERIOD = 0.2f;
        const float JUMP_ITEMS_COUNT = 4;
        static readonly float DELTA_PERIOD = (JUMP_PERIOD / JUMP_ITEMS_COUNT);

        /// <summary>
        /// Non-null while an animation is queued; _OnDestroy dequeues it.
        /// </summary>
        System.Func<bool> _animEase = null;
        float _animTime;
        
        /// <summary>
        /// When true, the children of every attached row stop receiving touches.
        /// </summary>
        bool _lockUse;

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Studio/ActionsPanel");
        }

        protected override void _OnConstructed()
		{
            base._OnConstructed();

			_scrollBarWidget.moved += _scrollMoved;
			_expandButton.pressed += _onExpand;
		}

		public override void OnUpdateData()
		{
			base.OnUpdateData();

			updatePanel();
		}

		public void updatePanel()
		{
			HeroForm heroForm = FindAncestorByType<HeroForm>();
			if (heroForm == null)
				return;

			HeroData heroData = heroForm.GetHeroData();
			if(heroData==null || !heroData.isInited())
				return;

			if (!heroForm.IsOther)
				_SetupActionSlots_OwnStudio();
			else
				_SetupActionSlots_OtherStudio(heroData);
		}

		/// <summary>
		/// Takes all primary slots, item widgets and rows out of the layout. With destroy false,
		/// they stay in their collections for reuse. With destroy true, they are destroyed but the
		/// collections are not cleared; only _OnDestroy calls it that way.
		/// </summary>
		void _detachSlots(bool destroy)
		{
			foreach(KeyValuePair<int, ActionsPanel.ActionWidget> i in _primaryItems)
			{
				if(destroy)
					i.Value.Destroy();
				else
					i.Value.Detach();
			}

			foreach(ActionsPanel.ItemWidget item in _items)
			{
				if(destroy)
					item.Destroy();
				else
					item.Detach();
			}

			foreach(StackWidget row in _itemStacks)
			{
				if(destroy)
					row.Destroy();
				else
					row.Detach();
			}
		}

		/// <summary>
		/// New rows are only recorded in _itemStacks; _updateVisual is what attaches them to the
		/// actions stack.
		/// </summary>
		void _createRowStack()
		{
			StackWidget row = Widget.Spawn<StackWidget>();
			row.Axis = StackWidget.StackAxis.X;
			row.AutoResize = true;
			row.Height = _rowHeight;

			_itemStacks.Add(row);
		}
		
		void _removeRowStack()
		{
			if(_itemStacks.Count > 0)
			{
				_itemStacks[_itemStacks.Count - 1].Destroy();
				_itemStacks.RemoveAt(_itemStacks.Count - 1);
			}
		}

		ActionsPanel.ItemWidget _createItemWidget()
		{
			ActionsPanel.ItemWidget widget = Widget.Spawn<ActionsPanel.ItemWidget>();
			_items.Add(widget);
			return widget;
		}

		/// <summary>
		/// Always removes the last widget, so trimming keeps the earlier widgets in their places.
		/// </summary>
		void _removeItemWidget()
		{
			if(_items.Count > 0)
			{
				ActionsPanel.ItemWidget widget = _items[_items.Count - 1];
				widget.Destroy();
				_items.Remove(widget);
			}
		}

		/// <summary>
		/// Returns null for any index past the last row.
		/// </summary>
		StackWidget _getLine(int index)
		{
			if(_itemStacks.Count == 0 || _itemStacks.Count <= index)
				return null;

			return _itemStacks[index];
		}

		/// <summary>
		/// Creates the slot under index when needCreate is set and no slot exists, and reuses an
		/// existing one. When needCreate is false, it destroys the slot and unregisters it. The
		/// result is cast with as, so a slot of another type under the same key comes back as null.
		/// </summary>
		T _tryAddPrimaryItem<T>(int index, bool needCreate) where T : ActionsPanel.ActionWidget, new()
		{
			ActionsPanel.ActionWidget slot = null;

			if(!_primaryItems.TryGetValue(index, out slot) && needCreate)
			{
				slot = Widget.Spawn<T>();
				_primaryItems.Add(index, slot);
			}

			//если не надо создавать, то и удаляем всегда
			if(!needCreate && slot != null)
			{
				slot.Destroy();
				_primaryItems.Remove(index);
			}
			return slot as T;
		}

        /// <summary>
        /// The order matters: slots are detached first, both collections are brought up to date,
        /// and only then are they distributed into rows.
        /// </summary>
        void _SetupActionSlots_OwnStudio()
		{
			_detachSlots(false);

            _prepareOwnStudioPrimaryItems();
            _prepareItems();
            _populate();

            _startSlotsAnim();
            _updateLockUsage();
        }

        private void _prepareItems()
        {
			// Works on a copy, so removing tickets leaves the inventory list unchanged; a ticket
			// is shown in the ticket primary slot instead.
			List<Item> pendingItems = new List<Item>(HeroInventory.invWait);

			//билет удалять из списка
			pendingItems.RemoveAll((Item item)=>{
				return item.isClub() && ((ClubItemProto)item.proto).isTicket();
			});

			pendingItems.Sort(_pendingItemsSort);

            //Создаем виджеты
            int itemsCount = pendingItems.Count;
            int prevWidgetsCount = _items.Count;
            // Widgets are added or trimmed at the end until they match the item count, then each
            // is rebound in sorted order. Existing widgets are reused rather than recreated.
            if (itemsCount > prevWidgetsCount)
            {
                for (int i = prevWidgetsCount; i < itemsCount; ++i)
                {
                    _createItemWidget();
                }
            }
            else
            {
                for (int i = itemsCount; i < prevWidgetsCount; ++i)
                {
                    _removeItemWidget();
                }
            }

            if (pendingItems.Count != _items.Count)
                Debug.LogError("WRONG ITEMS COUNT!!!");

            for (int i = 0; i < pendingItems.Count; ++i)
            {
                Item item = pendingItems[i];

                ActionsPanel.ItemWidget itemSlot = _items[i];

                itemSlot.SetItem(item);
            }
        }

        private static bool isRarePandora(Item item)
        {
            if (item != null && item.isPandora())
            {
                PandoraBoxProto pbp = item.proto as PandoraBoxProto;
                if (pbp != null)
                    return pbp.rare;
            }

            return false;
        }

        /// <summary>
        /// Sort order is rare Pandora boxes first, then presents, then everything else; within each
        /// group, higher ids come first and equal ids compare as 0. E.g. a present with id 3, a
        /// plain item with id 7 and a rare Pandora with id 5 end up as 5, 3, 7.
        /// </summary>
        static int _pendingItemsSort(Item d1, Item d2)
		{
			if (isRarePandora(d1) && isRarePandora(d2))
			{
				if (d2.id > d1.id)
					return 1;

				if (d1.id > d2.id)
					return -1;
			}
			else
            {
                if (isRarePandora(d1))
                    return -1;

                if (isRarePandora(d2))
                    return +1;

                if (d1.isPresent() && d2.isPresent())
				{
					if (d2.id > d1.id)
						return 1;

					if (d1.id > d2.id)
						return -1;
				}
				else
				{
					if (d1.isPresent())
						return -1;

					if (d2.isPresent())
						return 1;

					if (d2.id > d1.id)
						return 1;

					if (d1.id > d2.id)
						return -1;
				}
			}
			return 0;
		}

		/// <summary>
		/// Other-studio slots are built only once per panel; later updates leave them as they are.
		/// </summary>
		bool _firstSetupOtherStudio = true;

		void _SetupActionSlots_OtherStudio(HeroData heroData)
		{
			if (!_firstSetupOtherStudio)
				return;
			_firstSetupOtherStudio = false;

			_detachSlots(false);

			_prepareOtherStudioPrimaryItems(heroData);
			_populate();
		}

        private void _prepareOwnStudioPrimaryItems()
        {
            HeroData heroData = GameData.hero;
            {
                // The mail slot is created only while there is important mail, and it shows that
                // count.
                ActionsPanel.ReadMailWidget slot = _tryAddPrimaryItem<ActionsPanel.ReadMailWidget>(NEWMAIL_ITEM_ORDER, GameData.importantMailCount > 0);
                if (slot != null)
                    slot.SetCount(GameData.importantMailCount);
            }

            {
                Item ticket = HeroInventory.invWait.Find(
                       (Item item) => { return item.isClub() && ((ClubItemProto)item.proto).isTicket(); }
                   );

                // A ticket slot appears for a free ticket or for a ticket item, but only a ticket
                // item is passed to the slot.
                ActionsPanel.TicketWidget slot = _tryAddPrimaryItem<ActionsPanel.TicketWidget>(TICKET_ITEM_ORDER, GameData.hasFreeTicket || ticket != null);
                if (ticket != null && slot != null)
                    slot.SetItem(ticket);
            }

            {
                _tryAddPrimaryItem<ActionsPanel.LevelUpWidget>(LEVELUP_ITEM_ORDER, heroData.ups > 0);
            }
        }

        private void _prepareOtherStudioPrimaryItems(HeroData heroData)
        {
            bool isPromoEventActive = GameData.isPresentsPromoEventActive();

            ActionsPanel.HeroActionSlotWidget actionWidget = null;

            actionWidget = _tryAddPrimaryItem<ActionsPanel.SendMailWidget>(SENDMAIL_ITEM_ORDER, true);
            if (actionWidget != null)
                actionWidget.SetHeroData(heroData);

            actionWidget = _tryAddPrimaryItem<ActionsPanel.AddNoteWidget>(NOTE_ITEM_ORDER, true);
            if (actionWidget != null)
                actionWidget.SetHeroData(heroData);

            actionWidget = _tryAddPrimaryItem<ActionsPanel.AttackWidget>(ATTACK_ITEM_ORDER, true);
            if (actionWidget != null)
                actionWidget.SetHeroData(heroData);

            // VIP donation needs the player's own hero at level 10 or above. Presents also need an
            // active presents promo event.
            actionWidget = _tryAddPrimaryItem<ActionsPanel.DonateVipWidget>(DONATEVIP_ITEM_ORDER, GameData.hero.lvl >= 10);
            if (actionWidget != null)
                actionWidget.SetHeroData(heroData);

            actionWidget = _tryAddPrimaryItem<ActionsPanel.PresentWidget>(PRESENT_ITEM_ORDER, GameData.hero.lvl >= 10 && isPromoEventActive);
            if (actionWidget != null)
                actionWidget.SetHeroData(heroData);
        }

        /// <summary>
        /// Ceiling division: with 10 per row, 0 gives 0, 10 gives 1, and 11 gives 2.
        /// </summary>
        int _getRowNum(int count)
        {
            int rowNum = count / _items_in_row + (count % _items_in_row != 0 ? 1 : 0);
            return rowNum;
        }

		void _populate()
		{
            // Works out how many rows all elements need, then creates the missing rows or destroys
            // the extra ones from the end.
            int elemCount = _primaryItems.Count + _items.Count;

            int rowCount = _getRowNum(elemCount);

            int widgetsRowCount = _itemStacks.Count;

            if (rowCount > widgetsRowCount)
            {
                for (int i = widgetsRowCount; i < rowCount; ++i)
                {
                    _createRowStack();
                }
            }
            else
            {
                for (int i = rowCount; i < widgetsRowCount; ++i)
                {
                    _removeRowStack();
                }
            }

            // With no elements, all rows were removed; _updateVisual still runs so sizes and the
            // expand button follow the empty state.
            if (rowCount == 0)
            {
                _updateVisual();
                return;
            }

            // Each element's 1-based position gives its row through _getRowNum. With 10 per row,
            // elements 1 to 10 go into row 0 and the 11th starts row 1.
            int curRowIndex = 1;

            StackWidget curRow = _getLine(curRowIndex - 1);

            int curElemCount = 0;
            foreach (KeyValuePair<int, ActionsPanel.ActionWidget> i in _primaryItems)
            {
                curElemCount += 1;

                int rowNum = _getRowNum(curElemCount);
                if(rowNum > curRowIndex)
                {
                    curRowIndex = rowNum;
                    curRow = _getLine(curRowIndex - 1);
                }

                i.Value.AttachTo(curRow);
            }

            foreach (ActionsPanel.ItemWidget i in _items)
            {
                curElemCount += 1;

                int rowNum = _getRowNum(curElemCount);
                if (rowNum > curRowIndex)
                {
                    curRowIndex = rowNum;
                    curRow = _getLine(curRowIndex - 1);
                }

                i.AttachTo(curRow);
            }

			// A rebuild keeps the current scroll position; only expanding or collapsing resets it
			// to the start.
			_scrollToBegin = false;
            _updateVisual();
		}

		void _updateVisual()
		{
			// Expanding is offered only when more than one row exists. Row 0 is always attached;
			// other rows are attached only while expanded and detached otherwise.
			_canExpand = _itemStacks.Count > 1;

			for (int i = 0; i < _itemStacks.Count; ++i)
			{
				StackWidget row = _itemStacks[i];

				if (i == 0 || _isExpanded())
				{
					if (row.Parent == null)
						row.AttachTo(_actionsStack);
				}
				else if (row.Parent != null)
					row.Detach();
			}

			_fitSize();
		}

		bool _isExpanded()
		{
			return _visibleLines > 1;
		}
		
		void _onExpand(ButtonWidget widget)
		{
			// Toggles the panel. An expanded panel collapses to one row, and a collapsed one
			// expands to at most _expanded_rows rows; e.g. 3 rows with _expanded_rows 2 show 2.
			if (_isExpanded())
				_visibleLines = 1;
			else if (_canExpand)
				_visibleLines = Mathf.Min(_itemStacks.Count, _expanded_rows);

			_scrollToBegin = true;
			_updateVisual();
		}

        void _initScroll()
        {
            // The scroll bar range is set to the scroll view's vertical range.
            Geom2d.Vector scrollRange = _scrollView.GetScrollRange();
			float prevScrollY = _scrollBarWidget.ScrollPos;

            _scrollBarWidget.SetRange(0, scrollRange.y);
            _scrollBarWidget.SetPos(_scrollToBegin ? 0 : prevScrollY);
        }

        public override void OnUpdate(float delta)
        {
            base.OnUpdate(delta);
            // The bar follows the view every frame, while _scrollMoved moves the view when the
            // user drags the bar.
            _updateScrollBar();
        }

        void _updateScrollBar()
        {
            if (_scrollView != null)
                _scrollBarWidget.ScrollPos = _scrollView.GetScrollPos().y;
        }

        void _scrollMoved(ScrollBarWidget sc)
        {
            if (_scrollView != null)
                _scrollView.SetScrollPos(new Geom2d.Vector(0, sc.ScrollPos));
        }

        void _fitSize()
        {
            _expandButton.isUp = !_isExpanded();
            _expandButton.Visible = _canExpand || _isExpanded();

            _contentWidget.UpdateView();

            // The content width is the width of the widest attached row.
            float width = 0;
            foreach (Widget w in _actionsStack.ChildList)
            {
                width = Mathf.Max(width, w.Width);
            }

            _actionsStack.Width = width;
            _contentWidget.Width = _actionsStack.Width;
            _contentWidget.Visible = _itemStacks.Count > 0;
			
			Geom2d.RectIndent contentInnerMargins = _scrollView.AnchorMargin;

			if (_actionsStack.ChildCount > 0)
			{
                // Shifts the content up one row height for each extra visible row and sizes it to
                // the visible rows plus the scroll view's margins. E.g. 2 visible rows of 100 give
                // position -100 and height 200 plus margins.
                _contentWidget.Position = new Geom2d.Vector(0, -(_visibleLines - 1) * _rowHeight);
                _contentWidget.Height = (_visibleLines * _rowHeight) + contentInnerMargins.Top + contentInnerMargins.Bottom;
            }

            // The background's right margin grows by the scroll view's right margin and shrinks by
            // the expand button's width while the button is shown. When expanded, its top margin
            // is set to 0.
            Geom2d.RectIndent bgAnchorMargin = new Geom2d.RectIndent(_bgAnchorMargin);
			bgAnchorMargin.right += _scrollView.AnchorMargin.right;
			if (_expandButton.Visible)
            {
                bgAnchorMargin.right -= _expandButton.Width;
            }

            if (_isExpanded())
            {
                bgAnchorMargin.Top = 0;
            }

            _bgImage.AnchorMargin = bgAnchorMargin;
            _bgImage.ImageColor = _isExpanded() ? new Color(1, 1, 1, 1.4f) : Color.white;

            // Vertical scrolling is turned on only when more rows are attached than
            // _expanded_rows.
            _scrollView.EnableScrollAxis(false, _actionsStack.ChildCount > _expanded_rows);
            _scrollView.UpdateView();
            
            _initScroll();
        }

        void _startSlotsAnim()
        {
            // Only one animation is queued at a time.
            if (_animEase != null)
                return;

            // Starting at -PAUSE_PERIOD delays the first jump by one pause.
            _animTime = -PAUSE_PERIOD;

            System.Func<bool> easeFunc = () =>
            {
                _calcAnim();
                return true;
            };

            System.Action ac = () =>
            {
                if (_animEase == easeFunc)
                {
                    _animEase = null;
                }
            };

            _animEase = ContinuousInvoke.Enqueue(easeFunc, ac);
        }

        void _calcAnim()
        {
            if (_itemStacks.Count == 0)
                return;
            
            StackWidget firstRow = _itemStacks[0];
            _animTime += Time.deltaTime;
            int pos = 0;
            
            bool expanded = _isExpanded();
            for (LinkedListNode<Widget> widget = firstRow.FirstChild; widget != null; widget = widget.Next)
            {
                ActionsPanel.ActionWidget actionWidget = widget.Value as ActionsPanel.ActionWidget;
                if (actionWidget == null)
                    continue;
                
                // Each slot's phase lags by DELTA_PERIOD per position, and item widgets do not
                // advance pos. After the modulo, x above JUMP_PERIOD is shifted negative, so only
                // 0 < x ≤ JUMP_PERIOD gives a jump. While _animTime is still negative, % keeps x
                // negative and nothing moves. E.g. _animTime 0.1 at pos 1 gives x = 0.05 and
                // offset -(1 - cos(π/2)) · 10 = -10, and the peak at x = 0.1 is -20.
                float x = _animTime - pos * DELTA_PERIOD;
                x = x % (FULL_PERIOD);
                if (x > JUMP_PERIOD)
                {
                    x -= FULL_PERIOD;
                }

                Geom2d.Vector offset = Geom2d.Vector.Empty;
                // When the panel is expanded, every slot stays at rest.
                if (!expanded && x > 0)
                {
                    offset.y = -(1 - Mathf.Cos(x*2*(Mathf.PI) / (JUMP_PERIOD))) * AMPLITUDE / 2;
                }
                else
                {
                    offset.y = 0;
                }

                actionWidget.offset = offset;
                
                ++pos;
            }
        }

		protected override void _OnDestroy()
		{
			// The animation is dequeued before the slots are destroyed, so it stops running.
			if (_animEase != null)
				ContinuousInvoke.Dequeue(_animEase);


			_detachSlots(true);

			base._OnDestroy();
		}

		public void lockUse(bool flag)
		{
			_lockUse = flag;
			_updateLockUsage();
		}

		/// <summary>
		/// Reaches only the children of attached rows; rows detached while collapsed keep their
		/// previous setting until the next call.
		/// </summary>
		private void _updateLockUsage()
		{
			foreach (Widget w in _actionsStack.ChildList)
			{
				foreach (Widget cw in w.ChildList)
				{
					cw.WantTouches = (_lockUse == false);
				}
			}
		}
	}
}
