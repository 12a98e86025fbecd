/*
 * Popup over an item in the dialog layer, offering action, store and info buttons. The caller sets
 * its position and which buttons show, then subscribes to pressedAction or pressedInfo. Action and
 * store presses fire pressedAction and close the popup; the info press fires pressedInfo and
 * leaves it open. Touches pass through to the widgets below. After receiving a begin, the popup
 * closes on the first touch end or zero-extent move, and its handlers are cleared on destroy.
 */
using System;

namespace Gui
{
  [TypeName("info_btn")]
  public class InventoryUseButton : Form
  {
    public const string USE_AND_INFO = "info_use";
    public const string INFO_ONLY = "info";

    public enum ItemAction : int
    {
      ITEM_INFO = 0,
      ITEM_USE,
      ITEM_UNPACK,
      ITEM_CHARGE,
      ITEM_MOVE,
    }

    public event Action<InventoryUseButton> pressedAction = null;
    public event Action<InventoryUseButton> pressedInfo = null;

    [BindWidget("main_anchor")]
		private AnchorWidget	_mainAnchor;

    [BindWidget("action_buttons_anchor")]
		private AnchorWidget	_actionButtonsAnchor;

    [BindWidget("use_btn")]
    private ButtonWidget	_useBtn;

    [BindWidget("store_btn")]
    private ButtonWidget _storeBtn;

    [BindWidget("button_info")]
    private ButtonWidget _infoBtn;

    public InventoryUseButton() : base()
    {
      Layer = Layer.Dialog;
      _consumeTouches = false;
    }

    /// <summary>
    /// Until this popup sees a begin, no move or end closes it, so a touch already in progress when
    /// it opens can end without closing it.
    /// </summary>
    bool _beginTouchRecieved = false;
    public override void HandleTouch(Touch touch)
    {
      base.HandleTouch(touch);
      if (touch.type == TouchType.Begin)
      {
        _beginTouchRecieved = true;
      }
      if (_beginTouchRecieved && 
         ((touch.extent == 0.0f && touch.type == TouchType.Move) || touch.type == TouchType.End))
        Destroy();
    }

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("InventoryUseButton");
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();
      if (_useBtn != null) _useBtn.pressed += _OnButtonPressed;
      if (_storeBtn != null) _storeBtn.pressed += _OnButtonPressed;
      if (_infoBtn != null) _infoBtn.pressed += _OnButtonPressed;
    }

    protected override void _OnDestroy()
    {
      base._OnDestroy();
      // The events are nulled so the callers' handlers are released along with the popup.
      pressedAction = null;
      pressedInfo = null;
    }

    void _OnButtonPressed(ButtonWidget w)
    {
      if (w == _useBtn || w == _storeBtn)
      {
        if (pressedAction != null)
        {
          pressedAction(this);
        }
        Destroy();
      }
      else if (w == _infoBtn)
      {
        if (pressedInfo != null)
        {
          pressedInfo(this);
        }
      }
    }

    public void SetPos(Geom2d.Vector pos)
    {
      _mainAnchor.Position = pos;
			// A negative x shifts the action buttons right by 20 minus x; for example, x of -50
			// gives an offset of 70. A positive x leaves the existing offset.
			if (pos.x < 0) _actionButtonsAnchor.AnchorOffset = new Geom2d.Vector (20 - pos.x, 0);
    }

    public void SetShowActionButton(ItemAction itemAction)
    {
      // ITEM_INFO and any other value hide both buttons. ITEM_MOVE shows only the store button,
      // and the remaining actions show the use button with their own text id.
      switch (itemAction)
      {
				case ItemAction.ITEM_USE:
					_useBtn.Visible = true;
					_storeBtn.Visible = false;
					_useBtn.TextId = "LABEL_USE";
					break;
				case ItemAction.ITEM_UNPACK:
					_useBtn.Visible = true;
					_storeBtn.Visible = false;
					_useBtn.TextId = "UNPACK_ITEM";
					break;
				case ItemAction.ITEM_CHARGE:
					_useBtn.Visible = true;
					_storeBtn.Visible = false;
					_useBtn.TextId = "CHARGE_ITEM";
					break;
				case ItemAction.ITEM_MOVE:
					_useBtn.Visible = false;
					_storeBtn.Visible = true;
					break;
				default:
					_useBtn.Visible = false;
					_storeBtn.Visible = false;
					break;
      }
    }

    public void SetShowInfoButton(bool val)
    {
      _infoBtn.Visible = val;
    }

  }// InventoryUseButton class
}// namespace Gui
