/*
 * Draws a list of rectangles as a mesh with a pooled material chosen by shader name. Setting
 * MaterialName registers a material for that shader if none is registered, frees the previous
 * holder, and takes a new one from UnityMaterialPool. SetRectList builds the mesh, copies the
 * material's properties onto the geometry, and calls the OnSetRectList hook. The holder is freed
 * on destroy.
 */
using System.Collections.Generic;
using Graphics;
using Animations;
using UnityEngine;
using System;


namespace Gui
{		
	internal class RectListWidget : MeshWidget
	{
		MaterialHolder mMaterial;
		string mMaterialName = "";

		protected string MaterialName 
		{
			get 
			{
				return mMaterialName;
			}
			set 
			{
				if (mMaterialName != value) {
					mMaterialName = value;
					if(!UnityMaterialPool.IsRegistrated(mMaterialName))
					{
						var s = Shader.Find(mMaterialName);
						var mat = new Material(s);
						UnityMaterialPool.RegistrateMaterial(mat);
					}

					if (mMaterial != null) {
						mMaterial.Free();
					}

					mMaterial = UnityMaterialPool.Create(mMaterialName);
				}
			}
		}

		protected MaterialHolder Material { get { return mMaterial; } }
		protected void RefreshMaterial() {
			if (Geometry != null) {
				Geometry.CustomMaterial.CopyPropertiesFromMaterial(mMaterial);
			}
		}

		protected void SetRectList(List<Geom2d.Rect> rectList, Func<Vector3, Vector2> uvProducer )
		{
			SetMesh (Geometry2DInRect.Construct(rectList, 0, uvProducer, mMaterialName));
			if (mMaterial != null)
			{
				if (Geometry != null) {
					Geometry.CustomMaterial.CopyPropertiesFromMaterial(mMaterial);
				}
			}

			OnSetRectList ();
		}
		
		protected virtual void OnSetRectList() {
		}

		protected override void _OnDestroyed()
		{
			base._OnDestroyed ();
			if (mMaterial != null) {
				mMaterial.Free();
			}
		}
	}
}
