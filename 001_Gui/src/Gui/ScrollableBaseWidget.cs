/*
 * Shows a long list of data items through a small pool of item widgets laid out in one row or
 * column, and reuses that pool as the list scrolls. OnUpdateData builds the pool on first use,
 * fills it from _items starting at _itemIndex, and sets the range of the attached scroll area and
 * bar. Moves of either control arrive through _area_moved or _bar_moved and are scaled by
 * _scrollSpeed before they reach _onScroll. _onScroll finds the first visible item and the pool's
 * negative pixel offset. Scrolling reaches the widget only after SetArea or SetBar hooks a
 * control, and SetItems restarts at the first item and forces a data update.
 */
using Geom2d;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gui
{
    [Obsolete]
    public class ScrollableBaseWidget<T1, T2> : CanvasWidget
        where T1 : ScrollableItemWidget, new()
        where T2 : ScrollableItemData
    {
        public enum Align { negative = -1, zero = 0, positive = 1 };

        private ScrollAreaWidget _area;
        private ScrollBarWidget _bar;

        [BindAttribute("item_hint")]
        protected string _itemHint = string.Empty;
        [BindAttribute("item_size")]
        protected Size _itemSize = Size.Empty;

        [BindAttribute("items_offeset")]
        protected RectIndent _itemsOffset = RectIndent.Empty;
        [BindAttribute("items_spacing")]
        protected Vector _itemsSpaceing = Vector.Zero;

        [BindAttribute("orientation")]
        protected ScrollableOrientation _orientation;

        /// <summary>
        /// _widgets holds the pool in screen order; scrolling by one item rotates this list rather
        /// than moving data between widgets.
        /// </summary>
        protected List<T1> _widgets;
        protected List<T2> _items;

        /// <summary>
        /// _widgetsCount is the number of pooled widgets; _itemIndex is the index in _items of the
        /// item shown by _widgets[0].
        /// </summary>
        private int _widgetsCount;
        private int _itemIndex;

        /// <summary>
        /// _scrollPos is the last applied position in pixels, after scaling by _scrollSpeed;
        /// _offset is where the first widget starts relative to the view edge, zero or negative.
        /// </summary>
        private float _scrollPos;
        private float _offset;

        [BindAttribute("scroll_speed")]
        protected float _scrollSpeed = 1.0f;

        public ScrollableBaseWidget()
        {    
            // Clipping hides the parts of pooled widgets that hang past either end of the view.
            Clip = true;
        }

        public List<T1> getWidgets()
        { 
            return _widgets;
        }
        public List<T2> getItems()
        { 
            return _items;
        }
        
        public override void OnUpdateData()
        {
            base.OnUpdateData();

            _updateWidgets();
            _updateItems();
            _updateScroll();
        }


        /// <summary>
        /// Items are never laid out smaller than the bound _itemSize in either dimension: an item
        /// reporting 80x120 with _itemSize 100x100 gives 100x120.
        /// </summary>
        Size _itemCurSize(Size itemSize)
        {
            return new Size(Math.Max(itemSize.Width, _itemSize.Width), Math.Max(itemSize.Height, _itemSize.Height));
        }

        private void _updateWidgets()
        {
            // The pool is built only while the widget has no children, so later updates reuse it
            // and a later change of view size does not change the widget count.
            if (ChildCount == 0)
                _createWidgets();

            _positionWidgets();
        }

        private void _createWidgets()
        {
            if (_items != null && _items.Count > 0)
            {

                // Enough widgets to cover the view plus almost two more for items cut at each end:
                // Width 300 and item width 100 give (300 + 200 - 1) / 100 = 4.99, rounded to 5.
                if (_orientation == ScrollableOrientation.horizontal)
                    _widgetsCount = Mathf.RoundToInt((Width + _itemSize.Width * 2.0f - 1.0f) / _itemSize.Width);
                else if (_orientation == ScrollableOrientation.vertical)
                    _widgetsCount = Mathf.RoundToInt((Height + _itemSize.Height * 2.0f - 1.0f) / _itemSize.Height);

                _widgets = new List<T1>();

                for (int index = 0; index < _widgetsCount; index++)
                {
                    // Each widget gets the fixed _itemSize, which _positionWidgets uses as its
                    // step along the axis.
                    T1 widget = Spawn<T1>(_itemHint);
                    widget.Size = _itemSize;
                    _widgets.Add(widget);
                    widget.AttachTo(this);
                }

            }

            _positionWidgets();
        }

        Vector _widgetPosition(float pos)
        {
            return _orientation == ScrollableOrientation.horizontal ? new Vector(pos, 0) : new Vector(0, pos);
        }

        float _widgetSize(Size size)
        {
            return _orientation == ScrollableOrientation.horizontal ? size.Width : size.Height;
        }

        private void _positionWidgets()
        {
            if (_widgets != null && _widgets.Count > 0)
            {
                // Widgets are placed end to end from _offset, so with _offset -30 and 100-pixel
                // widgets they sit at -30, 70, 170 and so on.
                float offset = _offset;

                int count = _widgets.Count;
                for (int index = 0; index < count; index++)
                {
                    var widget = _widgets[index];
                    widget.Position = _widgetPosition(offset);

                    offset += _widgetSize(widget.Size);
                }
            }
        }

        private void _updateItems()
        {
            if(_widgets != null && _widgets.Count > 0 && _items != null)
            {
                // All widgets are cleared before any is bound, so none keeps data from an earlier
                // pass.
                for (int index = 0; index < _widgets.Count; index++)
                    _widgets[index].Clear();
                
                for (int index = 0; index < _widgets.Count; ++index)
                {
                    if (_itemIndex + index < _items.Count)
                    {
                        T2 itemData = _items[_itemIndex + index];
                        // The second argument is false only for the last widget in the pool.
                        _widgets[index].Init(itemData, index < _widgets.Count - 1);
                        _widgets[index].Visible = true;
                    }
                    else
                    {
                        // Widgets past the end of the list stay in the pool but are hidden.
                        _widgets[index].Visible = false;
                    }
                }
            }
        }

        private void _updateScroll()
        {
            if(_widgets != null && _widgets.Count > 0 && _items != null)
            {
                // The scroll length is the sum of item extents along the axis, each at least
                // _itemSize, minus the view extent and clamped at zero; three 100-pixel items in a
                // 250-pixel view give 50.
                float scrollLegth = 0;
                foreach(T2 item in _items)
                {                   
                    var curSize = _itemCurSize(item.GetCurSize());
                    scrollLegth += (_orientation == ScrollableOrientation.horizontal) ? curSize.Width : curSize.Height;
                }

                scrollLegth = Math.Max(scrollLegth - ((_orientation == ScrollableOrientation.horizontal) ? Width : Height), 0);

                // The range is stored in control units, so the move handlers multiply by
                // _scrollSpeed to get pixels back; with speed 2 the 50-pixel example becomes a
                // range of 25.
                scrollLegth /= _scrollSpeed;

                if (_area != null)
                {
                    _area.ScrollLength = scrollLegth;
                    _area.SetRange(0, scrollLegth);
                }
                
                if(_bar != null)
                    _bar.SetRange(0, scrollLegth);
            }
        }



        private void _area_moved(ScrollAreaWidget area)
        {
            if (_area == area)
            {
                _onScroll(area.ScrollPos*_scrollSpeed);
                // Keeps the bar in step; if the bar then reports a move with the same position,
                // _onScroll returns at once because _scrollPos already matches.
                if (_bar != null && _bar.ScrollPos != _area.ScrollPos)
                    _bar.SetPos(_area.ScrollPos);
            }
        }
        private void _bar_moved(ScrollBarWidget bar)
        {
            if (_bar == bar)
            {
                
                // Mirror of _area_moved with the roles of the bar and the area swapped.
                _onScroll(bar.ScrollPos*_scrollSpeed);
                if (_area != null && _area.ScrollPos != _bar.ScrollPos)
                    _area.SetPos(_bar.ScrollPos);
            }
        }
        private void _onScroll(float scrollPos)
        {
            if (_scrollPos != scrollPos)
            {
                _scrollPos = scrollPos;

                // Walks the items to find the one under scrollPos: with 100-pixel items and
                // scrollPos 250, items 0 and 1 end at 100 and 200, so item 2 is chosen and the
                // offset is 200 - 250 = -50. If scrollPos lies past every item, both stay zero.
                int itemIndex = 0;
                float offset = 0;
                float oldWidth = 0;
                for (int index = 0; index < _items.Count; ++index)
                {
                    var item = _items[index];
                    var curSize = _itemCurSize(item.GetCurSize());

                    float itemSize = (_orientation == ScrollableOrientation.horizontal) ? curSize.Width : curSize.Height;

                    if (scrollPos < oldWidth + itemSize)
                    {
                        itemIndex = index;
                        offset = oldWidth - scrollPos;
                        break;
                    }
                    else
                        oldWidth += itemSize;
                }

                _offset = offset;

                if (_itemIndex == itemIndex)
                {
                    // While the first item stays the same, only the widget positions change.
                    _positionWidgets();
                }
                else if (_itemIndex + 1 == itemIndex)
                {
                    // Moving forward one item recycles the first widget: it gets the item at the
                    // far end, _itemIndex + count - 1, and goes to the back of the list so the
                    // screen order holds.
                    _itemIndex = itemIndex;

                    var firstWidget = _widgets[0];

                    int indexData = _itemIndex + _widgets.Count - 1;

                    firstWidget.Clear();
                    if (indexData < _items.Count)
                    {
                        firstWidget.Init(_items[indexData], true);
                        firstWidget.Visible = true;
                    }
                    else
                    {
                        firstWidget.Visible = false;
                    }

                    _widgets.RemoveAt(0);
                    _widgets.Insert(_widgets.Count, firstWidget);

                    _positionWidgets();

                }
                else if (_itemIndex - 1 == itemIndex)
                {
                    // Moving back one item does the reverse: the last widget gets the new first
                    // item and goes to the front of the list.
                    _itemIndex = itemIndex;

                    var lastWidget = _widgets[_widgets.Count - 1];

                    int indexData = _itemIndex;

                    lastWidget.Clear();
                    if (indexData < _items.Count)
                    {
                        lastWidget.Init(_items[indexData], true);
                        lastWidget.Visible = true;
                    }
                    else
                    {
                        lastWidget.Visible = false;
                    }

                    _widgets.RemoveAt(_widgets.Count - 1);
                    _widgets.Insert(0, lastWidget);

                    _positionWidgets();
                }
                else
                {
                    // Jumps of more than one item leave the rebinding of the whole pool to the
                    // data update that InvalidateData requests.
                    _itemIndex = itemIndex;
                    InvalidateData();
                }
            }
        }

        public void SetArea(ScrollAreaWidget area)
        {
            if (_area != area)
            {

                // The handler is detached from the old area before the new one is hooked, so the
                // widget listens to at most one area.
                if (_area != null)
                    _area.moved -= _area_moved;

                _area = area;

                if (_area != null)
                    _area.moved += _area_moved;
            }
        }

        public void SetBar(ScrollBarWidget bar)
        {
            if (_bar != bar)
            {
                if (_bar != null)
                    _bar.moved -= _bar_moved;

                _bar = bar;

                if (_bar != null)
                    _bar.moved += _bar_moved;
            }
        }

        public void SetItems(List<T2> items)
        {
            _items = items;
            // The new list is shown from its first item; _scrollPos and _offset are left as they
            // were.
            _itemIndex = 0;

            UpdateData(true);
        }

        /// <summary>
        /// Assigning ScrollPos does not raise moved by itself here, so the visible items and offset
        /// are moved back to the beginning directly.
        /// </summary>
        public void ScrollToBegin()
        {
            if (_area != null && _area.ScrollPos != 0.0f)
                _area.ScrollPos = 0.0f;

            if (_bar != null && _bar.ScrollPos != 0.0f)
                _bar.ScrollPos = 0.0f;

            // _onScroll walks _items, so it is called only once a list is set.
            if (_items != null)
                _onScroll(0.0f);
        }


    }
}
