/*
 * Draws an image as a nine-part frame whose center and edges are repeated rather than stretched.
 * The scale grid splits frame 0 of the image into four corners, four edges and a center, using one
 * border on the image frame and another in widget space. Static geometry places the center tiles,
 * then the left and right columns, then the top and bottom rows, and finally the corners, clipping
 * the last tile in each direction to the space left. Dynamic geometry only clips to the widget's
 * rect. The image is held by id and released when the id changes or the widget is destroyed.
 */
using System;
using UnityEngine;
using Graphics;
using Geom2d;
using Rect = Geom2d.Rect;
using Animations;

namespace Gui {
    [TypeName( "tiled_grid_image" )]
    public class TiledGridImage : CanvasElementWidget, IStaticGeometrySource, IDynamicGeometrySource {
        private string imageId;
        private Image image;
        private ScaleGrid scaleGrid = ScaleGrid.empty;

        public TiledGridImage() {
        }

        void IStaticGeometrySource.CreateGeometry( IStaticGeometryBuffer buffer, Matrix2D transform ) {
            if ( image != null && image.IsValid ) {
                var imgrect = image.GetFrameRect( 0 );
                // slice is the border cut from the image frame; mediumIndent is the border used in
                // widget space and sets the thickness of the edges and corners drawn.
                var slice = scaleGrid.ToRectIndent( (Vector)image.FrameSize );
                var mediumIndent = scaleGrid.ToRectIndent();
                // The center cell of the grid; its width and height are the widget-space stride of
                // each tile.
                var centerRect = new Rect( Vector.Zero, scaleGrid.size );
                centerRect -= mediumIndent;
                // imgrect becomes the center part of the image frame, the source for every center
                // tile.
                imgrect -= slice;
                // The space for the tiled center once the fixed borders are taken out of the
                // widget size.
                float sliceWidth = Width - mediumIndent.left - mediumIndent.right;
                float sliceHeight = Height - mediumIndent.top - mediumIndent.bottom;

                int xcount = ComputeTileCount( sliceWidth, centerRect.Width );
                int ycount = ComputeTileCount( sliceHeight, centerRect.Height );
                Rect srcRect = Rect.Empty;
                Rect dstRect = imgrect;
                for ( int x = 0; x < xcount; ++x ) {
                    srcRect.X = centerRect.Width * x;
                    // Each tile samples from the center's top-left, and a partial tile takes only
                    // the image part matching the remaining length, scaled by FrameWidth /
                    // scaleGrid.size.x. Example: size.x 30, borders 10 and 10, FrameWidth 60, a
                    // 20-pixel center, widget width 45: sliceWidth 25 gives 3 tiles at x 10, 20
                    // and 30 with widths 10, 10 and 5, and the last samples min(20, 5*60/30) = 10
                    // pixels.
                    dstRect.Width = Math.Min( imgrect.Width, ( sliceWidth - srcRect.X ) * image.FrameWidth / scaleGrid.size.x );
                    srcRect.Width = Math.Min( centerRect.Width, sliceWidth - srcRect.X );
                    srcRect.X += centerRect.X;
                    dstRect.Height = imgrect.Height;
                    for ( int y = 0; y < ycount; ++y ) {
                        srcRect.Y = centerRect.Height * y;
                        dstRect.Height = Math.Min( imgrect.Height, ( sliceHeight - srcRect.Y ) * image.FrameHeight / scaleGrid.size.y );
                        srcRect.Height = Math.Min( centerRect.Height, sliceHeight - srcRect.Y );
                        srcRect.Y += centerRect.Y;
                        // The first argument, moved by the transform, is the placement in the
                        // widget; the third is the part of the image to draw.
                        buffer.AddImage( transform.ApplyTo( srcRect ), image, dstRect );
                    }
                }

                // The side strips start below the frame's top border and are as tall as the center
                // part.
                var leftRect = image.GetFrameRect( 0 );
                leftRect.Y += slice.top;
                leftRect.Width = slice.left;
                leftRect.Height = imgrect.Height;
                var rightRect = image.GetFrameRect( 0 );
                rightRect.X += rightRect.Width - slice.right;
                rightRect.Y += slice.top;
                rightRect.Width = slice.right;
                rightRect.Height = imgrect.Height;
                for ( int y = 0; y < ycount; ++y ) {
                    srcRect = Rect.Empty;
                    srcRect.X = 0;
                    srcRect.Y = centerRect.Height * y;
                    // Both side columns use the clipped height of the matching center row, so the
                    // last edge tile lines up with the last center tile.
                    leftRect.Height = Math.Min( imgrect.Height, ( sliceHeight - srcRect.Y ) * image.FrameHeight / scaleGrid.size.y );
                    srcRect.Height = Math.Min( centerRect.Height, sliceHeight - srcRect.Y );
                    srcRect.Y += centerRect.Y;
                    srcRect.Width = mediumIndent.left;
                    buffer.AddImage( transform.ApplyTo( srcRect ), image, leftRect );
                    // The right column sits flush with the widget's right edge.
                    srcRect.X = Width - mediumIndent.right;
                    rightRect.Height = leftRect.Height;
                    srcRect.Width = mediumIndent.right;
                    buffer.AddImage( transform.ApplyTo( srcRect ), image, rightRect );
                }

                // The top and bottom strips start right of the left border and are as wide as the
                // center part.
                var topRect = image.GetFrameRect( 0 );
                topRect.X += slice.left;
                topRect.Width = imgrect.Width;
                topRect.Height = slice.top;
                var bottomRect = image.GetFrameRect( 0 );
                bottomRect.X += slice.left;
                bottomRect.Y += bottomRect.Height - slice.bottom;
                bottomRect.Width = imgrect.Width;
                bottomRect.Height = slice.bottom;
                for ( int x = 0; x < xcount; ++x ) {
                    srcRect = Rect.Empty;
                    srcRect.X = centerRect.Width * x;
                    srcRect.Y = 0;
                    // This is clipped like the center columns, so each edge tile matches the
                    // center tile beside it.
                    topRect.Width = Math.Min( imgrect.Width, ( sliceWidth - srcRect.X ) * image.FrameWidth / scaleGrid.size.x );
                    srcRect.Width = Math.Min( centerRect.Width, sliceWidth - srcRect.X );
                    srcRect.X += centerRect.X;
                    srcRect.Height = mediumIndent.top;
                    buffer.AddImage( transform.ApplyTo( srcRect ), image, topRect );
                    srcRect.Y = Height - mediumIndent.bottom;
                    bottomRect.Width = topRect.Width;
                    srcRect.Height = mediumIndent.bottom;
                    buffer.AddImage( transform.ApplyTo( srcRect ), image, bottomRect );
                }

                // Corners are drawn once at a fixed size and are never tiled.
                Rect leftTopRect = image.GetFrameRect( 0 );
                leftTopRect.Width = slice.left;
                leftTopRect.Height = slice.top;
                Rect rightTopRect = image.GetFrameRect( 0 );
                rightTopRect.X += rightTopRect.Width - slice.right;
                rightTopRect.Width = slice.right;
                rightTopRect.Height = slice.top;
                Rect leftBottomRect = image.GetFrameRect( 0 );
                leftBottomRect.Y += leftBottomRect.Height - slice.bottom;
                leftBottomRect.Width = slice.left;
                leftBottomRect.Height = slice.bottom;
                Rect rightBottomRect = image.GetFrameRect( 0 );
                rightBottomRect.X += rightBottomRect.Width - slice.right;
                rightBottomRect.Y += rightBottomRect.Height - slice.bottom;
                rightBottomRect.Width = slice.right;
                rightBottomRect.Height = slice.bottom;

                // srcRect is reused around the widget in the order top-left, top-right,
                // bottom-right, bottom-left, with each step changing only the coordinates that
                // differ, so this order must be kept.
                srcRect = Rect.Empty;
                srcRect.Width = mediumIndent.left;
                srcRect.Height = mediumIndent.top;
                buffer.AddImage( transform.ApplyTo( srcRect ), image, leftTopRect );
                srcRect.X = Width - mediumIndent.right;
                srcRect.Width = mediumIndent.right;
                srcRect.Height = mediumIndent.top;
                buffer.AddImage( transform.ApplyTo( srcRect ), image, rightTopRect );
                srcRect.Y = Height - mediumIndent.bottom;
                srcRect.Width = mediumIndent.right;
                srcRect.Height = mediumIndent.bottom;
                buffer.AddImage( transform.ApplyTo( srcRect ), image, rightBottomRect );
                srcRect.X = 0;
                srcRect.Width = mediumIndent.left;
                srcRect.Height = mediumIndent.bottom;
                buffer.AddImage( transform.ApplyTo( srcRect ), image, leftBottomRect );
            }
        }

        void IDynamicGeometrySource.UpdateGeometry( IDynamicGeometryBuffer buffer, Matrix2D transform ) {
            // Dynamic updates only set the clip to the widget's rect.
            buffer.SetClipRect( transform.ApplyTo( LocalRect ) );
        }

        [BindAttribute( "image" )]
        public string ImageId {
            get {
                return imageId;
            }
            set {
                if ( imageId != value ) {
                    imageId = value;

                    // The previous image is released before another is fetched; a null or empty id
                    // leaves no image, and then nothing is drawn.
                    if ( image != null ) {
                        image.Release();
                        image = null;
                    }

                    if ( !string.IsNullOrEmpty( imageId ) ) {
                        image = ResourceManager.Singleton.GetImage( imageId );
                    }
                }
            }
        }

        [BindAttribute( "scaleGrid" )]
        public ScaleGrid ScaleGrid {
            get {
                return scaleGrid;
            }
            set {
                if ( scaleGrid != value ) {
                    scaleGrid = value;
                    InvalidateView();
                }
            }
        }

        protected override void _OnDestroy() {
            base._OnDestroy();

            // Clearing the id releases the held image.
            ImageId = null;
        }

        /// <summary>
        /// Returns ceil(length / stride), or 1 when stride is zero or negative; 25 over 10 gives 3,
        /// and a length of zero gives 0 tiles.
        /// </summary>
        private static int ComputeTileCount( float length, float stride ) {
            int count = 1;

            if ( stride > 0 ) {
                float divided = length / stride;
                count = Mathf.CeilToInt( divided );
            }

            return count;
        }
    }
}
