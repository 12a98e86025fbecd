/*
 * Marks a screen area during the tutorial with a highlight, an optional button and an icon. Spawn
 * picks a layout variant from the arrow direction and the button and small flags, and records them
 * so CheckType can tell whether an existing widget fits a new request. Init places the widget over
 * a given rectangle and sets visibility, the highlight and the icon frame. Callers hook the
 * optional button through the subscribe pair.
 */
using Gui;
using Gui.Animation;
using Logic;
using Logic.ProtocolModels;
using Common;

namespace Gui
{
    [TypeName("tutorial_select")]
    public sealed class TutorialSelectWidget : AnchorWidget
    {
        public TutorialSelectWidget()
        {
        }

        public static TutorialSelectWidget Spawn(Logic.Tutorial.ArrowDirection arrowDirection, bool isButton, bool isSmall)
        {
            // The prototype name is the base name, the direction name and a suffix; isButton wins
            // over isSmall, so both true still gives the Button variant.
            var widget = Widget.Spawn<TutorialSelectWidget>("TutorialSelectWidget" + arrowDirection + (isButton ? "Button" : isSmall ? "Small" : string.Empty));
            widget._direction = arrowDirection;
            widget._isButton = isButton;
            widget._isSmall = isSmall;
            return widget;
        }
        
        [BindWidget("select")]
        private AnimableWidget _select;

        [BindWidget("button")]
        private ButtonWidget _button;

        [BindWidget("icon")]
        private ImageWidget _icon;

        private Logic.Tutorial.ArrowDirection _direction;
        private bool _isButton;
        private bool _isSmall;

        public bool CheckType(Logic.Tutorial.ArrowDirection arrowDirection, bool isButton, bool isSmall)
        {
            return _direction == arrowDirection && _isButton == isButton && _isSmall == isSmall;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            // The prototype is taken from Hint rather than from a fixed name.
            ApplyProto(Hint);
        }

        public void Init(Logic.Tutorial.TutorialButtonType buttonType, Geom2d.Rect rect, bool hide, bool showSelect)
        {
            Visible = !hide;
            Rect = rect;
            _select.Visible = showSelect;
            if (_icon != null)
            {
                // The icon frame is the numeric value of the button type; variants without an icon
                // skip this.
                _icon.ImageFrame = (uint)buttonType;
            }
        }

        public void ButtonPressedSubscribe(System.Action<ButtonWidget> action)
        {
            // Variants without a button ignore the subscription.
            if (_button != null)
            {
                _button.pressed += action;
            }
        }

        public void ButtonPressedUnsubscribe(System.Action<ButtonWidget> action)
        {
            if (_button != null)
            {
                _button.pressed -= action;
            }
        }        
    }
}
