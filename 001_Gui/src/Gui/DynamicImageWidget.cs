/*
 * An image widget that also feeds a per-frame transform and color to a dynamic geometry buffer.
 * ApplyImageTransform composes onto the stored transform and ClearImageTransform resets it, while
 * the color starts from ImageColor once construction finishes.
 */
namespace Gui
{
	using Graphics;

	using Animations;

	using Geom2d;

	using UnityEngine;

	[TypeName("DynamicImage")]
	public class DynamicImageWidget : ImageWidget, IStaticGeometrySource, IDynamicGeometrySource
	{
		Matrix2D imageTransform = Matrix2D.identity;
		Color imageColor = Color.white;

		void IDynamicGeometrySource.UpdateGeometry(IDynamicGeometryBuffer buffer, Matrix2D transform)
		{
			buffer.SetTransform(imageTransform);
			buffer.SetColor(imageColor);
		}

		public void ClearImageTransform()
		{
			imageTransform = Matrix2D.identity;
		}

		public void ApplyImageTransform(Matrix2D transform)
		{
			// The new transform is multiplied onto the accumulated one, so successive calls stack.
			imageTransform = transform.Mult(imageTransform);
		}

		public void SetColor(Color color)
		{
			imageColor = color;
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			imageColor = ImageColor;
		}
	}
}
