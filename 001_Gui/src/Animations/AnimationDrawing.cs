/*
 * Builds, batches and draws textured 2D quads for animations, and keeps the atlas images they
 * sample. Geometry holds four parallel per-vertex lists plus a texture and a draw technique.
 * BatchedGeometry folds each new piece into its last Geometry when texture and technique allow it,
 * otherwise it starts a new batch, so the draw order is kept. BuildFinished turns each batch into
 * a pooled mesh. Draw then hands every batch and its mesh to the batch's technique, which binds a
 * shader material and draws at once. AnimationImagesDB parses atlas XML into per-bundle lists of
 * texture rects indexed by image id.
 */
using System.Collections.Generic;
using Common;
using Graphics;
using UnityEngine;

namespace Animations
{
	
	/// <summary>
	/// Draws with the "Hidden/Color Transform" shader and feeds it a fixed 4x4 colour matrix.
	/// CanMerge always answers false, so a batch holding this technique never takes in further
	/// rects.
	/// </summary>
	public class ColorTransformTechique : BaseDrawTechnique
	{
		private Matrix4x4 colorTansform; 
		
		public ColorTransformTechique(Matrix4x4 cTransform) : base(BlendMode.none)
		{
			colorTansform = cTransform;
		}
		
		public override bool CanMerge(BaseDrawTechnique producer)
		{
			return false;
		}
		
		public override void Apply(Geometry geometry, UnityMesh mesh, Matrix2D transform, Color colorTransform, RenderTextureRect rtTarget)
		{
			// Screen drawing, with no render-texture target, puts the global camera transform in
			// front of the batch transform. Drawing into a target uses the batch transform
			// unchanged.
			if (rtTarget == null)
			{
				transform = GuiScreenInfo.GlobalCameraTransform.Mult(transform);
			}
			
			// The material is looked up on each call and freed at the end of Apply, so this
			// technique keeps no material of its own, unlike CustomDrawTechnique.
			MaterialHolder mat = FindMaterial("Hidden/Color Transform");
			
			mat.SetupMaterialAlpha(geometry.texture);
			mat.mainTexture = geometry.texture.Texture;

			mat.SetMatrix("_ColorTransform", colorTansform);
			
			// A separate alpha-channel texture is used when present and valid. Otherwise the main
			// texture is bound to _MainTexAChannel as well, so that slot is always filled.
			ITextureProvider provider = geometry.texture.TextureAChannel;
			if (provider == null || ! provider.IsValid)
			{
				provider = geometry.texture.Texture;
			}
			
			mat.SetTexture("_MainTexAChannel", provider);
			mat.SetPass((int)mBlendMode);
			
			mesh.DrawMeshNow(ref transform);
			
			mat.Free();
		}
	}

    
    /// <summary>
    /// Holds one material for the named shader from construction until Clear. On each Apply it
    /// gives the shader a scale and shift for the atlas sub-rect of the geometry's texture. It
    /// refuses merging.
    /// </summary>
    public class CustomDrawTechnique : BaseDrawTechnique
	{
		private MaterialHolder mMaterial = null;
		public MaterialHolder Material { get { return mMaterial; } }
		
		public CustomDrawTechnique(string shaderName) : base(BlendMode.none)
		{
			mMaterial = FindMaterial(shaderName);
		}
		
		public override bool CanMerge(BaseDrawTechnique producer)
		{
			return false;
		}
		
		public override void Apply(Geometry geometry, UnityMesh mesh, Matrix2D transform, Color colorTransform, RenderTextureRect rtTarget)
		{
			if (rtTarget == null)
			{
				transform = GuiScreenInfo.GlobalCameraTransform.Mult(transform);
			}
			
            if (mMaterial != null)
            {
                ITextureRect tex = geometry.texture;
                
                if (tex != null)
                {
                    mMaterial.mainTexture = tex.Texture;
                    Geom2d.Rect texRect = tex.TexRect;
                    
                    // The scale is the reciprocal of the sub-rect size and the shift moves the
                    // sub-rect's corner to zero; z and w stay 0. For a sub-rect starting at u 0.25
                    // with Width 0.5, the scale is 2 and the shift is -0.5, so u*2-0.5 maps 0.25
                    // to 0 and 0.75 to 1. The vertical shift maps a flipped V of 1 - pt11.y, as
                    // MergeRect writes it, to 0.
                    Vector4 uvScale = new Vector4(1 / texRect.Width, 1 / texRect.Height);
                    Vector4 uvShift = new Vector4(-texRect.pt00.x / texRect.Width, (texRect.pt11.y - 1) / texRect.Height);

                    mMaterial.SetVector("_UVScale", uvScale);
                    mMaterial.SetVector("_UVShift", uvShift);
                    
                    mMaterial.SetPass((int)mBlendMode);
                    
                    mesh.DrawMeshNow(ref transform);
                }
            }
		}
		
		protected override void Clear()
		{
			if (mMaterial != null)
			{
				mMaterial.Free();
				mMaterial = null;
			}
			
			base.Clear();
		}
	}    
	
	/// <summary>
	/// A pooled batch of quads. vertices, uv, colorScale and colorShift hold one entry per vertex
	/// at matching indices, and rectCount counts quads of four vertices each. The geometry holds
	/// one reference to its texture and one to its technique, and gives both up in Free.
	/// </summary>
	public class Geometry : ObjectsPool<Geometry>.ICollectable
	{
		public List<Vector2>						vertices;
		public List<Vector2>						uv;
		public List<Color>							colorScale;
		public List<Vector4>						colorShift;
		
		public ITextureRect							texture;
		public int									rectCount;
		public BaseDrawTechnique					drawTechnique;
		
		public UnityMesh							mesh = null;
		
		private bool 								mCollected = false;

		public Geometry()
		{
			RestoreAfterCollection();
		}
		
		public void RestoreAfterCollection()
		{
			rectCount = 0;
			drawTechnique = null;
			mCollected = false;
		}
		
		public void PrepareForCollection()
		{
			Free();
			mCollected = true;
		}
		
		public bool IsCollected { get { return mCollected; } }
		
		public void ClearMesh()
		{
			if (mesh != null)
			{
				mesh.Free();
				mesh = null;
			}
		}

		private void InitArrays()
		{
			if (vertices == null)
			{
				vertices = ListPool<Vector2>.Instance.Allocate();
				uv = ListPool<Vector2>.Instance.Allocate();
                colorScale = ListPool<Color>.Instance.Allocate();
				colorShift = ListPool<Vector4>.Instance.Allocate();
			}
		}
		
		private void FreeArrays()
		{
			ListPool<Vector2>.Instance.Free(ref vertices);
			ListPool<Vector2>.Instance.Free(ref uv);
            ListPool<Color>.Instance.Free(ref colorScale);
			ListPool<Vector4>.Instance.Free(ref colorShift);
		}

		public void Free()
		{
			FreeArrays();
			
			if (texture != null)
			{
				texture.Release();
				texture = null;
			}
            
			if (drawTechnique != null)
			{
				drawTechnique.Release();
				drawTechnique = null;
			}
			
			ClearMesh();
		}
		
		
		/// <summary>
		/// The producer appends its vertices and UVs straight into the lists and returns how many
		/// quads it added. The colour lists then get four identical entries per quad so they stay
		/// index-aligned with vertices; for 3 quads, 12 copies are appended. The code assumes four
		/// vertices per returned quad.
		/// </summary>
		private void PushRectToGeometry(ISymbolGeometryProducer geometryProducer, ref ColorTransform cTransform)
		{
			InitArrays();
			
			int cnt = geometryProducer.ProduceGeometry(vertices, uv);
			rectCount += cnt;
			
			Color colorScale = cTransform.Scale;
			Vector4 colorShift = cTransform.Shift;
			
			cnt *= 4;
			for (int i = 0; i < cnt; ++i)
			{
				this.colorScale.Add(colorScale);
				this.colorShift.Add(colorShift);
			}
		}
		
        /// <summary>
        /// Takes its own texture reference through AddRef but stores drawTech without one. The
        /// caller's technique reference passes to the geometry, which releases it in Free.
        /// </summary>
        public static Geometry FromRect(ISymbolGeometryProducer geometryProducer, ref ColorTransform cTransform, BaseDrawTechnique drawTech)
        {
            Geometry retVal = ObjectsPool<Geometry>.Instance.Allocate();
            retVal.texture = geometryProducer.Texture != null ? geometryProducer.Texture.AddRef() : null;
            retVal.drawTechnique = drawTech;
			retVal.PushRectToGeometry(geometryProducer, ref cTransform);
			
            return retVal;
        }
		
		public bool CanMerege(Geometry geom)
		{
			return CanMerege(geom.texture, geom.drawTechnique);
		}
		
		/// <summary>
		/// Both the existing texture and the existing technique must accept the incoming ones. Both
		/// must be set on this geometry, and a technique that refuses merging closes its batch.
		/// </summary>
		public bool CanMerege(ITextureRect texture, BaseDrawTechnique drawTech)
		{
			ITextureRect destTex = this.texture;
			BaseDrawTechnique destDrawTech = this.drawTechnique;
			
			return destTex.CanMerge(texture) && destDrawTech.CanMerge(drawTech);
		}
		
		/// <summary>
		/// Appends the other geometry's lists and quad count but leaves texture and technique
		/// alone, so callers check CanMerege first. The source must have its lists allocated.
		/// </summary>
		public void Merge(Geometry geom)
		{
			InitArrays();
			
			vertices.AddRange(geom.vertices);
            uv.AddRange(geom.uv);
            colorScale.AddRange(geom.colorScale);
            colorShift.AddRange(geom.colorShift);
			rectCount += geom.rectCount;
		}
		
        /// <summary>
        /// Unlike the producer path, this sets rectCount to 1 and adopts drawTech. It writes one
        /// quad of the texture's pixel size with its corner at the origin, gives it neutral colours
        /// and takes its own texture reference.
        /// </summary>
        public void MergeRect(ITextureRect src, BaseDrawTechnique drawTech)
        {
			InitArrays();

			// Quad vertices
			int width = src.Width;
			int height = src.Height;

			rectCount = 1;
			drawTechnique = drawTech;
			// 0 1
			// 3 2
			vertices.Add(new Vector3(0, 0, 0));
			vertices.Add(new Vector3(width, 0, 0));
			vertices.Add(new Vector3(width, height, 0));
			vertices.Add(new Vector3(0, height, 0));
			
			// Quad coordinates: based on original rect. vertices
			// 0 1
			// 3 2
			Geom2d.Rect rect = src.TexRect;
            // V is flipped: with pt00.y 0.2 and pt11.y 0.6, the top row gets v 0.8 and the bottom
            // row gets v 0.4.
            uv.Add(new Vector2(rect.pt00.x, 1 - rect.pt00.y));
            uv.Add(new Vector2(rect.pt11.x, 1 - rect.pt00.y));
            uv.Add(new Vector2(rect.pt11.x, 1 - rect.pt11.y));
            uv.Add(new Vector2(rect.pt00.x, 1 - rect.pt11.y));
			
			// Neutral colour entries, one per quad vertex, keep the parallel lists aligned.
			for (int i = 0; i < 4; ++i)
			{
				colorScale.Add(Color.white);
				colorShift.Add(Vector4.zero);
			}
			
			texture = src != null ? src.AddRef() : null;
		}
		
		public void MergeRect(ISymbolGeometryProducer geometryProducer, ref ColorTransform cTransform)
		{
			PushRectToGeometry(geometryProducer, ref cTransform);
		}
		
		/// <summary>
		/// Drops any previous mesh and takes a pooled mesh sized for rectCount quads; with no quads
		/// the mesh is left unfilled. Positions gain z = 0, colour scale goes into the vertex
		/// colours and colour shift travels in the tangent channel. Each Lock is paired with its
		/// Unlock.
		/// </summary>
		public void BuildMesh()
		{
			ClearMesh();
			mesh = UnityMeshPool.Instance.AllocateMeshForNQuads(rectCount);

			if (rectCount > 0)
			{
				Vector3[] vertices = mesh.LockVertices();
				Vector2[] uv = mesh.LockUV();
				Color[] colors = mesh.LockColors();
                Vector4[] tangents = mesh.LockTangents();
				
				int cnt = this.vertices.Count;
				for (int i = 0; i < cnt; ++i)
				{
					vertices[i] = new Vector3(this.vertices[i].x, this.vertices[i].y, 0);
				}
				
				this.uv.CopyTo(uv);
				this.colorScale.CopyTo(colors);
                this.colorShift.CopyTo(tangents);
				
				mesh.UnlockVertices(ref vertices);
				mesh.UnlockUV(ref uv);
				mesh.UnlockColors(ref colors);
				mesh.UnlockTangents(ref tangents);

				mesh.LateRefresh();
			}
		}
		
        /// <summary>
        /// Compares vertices in pairs so each pair costs three comparisons per axis instead of
        /// four. The seed keeps the remaining count even so i+1 stays in range. With 4 vertices it
        /// seeds with 0 and 1 and then scans (2,3); with 5 it seeds with 0 and then scans (1,2) and
        /// (3,4). With no vertices it returns a default Rect.
        /// </summary>
        public Rect Bounds()
        {
            int cnt = this.vertices != null ? this.vertices.Count : 0;
            if (cnt > 0)
            {
                float minX, minY, maxX, maxY;
                Vector3 v, nv;
                int i0 = 1;
                if ((cnt % 2) == 0)
                {
                    v = this.vertices[0];
                    nv = this.vertices[1];

                    minX = Mathf.Min(v.x, nv.x);
                    minY = Mathf.Min(v.y, nv.y);
                    maxX = Mathf.Max(v.x, nv.x);
                    maxY = Mathf.Max(v.y, nv.y);
                    i0 = 2;
                }
                else
                {
                    v = this.vertices[0];
                    minX = v.x;
                    minY = v.y;
                    maxX = v.x;
                    maxY = v.y;
                    i0 = 1;
                }
                for (int i = i0; i < cnt; i += 2)
                {
                    v = this.vertices[i];
                    nv = this.vertices[i+1];
                    
                    if (v.x < nv.x)
                    {
                        if (v.x < minX) minX = v.x;
                        if (nv.x > maxX) maxX = nv.x;
                    }
                    else
                    {
                        if (nv.x < minX) minX = nv.x;
                        if (v.x > maxX) maxX = v.x;
                    }
                        
                    if (v.y < nv.y)
                    {
                        if (v.y < minY) minY = v.y;
                        if (nv.y > maxY) maxY = nv.y;
                    }
                    else
                    {
                        if (nv.y < minY) minY = nv.y;
                        if (v.y > maxY) maxY = v.y;
                    }
                }
                
                return Rect.MinMaxRect(minX, minY, maxX, maxY);
            }
            else
            {
                return default(Rect);
            }
        }
	}
	
	/// <summary>
	/// An ordered list of Geometry batches drawn with one shared transform. A new piece can merge
	/// only into the last batch.
	/// </summary>
	public class BatchedGeometry
	{
		private List<Geometry>	mBatches = null;
		private Matrix2D		mTransform = Matrix2D.identity;
		
		private bool			mInEditMode = true;
		
		public BatchedGeometry()
		{
		}
		
		public bool InEditMode { get { return mInEditMode; } }
		
		public int Count { get { return mBatches != null ? mBatches.Count : 0; } }
		public Geometry this[int id] { get { return mBatches[id]; } }
		
		public Matrix2D Transform
		{
			set { mTransform = value; }
			get { return mTransform; }
		}
		
#region Mutators
		public void Clear()
		{
			if (mBatches != null)
			{
				int cnt = mBatches.Count;
				for (int i = 0; i < cnt; ++i)
				{
					ObjectsPool<Geometry>.Instance.Free(mBatches[i]);
				}
			
				ListPool<Geometry>.Instance.Free(ref mBatches);
			}
            
			mTransform = Matrix2D.identity;
			mInEditMode = true;
		}
		
#region Building geometry
		/// <summary>
		/// Only the last batch is tried. On a merge, drawTech is released because the batch keeps
		/// its own technique; otherwise the new geometry takes it over. Either way the caller gives
		/// up its reference.
		/// </summary>
		public void AddRect(ISymbolGeometryProducer geometryProducer, ref ColorTransform cTransform, BaseDrawTechnique drawTech)
		{
			if (mBatches == null)
			{
				mBatches = ListPool<Geometry>.Instance.Allocate();
			}
			
			int cnt = mBatches.Count;
			Geometry prev = cnt > 0 ? mBatches[cnt - 1] : null;
			
			if (prev != null && prev.CanMerege(geometryProducer.Texture, drawTech))
			{
				drawTech.Release();
				prev.MergeRect(geometryProducer, ref cTransform);
			}
			else
			{
				Geometry geometry = Geometry.FromRect(geometryProducer, ref cTransform, drawTech);
				mBatches.Add(geometry);
			}
		}
        
		/// <summary>
		/// Takes ownership of geometry. It is either copied into the last batch and returned to the
		/// pool, or appended as a new batch. The caller's variable is nulled through ref.
		/// </summary>
		public void MergeGeometry(ref Geometry geometry)
		{
			if (mBatches == null)
			{
				mBatches = ListPool<Geometry>.Instance.Allocate();
			}
			
			int cnt = mBatches.Count;
			Geometry prev = cnt > 0 ? mBatches[cnt - 1] : null;
			
			if (prev != null && prev.CanMerege(geometry))
			{
				prev.Merge(geometry);
                ObjectsPool<Geometry>.Instance.Free(geometry);
			}
			else
			{
				mBatches.Add(geometry);
			}
			
			geometry = null;
		}
#endregion
		
		public void BuildStarted()
		{
			mInEditMode = true;
			int cnt = mBatches != null ? mBatches.Count : 0;
			
			for (int i = 0; i < cnt; ++i)
			{
				mBatches[i].ClearMesh();
			}
		}
		
		public void BuildFinished()
		{
			mInEditMode = false;
			
			int cnt = mBatches != null ? mBatches.Count : 0;
			
			for (int i = 0; i < cnt; ++i)
			{
				mBatches[i].BuildMesh();
			}
		}

        /// <summary>
        /// Builds the union of the batch bounds. A batch without vertices adds a zero Rect, which
        /// stretches the union to include the origin.
        /// </summary>
        public Rect Bounds()
        {
            int cnt = mBatches != null ? mBatches.Count : 0;
            if (cnt > 0)
            {
                float minX, minY, maxX, maxY;
                Rect rect = mBatches[0].Bounds();
                for (int i = 1; i < cnt; ++i)
                {
                    var r = mBatches[i].Bounds();
                    minX = Mathf.Min(rect.xMin, r.xMin);
                    minY = Mathf.Min(rect.yMin, r.yMin);
                    maxX = Mathf.Max(rect.xMax, r.xMax);
                    maxY = Mathf.Max(rect.yMax, r.yMax);
                    rect = Rect.MinMaxRect(minX, minY, maxX, maxY);
                }
                
                return rect;
            }
            else
            {
                return new Rect();
            }
        }
#endregion

#region Drawing
		/// <summary>
		/// Applies each batch's technique in list order with the shared Transform. Count is 0 when
		/// there is no list, so an empty object draws nothing.
		/// </summary>
		public bool Draw(Color colorTransform, RenderTextureRect rtTarget)
		{
			Geometry geom;
			for (int i = 0, cnt = Count; i < cnt; ++i)
			{
				geom = mBatches[i];
					
				geom.drawTechnique.Apply(geom, geom.mesh, Transform, colorTransform, rtTarget);
			}
			
			return true;
		}
#endregion
	}
	
	
	
	
	/// <summary>
	/// A shared registry of animation atlases. vTextureResource keeps the providers loaded for each
	/// bundle so they can be released together. vTextureMap keeps each bundle's rects indexed by
	/// image id, with null for ids not yet seen.
	/// </summary>
	public class AnimationImagesDB
	{
		public static AnimationImagesDB Instance = new AnimationImagesDB();
		
		private class TexturesBundleInfo
		{
			public int refCount = 0;
			public List<ITextureProvider>	textures = new List<ITextureProvider>();
		}
		
		public class AnimTextureRect : TextureRect
		{
			public AnimTextureRect(int imageId) : base(imageId)
			{
				_UseRefCounter = false;
			}
			
			public AnimTextureRect(int imageId, ITextureProvider textureProvider) : base(imageId, textureProvider)
			{
				_UseRefCounter = false;
			}
			
			public AnimTextureRect(int imageId, ITextureProvider textureProvider, Geom2d.Rect rect) : base(imageId, textureProvider, rect)
			{
				_UseRefCounter = false;
			}
		};
		
		// bundelName -> tex provider
		private Dictionary<string, TexturesBundleInfo> vTextureResource = new Dictionary<string, TexturesBundleInfo>();
		
        // bundelName -> rect list
        private Dictionary<string, List<AnimTextureRect>> vTextureMap = new Dictionary<string, List<AnimTextureRect>>();
		
		private AnimTextureRect mEmptyTexture = null;
		
		/// <summary>
		/// Reads every TextAsset under path + "/xml". Each asset adds a provider for path + "/" +
		/// its name to its bundle, which is the part of the name before '@', so "hero@2" goes to
		/// "hero". Each &lt;element&gt; in the asset fills one image slot, and finally releases
		/// every resource even if parsing throws.
		/// </summary>
		public void LoadAnimationImages(string path)
		{
			var xmls = Resource.GetAll<TextAsset>(path + "/xml");
			if (xmls != null)
			{
				try
				{
					foreach (var xmlres in xmls)
					{
						TextAsset asset = xmlres.Value();
						if (asset == null)
							continue;
						ITextureProvider tex2d = ReloadableLocalTextureProvider.Construct(path + "/" + asset.name);
						
						string bundelName = asset.name.Split('@')[0];
                        
						TexturesBundleInfo texInfo = null;
						if (! vTextureResource.TryGetValue(bundelName, out texInfo))
						{
							texInfo = new TexturesBundleInfo();
							vTextureResource.Add(bundelName, texInfo);
						}
                        
						texInfo.textures.Add(tex2d);
                        
						System.IO.MemoryStream stream = new System.IO.MemoryStream(asset.bytes);
						var reader = new System.Xml.XmlTextReader(stream);
						reader.XmlResolver = null;
                        
						while (reader.Read())
						{
							if (reader.NodeType == System.Xml.XmlNodeType.Element
							    && reader.Name == "element")
							{
								string path2 = reader.GetAttribute("path");
								string rectstr = reader.GetAttribute("rect");
								int imageId = 0;
                                
								// Parsing imageId
								path2 = path2.Substring(path2.LastIndexOf('/') + 1);	// only filename left
								// The id is the text after the last '/', so "anim/17" gives 17. A
								// failed parse leaves imageId at 0, so that rect lands in slot 0.
								if (! int.TryParse(path2, out imageId))
								{
			                        Log.e("Can't parse animation's image name");
								}
			
	                            List<AnimTextureRect> list = null;
			
			                    // Searching textures list for the given bundle
	                            if (!vTextureMap.TryGetValue(bundelName, out list))
			                    {
			                        list = new List<AnimTextureRect>();
			                        vTextureMap.Add(bundelName, list);
			                    }
                                
                                // Makeing sure that list's size equals to imageId
			                    while (list.Count <= imageId)
			                        list.Add(null);
			
			                    // An existing slot, which may be a placeholder from
			                    // GetOrCreateTextureRect, is updated in place, so references
			                    // already handed out see the new rect and texture.
			                    if (list[imageId] != null)
				                {
				                    list[imageId].SetTextureRect(Geom2d.Rect.Parse(rectstr), tex2d);
				                }
                                else
				                {
                                	list[imageId] = new AnimTextureRect(ImagesDB.GetGlobalImageId(ImagesDB.TextureType.Animation, imageId),
                                	                                    tex2d, Geom2d.Rect.Parse(rectstr));
				                }
							}
						}
					}
				}
				finally
				{
					//clear it, really
					foreach (var xmlres in xmls)
					{
						xmlres.Release();
					}
					
					xmls = null;
				}
			}
			
			if (mEmptyTexture == null)
			{
				Texture2D texture = new Texture2D(1, 1);
				texture.SetPixel(0, 0, Color.white);
				texture.Apply();
				
				mEmptyTexture = new AnimTextureRect(-1, new TrivialTextureProvider(texture, "empty_texture"));
			}
		}
		
        /// <summary>
        /// Creates the bundle list and a texture-less placeholder with the local id when missing,
        /// and a later load fills that placeholder in place. imageId must not be negative.
        /// </summary>
        public ITextureRect GetOrCreateTextureRect(string bundelName, int imageId)
        {
			List<AnimTextureRect> list = null;
			// Searching textures list for the given bundle
            if (!vTextureMap.TryGetValue(bundelName, out list))
            {
				list = new List<AnimTextureRect>();
                vTextureMap.Add(bundelName, list);
            }
            
            // Makeing sure that list's size equals to imageId
            while (list.Count <= imageId)
                list.Add(null);

			if (list[imageId] == null)
			{
				list[imageId] = new AnimTextureRect(imageId);
			}

            return list[imageId];
        }
		
        /// <summary>
        /// Before any load there is no empty texture, so a new TextureRect(0) is returned instead.
        /// </summary>
        public ITextureRect GetEmptyTexture()
		{
			return mEmptyTexture != null ? mEmptyTexture.AddRef() : new TextureRect(0);
		}

		public void UnloadAllAtlases()
		{
			foreach (var kvalue in vTextureResource)
			{
				foreach (var tex in kvalue.Value.textures)
				{
					tex.Release();
				}
			}
			// The rect lists and the bundle entries are both dropped.
			vTextureMap.Clear();
			vTextureResource.Clear();
		}
	}
}
