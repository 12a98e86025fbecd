/*
 * Makes the image pulse. Each time the dynamic geometry is transformed, a time counter advances by
 * the frame delta and wraps at scale_period. The transform is then multiplied by a uniform scale
 * around scale_center of 1 + sin(2π·time/period)·amplitude. With amplitude 0 the transform passes
 * through unchanged and time does not advance.
 */
using UnityEngine;
using Geom2d;
using Graphics;
using Animations;

namespace Gui
{
    [TypeName("scaled_image")]
    public sealed class ScaledImageWidget: TransformImageWidget
    {
        public ScaledImageWidget()
        {
        }

        [BindAttribute("scale_amplitude")]
        private float _scaleAmplitude = 0.0f;

        [BindAttribute("scale_period")]
        private float _scalePeriod = 1.0f;

        [BindAttribute("scale_center")]
        private Vector _scaleCenter = Vector.Empty;

        private float time = 0.0f;

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            this.transformDelegate += this._ScaleGeometry;
        }

        private void _ScaleGeometry(IDynamicGeometryBuffer buffer, Matrix2D transform)
        {
            if(_scaleAmplitude != 0)
            {
                // The increment updates time before Repeat overwrites it with the wrapped value in
                // 0..period.
                time = Mathf.Repeat(time += UnityEngine.Time.deltaTime, _scalePeriod);
                // Example: amplitude 0.1, period 2, time 0.5 gives sin(π/2) = 1 and a scale of
                // 1.1; at time 1.5 it is 0.9.
                var scaleCoef = 1.0f + Mathf.Sin(time * 2 * Mathf.PI/ (_scalePeriod)) * _scaleAmplitude;
                transform = transform.Mult(Matrix2D.PivotScale(_scaleCenter.x, _scaleCenter.y, scaleCoef, scaleCoef));
            }
            buffer.SetTransform(transform);
        }
    }
}
