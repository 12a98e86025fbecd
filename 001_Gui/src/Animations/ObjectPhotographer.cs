/*
 * Makes grayscale or tinted copies of a texture region by running a 4x4 color matrix over it as an
 * image effect. The effect writes into a render texture rect of the same size obtained from
 * RenderManager. Each operation comes in two forms: one returns the new texture rect, and the
 * other stores it into a geometry snapshot through SetTextureRect.
 */
using UnityEngine;

namespace Animations
{
    class ObjectPhotographer
    {
	    public ObjectPhotographer()
	    {
	    }

        /// <summary>
        /// Every color row holds the Rec. 601 luminance weights, so red, green and blue all become
        /// one weighted sum, while the alpha row and column stay identity; for example, pure red
        /// (1,0,0) maps to (0.299,0.299,0.299).
        /// </summary>
        protected static Matrix4x4 GrayscaleTransform()
        {
            float [] luminance = new float[] { 0.299f, 0.587f, 0.114f };

            Matrix4x4 mat = Matrix4x4.identity;

            mat.m00 = luminance [0]; mat.m01 = luminance [1]; mat.m02 = luminance [2];
            mat.m10 = luminance [0]; mat.m11 = luminance [1]; mat.m12 = luminance [2];
            mat.m20 = luminance [0]; mat.m21 = luminance [1]; mat.m22 = luminance [2];

            return mat;
        }

        /// <summary>
        /// A diagonal matrix that scales each channel, alpha included, by the matching component of
        /// the color.
        /// </summary>
        protected static Matrix4x4 ColorizeTransform(Color color)
        {
            Matrix4x4 mat = Matrix4x4.identity;

            mat.m00 = color.r;
            mat.m11 = color.g;
            mat.m22 = color.b;
            mat.m33 = color.a;

            return mat;
        }

        public static void MakeGray(ITextureRect srcImage, Gui.GeometrySnapshot dstSnapshot)
        {
            var dstImage = MakeGray(srcImage);

            dstSnapshot.SetTextureRect(dstImage);
        }

        public static ITextureRect MakeGray(ITextureRect srcImage)
        {
            return ApplyColorTransform(srcImage, GrayscaleTransform());
        }

        public static void MakeColoredGray(ITextureRect srcImage, Color color, Gui.GeometrySnapshot dstSnapshot)
        {
            var dstImage = MakeColoredGray(srcImage, color);

            dstSnapshot.SetTextureRect(dstImage);
        }

        public static ITextureRect MakeColoredGray(ITextureRect srcImage, Color color)
        {
            // In the product, each luminance row is scaled by color.r, color.g and color.b, so a
            // gray level of 0.5 under color (1,0.5,0) gives (0.5,0.25,0).
            return ApplyColorTransform(srcImage, ColorizeTransform(color) * GrayscaleTransform());
        }

        public static void ApplyColorTransform(ITextureRect srcImage, Gui.GeometrySnapshot dstSnapshot, Matrix4x4 cTransform)
        {
            var dstImage = ApplyColorTransform(srcImage, cTransform);

            dstSnapshot.SetTextureRect(dstImage);
        }

        /// <summary>
        /// Reserves a Stencil-class render texture rect with the source's width and height, then
        /// hands the source, the target and the matrix technique to ScheduleImageEffect; the target
        /// is returned straight away, not after the effect runs.
        /// </summary>
        public static ITextureRect ApplyColorTransform(ITextureRect srcImage, Matrix4x4 cTransform)
        {
            ITextureRect textureRect = srcImage;

            RenderTextureRect renderTextureRect = RenderManager.Instance.GetRenderTextureRect(
                RTClass.Stencil,
                textureRect.Width,
                textureRect.Height,
                "photographer.colortransform");

            RenderManager.Instance.ScheduleImageEffect(textureRect, renderTextureRect, true,
                new ColorTransformTechique(cTransform));

            return renderTextureRect;
        }
    }
}
