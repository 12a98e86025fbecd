/*
 * Closes the gaps left by hidden children along one axis. Children whose Tag starts with
 * affects_resize are tracked with their rectangles. UpdateSize puts everything back to the initial
 * layout and sorts the tracked children by position. It then shifts each child back by the total
 * size of the hidden children before it and, unless shift_only is set, shrinks this widget by the
 * same total. A hidden child's size is either its own width or height or, with ByPosition, the
 * distance to the next tracked child. Since layout is rebuilt from stored values each time,
 * UpdateSize can be called repeatedly.
 */
using System;
using System.Collections.Generic;
using Geom2d;

namespace Gui
{
    [TypeName("resizer")]
    public class ResizerWidget : AnchorWidget
    {
        [BindAttribute("resize_type")]
        private ResizerShiftType _resizeType = new ResizerShiftType();

        [BindAttribute("shift_only")]
        private bool _shiftOnly = false;

        /// <summary>
        /// Size restored by every UpdateSize before subtracting; taken when construction finishes
        /// and replaceable through InitialSize.
        /// </summary>
        private Size _initialSize;

        private const string _AFFECTION_MARKER = "affects_resize";

        [BindAttribute("resize_axis")]
        private ResizeAxis _axis = ResizeAxis.Y;

        /// <summary>
        /// Parallel lists: _initPositions[i] holds the rectangle of _widgets[i]. _sortWidgets sorts
        /// both by the same key after _clear has moved each widget back to its stored rectangle.
        /// </summary>
        private List<Widget> _widgets = new List<Widget>();
        private List<Rect> _initPositions = new List<Rect>();

        public ResizerWidget()
        { }

        public Size InitialSize
        {
            set
            {
                if(_initialSize != value)
                {
                    _initialSize = value;
                    InvalidateView();
                }
            }
            get
            {
                return _initialSize;
            }
        }

        public void AddWidget(Widget w)
        {
            _widgets.Add(w);
            // The rectangle at the time of the call becomes the child's initial position.
            _initPositions.Add(new Rect(w.Rect));
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            // Captured after base construction, before tagged children are collected.
            _initialSize = Size;
            foreach(var w in ChildList)
            {
                if (!String.IsNullOrEmpty(w.Tag) && w.Tag.StartsWith(_AFFECTION_MARKER))
                {
                    AddWidget(w);
                }
            }
        }

        protected override void _OnDestroy()
        {
            _widgets.Clear();
            _widgets = null;
            base._OnDestroy();
        }

        /// <summary>
        /// Example, Y axis, own-size mode: children at y 0, 40 and 100 with heights 40, 60 and 30,
        /// middle one hidden. The first stays at 0, the second stays at 40 and adds 60 to sub, the
        /// third moves from 100 to 40, and this widget's height drops by 60.
        /// </summary>
        public void UpdateSize()
        {
            _clear();
            _sortWidgets();
            float sub = 0.0f;
            for (int i = 0; i < _widgets.Count; i++)
            {
                // A child is shifted by the hidden sizes before it, excluding its own, so a hidden
                // child keeps its place in the running layout.
                _decreasePos(i, sub);
                if (!_widgets[i].Visible)
                {
                    sub += _getDimension(i);
                }
            }
            if(!_shiftOnly)
            {
                _resizeThis(sub);
            }
        }

        private void _clear()
        {
            Size = _initialSize;
            for (int i = 0; i < _widgets.Count; i++)
            {
                _widgets[i].Rect = _initPositions[i];
            }
        }

        private void _sortWidgets()
        {
            _widgets.Sort(delegate(Widget w, Widget q)
            {
                if (_axis == ResizeAxis.X)
                {
                    if (w.X < q.X) return -1;
                    if (w.X > q.X) return 1;
                    return 0;
                }
                else
                {
                    if (w.Y < q.Y) return -1;
                    if (w.Y > q.Y) return 1;
                    return 0;
                }
            });

            _initPositions.Sort(delegate(Rect w, Rect q)
            {
                if (_axis == ResizeAxis.X)
                {
                    if (w.X < q.X) return -1;
                    if (w.X > q.X) return 1;
                    return 0;
                }
                else
                {
                    if (w.Y < q.Y) return -1;
                    if (w.Y > q.Y) return 1;
                    return 0;
                }
            });
        }

        private void _resizeThis(float sub)
        {
            if (_axis == ResizeAxis.X)
            {
                Width -= sub;
            }
            else
            {
                Height -= sub;
            }
        }

        private float _getDimension(int i)
        {
            if (_resizeType == ResizerShiftType.ByPosition)
            {
                if (i < _widgets.Count - 1)
                {
                    // ByPosition: the gap from this child's initial start to the next one's, e.g.
                    // starts 40 and 100 give 60, which includes any spacing.
                    return _axis == ResizeAxis.X ? _initPositions[i + 1].X - _initPositions[i].X : _initPositions[i + 1].Y - _initPositions[i].Y;
                }
                else
                {
                    if (i - 1 >= 0)
                    {
                        // Last child: from the far edge of the previous child's initial rectangle
                        // to this widget's far edge. A lone child counts the whole width or
                        // height.
                        return _axis == ResizeAxis.X ?
                            X + Width - (_initPositions[i - 1].X + _initPositions[i - 1].Width) :
                            Y + Height - (_initPositions[i - 1].Y + _initPositions[i - 1].Height);
                    }
                    else
                    {
                        return _axis == ResizeAxis.X ? Width : Height;
                    }
                }
            }
            else
            {
                // Otherwise the child's current width or height along the axis.
                return _axis == ResizeAxis.X ? _widgets[i].Width : _widgets[i].Height;
            }
        }

        private void _decreasePos(int i, float sub)
        {
            if (_axis == ResizeAxis.X)
            {
                _widgets[i].X -= sub;
            }
            else
            {
                _widgets[i].Y -= sub;
            }
        }
    }
}
