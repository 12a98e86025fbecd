/*
 * Base for the pooled view of one entry: containers bind data with Init, unbind it with Clear and
 * hear clicks through selected, whose handlers are dropped on destroy.
 */
using Geom2d;
using System;

namespace Gui
{
    public abstract class ScrollableItemWidget : Widget
    {
        public ScrollableItemWidget()
        {
            selected = null;
        }
        protected override void _OnDestroy()
        {
            base._OnDestroy();

            selected = null;
        }

        protected ScrollableItemData _data = null;

        public event Action<ScrollableItemWidget, ScrollableItemData> selected;
        public abstract void OnSelect();

        protected void raiseSelectedEvent()
        {
            // Raised only for enabled data; Init must have bound _data before this runs while a
            // handler is attached.
            if (selected != null && _data.Enabled)
                selected(this, _data);
        }
        protected void raiseUnselectEvent()
        {
            if (selected != null)
                selected(this, null);
        }

        public virtual void Clear()
        {
            _data = null;
        }

        public virtual void Init(ScrollableItemData data, bool fullShow)
        {
            _data = data;
        }
        public ScrollableItemData getData()
        {
            return _data;
        }
    }
}
