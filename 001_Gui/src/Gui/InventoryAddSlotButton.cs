/*
 * Add-slot button that draws an extra image frame over the base button. The frame is chosen by the
 * back state (Blue by default, set from markup or SetBackState), or by a fixed frame while the
 * button is pressed.
 */
using UnityEngine;

namespace Gui
{
  [TypeName("add_slot_button")]
  public class InventoryAddSlotButton : ButtonWidget
  {
    [BindAttribute("back_state")]
    private InventoryButtonBackState _backState = InventoryButtonBackState.Blue;
    
    public InventoryAddSlotButton() : base()
    {
    }

    public void SetBackState(InventoryButtonBackState state)
    {
      // An unchanged state returns early to avoid a needless redraw; a change calls
      // InvalidateState so the frame is redrawn.
      if (_backState == state) // state is already set, don't need additional changes
      {
        return;
      }
      _backState = state;
      InvalidateState();
    }

    public InventoryButtonBackState GetBackState()
    {
      return _backState;
    }

    protected override void CreateGeometry(IStaticGeometryBuffer geometry, Animations.Matrix2D transform)
    {
      base.CreateGeometry(geometry, transform);
      if (_image != null && _image.IsValid)
      {
        uint stateIndex = 0;
        // When not pressed, the frame index is the back state's numeric value; when pressed, it is
        // the Pressed state's value plus one.
        if (GetState() == State.Pressed)
        {
          stateIndex = (uint)GetState() + 1; // go to next index into IconBackgroundStateIndexes (there is only 3 icons Blue, Green, Red)
        }
        else
        {
          stateIndex = (uint)GetBackState();
        }
        Geom2d.Rect frameRect = _image.GetFrameRect(stateIndex);
        Geom2d.Rect textureUV = frameRect;

        geometry.AddImageFrame(transform.ApplyTo(LocalRect), _image, textureUV, _scaleGrid);
      }
    }

  }// InventoryAddSlotButton class
}// namespace Gui
