/*
 * Draws an image frame with its scale grid, rotate direction, flips and adjust color, but lets
 * outside code take over the transform applied on each dynamic update.
 */
using Animations;
using Geom2d;
using Graphics;

namespace Gui {
    [TypeName( "transform_image" )]
    public class TransformImageWidget : ImageWidget, IStaticGeometrySource, IDynamicGeometrySource {

        public System.Action<IDynamicGeometryBuffer, Matrix2D> transformDelegate;
        public TransformImageWidget() {

        }

        // IStaticGeometrySource implementation
        void IStaticGeometrySource.CreateGeometry( IStaticGeometryBuffer geometry, Matrix2D transform ) {
            LoadImage();
            if ( _image != null && _image.IsValid ) {
                geometry.AddImageFrame(
                    LocalRect, _image, _image.GetFrameRect( _imageFrame ),
                    _scaleGrid, _rotateDirection, _horzFlip, _vertFlip );
                geometry.SetColor( _imageAdjustColor );
            }
        }

        // IDynamicGeometrySource implementation
        void IDynamicGeometrySource.UpdateGeometry( IDynamicGeometryBuffer buffer, Matrix2D transform ) {

            // When a delegate is set, it alone decides what reaches the buffer; otherwise the
            // incoming transform is passed through.
            if ( transformDelegate != null ) {
                transformDelegate( buffer, transform );
            } else {
                buffer.SetTransform( transform );
            }
        }
    }
}
