/*
 * Shows a list of data items through a pool of item widgets in a StackWidget along one axis, with
 * per-item sizes and spacing, and tracks a single selection. SetItems rebuilds the stack and its
 * pool. Each data update binds items from _itemIndex, sizes every widget to its item and
 * recomputes the scroll range. The bar drives layout: _scroll_moved turns its position into a
 * first item and an offset that shifts the whole stack, and area moves are forwarded to the bar.
 * ShowItem, ShowFirst and ShowLast compute a target and apply it through the bar, or through the
 * area when smooth.
 */
using Geom2d;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gui
{
    public class ScrollableStackWidget<T1, T2> : CanvasWidget
        where T1 : ScrollableItemWidget, new()
        where T2 : ScrollableItemData
    {
        private StackWidget _stack;
        private ScrollAreaWidget _area;
        private ScrollBarWidget _bar;

        [BindAttribute("item_hint")]
        protected string _itemHint = string.Empty;
        [BindAttribute("item_size")]
        protected Size _itemSize = Size.Empty;

        /// <summary>
        /// stackOffset is a margin before the first item: it is counted at both ends of the scroll
        /// range and subtracted from the bar position. stackSpacing is the gap after each item.
        /// </summary>
        protected float stackOffset = 0.0f;
        protected float stackSpacing = 0.0f;

        protected List<T2> _items;
        /// <summary>
        /// _maxItemCount is the pool size; _itemIndex is the index in _items shown by the stack's
        /// first child.
        /// </summary>
        private int _maxItemCount;
        private int _itemIndex;
        public event Action<T2> selected;

        public ScrollableStackWidget()
        {
            Clip = true;
        }

        protected override void _OnDestroy()
        {
            // _items is dropped before the base teardown runs.
            _items = null;

            base._OnDestroy();
        }

        public void SetArea(ScrollAreaWidget area)
        {
            if (_area != area)
            {
                if (_area != null)
                    _area.moved -= _area_moved;

                _area = area;

                if (_area != null)
                    _area.moved += _area_moved;
            }
        }

        public void SetScroll(ScrollBarWidget scroll)
        {
            if (_bar != scroll)
            {
                if (_bar != null)
                    _bar.moved -= _scroll_moved;

                _bar = scroll;

                if (_bar != null)
                    _bar.moved += _scroll_moved;
            }
        }

        public void SetItems(List<T2> items)
        {
            // The pool is rebuilt for every new list, so changes in view size or in the attached
            // controls take effect here; the first item shown is the list's first.
            _items = items;
            _itemIndex = 0;

            _updateStackData();

            Invalidate();
        }

        public void ShowItem(T2 item, StackWidget.StackAlign align)
        {
            this.ShowItem(item, align, false);
        }

        public void ShowItem(T2 item, StackWidget.StackAlign align, bool smooth)
        {
            // Runs a data update first, so the scroll range reflects the current items before the
            // target is set.
            UpdateData();

            if (!smooth)
            {
                if (_bar != null)
                {
                    // The position is applied, the data is updated for it, and the same position
                    // is applied again through SetPos. Without a bar nothing moves.
                    _bar.SetPosForce(_calculatePosition(item, align));
                    UpdateData();
                    _bar.SetPos(_calculatePosition(item, align));
                }
            }
            else
            {
                if (_area != null)
                {
                    // Smooth scrolling goes through the area only, with the target truncated to
                    // whole pixels; without an area nothing moves.
                    _area.SetPosSmooth((int)_calculatePosition(item, align));
                    UpdateData();
                }
            }

        }

        public void ShowLast()
        {
            UpdateData();

            if (_stack != null && _bar != null)
            {
                // Uses the same set, update and set sequence as ShowItem, aimed at the bar's
                // maximum; ShowFirst does the same with the minimum.
                _bar.SetPos(_bar.MaxScrollPos);
                UpdateData();
                _bar.SetPos(_bar.MaxScrollPos);
            }
        }

        public void ShowFirst()
        {
            UpdateData();

            if (_stack != null && _bar != null)
            {
                _bar.SetPos(_bar.MinScrollPos);
                UpdateData();
                _bar.SetPos(_bar.MinScrollPos);
            }
        }


        public override void OnUpdateData()
        {
            base.OnUpdateData();

            _updateStackItems();
            _updateScrollRange();
        }

        Size _itemCurSize(Size itemSize)
        {
            return new Size(Math.Max(itemSize.Width, _itemSize.Width), Math.Max(itemSize.Height, _itemSize.Height));
        }

        protected void _updateStackData()
        {
            if (_stack != null)
            {
                // Any existing stack is destroyed and replaced, so every call builds a fresh pool.
                _stack.Destroy();
                _stack = null;
            }

            _createStack();
        }

        private void _createStack()
        {
            if (_stack == null)
            {
                _stack = Spawn<StackWidget>();
                _stack.Position = new Vector(stackOffset, 0);

                // Without both an area and a bar, the stack fills the view, lays items along X
                // centred and holds only as many widgets as fit: a 300-pixel view with 100-pixel
                // items gets 3.
                if (_area == null || _bar == null)
                {
                    _stack.Width = Width;
                    _stack.Height = Height;
                    _maxItemCount = Mathf.RoundToInt(_stack.Width / _itemSize.Width);
                    _stack.Axis = StackWidget.StackAxis.X;
                    _stack.Align = StackWidget.StackAlign.Center;
                }
                else if (_bar.Orientation == ScrollBarOrientation.east || _bar.Orientation == ScrollBarOrientation.west)
                {
                    // With a horizontal bar the pool covers the view plus almost two partly shown
                    // items, for example (300 + 200 - 1) / 100 rounded to 5; the stack keeps the
                    // view height.
                    _maxItemCount = Mathf.RoundToInt((Width + _itemSize.Width * 2.0f - 1.0f) / _itemSize.Width);
                    _stack.Height = Height;
                    _stack.Axis = StackWidget.StackAxis.X;
                }
                else if (_bar.Orientation == ScrollBarOrientation.north || _bar.Orientation == ScrollBarOrientation.south)
                {
                    // Vertical pool with almost two spare views for partly shown edge items.
                    _maxItemCount = Mathf.RoundToInt((Height + _itemSize.Height * 2.0f - 1.0f) / _itemSize.Height);
                    _stack.Width = Width;
                    _stack.Axis = StackWidget.StackAxis.Y;
                }

                // The stack sizes itself to its children, whose sizes follow their items.
                _stack.AutoResize = true;
                _stack.Spacing = stackSpacing;

                for (int index = 0; index < _maxItemCount; index++)
                {
                    T1 widget = Spawn<T1>(_itemHint);
                    widget.selected += widget_selected;

                    widget.AttachTo(_stack);
                }

                _stack.AttachTo(this);
            }
        }

        protected void _clearStackItems()
        {
            if (_stack != null && _items != null)
            {
                // Clears every pooled widget but leaves visibility and the list untouched.
                for (var node = _stack.FirstChild; node != null; node = node.Next)
                {
                    var child = node.Value as T1;
                    child.Clear();
                }
            }
        }
        protected void _clearStackItems(List<T2> items)
        {
            if (_stack != null && _items != null)
            {
                for (var node = _stack.FirstChild; node != null; node = node.Next)
                {
                    var child = node.Value as T1;
                    var data = child.getData() as T2;

                    // Only widgets bound to one of the given items are cleared; widgets are
                    // matched by their current data.
                    if (items.Contains(data))
                        child.Clear();
                }
            }
        }

        private void _updateStackItems()
        {
            if (_stack != null && _items != null)
            {
                // All widgets are cleared before rebinding so none keeps stale data.
                for (var node = _stack.FirstChild; node != null; node = node.Next)
                {
                    var child = node.Value as T1;
                    child.Clear();
                }

                var num = 0;
                for (var node = _stack.FirstChild; node != null; node = node.Next)
                {
                    if (_itemIndex + num < _items.Count)
                    {
                        T2 item = _items[_itemIndex + num];

                        var child = node.Value as T1;
                        // The size is applied before Init and again after it, re-reading
                        // GetCurSize, so a size the item reports after binding also takes effect.
                        // Each application redraws the widget at once.
                        _updateStackItemSize(child, _itemCurSize(item.GetCurSize()));
                        // The second argument is false only for the last widget of the pool.
                        child.Init(item, (num < _maxItemCount - 1));
                        _updateStackItemSize(child, _itemCurSize(item.GetCurSize()));

                        node.Value.Visible = true;
                    }
                    else
                    {
                        node.Value.Visible = false;
                    }

                    num++;
                }
            }
        }
        private void _updateStackItemSize(T1 widget, Size curSize)
        {
            widget.Size = curSize;
            widget.UpdateView(true);
        }

        /// <summary>
        /// Returns the scroll position that brings item into view, or 0 if item is not in the list.
        /// </summary>
        private float _calculatePosition(T2 item, StackWidget.StackAlign align)
        {
            if (_items == null || !_items.Contains(item))
                return 0;

            float itemPos = 0.0f;

            // The item's start is the sum of extent plus spacing over each earlier item: with
            // 100-pixel items and spacing 10, item 3 starts at 330.
            foreach (T2 currItem in _items)
            {
                if (currItem == item)
                    break;

                Size currSize = _itemCurSize(currItem.GetCurSize());

                float currItemSize = _stack.Axis == StackWidget.StackAxis.X ? currSize.Width : currSize.Height;

                itemPos += currItemSize + stackSpacing;
            }

            // Head moves the start back by the view less the item and its spacing, so the item
            // ends at the far edge: 330 - (300 - 110) = 140 in a 300-pixel view. Center moves it
            // back by half that, 330 - 95 = 235. Any other align leaves the item at the near edge.
            if (align == StackWidget.StackAlign.Head)
            {
                Size itemSize = _itemCurSize(item.GetCurSize());

                float itemCurSize = _stack.Axis == StackWidget.StackAxis.X ? itemSize.Width : itemSize.Height;

                itemPos -= (_stack.Axis == StackWidget.StackAxis.X ? Width : Height) - (itemCurSize + stackSpacing);
            }
            else if(align == StackWidget.StackAlign.Center)
            {
                Size itemSize = _itemCurSize(item.GetCurSize());

                float itemCurSize = _stack.Axis == StackWidget.StackAxis.X ? itemSize.Width : itemSize.Height;

                itemPos -= ((_stack.Axis == StackWidget.StackAxis.X ? Width : Height) - (itemCurSize + stackSpacing))/2.0f;
            }

            return itemPos;
        }

        private void _updateScrollRange()
        {
            if (_stack != null && _items != null)
            {
                float offset = 0.0f;

                foreach (T2 item in _items)
                {
                    Size itemSize = _itemCurSize(item.GetCurSize());

                    float itemCurSize = _stack.Axis == StackWidget.StackAxis.X ? itemSize.Width : itemSize.Height;

                    offset += itemCurSize + stackSpacing;
                }

                // stackOffset is added once for each end of the list.
                offset += stackOffset;
                offset += stackOffset;

                // Example: five 100-pixel items with spacing 10 and stackOffset 5 give 550 + 10 =
                // 560; minus a 300-pixel view this leaves a range of 260. Shorter lists clamp to
                // 0.
                offset = Math.Max(0, offset - (_stack.Axis == StackWidget.StackAxis.X ? Width : Height));

                if (_bar != null)
                    _bar.SetRange(0, offset);

                if (_area != null)
                {
                    _area.ScrollLength = offset;
                    _area.SetRange(0, offset);
                }
            }
        }
        /// <summary>
        /// Area moves do no layout themselves; they only forward the position to the bar, and the
        /// layout is done in _scroll_moved.
        /// </summary>
        private void _area_moved(ScrollAreaWidget area)
        {
            if (_area == area)
            {
                if (_bar != null && _bar.ScrollPos != _area.ScrollPos)
                    _bar.SetPos(_area.ScrollPos);
            }
        }
        private void _scroll_moved(ScrollBarWidget scroll)
        {
            if (_bar == scroll)
            {
                float scrollPos = _bar.ScrollPos;

                //Calculate item index and offset by space
                scrollPos -= stackOffset;

                // Walks the items to find the one under scrollPos: with 100-pixel items, spacing
                // 10, no offset and scrollPos 250, items 0 and 1 end at 110 and 220, so item 2 is
                // chosen.
                int index = 0;
                float viewSize = 0.0f;
                while (index < _items.Count)
                {
                    Size itemSize = _itemCurSize(_items[index].GetCurSize());
                    float itemCurSize = _stack.Axis == StackWidget.StackAxis.X ? itemSize.Width : itemSize.Height;

                    if (scrollPos < viewSize + itemCurSize + stackSpacing)
                        break;

                    //Optimization
                    if (index >= _items.Count - _maxItemCount + 2)
                        break;

                    index++;

                    viewSize += itemCurSize + stackSpacing;
                }

                // The distance past the chosen item's start becomes the stack's shift, including
                // what is left when the walk stops at index _items.Count - _maxItemCount + 2. The
                // stack moves by the negative of this distance, -30 in the example.
                float itemOffset = scrollPos - viewSize;

                _stack.Position = new Vector(_stack.Axis == StackWidget.StackAxis.X ? -itemOffset : 0, _stack.Axis == StackWidget.StackAxis.X ? 0 : -itemOffset);

                // A new first item rebinds the pool on the next data update.
                if (_itemIndex != index)
                {
                    _itemIndex = index;
                    InvalidateData();
                }


                // The area is then brought to the bar's position.
                if (_area != null && _area.ScrollPos != _bar.ScrollPos)
                    _area.SetPos(_bar.ScrollPos);
            }
        }

        private void widget_selected(ScrollableItemWidget widget, ScrollableItemData data)
        {
            _onSelect(data as T2);
        }

        protected bool isVisible(T2 data)
        {
            // True when the item's index lies in the pool window, from _itemIndex to _itemIndex +
            // _maxItemCount - 1; this is judged by index alone.
            int index = _items.IndexOf(data);
            if (index >= 0 && _itemIndex <= index && index < _itemIndex + _maxItemCount)
            {
                return true;
            }
            return false;
        }

        protected bool isPartiallyVisible(T2 data, float visiblePart)
        {
            int index = _items.IndexOf(data);
            if (index >= 0 && _itemIndex <= index && index < _itemIndex + _maxItemCount)
            {
                // Only the pool's end items are measured. For the first, the shown share is
                // (extent - scroll offset) / extent, so a 100-pixel item with the stack at -30
                // gives 0.7 and passes a visiblePart of 0.5. For the last, the offset plus spacing
                // is divided by the extent. Inner items of the window count as visible.
                if (index == _itemIndex || index == (_itemIndex + _maxItemCount - 1))
                {
                    float widgetOffset = Math.Abs(_stack.Axis == StackWidget.StackAxis.X ? _stack.Position.x : _stack.Position.y);
                    widgetOffset += index == _itemIndex ? 0 : stackSpacing;
                    Size currSize = _itemCurSize(_items[index].GetCurSize());
                    float itemSize = _stack.Axis == StackWidget.StackAxis.X ? currSize.Width : currSize.Height;
                    widgetOffset = index == _itemIndex ? (itemSize - widgetOffset) : widgetOffset;
                    if ((widgetOffset / itemSize) >  visiblePart)
                        return true;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        protected void raiseSelectedEvent(T2 data)
        {
            if (selected != null)
                selected(data);
        }

        void _onSelect(T2 data)
        {
            if (_items != null)
            {
                // Each item is selected only if it is the same object as data; a null from an
                // unselect clears the selection of each non-null item.
                foreach (T2 item in _items)
                    item.SetSelection(item == data);
            }
            
            raiseSelectedEvent(data);

            if (_stack != null)
            {
                // Every pooled widget's OnSelect runs after the flags and the event are updated.
                for (var node = _stack.FirstChild; node != null; node = node.Next)
                {
                    var child = node.Value as T1;
                    child.OnSelect();
                }
            }
        }

        public void SelectItem(T2 item)
        {
            // Requests for an item that is already selected or disabled are ignored.
            if (!item.isSelected() && item.Enabled)
                _onSelect(item);
        }

    }
}
