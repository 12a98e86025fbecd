/*
 * Fills geometry with one constant colour through the constant-fill shader with no blending; the
 * geometry's texture and the colour transform are ignored, and fills never merge.
 */
using Graphics;
using UnityEngine;

using Color = UnityEngine.Color;

namespace Animations
{
	public class FillColorTechique : BaseDrawTechnique
	{
		/// <summary>
		/// A shared fill with transparent black, which clears the covered area.
		/// </summary>
		public static FillColorTechique FillZero = new FillColorTechique(new Color(0,0,0,0));

		private Color color;

		public FillColorTechique(Color color)
			: base(BlendMode.none)
		{
			this.color = color;
		}

		public override bool CanMerge(BaseDrawTechnique producer)
		{
			return false;
		}

		public override void Apply(Geometry geometry, Graphics.UnityMesh mesh, Matrix2D transform, Color colorTransform, RenderTextureRect rtTarget)
		{
			if (rtTarget == null)
			    transform = GuiScreenInfo.GlobalCameraTransform.Mult(transform);

			MaterialHolder mat = FindMaterial("Hidden/ConstantFill");

			mat.color = color;
			mat.SetPass((int)mBlendMode);
			mesh.DrawMeshNow(ref transform);

			mat.Free();
		}	
	}
}
