/*
 * Base dialog that fills the screen on the dialog layer and takes every touch. A tap anywhere or
 * the Escape key calls OnEscape, which destroys the form by default and which subclasses override
 * to report cancellation first. OnEscape fires only while the form's age is Constructed.
 */
using UnityEngine;
using Common;
using Logic;
using Gui;

namespace Gui
{
public abstract class SimpleDialogForm : HeroForm
{
    protected SimpleDialogForm()
    {
    }

    protected override void _Construct()
    {
        base._Construct();
        
        Layer = Layer.Dialog;
        AutoSize = WidgetAutoSize.Fill;
        WantTouches = true;
        ConsumeTouches = true;
    }

    private bool _isTapGesture = false;
    
    public override void HandleTouch (global::Touch touch)
    {
        base.HandleTouch(touch);

        if (_isTapGesture)
        {
            if (touch.type == TouchType.End)
            {
                if(GetAge() == Widget.Age.Constructed)
                    OnEscape();
                
                _isTapGesture = false;
            }
            else
            {
                // While a tap is being tracked, any touch other than End keeps it a tap only if
                // its type carries the Move or Hold bit. Otherwise tracking stops.
                _isTapGesture = (touch.type & (TouchType.Move | TouchType.Hold)) != 0;
            }
        }
        else if (touch.type == TouchType.Begin)
            _isTapGesture = touch.extent == 0;
    }
    
    public override void HandleKey(KeyCode Key)
    {
        base.HandleKey(Key);
        if(Key == KeyCode.Escape && GetAge() == Widget.Age.Constructed)
            OnEscape();
    }

    protected virtual void OnEscape()
    {
        Destroy();
    }
}
}
