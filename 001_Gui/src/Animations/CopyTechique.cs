/*
 * Copies a texture through the copy shader with no blending, taking the alpha from a separate
 * channel texture when one is valid. Copy draws never merge with other producers.
 */
using Graphics;
using UnityEngine;

using Color = UnityEngine.Color;

namespace Animations
{
	public class CopyTechique : BaseDrawTechnique
	{
		public CopyTechique()
			: base(BlendMode.none)
		{
		}


		public override bool CanMerge(BaseDrawTechnique producer)
		{
			return false;
		}

		public override void Apply(Geometry geometry, Graphics.UnityMesh mesh, Matrix2D transform, Color colorTransform, RenderTextureRect rtTarget)
		{
			if (rtTarget == null)
			    transform = GuiScreenInfo.GlobalCameraTransform.Mult(transform);

			MaterialHolder mat = FindMaterial("Hidden/Copy");
			mat.SetupMaterialAlpha(geometry.texture);
			mat.mainTexture = geometry.texture.Texture;
			ITextureProvider textureAChannel = geometry.texture.TextureAChannel;
			// Falls back to the main texture when there is no separate alpha-channel texture or it
			// is invalid.
			if (textureAChannel == null || !textureAChannel.IsValid)
				textureAChannel = geometry.texture.Texture;
			mat.SetTexture("_MainTexAChannel", textureAChannel);
			mat.SetPass((int)mBlendMode);
			mesh.DrawMeshNow(ref transform);

			mat.Free();
		}
	}
}
