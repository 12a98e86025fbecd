/*
 * Shows a list of data items in a fixed grid of pooled item widgets that scrolls by whole columns
 * or rows, and tracks a single selection. On the first data update that has items, _createGrid
 * sizes a GridWidget from the orientations of the attached area and bar and fills it with cols
 * times rows widgets. Each update then binds items from _itemIndex and recomputes the per-line
 * scroll steps. Moves from the area or bar go through _onScroll, which shifts the grid by the
 * offset into the current line, picks that line's first item and pushes the position back to both
 * controls.
 */
using Geom2d;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gui
{
    public class ScrollableGridWidget<T1, T2> : Widget
        where T1 : ScrollableItemWidget, new()
        where T2 : ScrollableItemData
    {
        private GridWidget _grid;
        private ScrollAreaWidget _area;
        private ScrollBarWidget _bar;

        [BindAttribute("item_hint")]
        protected string _itemHint = string.Empty;
        [BindAttribute("item_size")]
        protected Size _itemSize = Size.Empty;

        /// <summary>
        /// _cols and _rows are used as given when nonzero; when they are zero, they are derived
        /// from the grid size at creation.
        /// </summary>
        protected int _cols;
        protected int _rows;

        protected List<T2> _items;
        /// <summary>
        /// _scrollSizes holds the extent of each scroll line in order: a column in Cols fill mode,
        /// a row in Rows mode.
        /// </summary>
        List<float> _scrollSizes = new List<float>();
        /// <summary>
        /// _maxItemCount is the pool size, _cols * _rows; _itemIndex is the index in _items shown
        /// by the grid's first child.
        /// </summary>
        private int _maxItemCount;
        private int _itemIndex;

        private float _scrollPos;
        public event Action<T2> selected;

        protected override void _OnDestroy()
        {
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
                    _bar.moved -= _bar_moved;

                _bar = scroll;

                if (_bar != null)
                    _bar.moved += _bar_moved;
            }
        }

        public void SetItems(List<T2> items)
        {
            _items = items;
            _itemIndex = 0;

            UpdateData(true);
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();

            _updateGridData();
            _updateGridItems();
            _updateScrollRange();
        }

        Size _itemCurSize(Size itemSize)
        {
            return new Size(Math.Max(itemSize.Width, _itemSize.Width), Math.Max(itemSize.Height, _itemSize.Height));
        }

        public void _updateGridData()
        {
            // The grid is built once, and later updates keep its size and widget count even if the
            // list changes.
            if (_grid == null)
                _createGrid();
        }

        public void _createGrid()
        {
            if (_grid == null && _items != null && _items.Count > 0)
            {
                _grid = Spawn<GridWidget>();
                _grid.Position = new Vector(0.0f, 0.0f);

                // With no scroll controls the grid just fills the widget.
                if (_area == null && _bar == null)
                {
                    _grid.Width = Width;
                    _grid.Height = Height;
                }
                else if ((_area == null || _area.Orientation == ScrollAreaOrientation.east || _area.Orientation == ScrollAreaOrientation.west)
                    && (_bar == null || _bar.Orientation == ScrollBarOrientation.east || _bar.Orientation == ScrollBarOrientation.west))
                {
                    // Horizontal scrolling: the grid is widened by almost two item widths to cover
                    // partly shown columns at either edge, and items fill column by column.
                    _grid.Width = Width + _itemSize.Width * 2.0f - 1.0f;
                    _grid.Height = Height;
                    _grid.FillMode = GridWidget.GridFillMode.Cols;
                }
                else if (_area == null || _area.Orientation == ScrollAreaOrientation.north || _area.Orientation == ScrollAreaOrientation.south)
                {
                    // Vertical scrolling does the same with the height, and items fill row by row.
                    if (_bar == null || _bar.Orientation == ScrollBarOrientation.north || _bar.Orientation == ScrollBarOrientation.south)
                    {
                        _grid.Width = Width;
                        _grid.Height = Height + _itemSize.Height * 2.0f - 1.0f;
                        _grid.FillMode = GridWidget.GridFillMode.Rows;
                    }
                }

                // Example: a 499-pixel grid with 100-pixel items gives round(4.99) = 5 columns.
                if (_cols == 0)
                    _cols = Mathf.RoundToInt(_grid.Width / _itemSize.Width);

                if(_rows == 0)
                    _rows = Mathf.RoundToInt(_grid.Height / _itemSize.Height);
               

                _maxItemCount = _cols * _rows;


                _grid.Cols = _cols;
                _grid.Rows = _rows;

                // Every pooled widget reports selection through widget_selected.
                for (int index = 0; index < _maxItemCount; index++)
                {
                    T1 widget = Spawn<T1>(_itemHint);
                    widget.selected += widget_selected;

                    widget.AttachTo(_grid);
                }

                _grid.AttachTo(this);

                _itemIndex = 0;
            }
        }

        private void _updateGridItems()
        {
           
            if (_grid != null && _items != null)
            {
               
                // All children are cleared first; the cast relies on every grid child being a T1
                // spawned in _createGrid.
                for (var node = _grid.FirstChild; node != null; node = node.Next)
                {
                    var child = node.Value as T1;
                    child.Clear();
                }
               
                var num = 0;
                for (var node = _grid.FirstChild; node != null; node = node.Next)
                {
                    if (_itemIndex + num < _items.Count)
                    {
                        T2 item = _items[_itemIndex + num];

                        var child = node.Value as T1;
                        // The second argument is false only for the last cell of the pool.
                        child.Init(item, num < _maxItemCount - 1);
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

        private void _updateScrollRange()
        {
            if(_grid != null && _items != null)
            {
                _scrollSizes.Clear();
                float scrollLength = 0.0f;
                float scrollStep = 0.0f;

                int currentCol = 0;
                int currentRow = 0;

                for (int index = 0; index < _items.Count; ++index)
                {
                    T2 item = _items[index];
                   
                    Size itemSize = _itemCurSize(item.GetCurSize());

                    // A new line starts when the item's line number (index / _rows in Cols mode,
                    // index / _cols in Rows mode) differs from the previous item's, and the
                    // finished line's step is then stored. Example in Cols mode with 2 rows and
                    // item widths 100, 120, 100, 100: items 0 and 1 form a 120-pixel column and
                    // items 2 and 3 a 100-pixel one, so _scrollSizes is [120, 100].
                    if ((_grid.FillMode == GridWidget.GridFillMode.Cols && currentCol != index / _rows) || (_grid.FillMode == GridWidget.GridFillMode.Rows && currentRow != index / _cols))
                    {
                        _scrollSizes.Add(scrollStep);
                        scrollLength += scrollStep;
                        scrollStep = _grid.FillMode == GridWidget.GridFillMode.Cols ? itemSize.Width : itemSize.Height;
                    }
                    else
                    {
                        // Later items in the line raise scrollStep to the line's largest extent.
                        scrollStep = Math.Max(scrollStep, _grid.FillMode == GridWidget.GridFillMode.Cols ? itemSize.Width : itemSize.Height);
                    }

                    currentCol = _grid.FillMode == GridWidget.GridFillMode.Cols ? index / _rows : index % _cols;
                    currentRow = _grid.FillMode == GridWidget.GridFillMode.Cols ? index % _rows : index / _cols;
                }

                // The loop stores a line only when the next one begins, so the last line is added
                // here. The range is the total minus the view extent, clamped at zero, so [120,
                // 100] in a 150-pixel view gives 70. An empty list stores a single zero step.
                _scrollSizes.Add(scrollStep);
                scrollLength += scrollStep;
                scrollLength = Math.Max(0.0f, scrollLength - (_grid.FillMode == GridWidget.GridFillMode.Cols ? Width : Height));

                if (_area != null)
                {
                    _area.ScrollLength = scrollLength;
                    _area.SetRange(0, scrollLength);
                }

                if (_bar != null)
                    _bar.SetRange(0, scrollLength);
            }
        }

        public override void OnUpdateView()
        {
            base.OnUpdateView();
        }

        private void _area_moved(ScrollAreaWidget area)
        {
            // The _scrollPos check drops a move that only repeats the position _onScroll already
            // applied and pushed back.
            if (_area == area && _scrollPos != _area.ScrollPos)
            {
                _onScroll(_area.ScrollPos);
            }
        }

        private void _bar_moved(ScrollBarWidget bar)
        {
            if(_bar == bar && _scrollPos != _bar.ScrollPos)
            {
                _onScroll(_bar.ScrollPos);
            }
        }

        private void _onScroll(float scrollPos)
        {
            if(_scrollPos != scrollPos)
            {
                _scrollPos = scrollPos;

                int itemIndex = 0;
                float scrollOffset = 0;
                float oldLength = 0;
                for (int index = 0; index < _scrollSizes.Count; ++index)
                {
                    float scrollStep = _scrollSizes[index];

                    if (scrollPos < oldLength + scrollStep)
                    {
                        itemIndex = index * (_grid.FillMode == GridWidget.GridFillMode.Cols ? _rows : _cols);
                        scrollOffset = scrollPos - oldLength;
                        break;
                    }
                    else
                        oldLength += scrollStep;
                }


                // Within a line only the grid moves, by the negative offset along the scroll axis
                // (-30 in the example).
                _grid.Position = new Vector(_grid.FillMode == GridWidget.GridFillMode.Cols ? -scrollOffset : 0, _grid.FillMode == GridWidget.GridFillMode.Cols ? 0 : -scrollOffset);

                // Crossing into another line rebinds the pool on the next data update.
                if(_itemIndex != itemIndex)
                {
                    _itemIndex = itemIndex;
                    InvalidateData();
                }

                // Both controls are set to the same position, so the area and the bar stay in step
                // whichever one moved.
                if(_area != null && _area.ScrollPos != _scrollPos)
                    _area.SetPos(_scrollPos);

                if(_bar != null && _bar.ScrollPos != _scrollPos)
                    _bar.SetPos(_scrollPos);
            }
        }

        private void widget_selected(ScrollableItemWidget widget, ScrollableItemData data)
        {
            // A null from an item's unselect event passes through as null, so _onSelect clears the
            // selection of each non-null item.
            _onSelect(data as T2);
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
                // Each item is selected only if it is the same object as data.
                foreach (T2 item in _items)
                    item.SetSelection(item == data);
            }

            raiseSelectedEvent(data);

            if (_grid != null)
            {
                // Every pooled widget's OnSelect runs after the data flags and the event are
                // updated.
                for (var node = _grid.FirstChild; node != null; node = node.Next)
                {
                    var child = node.Value as T1;
                    child.OnSelect();
                }
            }
            
        }

        public void SelectItem(T2 item)
        {
            // Unlike selection from an item widget, which is raised only for enabled data, this
            // path has no Enabled or already-selected check.
            _onSelect(item);
        }
    }
}
