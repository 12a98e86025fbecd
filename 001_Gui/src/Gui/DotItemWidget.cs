/*
 * Shows one dot in a scrollable list, drawing image frame 0 when its data is selected and frame 1
 * otherwise, and reports a tap on its touch area as a selection. DotItemData stores an integer
 * mask alongside the base item data.
 */
using System;
using UnityEngine;

namespace Gui
{
    public class DotItemWidget : ScrollableItemWidget
    {
        [BindWidget("image_dot")]
        ImageWidget _imageDot;
        [BindWidget("area_dot")]
        TouchAreaWidget _areaDot;

        public DotItemWidget()
            : base()
        { }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("DotItemWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            // Subscribed after construction, once the bound touch area exists; a tap raises the
            // base selection event.
            _areaDot.touched += _areaDot_touched;
        }

        void _areaDot_touched(TouchAreaWidget widget)
        {
            raiseSelectedEvent();
        }

        public override void Init(ScrollableItemData data, bool fullShow)
        {
            base.Init(data, fullShow);
            _imageDot.ImageFrame = (uint)(_data.isSelected() ? 0 : 1);
        }

        public override void OnSelect()
        {
            if (_data != null)
            {
                _imageDot.ImageFrame = (uint)(_data.isSelected() ? 0 : 1);
            }
        }
    }

    public class DotItemData : ScrollableItemData
    {
        public Int32 mask;
        public DotItemData(Int32 mask)
            : base()
        {
            this.mask = mask;
        }
    }
}
