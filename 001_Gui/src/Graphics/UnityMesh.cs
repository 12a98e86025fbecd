/*
 * Wraps a Unity Mesh together with CPU-side copies of its vertex arrays and flags that mark which
 * arrays must be uploaded. The public constructor builds the Mesh at once from the given arrays.
 * The protected one lays out quad indices and leaves the Mesh to be created by Refresh. Callers
 * edit arrays through the Lock methods, which set refresh flags; Refresh, called by DrawMeshNow or
 * queued by LateRefresh, copies the flagged arrays into the Mesh. Free and LazyDestroy, like
 * LateRefresh, queue meshes in per-thread lists registered in static lists-of-lists.
 * DeferredProcessing, registered with DeferredWorkCollector, refreshes and then destroys the
 * queued meshes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Animations;

namespace Graphics
{
public class UnityMesh {
    // ------------------------------------------------------------------------

    public UnityMesh(Vector3[] positions, int[] triangles, Vector2[] uv, Vector2[] uv1, Color[] colors, Vector4[] tangents)
    {
        // If positions or triangles is null, nothing is built: mIsValid stays false and mMesh
        // null, so Refresh returns at once and DrawMeshNow draws nothing.
        if (positions != null && triangles != null) {
            mMesh = new Mesh();
            mMesh.MarkDynamic();
            mMesh.vertices = positions;
            mMesh.triangles = triangles;
            mMesh.uv = uv;
            mMesh.uv1 = uv1;
            mMesh.colors = colors;
            mMesh.tangents = tangents;
            mMesh.Optimize();

            // mQuadsNumber stays -1 here, and Refresh only uploads when it is positive, so later
            // edits to these arrays are not copied into this Mesh.
            int count = positions.Length;
            mPositions = positions;
            mTriangles = triangles;
            // Missing optional arrays are replaced with zeroed arrays of the vertex count, so the
            // Lock methods always return a buffer; the mUse flags record which arrays the caller
            // actually supplied.
            mUV = (uv != null)? uv: new Vector2[count];
            mUV1 = (uv1 != null)? uv1: new Vector2[count];
            mColors = (colors != null)? colors: new Color[count];
            mTangents = (tangents != null)? tangents: new Vector4[count];

            mUseUV = uv != null;
            mUseUV1 = uv1 != null;
            mUseColors = colors != null;
            mUseTangents = tangents != null;

            // The Mesh already holds all the data, so nothing is marked for upload.
            mRefreshPositions = mRefreshUV = mRefreshUV1 = mRefreshColors = mRefreshTangents = mRefreshTriangels = false;

            mComparableMesh = mMesh;
            mValidBounds = false;
            mIsValid = true;
        }
    }

    protected UnityMesh(int quadsNumber)
    {
        mQuadsNumber = quadsNumber;
        int vertAmount = mQuadsNumber * 4;
        int triAmount = mQuadsNumber * 2;

        mPositions = new Vector3[vertAmount];
        mUV = new Vector2[vertAmount];
        mTangents = new Vector4[vertAmount];
        mTriangles = new int[triAmount * 3];

        mUV1 = new Vector2[vertAmount];
        mColors = new Color[vertAmount];

        // Quad i uses vertices 4i to 4i+3 and two triangles; quad 1 gives (4,5,7) and (5,6,7).
        int j = 0;
        for (int i = 0; i < mQuadsNumber; ++i) {
            int v = i * 4;
            mTriangles[j++] = v;
            mTriangles[j++] = v + 1;
            mTriangles[j++] = v + 3;
            mTriangles[j++] = v + 1;
            mTriangles[j++] = v + 2;
            mTriangles[j++] = v + 3;
        }

        // The UV1 and colour flags keep their initial value of true, and because mUseUV1 and
        // mUseColors start false, the first Refresh uploads null for those channels. No Mesh
        // exists until that Refresh.
        mRefreshPositions = mRefreshUV = mRefreshTangents = mRefreshTriangels = true;
        mIsValid = true;
    }

    // ------------------------------------------------------------------------

    [NoUnity]
    public void Free()
    {
        // Only the first call does anything, because mInUse is cleared here. Quad meshes go back
        // to UnityMeshPool if it accepts them; otherwise they are queued for destruction.
        if (mInUse) {
            mInUse = false;
            if (mQuadsNumber != -1 && UnityMeshPool.Instance.FreeMesh(this)) {
                return;
            }
            LazyDestroy();
        }
    }

    // ------------------------------------------------------------------------
    
    [NoUnity]
    private void LazyDestroy()
    {
        mInUse = false;
        mIsValid = false;

        // Each thread creates its list once and registers it under the lock so DeferredProcessing
        // can find it; adding to the thread's own list takes no lock.
        if (mListToDestroy == null) {
            mListToDestroy = new List<UnityMesh>();
            lock (mListOfListToDestroy) {
                mListOfListToDestroy.Add(mListToDestroy);
            }
        }
        mListToDestroy.Add(this);
    }

    // ------------------------------------------------------------------------
    
    public void FinalDestroy()
    {
        // Setting mQuadsNumber to -1 stops Refresh from creating a new Mesh.
        if(mMesh != null) {
            UnityEngine.Object.Destroy(mMesh);
            mMesh = null;
            mComparableMesh = null;
        }
        mQuadsNumber = -1;
    }

    // ------------------------------------------------------------------------

    [NoUnity]
    public bool InUse
    {
        get { return mInUse; }
    }

    public void DrawMeshNow(ref Matrix2D transform)
    {
        // Uploads happen only for quad meshes with at least one flag set.
        bool needValidBound = mQuadsNumber > 0 && (mRefreshPositions || mRefreshUV || mRefreshUV1 || mRefreshColors || mRefreshTangents || mRefreshTriangels);
        if (needValidBound) {
            Refresh();
        }
        if (mMesh != null) {
            // The 2D transform is widened to a 4x4 matrix; DrawMeshNow draws at once with the
            // material pass currently set.
            UnityEngine.Graphics.DrawMeshNow(mMesh, transform.ToMatrix4D());
        }
    }

    // ------------------------------------------------------------------------

    [NoUnity]
    public int QuadsNumber
    {
        get { return mQuadsNumber; }
    }

    [NoUnity]
    public int VertexCount
    {
        get { return (mPositions != null)? mPositions.Length: 0; }
    }

    [NoUnity]
    public int TriangleCount
    {
        get { return (mTriangles != null)? mTriangles.Length / 3: 0; }
    }

    [NoUnity]
    public Bounds Bounds
    {
        get {
            // Bounds are cached until LockVertices clears mValidBounds. They start as a zero-size
            // box at the origin, so the origin is always inside: positions (1,1,0) and (3,2,0)
            // give a box from (0,0,0) to (3,2,0). With no positions the result is empty and is
            // recomputed on the next read.
            if (!mValidBounds) {
                if (mPositions != null) {
                    mValidBounds = true;
                    mBounds = new Bounds();
                    for(int i = 0, ic = mPositions.Length; i < ic; ++i) {
                        mBounds.Encapsulate(mPositions[i]);
                    }
                }
                else {
                    mBounds = new Bounds();
                }
            }
            return mBounds;
        }
    }

    [NoUnity]
    public Vector3 VertexAt(int pos)
    {
        return mPositions[pos];
    }

    // ------------------------------------------------------------------------

    [NoUnity]
    public Vector3[] LockVertices()
    {
        // Returns the live internal array, not a copy. The upload flag is set at lock time, so the
        // whole array is uploaded on the next Refresh even if nothing was changed.
        mLockedPositions = true;
        mRefreshPositions = true;
        mValidBounds = false;
        return mPositions;
    }

    [NoUnity]
    public Vector2[] LockUV()
    {
        mLockedUV = true;
        mRefreshUV = true;
        mUseUV = true;
        return mUV;
    }

    [NoUnity]
    public Vector2[] LockUV1()
    {
        mLockedUV1 = true;
        mRefreshUV1 = true;
        mUseUV1 = true;
        return mUV1;
    }

    [NoUnity]
    public Color[] LockColors()
    {
        mLockedColors = true;
        mRefreshColors = true;
        mUseColors = true;
        return mColors;
    }

    [NoUnity]
    public Vector4[] LockTangents()
    {
        mLockedTangents = true;
        mRefreshTangents = true;
        mUseTangents = true;
        return mTangents;
    }

    // ------------------------------------------------------------------------

    [NoUnity]
    public void UnlockVertices(ref Vector3[] list)
    {
        // Only the caller's reference is cleared; the array and its refresh flag are left as they
        // were.
        mLockedPositions = false;
        list = null;
    }

    [NoUnity]
    public void UnlockUV(ref Vector2[] list)
    {
        mLockedUV = false;
        list = null;
    }

    [NoUnity]
    public void UnlockUV1(ref Vector2[] list)
    {
        mLockedUV1 = false;
        list = null;
    }

    [NoUnity]
    public void UnlockColors(ref Color[] list)
    {
        mLockedColors = false;
        list = null;
    }

    [NoUnity]
    public void UnlockTangents(ref Vector4[] list)
    {
        mLockedTangents = false;
        list = null;
    }

    // ------------------------------------------------------------------------

    [NoUnity]
    public bool UseUV
    {
        get { return mUseUV; }
        set {
            // A flag is set only on a real change; Refresh then uploads either the array or null,
            // which removes the channel.
            if (mUseUV != value) {
                mUseUV = value;
                mRefreshUV = true;
            }
        }
    }

    [NoUnity]
    public bool UseUV1
    {
        get { return mUseUV1; }
        set {
            if (mUseUV1 != value) {
                mUseUV1 = value;
                mRefreshUV1 = true;
            }
        }
    }

    [NoUnity]
    public bool UseColors
    {
        get { return mUseColors; }
        set {
            if (mUseColors != value) {
                mUseColors = value;
                mRefreshColors = true;
            }
        }
    }

    [NoUnity]
    public bool UseTangents
    {
        get { return mUseTangents; }
        set {
            if (mUseTangents != value) {
                mUseTangents = value;
                mRefreshTangents = true;
            }
        }
    }

    // ------------------------------------------------------------------------
    
    [NoUnity]
    public void LateRefresh()
    {
        // Only valid meshes still in use are queued. Calling this repeatedly adds the mesh
        // repeatedly, and each extra Refresh finds no flags set.
        if (mIsValid && mInUse) {
            if (mListToRefresh == null) {
                mListToRefresh = new List<UnityMesh>();
                lock (mListOfListToRefresh) {
                    mListOfListToRefresh.Add(mListToRefresh);
                }
            }
            mListToRefresh.Add(this);
        }
    }

    public void Refresh()
    {
        if (!mIsValid) {
            return;
        }

        bool hasBeenCreated = false;
        // Quad meshes create their Mesh here the first time; hasBeenCreated makes Optimize run
        // once, after that first upload.
        if (mMesh == null && mQuadsNumber > 0)
        {
            hasBeenCreated = true;
            mMesh = new Mesh();
            mMesh.MarkDynamic();
            mMesh.name = "MANAGED";
        }

        if( mMesh != null && mQuadsNumber > 0)
        {
            if( mRefreshPositions)
            {
                // Each flag is cleared before its array is uploaded.
                mRefreshPositions = false;
                mMesh.vertices = mPositions;
            }
            
            if( mRefreshUV)
            {
                mRefreshUV = false;
                mMesh.uv = mUseUV? mUV: null;
            }
        
            if( mRefreshUV1)
            {
                mRefreshUV1 = false;
                mMesh.uv1 = mUseUV1? mUV1: null;
            }
        
            if( mRefreshColors)
            {
                mRefreshColors = false;
                mMesh.colors = mUseColors? mColors: null;
            }
            
            if( mRefreshTangents)
            {
                mRefreshTangents = false;
                mMesh.tangents = mUseTangents? mTangents: null;
            }
            
            // Triangles are assigned after the vertex arrays, so their indices refer to vertices
            // the Mesh already holds.
            if( mRefreshTriangels)
            {
                mRefreshTriangels = false;
                mMesh.triangles = mTriangles;
            }

            if (hasBeenCreated) {
                mMesh.Optimize();
            }
        }
    }

    // ------------------------------------------------------------------------
    
    private Mesh mMesh;
    private object mComparableMesh;

    /// <summary>
    /// -1 marks a mesh that did not come from the quad constructor, or one that has been destroyed;
    /// Free then skips the pool.
    /// </summary>
    private int mQuadsNumber = -1;
    private Vector3[] mPositions;
    private Vector2[] mUV;
    private Vector2[] mUV1;
    private Color[] mColors;
    private Vector4[] mTangents;
    private int[] mTriangles;

    private bool mLockedPositions;
    private bool mLockedUV;
    private bool mLockedUV1;
    private bool mLockedColors;
    private bool mLockedTangents;

    private bool mRefreshPositions = true;
    private bool mRefreshUV = true;
    private bool mRefreshUV1 = true;
    private bool mRefreshColors = true;
    private bool mRefreshTangents = true; 
    private bool mRefreshTriangels = true;

    private bool mUseUV = true;
    private bool mUseUV1;
    private bool mUseColors;
    private bool mUseTangents = true;
    private bool mValidBounds;
    private bool mIsValid;

    private Bounds mBounds = new Bounds();

    /// <summary>
    /// Starts true; Free clears it, and queued refreshes skip meshes that are no longer in use.
    /// </summary>
    protected bool mInUse = true;


    // content of these static variables should not be shared between threads
    [ThreadStatic] private static List<UnityMesh> mListToRefresh = null;
    /// <summary>
    /// Initializers on thread-static fields run on only one thread, so the lists start null and are
    /// created on first use in each thread.
    /// </summary>
    [ThreadStatic] private static List<UnityMesh> mListToDestroy = null;
    /// <summary>
    /// Registry of every thread's queue; it is locked only when a new list is added.
    /// </summary>
    private static List<List<UnityMesh>> mListOfListToRefresh = new List<List<UnityMesh>>();
    private static List<List<UnityMesh>> mListOfListToDestroy = new List<List<UnityMesh>>();

    // ------------------------------------------------------------------------
    static UnityMesh() {
        // Runs once per type, so DeferredProcessing is registered a single time.
        DeferredWorkCollector.Registrate(DeferredProcessing);
    }

    static private void DeferredProcessing()
    {
        // Refresh queues are processed before destroy queues. Meshes freed since they were queued
        // are skipped, and each list is cleared but stays registered for reuse.
        for (int l = 0; l < mListOfListToRefresh.Count; ++l) {
            var listToRefresh = mListOfListToRefresh[l];
            for(int il = listToRefresh.Count, i = 0; i < il; ++i) {
                if (listToRefresh[i].InUse) {
                    listToRefresh[i].Refresh();
                }
            }
            listToRefresh.Clear();
        }

        for (int l = 0; l < mListOfListToDestroy.Count; ++l) {
            var listToDestroy = mListOfListToDestroy[l];
            for(int il = listToDestroy.Count, i = 0; i < il; ++i) {
                listToDestroy[i].FinalDestroy();
            }
            listToDestroy.Clear();
        }
    }
}

}
