/*
 * Surrounds an inner rectangle with four touch areas (top, left, right, bottom) built from the
 * OuterRectTouchCatcherWidget prototype, so touches outside that rectangle are caught. Each area's
 * touched, released, tapped and longHold events are forwarded to this widget's event of the same
 * name, with the area that fired as the argument. Setting InnerRect resizes and moves the areas.
 * The same layout is applied once after construction, when the bound areas exist.
 */
using System;
using Geom2d;

namespace Gui
{
    [TypeName("outer_rect_touch_catcher")]
    public sealed class OuterRectTouchCatcherWidget: AnchorWidget
    {

        public OuterRectTouchCatcherWidget()
        {
        }

        public event Action<TouchAreaWidget> touched;
        public event Action<TouchAreaWidget> released;
        public event Action<TouchAreaWidget> tapped;
        public event Action<TouchAreaWidget> longHold;

        /// <summary>
        /// Bound by name from the prototype's children. Any area that is missing is skipped by both
        /// subscription and layout.
        /// </summary>
        [BindWidget("top")]
        TouchAreaWidget _top;

        [BindWidget("left")]
        TouchAreaWidget _left;

        [BindWidget("right")]
        TouchAreaWidget _right;

        [BindWidget("bottom")]
        TouchAreaWidget _bottom;

        Rect _innerRect = default(Rect);

        [BindAttribute("inner_rect")]
        public Rect InnerRect
        {
            get
            {
                return _innerRect;
            }
            set
            {
                // If the areas are not bound yet, the null checks in _updateInnerRect leave only
                // the stored value, which _OnConstructed applies later.
                _innerRect = value;
                _updateInnerRect();
            }
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            this.ApplyProto("OuterRectTouchCatcherWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            _subscribeTouches();

            _updateInnerRect();
        }

        /// <summary>
        /// Each forwarder reads the outer event when it fires, so handlers added to this widget
        /// after subscription still get touches. Each call adds another set of forwarders, so
        /// calling it twice would deliver every event twice.
        /// </summary>
        public void _subscribeTouches()
        {
            if (_top != null)
            {
                _top.touched    += delegate(TouchAreaWidget widget) { if (touched    != null) touched(widget);    };
                _top.released   += delegate(TouchAreaWidget widget) { if (released   != null) released(widget);   };
                _top.tapped     += delegate(TouchAreaWidget widget) { if (tapped     != null) tapped(widget);     };
                _top.longHold   += delegate(TouchAreaWidget widget) { if (longHold   != null) longHold(widget);   };
            }

            if (_left != null)
            {
                _left.touched   += delegate(TouchAreaWidget widget) { if (touched  != null)  touched(widget);      };
                _left.released  += delegate(TouchAreaWidget widget) { if (released != null)  released(widget);     };
                _left.tapped    += delegate(TouchAreaWidget widget) { if (tapped   != null)  tapped(widget);       };
                _left.longHold  += delegate(TouchAreaWidget widget) { if (longHold != null)  longHold(widget);     };
            }

            if (_right != null)
            {
                _right.touched  += delegate(TouchAreaWidget widget) { if (touched  != null) touched(widget);       };
                _right.released += delegate(TouchAreaWidget widget) { if (released != null) released(widget);      };
                _right.tapped   += delegate(TouchAreaWidget widget) { if (tapped   != null) tapped(widget);        };
                _right.longHold += delegate(TouchAreaWidget widget) { if (longHold != null) longHold(widget);      };
            }

            if (_bottom != null)
            {
                _bottom.touched  += delegate(TouchAreaWidget widget) { if (touched  != null) touched(widget);       };
                _bottom.released += delegate(TouchAreaWidget widget) { if (released != null) released(widget);      };
                _bottom.tapped   += delegate(TouchAreaWidget widget) { if (tapped   != null) tapped(widget);        };
                _bottom.longHold += delegate(TouchAreaWidget widget) { if (longHold != null) longHold(widget);      };
            }
        }

        /// <summary>
        /// Example with InnerRect X 100, Y 50, Width 200, Height 80: top gets height 50; left sits
        /// at y 50 with width 100 and height 80; right sits at y 50 with height 80. Right and
        /// bottom are placed horizontally and vertically only through AnchorMargin from
        /// InnerRect.Pt11, so the rest of their extent comes from the prototype's anchoring.
        /// </summary>
        public void _updateInnerRect()
        {
            if (_top != null)
            {
                _top.Height = InnerRect.Y;
            }

            if (_left != null)
            {
                _left.Y = InnerRect.Y;
                _left.Width = InnerRect.X;
                _left.Height = InnerRect.Height;
            }

            if (_right != null)
            {
                _right.Y = InnerRect.Y;
                _right.Height = InnerRect.Height;
                _right.AnchorMargin = new RectIndent(InnerRect.Pt11.x,0,0,0);
            }

            if (_bottom != null)
            {
                _bottom.AnchorMargin = new RectIndent(0,0,InnerRect.Pt11.y,0);
            }
        }
    }
}
