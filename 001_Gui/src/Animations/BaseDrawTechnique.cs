/*
 * Common base for draw techniques: it holds the blend mode that selects the material pass, decides
 * whether two producers can share one batch, fetches pooled materials by shader name, and counts
 * references so that Clear runs when the last holder releases.
 */
using Graphics;
using UnityEngine;

using Color = UnityEngine.Color;
using Shader = UnityEngine.Shader;

namespace Animations
{
	public abstract class BaseDrawTechnique : RefCounter
	{
		protected BlendMode mBlendMode;

		public BaseDrawTechnique(BlendMode blendMode)
		{
			mBlendMode = blendMode;
		}

		public virtual bool CanMerge(BaseDrawTechnique producer)
		{
			// Merging needs an equal blend mode and the exact same runtime type, not just a shared
			// base class.
			return mBlendMode == producer.mBlendMode && GetType() == producer.GetType();
		}

		protected static MaterialHolder FindMaterial(string sShaderName)
		{
			// Each shader name gets one material registered in the pool on first request; later
			// calls only take a holder, which the caller must Free.
			if (!UnityMaterialPool.IsRegistrated(sShaderName))
				UnityMaterialPool.RegistrateMaterial(new Material(Shader.Find(sShaderName)));

			MaterialHolder mat = UnityMaterialPool.Create(sShaderName);
			return mat;
		}

		public BaseDrawTechnique AddRef()
		{
			base._IncRefCount();
			return this;
		}

		public int Release()
		{
			int refCount = base._DecRefCount();
			// Clear runs once, when the count drops to zero; subclasses override it to return
			// pooled data.
			if (refCount == 0)
				Clear();
			return refCount;
		}

		protected virtual void Clear() {}

		public abstract void Apply(Geometry geometry, Graphics.UnityMesh mesh, Matrix2D transform, Color colorTransform, RenderTextureRect rtTarget);
	}
}
