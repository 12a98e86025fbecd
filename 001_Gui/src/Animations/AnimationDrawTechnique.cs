/*
 * Draws animation geometry with a pooled material chosen by texture kind: plain textures use the
 * animation shader, and glyph textures use the text shader with glyph colour, border colour and
 * channel taken from the glyph's pack mode. Apply picks the material through GetMaterial, fills it
 * through SetupMaterial, sets the pass for the blend mode, draws, and then frees the material.
 * Both hooks are virtual, so subclasses can swap the shader and add parameters.
 */
using Graphics;
using UnityEngine;

namespace Animations
{
	public class AnimationDrawTechnique : BaseDrawTechnique
	{
		public static AnimationDrawTechnique[] Techniques;

		static AnimationDrawTechnique()
		{
			// One shared instance per blend mode, indexed by the mode's integer value; the table
			// covers values 0 to 4.
			Techniques = new AnimationDrawTechnique[5];
			for(int i=0; i<5; ++i)
				Techniques[i] = new AnimationDrawTechnique((BlendMode)i);
		}
			
		public AnimationDrawTechnique(BlendMode blendMode) : base(blendMode) {}

		protected virtual MaterialHolder GetMaterial(Geometry geometry)
		{
			MaterialHolder mat = FindMaterial((geometry.texture is TextureTextGlyph) ? "Animation_TextShader" : "Animation_Shader");
			return mat;
		}

		protected virtual void SetupMaterial(Geometry geometry, Matrix2D transform, MaterialHolder mat, Color colorTransform, RenderTextureRect rtTarget)
		{
			if (geometry.texture is TextureTextGlyph)
			{
				// A stroked glyph is drawn twice: stage 0 here for the border, then stage 1 in
				// Apply for the fill.
				bool strokeRenderMode = ((geometry.texture as TextureTextGlyph).GlyphType & TextureTextGlyph.PackMode.Stoker) != 0;
				mat.color = (geometry.texture as TextureTextGlyph).Color;
				mat.SetColor("_BorderColor", (geometry.texture as TextureTextGlyph).BorderColor);
				mat.SetFloat("_RenderStage", strokeRenderMode ? 0 : 1);
				// Alpha-packed glyphs read channel 0; every other pack mode reads channel 1.
				mat.SetFloat("_ChannelId", (((geometry.texture as TextureTextGlyph).GlyphType & TextureTextGlyph.PackMode.Alpha) != 0) ? 0 : 1);
			}

			mat.SetColor("_UserColor", colorTransform);
			mat.mainTexture = geometry.texture.Texture;
		}

		public override void Apply(Geometry geometry, Graphics.UnityMesh mesh, Matrix2D transform, Color colorTransform, RenderTextureRect rtTarget)
		{
			// Drawing straight to screen puts the global camera transform in front of the local
			// one; render-texture targets keep the local transform.
			if (rtTarget == null)
				transform = GuiScreenInfo.GlobalCameraTransform.Mult(transform);

			MaterialHolder mat = GetMaterial(geometry);
			SetupMaterial(geometry, transform, mat, colorTransform, rtTarget);
			mat.SetPass((int)mBlendMode);
			mesh.DrawMeshNow(ref transform);

			if (geometry.texture is TextureTextGlyph)
			{
				bool strokeRenderMode = ((geometry.texture as TextureTextGlyph).GlyphType & TextureTextGlyph.PackMode.Stoker) != 0;
				// The second pass reuses the same material and transform and only switches the
				// render stage, so the fill lands over the border.
				if (strokeRenderMode)
				{
					mat.SetFloat("_RenderStage", 1);
					mat.SetPass((int)mBlendMode);
					mesh.DrawMeshNow(ref transform);
				}
			}

			// Hands the pooled holder back; it must not be used after this.
			mat.Free();
		}
	}
}
