/*
 * Base for the data behind one scrollable entry: it holds an Enabled flag that starts true, a
 * selection state and a current size, which the containers enlarge to at least their item size.
 */
using Geom2d;
using UnityEngine;

namespace Gui
{
    public abstract class ScrollableItemData
    {
        public ScrollableItemData()
        {
            Enabled = true;
        }

        public bool Enabled { get; set; }

        protected bool _selected = false;
        protected Size _currentSize = Size.Empty;


        public virtual Size GetCurSize()
        {
            return _currentSize;
        }
        public void SetCurSize(Size currentSize)
        {
            _currentSize = currentSize;
        }

        public virtual bool isSelected()
        {
            return _selected;
        }
        public virtual void SetSelection(bool selected)
        {
            _selected = selected;
        }
    }
}
