/*
 * Styles a button from dot-separated words in its Hint: one color, dark or light, and mini.
 * _ConstructHierarchy parses the hint once and stores the result in _buttonColor, _isDark and
 * _isMini. It then sets the text border and disabled text colors, and applies the "CommonButton"
 * or "CommonButtonMini" proto. CreateGeometry reads the same fields later to pick one frame from a
 * grid image. If the "close_button" binding is set, the button gets a default close sound and
 * closes its enclosing Form when pressed.
 */
namespace Gui
{
    [TypeName(TYPENAME)]
    public class CommonButton: ButtonWidget
    {
        private const string TYPENAME = "CommonButton";

        /// <summary>
        /// When true, _OnConstructed fills in a default sound and OnPress closes the nearest
        /// ancestor Form.
        /// </summary>
        [BindAttribute("close_button")]
        protected bool _isCloseButton;

        protected Color     _buttonColor;
        protected bool      _isDark;
        protected bool      _isMini;

        /// <summary>
        /// CreateGeometry uses each member's integer value as the frame column, so Green is column
        /// 0 and Grey is column 4; reordering or inserting members changes the frame each color
        /// shows.
        /// </summary>
        public enum Color: int
        {
            Green,
            Yellow,
            Blue,
            Red,
            Grey,
        };

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            bool isDark = false;
            bool isMini = false;
            Color color = Color.Green;

            // Words are matched case-insensitively and unknown words are ignored; when two words
            // set the same thing, the later one wins. "Red.Dark.Blue" gives Blue and dark;
            // "dark.light" gives light, but "light.dark" gives dark.
            if (!string.IsNullOrEmpty(Hint))
            {
                string[] hints = Hint.Split('.');

                foreach(var val in hints)
                {
                    var valH = val.ToLower();

                    switch(valH)
                    {
                        case "dark":
                            isDark = true;
                            break;
                        case "mini":
                            isMini = true;
                            break;
                        case "light":
                            isDark = false;
                            break;

                        case "green":
                            color = Color.Green;
                            break;
                        case "yellow":
                            color = Color.Yellow;
                            break;
                        case "blue":
                            color = Color.Blue;
                            break;
                        case "red":
                            color = Color.Red;
                            break;
                        case "grey":
                            color = Color.Grey;
                            break;
                    }
                }
            }

            // Stored in fields because CreateGeometry, which runs after construction, needs the
            // same choices.
            _buttonColor = color;
            _isDark      = isDark;
            _isMini      = isMini;

            // Every Color member has a case here, so TextBorderColor is always set.
            switch (_buttonColor)
            {
                case Color.Green:
                    TextBorderColor = Common.Convert.ToColor(13102180);
                    break;
                case Color.Yellow:
                    TextBorderColor = Common.Convert.ToColor(16766604);
                    break;
                case Color.Blue:
                    TextBorderColor = Common.Convert.ToColor(9232375);
                    break;
                case Color.Red:
                    TextBorderColor = Common.Convert.ToColor(16162199);
                    break;
                case Color.Grey:
                    TextBorderColor = Common.Convert.ToColor(14079702);
                    break;
            }

            DisabledTextColor       = _isDark ? Common.Convert.ToColor(12632256) : Common.Convert.ToColor(4210752);
            DisabledTextBorderColor = _isDark ? Common.Convert.ToColor(3355443)  : Common.Convert.ToColor(15724527);

            // Mini buttons load a separate proto by adding "Mini" to the type name; color and dark
            // are not part of the proto name.
            string protoType = TYPENAME;

            if (_isMini)
                protoType += "Mini";

            ApplyProto(protoType);
        }

        protected override void CreateGeometry(IStaticGeometryBuffer geometry, Animations.Matrix2D transform)
        {
            // The image is a grid Cols wide: row 0 holds the normal frame for each color, and
            // Pressed shifts down one row. Disabled ignores color and uses the last cell of row 0
            // when light, or the last cell of the whole grid when dark. With Cols 6 and Rows 2,
            // pressed Blue is 2 + 6 = 8 and dark disabled is 6 * 2 - 1 = 11.
            if (_image != null && _image.IsValid)
            {
                uint index = (uint)_buttonColor;

                switch (_buttonState)
                {
                    case State.Pressed:
                        index += _image.Cols;
                        break;
                    case State.Disabled:
                        index = _isDark ? _image.Cols * _image.Rows - 1 : _image.Cols - 1;
                        break;
                }

                Geom2d.Rect frameRect = _image.GetFrameRect(index);
                Geom2d.Rect imageRect = frameRect;

                geometry.AddImageFrame(transform.ApplyTo(LocalRect), _image, imageRect,
                    _scaleGrid, _rotateDirection, _horzFlip, _vertFlip);

                geometry.SetColor(_imageColor);
            }
        }

        protected override void _OnConstructed()
        {
            // Only fills an empty sound, so a sound set explicitly on a close button is kept.
            if (_isCloseButton &&
                string.IsNullOrEmpty(sound))
            {
                sound = "click_close";
            }
        }

        public override void OnPress()
        {
            // base.OnPress runs first; if no Form ancestor is found, nothing is closed.
            base.OnPress();

            if (_isCloseButton)
            {
                Form form = this.FindAncestorByType<Form>();
                if (form != null)
                    CloseButtonWidget.TryCloseForm(form);
            }
        }
    }
}
