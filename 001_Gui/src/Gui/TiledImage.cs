/*
 * Fills the widget with copies of one image on a regular grid and can scroll them. Static geometry
 * lays out more tiles than the widget needs, while the dynamic pass clips to the widget and
 * translates everything by Offset, which OnUpdate advances by Velocity. Offset is kept within one
 * stride, so the oversized grid can shift without the tiles being rebuilt.
 */
using UnityEngine;
using Graphics;
using Geom2d;
using Rect = Geom2d.Rect;
using Animations;

namespace Gui {
    [TypeName( "TiledImage" )]
    public sealed class TiledImage : CanvasElementWidget, IStaticGeometrySource, IDynamicGeometrySource {
        private string imageId;
        private Image image;
        /// <summary>
        /// An all-zero value makes each tile take the widget's size, as the ImageSize getter
        /// returns.
        /// </summary>
        private Vector imageSize = Vector.Zero;
        private Vector offset = Vector.Empty;
        private Vector stride = Vector.Zero;

        public TiledImage() {
        }

        void IStaticGeometrySource.CreateGeometry( IStaticGeometryBuffer buffer, Matrix2D transform ) {
            if ( image != null && image.IsValid ) {
                Vector temp = ImageSize;

                // With a stride of zero in an axis, only one tile is made in that axis.
                int horzCount = ComputeTileCount( Width, stride.x );
                int vertCount = ComputeTileCount( Height, stride.y );

                for ( int i = 0; i < horzCount; ++i ) {
                    for ( int j = 0; j < vertCount; ++j ) {
                        Rect rect = Rect.Empty;
                        rect.X = stride.x * i;
                        rect.Y = stride.y * j;
                        // Tiles are ImageSize large and Stride apart, so they can overlap or leave
                        // gaps.
                        rect.Width = temp.x;
                        rect.Height = temp.y;

                        buffer.AddImage( transform.ApplyTo( rect ), image );
                    }
                }
            }
        }

        void IDynamicGeometrySource.UpdateGeometry( IDynamicGeometryBuffer buffer, Matrix2D transform ) {
            buffer.SetClipRect( transform.ApplyTo( LocalRect ) );
            // Scrolling only changes this translation, so the static tiles need no rebuild when
            // Offset moves.
            buffer.SetTransform( Matrix2D.Translate( offset ) );
        }

        [BindAttribute( "image" )]
        public string ImageId {
            get {
                return imageId;
            }
            set {
                if ( imageId != value ) {
                    imageId = value;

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

        [BindAttribute( "imageSize" )]
        public Vector ImageSize {
            get {
                Vector temp = imageSize;
                if ( temp == Vector.Zero ) {
                    temp = (Vector)Size;
                }
                return temp;
            }
            set {
                // Negative components become zero; only an all-zero value makes the getter fall
                // back to the widget's size.
                value.x = Mathf.Clamp( value.x, 0, float.MaxValue );
                value.y = Mathf.Clamp( value.y, 0, float.MaxValue );
                imageSize = value;
            }
        }

        [BindAttribute( "offset" )]
        public Vector Offset {
            get {
                return offset;
            }
            set {
                if ( stride.x > 0 ) {
                    // Wraps the offset into the range from minus stride to zero: with stride 30,
                    // an offset of 45 becomes -15 and -10 stays -10.
                    value.x = -Mathf.Repeat( -value.x, stride.x );
                }
                if ( stride.y > 0 ) {
                    value.y = -Mathf.Repeat( -value.y, stride.y );
                }
                offset = value;
            }
        }

        [BindAttribute( "stride" )]
        public Vector Stride {
            get {
                return stride;
            }
            set {
                value.x = Mathf.Clamp( value.x, 0, float.MaxValue );
                value.y = Mathf.Clamp( value.y, 0, float.MaxValue );
                stride = value;
            }
        }


        [BindAttribute( "velocity" )]
        public Vector Velocity { get; set; }

        protected override void _OnDestroy() {
            base._OnDestroy();

            ImageId = null;
        }
        public override void OnUpdate( float delta ) {
            base.OnUpdate( delta );
            if ( Velocity != Vector.Zero ) {
                // This goes through the Offset setter, so the accumulated offset keeps wrapping;
                // the step uses Time.deltaTime rather than the delta argument.
                Offset += Velocity * Time.deltaTime;
            }
        }
        private static int ComputeTileCount( float length, float stride ) {
            int count = 1;

            if ( stride > 0 ) {
                float divided = length / stride;
                // Gives 1 + floor + ceil of length / stride: with length 100 and stride 30 this is
                // 1 + 3 + 4 = 8 tiles.
                count += Mathf.FloorToInt( divided );
                count += Mathf.CeilToInt( divided );
            }

            return count;
        }
    }
}
