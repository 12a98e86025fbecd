/*
 * Draws one frame of an image resource into the widget's rectangle, with optional flips, rotation,
 * a scale grid and a colour tint. Markup attributes bind directly to the protected fields. The
 * image is fetched from ResourceManager by id, either once construction finishes or, when
 * lazy_image is set, on the first CreateGeometry call. Changing the id or assigning an Image
 * releases the held image and invalidates the view so geometry is rebuilt; destruction releases it
 * as well.
 */
using System;
using UnityEngine;
using Geom2d;
using Graphics;
using Animations;


namespace Gui
{
    [TypeName("image")]
    public class ImageWidget : CanvasElementWidget, IStaticGeometrySource
    {
        [BindAttribute("image")]
        protected string _imageId;

        [BindAttribute("image_frame")]
        protected uint _imageFrame;

        /// <summary>
        /// Frame grid the image is split into. Both default to 1 and reach the image only when
        /// LoadImage fetches it.
        /// </summary>
        [BindAttribute("image_cols")]
        protected uint _imageCols = 1;

        [BindAttribute("image_rows")]
        protected uint _imageRows = 1;

        [BindAttribute("horz_flip")]
        protected bool _horzFlip;

        [BindAttribute("vert_flip")]
        protected bool _vertFlip;

        [BindAttribute("rotate")]
        protected RotateDirection _rotateDirection;

        [BindAttribute("scale_grid")]
        protected ScaleGrid _scaleGrid = ScaleGrid.empty;

        [BindAttribute("image_adjust_color")]
        protected Color _imageAdjustColor = Color.white;

        /// <summary>
        /// When true, construction skips LoadImage, so the resource is first requested by
        /// CreateGeometry.
        /// </summary>
        [BindAttribute("lazy_image")]
        protected bool isLazyImage;

        /// <summary>
        /// Held image reference; FreeImage calls Release on it before it is replaced and on
        /// destroy.
        /// </summary>
        protected Image _image;

        public ImageWidget()
        { }

        /// <summary>
        /// Loads the image if it is still missing, then adds one frame quad for LocalRect mapped
        /// through transform and tinted with _imageAdjustColor. With no id or an invalid image,
        /// nothing is added.
        /// </summary>
        void IStaticGeometrySource.CreateGeometry(IStaticGeometryBuffer geometry, Matrix2D transform)
        {
            LoadImage();

            if (_image != null && _image.IsValid)
            {
                geometry.AddImageFrame(
                    transform.ApplyTo(LocalRect), _image, _image.GetFrameRect(_imageFrame),
                    _scaleGrid, _rotateDirection, _horzFlip, _vertFlip);
                
                geometry.SetColor(_imageAdjustColor);
            }
        }

        public Image Image
        {
            get
            { return _image; }
            set
            {
                FreeImage();
                _image = value;
                // Clearing the id stops LoadImage from replacing the assigned image with one
                // looked up by id.
                _imageId = null;

                InvalidateView();
            }
        }

        public string ImageId
        {
            get { return _imageId; }
            set
            {
                // The equality check avoids releasing the image when the same id is set again. The
                // new image is not fetched here; LoadImage fetches it on the next geometry build.
                if (_imageId != value)
                {
                    FreeImage();

                    _imageId = value;
                    InvalidateView();
                }
            }
        }

        public uint ImageCols
        {
            get { return _imageCols; }
            // Only invalidates. An image already loaded keeps the column count it was given in
            // LoadImage; the same holds for ImageRows.
            set
            {
                if (_imageCols != value)
                {
                    _imageCols = value;
                    InvalidateView();
                }
            }
        }

        public uint ImageRows
        {
            get { return _imageRows; }
            set
            {
                if (_imageRows != value)
                {
                    _imageRows = value;
                    InvalidateView();
                }
            }
        }

        public uint ImageFrame
        {
            get { return _imageFrame; }
            set
            {
                if (_imageFrame != value)
                {
                    _imageFrame = value;
                    InvalidateView();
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
                    InvalidateView();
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
                    InvalidateView();
                }
            }
        }

        public bool VertFlip
        {
            get { return _vertFlip; }
            set
            {
                if (_vertFlip != value)
                {
                    _vertFlip = value;
                    InvalidateView();
                }
            }
        }

        public RotateDirection RotateDirection
        {
            get { return _rotateDirection; }
            set
            {
                if (_rotateDirection != value)
                {
                    _rotateDirection = value;
                    InvalidateView();
                }
            }
        }

        public Color ImageColor
        {
            get { return _imageAdjustColor; }
            set
            {
                if (_imageAdjustColor != value)
                {
                    _imageAdjustColor = value;
                    InvalidateView();
                }
            }
        }

        private void FreeImage()
        {
            if (_image != null)
            {
                _image.Release();
                _image = null;
            }
        }

        /// <summary>
        /// Fetches only when nothing is held and an id is set, so repeated calls do nothing. The
        /// image gets the widget's column and row counts so GetFrameRect(_imageFrame) indexes that
        /// grid.
        /// </summary>
        protected void LoadImage()
        {
            if (_image == null && !String.IsNullOrEmpty(_imageId))
            {
                _image = ResourceManager.Singleton.GetImage(_imageId);
                _image.Cols = _imageCols;
                _image.Rows = _imageRows;
            }
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            // Applies the prototype named by Hint, if there is one, after the base hierarchy is
            // built.
            if (!string.IsNullOrEmpty(Hint)) {
                ApplyProto(Hint);
            }
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            // Eager loading; lazy images wait for CreateGeometry.
            if (!isLazyImage)
            {
                LoadImage();
            }
        }

        protected override void _OnDestroy()
        {
            base._OnDestroy();
            FreeImage();
        }
    }
}
