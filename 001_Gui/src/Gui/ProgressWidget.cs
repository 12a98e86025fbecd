/*
 * Draws a progress bar from one image resource: an "empty" frame over the whole widget and a
 * "full" frame limited to the filled part, plus an optional marker image centred on the fill edge.
 * Value is kept in 0..1, and a tween accessor lets the tween engine animate it as tween type
 * VALUE. OnUpdateView turns Value, the direction and the scale-grid insets into the fill-edge
 * position _valuePos. CreateGeometry then builds the fill rectangle and marker from that position,
 * so geometry reflects the last update. Frame indices still at the unset value 0xFFFF are picked
 * from the image's frame count on each update.
 */
using TweenEngine;
using Animations;
using Geom2d;
using Graphics;


namespace Gui
{
    /// <summary>
    /// Exposes ProgressWidget.Value under tween type VALUE (1); other types read and write nothing.
    /// Register installs it once, and every ProgressWidget constructor calls it.
    /// </summary>
    public class ProgressWidgetTweenAsseccor: TweenAccessor<ProgressWidget>
    {
        private static bool _registered = false;
        public static void Register()
        {
            if (!_registered)
            {
                _registered = true;
                Tween.RegisterAccessor(typeof(ProgressWidget), (TweenEngine.ITweenAccessor)(new ProgressWidgetTweenAsseccor()));
            }
        }

        public override int GetValues(ProgressWidget target, int tweenType, float[] returnValues)
        {
            switch (tweenType)
            {
                case (int)TweenType.VALUE:
                    returnValues[0] = target.Value;
                    return 1;
            }
            return 0;
        }

        public override void SetValues(ProgressWidget target, int tweenType, float[] newValues)
        {
            switch (tweenType)
            {
                case (int)TweenType.VALUE:
                    target.Value = newValues[0];
                    break;
            }
        }

        public enum TweenType
        {
            VALUE = 1
        }
    }
    
    [TypeName("progress")]
    public class ProgressWidget : CanvasElementWidget, IStaticGeometrySource
    {
        public enum FillDirection
        {
            right,
            left,
            up,
            down
        }

        protected string _imageId;
        protected Graphics.Image _image;

        /// <summary>
        /// 0xFFFF marks an index as unset; _initFrames replaces it based on the image's frame
        /// count, while explicitly set indices are kept.
        /// </summary>
        protected uint _emptyFrame = 0xFFFF;

        protected uint _fullFrame = 0xFFFF;

        protected FillDirection _direction;

        [BindAttribute("horz_flip")]
        protected bool _horzFlip = false;

        protected float _value;

        [BindAttribute("scale_grid")]
        protected ScaleGrid _scaleGrid = ScaleGrid.empty;

        /// <summary>
        /// Marker size. A non-zero width (left/right) or height (up/down) also compresses the
        /// fill-edge range in OnUpdateView so the marker stays inside the bar.
        /// </summary>
        [BindAttribute("mark_rect")]
        protected Rect _markRect = Rect.Empty;

        /// <summary>
        /// Added to the marker position; its x is negated when _horzFlip is set.
        /// </summary>
        [BindAttribute("mark_offset")]
        protected Vector _markOffset = Vector.Empty;

        protected string _markImageId;
        protected Graphics.Image _markImage;

        /// <summary>
        /// When true, the marker is added before the bars and so lies under them; otherwise it is
        /// added last, on top.
        /// </summary>
        [BindAttribute("mark_background")]
        protected bool _markBackground = false;

        /// <summary>
        /// Fill edge in local coordinates, written by OnUpdateView. CreateGeometry uses only x for
        /// right and left and only y for up and down.
        /// </summary>
        protected Vector _valuePos = Vector.Empty;

        /// <summary>
        /// Left and right fills only: when true, a non-zero value whose fill is narrower than the
        /// grid's left plus right insets still fills exactly that width; when false such a fill is
        /// dropped entirely.
        /// </summary>
        [BindAttribute("scale_grid_fill")]
        protected bool _scaleGridFill = true;

        public ProgressWidget()
        {
            _direction = FillDirection.right;
            _value = 0;
            ProgressWidgetTweenAsseccor.Register();
        }

        /// <summary>
        /// Returns early when there is no valid image, which also skips the marker.
        /// </summary>
        void IStaticGeometrySource.CreateGeometry(IStaticGeometryBuffer buffer, Matrix2D transform)
        {
            if (_image == null || !_image.IsValid)
            {
                return;
            }

            RectIndent scaleGrig = _scaleGrid.ToRectIndent();
            Rect fillRect = Rect.Empty;
            // Right fills from the left edge to x, left from x to Width, down from the top to y,
            // and up from y to Height.
            switch (_direction)
            {
                case FillDirection.right:
                    fillRect = new Rect(0, 0, _valuePos.x, Height);
                    break;
                case FillDirection.left:
                    fillRect = new Rect(_valuePos.x, 0, Width - _valuePos.x, Height);
                    break;
                case FillDirection.down:
                    fillRect = new Rect(0, 0, Width, _valuePos.y);
                    break;
                case FillDirection.up:
                    fillRect = new Rect(0, _valuePos.y, Width, Height - _valuePos.y);
                    break;
            }

            if (_markBackground)
            {
                AddMarkImageGeometry(buffer, transform);
            }

            Rect localRect = new Rect(0, 0, Width, Height);

            if (!localRect.IsEmpty && _image.HasFrame(_emptyFrame))
            {
                Rect frame = _image.GetFrameRect(_emptyFrame);
                if(_horzFlip)
                {
                    frame.HorzFlip();
                }

                // Without a scale grid the frame is mapped onto all of LocalRect and then clipped,
                // so the picture is cropped rather than squashed. The unclipped ImageRect is
                // released once the clipped copy exists.
                if (scaleGrig == RectIndent.Empty)
                {
                    Rect transformedRect = LocalRect;
                    transformedRect = transform.ApplyTo(transformedRect);
                    
                    ImageRect imageRect = new ImageRect(transformedRect, _image, frame);

                    ImageRect clippedImage = imageRect.Intersect(transform.ApplyTo(localRect));
                    imageRect.Release();

                    buffer.AddImage(clippedImage);
                }
                else
                {
                    Rect transformedRect = transform.ApplyTo(localRect);

                    // With a scale grid the frame is fitted into the target rectangle through the
                    // grid instead of cropped.
                    buffer.AddImageFrame(transformedRect, _image, frame, _scaleGrid);
                }
            }

            if (!fillRect.IsEmpty && _image.HasFrame(_fullFrame))
            {
                Rect frame = _image.GetFrameRect(_fullFrame);
                if (_horzFlip)
                {
                    frame.HorzFlip();
                }

                if (scaleGrig == RectIndent.Empty)
                {
                    Rect transformedRect = LocalRect;
                    transformedRect = transform.ApplyTo(transformedRect);

                    ImageRect imageRect = new ImageRect(transformedRect, _image, frame);

                    // Example: Width 200, right fill with x 50 keeps the left quarter of the full
                    // frame exactly where it sits in the complete image.
                    ImageRect clippedImage = imageRect.Intersect(transform.ApplyTo(fillRect));
                    imageRect.Release();

                    buffer.AddImage(clippedImage);
                }
                else
                {
                    Rect transformedRect = transform.ApplyTo(fillRect);

                    buffer.AddImageFrame(transformedRect, _image, frame, _scaleGrid);
                }
            }

            // Marker drawn over the bars.
            if (!_markBackground)
            {
                AddMarkImageGeometry(buffer, transform);
            }
        }

        [BindAttribute("empty_frame")]
        public uint EmptyFrameIdx
        {
            get { return _emptyFrame; }
            set
            {
                if (_emptyFrame != value)
                {
                    _emptyFrame = value;
                    this.InvalidateView();
                }
            }
        }

        [BindAttribute("full_frame")]
        public uint FullFrameIdx
        {
            get { return _fullFrame; }
            set
            {
                if (_fullFrame != value)
                {
                    _fullFrame = value;
                    this.InvalidateView();
                }
            }
        }

        [BindAttribute("image")]
        public string ImageId
        {
            get { return _imageId; }
            set
            {
                if (_imageId != value)
                {
                    _imageId = value;
                    if (_image != null)
                    {
                        _image.Release();
                        _image = null;
                    }
                    // Unlike ImageWidget, the image is fetched at once; a null or empty id leaves
                    // none held.
                    if (_imageId != null && _imageId != "")
                    {
                        _image = ResourceManager.Singleton.GetImage(_imageId);
                    }
                    InvalidateView();
                }
            }
        }

        public Graphics.Image Image
        {
            get { return _image; }
            set
            {
                if (_image != value)
                {
                    // Clearing the id keeps ImageId from naming a resource other than the one
                    // assigned.
                    _imageId = null;
                    if (_image != null)
                    {
                        _image.Release();
                        _image = null;
                    }
                    _image = value;
                    InvalidateView();
                }
            }
        }

        [BindAttribute("image_cols")]
        public uint ImageCols
        {
            // Reads and writes the held image directly, so an image must already be set; in
            // markup, image has to be applied before image_cols and image_rows.
            get { return _image.Cols; }
            set
            {
                if (_image.Cols != value)
                {
                    _image.Cols = value;
                    InvalidateView();
                }
            }
        }

        [BindAttribute("image_rows")]
        public uint ImageRows
        {
            get { return _image.Rows; }
            set
            {
                if (_image.Rows != value)
                {
                    _image.Rows = value;
                    InvalidateView();
                }
            }
        }

        [BindAttribute("direction")]
        public FillDirection Direction
        {
            get { return _direction; }
            set
            {
                if (_direction != value)
                {
                    _direction = value;
                    this.InvalidateView();
                }
            }
        }

        public bool HorzFlip
        {
            get { return _horzFlip; }
            set
            {
                if (_horzFlip != value)
                {
                    _horzFlip = value;
                    this.InvalidateView();
                }
            }
        }

        [BindAttribute("value")]
        public float Value
        {
            get { return _value; }
            set
            {
                // Clamped before comparing, so 1.3 becomes 1 and -0.2 becomes 0, and a write that
                // clamps to the current value does not invalidate.
                float clampedValue = UnityEngine.Mathf.Clamp01(value);
                if (_value != clampedValue)
                {
                    _value = clampedValue;
                    this.InvalidateView();
                }
            }
        }

        public ScaleGrid ScaleGrid
        {
            get { return _scaleGrid; }
            set
            {
                if (_scaleGrid != value)
                {
                    _scaleGrid = value;
                    this.InvalidateView();
                }
            }
        }

        [BindAttribute("mark_image")]
        public string MarkImageId
        {
            get { return _markImageId; }
            set
            {
                if (_markImageId != value)
                {
                    _markImageId = value;
                    if (_markImage != null)
                    {
                        _markImage.Release();
                        _markImage = null;
                    }
                    if (_markImageId != null && _markImageId != "")
                    {
                        _markImage = ResourceManager.Singleton.GetImage(_markImageId);
                    }
                    InvalidateView();
                }
            }
        }

        public Graphics.Image MarkImage
        {
            get { return _markImage; }
            set
            {
                if (_markImage != value)
                {
                    _markImageId = null;
                    if (_markImage != null)
                    {
                        _markImage.Release();
                        _markImage = null;
                    }
                    _markImage = value;
                    InvalidateView();
                }
            }
        }

        /// <summary>
        /// With two or more frames, empty defaults to frame 0 and full to frame 1. With exactly one
        /// frame, only full is set, to 0, so only the filled part draws. With no frames both keep
        /// 0xFFFF.
        /// </summary>
        private void _initFrames()
        {
            if (_image == null)
            {
                return;
            }
            uint framesCount = _image.FramesCount();
            if (_emptyFrame == 0xFFFF)
            {
                _emptyFrame = (uint)(framesCount > 1 ? 0 : 0xFFFF);
            }
            if (_fullFrame == 0xFFFF)
            {
                _fullFrame = (uint)(framesCount == 1 ? 0 : (framesCount > 1 ? 1 : 0xFFFF));
            }
        }

        protected override void _OnDestroy()
        {
            base._OnDestroy();
            if (_image != null)
            {
                _image.Release();
                _image = null;
            }
            if (_markImage != null)
            {
                _markImage.Release();
                _markImage = null;
            }
        }

        /// <summary>
        /// A valid image's frame size wins over the base size.
        /// </summary>
        public override Size GetActualSize()
        {
            if (_image == null || !_image.IsValid)
            {
                return base.GetActualSize();
            }
            return _image.FrameSize;
        }

        /// <summary>
        /// Computes _valuePos for CreateGeometry; with no valid image it stops after the base
        /// update, and frame defaults are resolved here first.
        /// </summary>
        public override void OnUpdateView()
        {
            base.OnUpdateView();

            if (_image == null || !_image.IsValid)
            {
                return;
            }

            _initFrames();

            RectIndent insets = _scaleGrid.ToRectIndent();
            // Combined fixed width of the grid's left and right borders, used as the smallest fill
            // for horizontal bars.
            float staticSize = insets.Left + insets.Right;

            switch (_direction)
            {
                case FillDirection.right:
                    {
                        int clampedValue = 0;
                        // Only strictly between 0 and 1 is the range compressed. Example: Width
                        // 200, mark width 20, value 0.25 gives 180 * 0.25 + 10 = 55 rather than
                        // 50, so the marker centre moves between 10 and 190. The int cast
                        // truncates.
                        if (_markRect.Width > 0f && _value > 0f && _value < 1f)
                        {
                            clampedValue = (int)((this.Width - _markRect.Width) * _value + _markRect.Width / 2);
                        }
                        else
                        {
                            clampedValue = (int)((float)this.Width * _value);
                        }
                        // Example with insets summing to 30: a raw edge of 12 becomes 30 if
                        // scale_grid_fill is set and value is above 0, otherwise 0, which leaves
                        // nothing filled.
                        _valuePos.x = clampedValue >= staticSize ? (float)clampedValue : _scaleGridFill && _value > 0 ? staticSize : 0;
                        _valuePos.y = this.Height / 2;
                    }
                    break;
                case FillDirection.left:
                    {
                        int clampedValue = 0;
                        if (_markRect.Width > 0f && _value > 0f && _value < 1f)
                        {
                            clampedValue = (int)((this.Width - _markRect.Width) * (1f - _value) + _markRect.Width / 2);
                        }
                        else
                        {
                            clampedValue = (int)((float)this.Width * (1 - _value));
                        }
                        // Here the filled width is Width minus x. Example: Width 200, value 0.05,
                        // insets 30: x is 190, fill 10 is under 30, so x becomes 170 with
                        // scale_grid_fill, otherwise 200.
                        _valuePos.x = (float)this.Width - clampedValue >= staticSize ? (float)clampedValue : _scaleGridFill && _value > 0 ? (float)this.Width - staticSize : (float)this.Width;
                        _valuePos.y = this.Height / 2;
                    }
                    break;
                case FillDirection.up:
                    {
                        _valuePos.x = this.Width / 2;
                        // Vertical bars use the same marker compression but have no minimum fill
                        // from the scale grid.
                        if (_markRect.Height > 0f && _value > 0f && _value < 1f)
                        {
                            _valuePos.y = (int)((this.Height - _markRect.Height) * (1f - _value) + _markRect.Height / 2);
                        }
                        else
                        {
                            _valuePos.y = (int)((float)this.Height * (1f - _value));
                        }
                    }
                    break;
                case FillDirection.down:
                    {
                        _valuePos.x = this.Width / 2;
                        if (_markRect.Height > 0f && _value > 0f && _value < 1f)
                        {
                            _valuePos.y = (int)((this.Height - _markRect.Height) * _value + _markRect.Height / 2);
                        }
                        else
                        {
                            _valuePos.y = (int)((float)this.Height * _value);
                        }
                    }
                    break;
            }
        }

        private void AddMarkImageGeometry(IStaticGeometryBuffer buffer, Matrix2D transform)
        {
            // Drawn only strictly between 0 and 1, so an empty or full bar shows no marker. The
            // rectangle is centred on _valuePos, shifted by _markOffset, and uses frame 0 of the
            // mark image.
            if (_markImage != null && _markImage.IsValid && _value > 0f && _value < 1f)
            {
                Rect rect = new Rect(_valuePos.x - _markRect.Width / 2 + (_horzFlip ? -_markOffset.x : _markOffset.x), _valuePos.y - _markRect.Height / 2 + _markOffset.y, _markRect.Width, _markRect.Height);
                buffer.AddImageFrame(
                    transform.ApplyTo(rect),
                    _markImage,
                        _markImage.GetFrameRect(0),
                    _scaleGrid, RotateDirection.None, _horzFlip, false
                );
            }
        }

        /// <summary>
        /// current is clamped to 0..max before dividing; a max of 0 sets Value to 0.
        /// </summary>
        public void setValues(int current, int max)
        {
            if (current > max)
            {
                current = max;
            }

            if (current < 0)
            {
                current = 0;
            }

            // Example: current 3, max 4 gives 0.75; current 5 and max 4 is cut to 4, giving 1.
            Value = max != 0 ? ((float) current / max) : 0f;
        }
    }
}
