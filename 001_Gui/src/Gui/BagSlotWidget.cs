/*
 * Shows one bag inventory slot. An inactive slot counts as locked: it shows background frame 1,
 * hides its border, highlight and count, refuses slot touches, and on release shows a hint that
 * the cells are locked.
 */
using Geom2d;
using Logic;

namespace Gui {
[TypeName("bag_slot")]
public class BagSlotWidget : ItemSlotWidget
{
    protected override void _ConstructHierarchy()
    {
        ApplyProto("BagSlotWidget");
    }

    [BindWidget("image_border")]
    protected ImageWidget _borderImage;

    public BagSlotWidget()
    {
        cellType = GameEnum.eInventoryType.INVENTORY_TYPE_BAG;
    }

    protected override void _updateSlotIndex()
    {
        base._updateSlotIndex();
        // The slot number shows only on an empty, active slot.
        _slotIndex.Visible = _itemProto == null && _isActive;
    }

    public override void OnUpdateView()
    {
        _bgImage.ImageFrame = _isActive ? 0u : 1u;
        _borderImage.Visible = _isActive;

        // hide all
        if (!_isActive)
        {
            _highlightImage.Visible = false;
            _borderImage_na.Visible = false;
            _numLabel.Visible = false;
        }
    }

    public override bool canTouchToSlot(Vector touchPos)
    {
        if (!_isActive)
            return false;

        return base.canTouchToSlot(touchPos);
    }

    /// <summary>
    /// When a touch that began on this slot ends or breaks on a locked slot, the hint is shown and
    /// the touch is not passed to the base class.
    /// </summary>
    public override void HandleTouch(Touch touch)
    {
        switch(touch.type)
        {
            case TouchType.End:
            case TouchType.Break:
                if(_touchBegin && _ShowBagTooltip())
                    return;
                break;
        }

        base.HandleTouch(touch);
    }

    /// <summary>
    /// Returns false for an active slot, so normal touch handling goes on.
    /// </summary>
    bool _ShowBagTooltip()
    {
        if(_isActive)
            return false;

        var hintForm = HintHelper.createHintForm(this);
        hintForm.SetHintedPos(ScreenPos);
        hintForm.addText(string.Empty, Graphics.HorzAlign.Center).TextId = "STUDIO_INVENTORY_BAG_LOCKED_CELLS_HINT";
        return true;
    }
}
}
