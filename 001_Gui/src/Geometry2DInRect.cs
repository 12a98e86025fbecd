/*
 * Wraps a triangle mesh as an image rect so the batched renderer can draw vector geometry like any
 * other image. There are two ways to get one. Load reads a named mesh from a text asset, caches
 * one instance per name in a static table, and hands out added references. Construct builds a quad
 * mesh from a list of rectangles and gives it a fresh id. Texture and material changes only set a
 * flag, and Draw applies them to the material the next time it renders. Draw then fits the mesh's
 * bounding box into the caller's unit-square transform.
 */
using Graphics;
using System.Collections.Generic;
using UnityEngine;
using System;

public class Geometry2DInRect : ITextureRect, Graphics.BatchedRender.IInternalRender
{
    /// <summary>
    /// Local ids for constructed meshes start here, well above the indexes that Load assigns to
    /// named meshes.
    /// </summary>
    private const           int USER_MESH_FIRST_ID = 20000;
    /// <summary>
    /// Maps a mesh name to its index in mResources; entries are only ever added.
    /// </summary>
    private static          Dictionary<string, int> mResourcesTable = new Dictionary<string, int>();
    /// <summary>
    /// One slot per loaded name, indexed by local image id; a slot's geometry is null until loaded
    /// or after the instance is fully released.
    /// </summary>
    private static          List<ResourceRec> mResources = new List<ResourceRec>();
    private                 UnityMesh                mGeometry = null;
    private                 MaterialHolder          mMaterial = null;
    private                 Bounds                  mBBox;
    private                 ITextureRect            mTexture = null;
    /// <summary>
    /// Set by RefreshMainTexture and cleared by Draw once the material's texture and colour
    /// properties have been rewritten.
    /// </summary>
    private                 bool                    mNeedToRefreshMaterialProps = false;
    private static          string                  mDefaultMaterialName = "Hidden/Fill";
    /// <summary>
    /// Incremented once per Construct call, so constructed meshes never share an id.
    /// </summary>
    private static          int                     NextUserMeshId = USER_MESH_FIRST_ID;
    
    #region NoUnity
    [NoUnity]
    public UnityMesh Geometry => mGeometry; 
    [NoUnity]
    public Bounds Bounds => mBBox;
    [NoUnity]
    public ITextureRect DefaultTexture
    {
        get
        {
            return mTexture;
        }
        set
        {
            // Assigning the same texture again does nothing, so its reference count is not
            // touched.
            if (mTexture != value)
            {
                if (mTexture != null)
                {
                    mTexture.Release();
                }
                // The provider keeps its own reference; the old texture is released above and this
                // one is released in Release.
                mTexture = value != null ? value.AddRef() : null;
                // Passing true for null makes Draw clear the material's texture slots even though
                // no texture remains.
                RefreshMainTexture(mTexture == null);
            }
        }
    }
    [NoUnity]
    public void ReplaceSharedMaterial(MaterialHolder newMat)
    {
        // A null material or the current one is ignored; otherwise the old material is freed
        // before the new one is adopted.
        if (newMat != null && mMaterial != newMat)
        {
            if (mMaterial != null)
            {
                mMaterial.Free();
            }
            mMaterial = newMat;
            // Passing false queues a refresh only when a texture is already set.
            RefreshMainTexture(false);
        }
    }
    #endregion

    private Geometry2DInRect(int imageId, UnityMesh mesh, MaterialHolder material) :
        base(imageId)
    {
        mGeometry = mesh;
        mMaterial = material;
        // The mesh bounds are copied once; Width, Height and Draw's mapping all use this box.
        mBBox = mGeometry.Bounds;
    }

    #region ITextureRect
    public override T                  QueryInterface<T>()   { return this as T; }

    public override bool               IsValid             { get { return mGeometry != null; } }

	static Geometry2DInRect()
	{
        // Registers the default shader's material with the pool before any instance asks
        // UnityMaterialPool.Create for it.
        UnityMaterialPool.RegistrateMaterial(new Material(Shader.Find(mDefaultMaterialName)));
	}
	
    public override int                Release()            
    { 
        // Cleanup runs only when this call drops the last reference; the base Release still does
        // the decrement.
        if (_RefCount == 1)
        {
            if (mGeometry != null)
            {
                mGeometry.Free();
                mGeometry = null;
            }

            if (mMaterial != null)
            {
                mMaterial.Free();
                mMaterial = null;
            }

            if (mTexture != null)
            {
                mTexture.Release();
                mTexture = null;
            }

            // Converts the global id back to the mResources index. Constructed meshes have local
            // ids of 20000 and up, which fall outside the table while it holds fewer entries, so
            // normally only loaded meshes clear their cache slot.
            int imgIdOriginal = ImagesDB.GetLocalImageId(ImagesDB.TextureType.Geometry2D, ImageId);
            if (imgIdOriginal < mResources.Count)
            {
                mResources[imgIdOriginal].geometry = null;
            }
        }
        return base.Release(); 
    }
    /// <summary>
    /// Adding 0.99 rounds fractional sizes up: a width of 10.2 gives 11, while exactly 10.0 stays
    /// 10.
    /// </summary>
    public override int                Width               { get { return (int)(mBBox.max.x-mBBox.min.x+0.99f); } }
    public override int                Height              { get { return (int)(mBBox.max.y-mBBox.min.y+0.99f); } }
    public override ITextureProvider   Texture             { get { return null; } }
    public override ITextureProvider   TextureAChannel     { get { return null; } }
    public override AlphaCompressionFormat AlphaFormat     { get { return AlphaCompressionFormat.NoAlpha; } }
    public override bool               CanMerge(ITextureRect texRect)
    {
        return false;
    }
    public override Geom2d.Rect        TexRect             { get { return Geom2d.Rect.UnitSquare; } }
    public override Geom2d.Rect        PixelRect           { get { return Geom2d.Rect.Empty; } }
    public override MaterialHolder     CustomMaterial      { get { return mMaterial; } }
    public override string             StrDesc             { get { return base.StrDesc + "\n-Geometry2DInRect"; } }
    #endregion

    #region Internal rendering
    /// <summary>
    /// Does nothing; all per-draw work happens in Draw.
    /// </summary>
    void BatchedRender.IInternalRender.Prepare()
    {
    }

    void BatchedRender.IInternalRender.Draw(Geom2d.Rect clipRect, Animations.Matrix2D userTransform, UnityEngine.Color userColor, BatchedRender.RenderOptions rOptions, Animations.Matrix2D unitSquareTransform)
    {
        if (mNeedToRefreshMaterialProps)
        {
            if (mMaterial != null)
            {
                // Material properties are set lazily, here on the render path, not when the
                // texture or material changes.
                mMaterial.SetupMaterialAlpha(mTexture);
                if (mMaterial.HasProperty("_MainTex"))
                {
                    mMaterial.SetTexture("_MainTex", mTexture != null ? mTexture.Texture : null);
                }
                if (mMaterial.HasProperty("_MainTexAChannel"))
                {
                    ITextureProvider tex = null;
                    if (mTexture != null)
                    {
                        tex = mTexture.TextureAChannel;
                        // With no valid alpha-channel texture, the main texture is bound to the
                        // alpha slot as well.
                        if (tex == null || !tex.IsValid)
                        {
                            tex = mTexture.Texture;
                        }
                    }
                    mMaterial.SetTexture("_MainTexAChannel", tex);
                }
                if (mMaterial.HasProperty("_Color"))
                {
                    mMaterial.SetColor("_Color", Color.white);
                }
            }
            mNeedToRefreshMaterialProps = false;
        }
Geom2d.Rect bbox = new Geom2d.Rect(mBBox.min.x, mBBox.min.y, mBBox.size.x, mBBox.size.y);
// Maps the mesh's bounding box onto the unit square and combines that with the caller's transform,
// so the mesh fills whatever area the unit square covers.
Animations.Matrix2D   mat = unitSquareTransform.Mult(Animations.Matrix2D.MapRectToRect(bbox, Geom2d.Rect.UnitSquare));
        bool        restoreColor = false;
        Color       oldColor = Color.white;
        
        // Tinting multiplies the material's colour by the caller's colour for this draw only. The
        // old colour is restored afterwards, so the shared material is not left tinted.
        if (userColor != Color.white && mMaterial.HasProperty("_Color"))
        {
            restoreColor = true;
            oldColor = mMaterial.color;
            mMaterial.color = oldColor * userColor;
        }
        
        // Pass 0 must be set before DrawMeshNow, which draws immediately with the active pass.
        mMaterial.SetPass(0);
        mGeometry.DrawMeshNow(ref mat);
        
        if (restoreColor)
        {
            mMaterial.color = oldColor;
        }
    }
    #endregion

    /// <summary>
    /// A cache slot for one mesh name. It is a class, so clearing geometry through the list changes
    /// the stored entry.
    /// </summary>
    private class ResourceRec
    {
        public Geometry2DInRect                   geometry;
    }

    /// <summary>
    /// Returns null for an empty name or a mesh that fails to load; a failed slot stays empty and
    /// loading is retried on the next call. On success the caller receives an added reference and
    /// must Release it.
    /// </summary>
    public static Geometry2DInRect Load(string name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            int id = -1;
            if (!mResourcesTable.TryGetValue(name, out id))
            {
                id = mResources.Count;
                mResourcesTable.Add(name, id);
                mResources.Add(new ResourceRec());
            }

            if (mResources[id].geometry == null)
            {
                // create geometry!
                var meshGeometry = LoadMesh(name);
                if (meshGeometry != null)
                {
                    mResources[id].geometry = new Geometry2DInRect(
                            ImagesDB.GetGlobalImageId(ImagesDB.TextureType.Geometry2D, id),
                            meshGeometry,
                            UnityMaterialPool.Create(mDefaultMaterialName));
                }
            }
            if (mResources[id].geometry != null)
            {
                return mResources[id].geometry.AddRef() as Geometry2DInRect;
            }
        }
        return null;
    }

    private static UnityMesh LoadMesh(string name)
    {
        // Expects lines separated by '\n': Base64 positions, then triangle indices, then colours,
        // with UVs as an optional fourth line.
        Resource<TextAsset> res = Resource.Get<TextAsset>("Gui/Meshes/" + name);
        if (res != null && res.Value() != null)
        {
            string txt = res.Value().text;
            // The text has already been copied out, so the resource is released before parsing and
            // the final release below sees null.
            res.Release();
            res = null;
            if (txt != null)
            {
                string[] table = txt.Split(new char[] { '\n' });
                if (table != null && table.Length >= 3)
                {
                    float[] posArray = Base64.Unpack<float>(table[0]);
                    int[] idArray = Base64.Unpack<int>(table[1]);
                    float[] colorArray = Base64.Unpack<float>(table[2]);
                    float[] UVArray = null;

                    if (table.Length > 3)
                    {
                        UVArray = Base64.Unpack<float>(table[3]);
                    }

                    // Each vertex needs 3 position floats and 4 colour floats, and indices must
                    // form whole triangles. For example, 9 position floats and 12 colour floats
                    // give 3 vertices, while 10 position floats reject the mesh.
                    if (posArray != null && idArray != null && colorArray != null &&
                        posArray.Length % 3 == 0 &&
                        colorArray.Length % 4 == 0 &&
                        idArray.Length % 3 == 0 &&
                        (posArray.Length / 3) == (colorArray.Length / 4))
                    {
                        int     verticesCount = posArray.Length / 3;
                        Vector3[] vertices = new Vector3[verticesCount];
                        Color[] colorArr = new Color[verticesCount];
                        Vector2[]   uvs = UVArray != null ? new Vector2[UVArray.Length / 2] : null;
                        int posInd = 0, colorInd = 0, uvInd = 0;
                        for (int i = 0; i < verticesCount; ++i)
                        {
                            vertices[i] = new Vector3(posArray[posInd + 0], posArray[posInd + 1], posArray[posInd + 2]);
                            colorArr[i] = new Color(colorArray[colorInd + 0], colorArray[colorInd + 1], colorArray[colorInd + 2], colorArray[colorInd + 3]);
                            if (UVArray != null)
                            {
                                uvs[i] = new Vector2(UVArray[uvInd + 0], UVArray[uvInd + 1]);
                            }
                            posInd += 3;
                            colorInd += 4;
                            uvInd += 2;
                        }
                        // create mesh
                        return new UnityMesh(vertices, idArray, uvs, null, colorArr, null);
                    }
                }
            }
        }
        if (res != null)
        {
            res.Release();
        }
        return null;
    }

    [NoUnity]
    public static Geometry2DInRect Construct(List<Geom2d.Rect> rectList, float zValue, Func<Vector3, Vector2> uvProducer, string materialName)
    {
        if (rectList.Count == 0)
        {
            return null;
        }
        var mesh = UnityMeshPool.Instance.AllocateMeshForNQuads(rectList.Count);
        var vertices = mesh.LockVertices();
        for (int i = 0; i < rectList.Count; ++i)
        {
            Geom2d.Rect r = rectList[i];
            int arrayInd = i * 4;

            vertices[arrayInd++] = r.pt00.ToVector3(zValue);
            vertices[arrayInd++] = r.Pt10.ToVector3(zValue);
            vertices[arrayInd++] = r.pt11.ToVector3(zValue);
            vertices[arrayInd++] = r.Pt01.ToVector3(zValue);
        }
        if (uvProducer != null)
        {
            // UVs are computed from the still-locked vertex positions, so vertices are unlocked
            // only after this loop.
            var uvs = mesh.LockUV();
            for (int i = 0; i < vertices.Length; ++i)
            {
                uvs[i] = uvProducer(vertices[i]);
            }
            mesh.UnlockUV(ref uvs);
        }
        else
        {
            // Without a UV producer the mesh is marked as having no UVs instead of getting default
            // coordinates.
            mesh.UseUV = false;
        }

        mesh.UnlockVertices(ref vertices);
        mesh.LateRefresh();

        return new Geometry2DInRect(
            ImagesDB.GetGlobalImageId(ImagesDB.TextureType.Geometry2D, NextUserMeshId++),
            mesh,
            UnityMaterialPool.Create(materialName)
        );
    }

    private void RefreshMainTexture(bool forceNullTexture)
    {
        // Sticky OR: a pending refresh is never cancelled here, only by Draw.
        mNeedToRefreshMaterialProps = mNeedToRefreshMaterialProps || mTexture != null || forceNullTexture;
    }
}
