/*
 * Draws a loaded 2D mesh inside the widget's local rect. Bound string properties can override its
 * material and default texture. Setting Mesh loads geometry and passes it to SetMesh, which
 * releases the previous geometry and reapplies material and image through RefreshParams. A
 * material holder is kept only until a geometry takes it. CreateGeometry fills the static buffer,
 * and UpdateGeometry rebuilds the dynamic buffer only after a new mesh has been set, tracked by
 * mGeometryRefreshed.
 */
namespace Gui
{
	[TypeName("Mesh")]
	class MeshWidget : CanvasElementWidget, IStaticGeometrySource, IDynamicGeometrySource
	{
		public MeshWidget()
		{
		}

		[BindAttribute ("mesh")]
		public string Mesh
		{
			get { return mMeshName; }
			set
			{
                // Loading only on a real change means that reassigning the same name neither
                // reloads nor releases the current geometry.
                if (value != mMeshName)
                {
                    mMeshName = value;
                    SetMesh(Geometry2DInRect.Load(mMeshName));
                }
            }
		}
		private string mMeshName = string.Empty;

		[BindAttribute ("material")]
		public string OverrideMaterial
		{
			get { return mOverrideMaterialName; }
			set
			{
                if (mOverrideMaterialName != value)
                {
                    mOverrideMaterialName = value;

                    // A holder still held here was never handed to a geometry, so it is freed
                    // before a new one replaces it.
                    if (mOverrideMaterial != null) {
                        mOverrideMaterial.Free ();
                        mOverrideMaterial = null;
                    }

                    // An unknown name is first registered with a material built from the shader
                    // found under that name, so that Create below can serve it.
                    if (!Graphics.UnityMaterialPool.IsRegistrated (mOverrideMaterialName)) {
                        Graphics.UnityMaterialPool.RegistrateMaterial (new UnityEngine.Material (UnityEngine.Shader.Find (mOverrideMaterialName)));
                    }
                    mOverrideMaterial = Graphics.UnityMaterialPool.Create(mOverrideMaterialName);

                    // With no geometry yet, the new holder stays in the field until SetMesh hands
                    // it over.
                    RefreshParams ();
                }
            }
		}
		private string mOverrideMaterialName;
		private Graphics.MaterialHolder mOverrideMaterial;

		[BindAttribute("image")]
		public string ImageId
		{
			set
			{
				// There is no change check, so every assignment reloads the image and reassigns it
				// to the geometry.
				mImageId = value;
				RefreshParams();
			}
            get
            {
                return mImageId;
            }
		}
		private string mImageId;
		protected Geometry2DInRect Geometry
		{
			get
			{
				return mGeometry;
			}
		}

		protected void SetMesh(Geometry2DInRect geometry)
		{
			if (mGeometry != null)
			 	mGeometry.Release();
			
			mGeometry = geometry;
			// The previous holder went to the old geometry, so the pool creates a fresh one for
			// the new geometry.
			if (mOverrideMaterialName != null && mOverrideMaterial == null)
				mOverrideMaterial = Graphics.UnityMaterialPool.Create(mOverrideMaterialName);
			RefreshParams();
			
			// Tells UpdateGeometry to rebuild the dynamic buffer once for this geometry.
			mGeometryRefreshed = true;
		}

		private void RefreshParams()
		{
			if (mGeometry != null)
			{
                if (mOverrideMaterial != null)
                {
                    // The holder's ownership passes to the geometry here and the field is cleared,
                    // so a later refresh leaves the geometry's material as it is rather than
                    // passing the same holder twice.
                    mGeometry.ReplaceSharedMaterial(mOverrideMaterial);
                    mOverrideMaterial = null;
                }
				
				if (mImageId != null)
				{
                    var image = ResourceManager.Singleton.GetImage(mImageId);
                    mGeometry.DefaultTexture = image;
                    image.Release();
                }
			}
		}
		
		public void CreateGeometry(IStaticGeometryBuffer buffer, Animations.Matrix2D transform)
		{
			if (mGeometry != null)
			{
				buffer.AddImage(transform.ApplyTo(LocalRect), mGeometry);
				// Clearing the flag here keeps a following UpdateGeometry from adding the same
				// geometry again.
				mGeometryRefreshed = false;
			}
		}
		
		public virtual void UpdateGeometry(IDynamicGeometryBuffer buffer, Animations.Matrix2D transform)
		{
			if (mGeometryRefreshed && mGeometry != null)
			{
				buffer.ClearGeometry();

				buffer.AddImage(transform.ApplyTo(LocalRect), mGeometry);
				mGeometryRefreshed = false;
			}
		}
		
		private bool mGeometryRefreshed = true;
		
		
		private Geometry2DInRect mGeometry;

        protected override void _OnDestroy()
        {
            // Only frees a holder that is still waiting for a geometry; one already handed over
            // belongs to the geometry.
            if (mOverrideMaterial != null) {
                mOverrideMaterial.Free ();
                mOverrideMaterial = null;
            }
            if(mGeometry != null)
            {
                mGeometry.Release();
                mGeometry = null;
            }
            base._OnDestroy();
        }

    }
}
