/*
 * Draws animation geometry clipped by one or two mask textures. Instances are pooled: Construct
 * sets the blend mode and mask list, Release at zero runs Clear, and Clear returns the list and
 * the instance to their pools. SetupMaterial maps each mask's rectangle into clip space and
 * texture coordinates and passes them to the masked shader under per-slot uniform names. Batches
 * merge only when their masks match.
 */
using System.Collections.Generic;
using Graphics;
using UnityEngine;
using Geom2d;
using ColorTransform = UnityEngine.Color;

namespace Animations
{
	public class MaskedAnimationDrawTechnique : AnimationDrawTechnique, ObjectsPool<MaskedAnimationDrawTechnique>.ICollectable
	{
		#region Fields MaskInfo
		public struct MaskInfo
		{
			public ITextureRect mask;
			public Vector2 position;
			public Vector2 maskScale;

			public MaskInfo(ITextureRect mask, Vector position, Vector maskScale)
			{
				this.mask = mask;
				this.position = position;
				this.maskScale = maskScale;
			}
		}
		#endregion

		private List<MaskInfo> mMasksData;

		public MaskedAnimationDrawTechnique()
			: base(BlendMode.none)
		{}


		/// <summary>
		/// Takes over the list; Clear later returns it to ListPool, so the caller must not keep
		/// using it.
		/// </summary>
		public void Construct(BlendMode blendMode, bool forText, List<MaskInfo> masksData)
		{
			mBlendMode = blendMode;
			mMasksData = masksData;
		}

		bool mCollected;

		public void RestoreAfterCollection()
		{
			// The ref count is revived before the instance is marked live again, so a reused
			// instance starts with a fresh count.
			_ReviveRefCount();
			mCollected = false;
		}

		public void PrepareForCollection()
		{
			mCollected = true;
		}

		public bool IsCollected
		{
			get { return mCollected; }
		}

		public override bool CanMerge(BaseDrawTechnique producer)
		{
			if (!base.CanMerge(producer))
				return false;

			MaskedAnimationDrawTechnique mkProducer = producer as MaskedAnimationDrawTechnique;

			if (mMasksData.Count != mkProducer.mMasksData.Count)
				return false;
				

			// Masks are compared by index, so the same masks in a different order do not merge;
			// positions and scales may differ by up to 1e-05.
			for (int i = 0; i < mMasksData.Count; ++i)
			{
				if (mMasksData[i].mask.ImageId != mkProducer.mMasksData[i].mask.ImageId ||
				    (mMasksData[i].position - mkProducer.mMasksData[i].position).magnitude > 1e-05f ||
				    (mMasksData[i].maskScale - mkProducer.mMasksData[i].maskScale).magnitude > 1e-05f)
					return false;
			}
			return true;
		}


		/// <summary>
		/// Slot 0 holds the unsuffixed names for the single-mask shader; slots 1 and 2 hold the
		/// suffixed names for the two-mask shader.
		/// </summary>
		private static string[] _MaskPosShift = { "_MaskPosShift", "_MaskPosShift0", "_MaskPosShift1" };
		private static string[] _MaskPosScale = { "_MaskPosScale", "_MaskPosScale0", "_MaskPosScale1" };
		private static string[] _MaskClampLB = { "_MaskClampLB", "_MaskClampLB0", "_MaskClampLB1" };
		private static string[] _MaskClampRT = { "_MaskClampRT", "_MaskClampRT0", "_MaskClampRT1" };
		private static string[] _Mask = { "_Mask", "_Mask0", "_Mask1" };

		protected override MaterialHolder GetMaterial(Geometry geometry)
		{
			string strShaderName = string.Empty;

			if (geometry.texture is TextureTextGlyph)
			{
				strShaderName = "Animation_MaskedTextShader";
			}
			else if (mMasksData.Count == 1)
			{
				strShaderName = "Animation_MaskedShader";
			}
			else
			{
				// Any count other than one uses the two-mask shader; only the first two masks are
				// bound.
				strShaderName = "Animation_MaskedShader2";
			}

			return FindMaterial(strShaderName);
		}

		protected override void SetupMaterial(Geometry geometry, Matrix2D transform, MaterialHolder mat, Color colorTransform, RenderTextureRect rtTarget)
		{
			// Apply has already put the camera transform in front for screen draws, so multiplying
			// by its inverse gives back the local transform used to place the masks.
			if (rtTarget == null)
				transform = GuiScreenInfo.GlobalCameraTransform.Invert.Mult(transform);
			
			base.SetupMaterial(geometry, transform, mat, colorTransform, rtTarget);
			
			// Mask placement is measured in target pixels, from the render texture when there is
			// one and from the screen otherwise.
			Vector2 rtLogicSize = rtTarget != null? new Vector2(rtTarget.Width,rtTarget.Height) : new Vector2(Screen.width,Screen.height);
			
			if (mMasksData.Count == 1)
			{
				DoSetupMaterial(geometry, transform, mat, rtTarget, rtLogicSize, 0, mMasksData[0].mask, mMasksData[0].position, mMasksData[0].maskScale);
			}
			else
			{
				DoSetupMaterial(geometry, transform, mat, rtTarget, rtLogicSize, 1, mMasksData[0].mask, mMasksData[0].position, mMasksData[0].maskScale);
				DoSetupMaterial(geometry, transform, mat, rtTarget, rtLogicSize, 2, mMasksData[1].mask, mMasksData[1].position, mMasksData[1].maskScale);
			}
		}
		#region Setup Material
		void DoSetupMaterial(Geometry geometry, Matrix2D transform, MaterialHolder mat, RenderTextureRect rtTarget, Vector2 rtLogicSize, int nameId, ITextureRect textureMask, Vector2 position, Vector2 maskScale)
		{
			position = transform.ApplyTo(position);
			// Converts the mask corner to clip space. On an 800×600 screen, position (200,150)
			// gives (-0.5,-0.5); a 100×60 mask at scale 1 adds (0.25,0.2), so RT is (-0.25,-0.3).
			Vector2 maskClampLB = new Vector2(position.x / rtLogicSize.x * 2 - 1, position.y / rtLogicSize.y * 2 - 1);
			Vector2 sizeK = new Vector2(textureMask.Width * maskScale.x / rtLogicSize.x * 2, textureMask.Height * maskScale.y / rtLogicSize.y * 2);
			Vector2 maskClampRT = maskClampLB + sizeK;

			Vector2 clampLB = maskClampLB;
			// Negates and swaps y so that LB stays below RT. In the example, LB becomes (-0.5,0.3)
			// and RT becomes (-0.25,0.5).
			maskClampLB = new Vector2(maskClampLB.x, -maskClampRT.y);
			maskClampRT = new Vector2(maskClampRT.x, -clampLB.y);

			Geom2d.Rect textRect = textureMask.TexRect;

			Vector2 oneTexel = new Vector2(1.0f / (textureMask.Texture.Width), 1.0f / (textureMask.Texture.Height));
			// Texture-space change per clip-space unit, with one texel removed from the rect so
			// that sampling stays inside the mask's sub-rectangle.
			Vector2 maskLBK = new Vector2((textRect.Width - oneTexel.x) / sizeK.x, (textRect.Height - oneTexel.y) / sizeK.y);
			// Texture coordinate at the clip-space LB corner; y is measured from the top of the
			// sub-rectangle.
			Vector2 maskPosShift = new Vector2(textRect.pt00.x - maskLBK.x * maskClampLB.x, 1.0f - textRect.pt11.y - maskLBK.y * maskClampLB.y);
			
			// A half-texel shift makes samples land on texel centres.
			maskPosShift.x += oneTexel.x * 0.5f;
			maskPosShift.y += oneTexel.y * 0.5f;

			// When the GPU projection flips y for this target, the y scale and both clamps are
			// negated and swapped so that LB.y stays the lower bound.
			if (GL.GetGPUProjectionMatrix(Matrix4x4.identity, rtTarget != null).m11 < 0)
			{
				maskLBK.y *= -1;
				maskClampLB.y *= -1;
				maskClampRT.y *= -1;
				float temp = maskClampLB.y;
				maskClampLB.y = maskClampRT.y;
				maskClampRT.y = temp;
			}

			mat.SetVector(_MaskPosShift[nameId], maskPosShift);
			mat.SetVector(_MaskPosScale[nameId], maskLBK);
			mat.SetVector(_MaskClampLB[nameId], maskClampLB);
			mat.SetVector(_MaskClampRT[nameId], maskClampRT);
			mat.SetTexture(_Mask[nameId], textureMask.Texture);
		}
		#endregion

		/// <summary>
		/// Runs when the ref count reaches zero. The mask list goes back to its pool before the
		/// instance itself, and the pooled instance must not be touched after this.
		/// </summary>
		protected override void Clear()
		{
			ListPool<MaskInfo>.Instance.Free(ref mMasksData);
			base.Clear();
			
			ObjectsPool<MaskedAnimationDrawTechnique>.Instance.Free(this);
		}
	}
}
