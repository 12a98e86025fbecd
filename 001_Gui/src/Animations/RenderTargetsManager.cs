using System.Collections.Generic;
using Geom2d;
using UnityEngine;

// Class managing the creation/allocation of all the texture atlasses that are needed during the animation renders
namespace Animations
{
    /// <summary>
    /// mSharedTargets index 0 holds ground atlases, index 1 holds render-target atlases and index 2
    /// holds temporal atlases. The index must match the stageId passed to
    /// GetSharedRenderTextureRect.
    /// </summary>
    public class RenderTargetsManager
    {
        const int RT_ATLAS_SIZE = 1024;

        List<SharedRTData>[] mSharedTargets = new List<SharedRTData>[] { 
            new List<SharedRTData>(),
            new List<SharedRTData>(),
            new List<SharedRTData>()
        };

        public RenderTargetsManager()
        {
        }

        /// <summary>
        /// Retrieves the render target rectangle.
        /// </summary>
        /// <returns>The render texture rectangle.</returns>
        /// <param name="rtClass">Rtclass.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="name">Name. (used for debugging purposes)</param>
        public RenderTextureRect GetRenderTextureRect(RTClass rtClass, int width, int height, string name)
        {
            switch (rtClass)
            {
            // Any class not listed yields null, so callers must handle a missing rectangle.
            default: return null;
            case RTClass.RC_GroundSharedRT: return GetSharedRenderTextureRect(0, width, height);
            case RTClass.RC_RTSharedRT: return GetSharedRenderTextureRect(1, width, height);
            case RTClass.RC_NonShareableRT: return UnityRenderTargetPool.Instance.GetRT(width, height, -1, name);
            case RTClass.RC_GroundTemporalSharedRT: return GetSharedRenderTextureRect(2, width, height);
            }
        }

        /// <summary>
        /// Retrieves a render target that will be lazily allocated when 'Allocate' member is called for the first time.
        /// </summary>
        /// <returns>The render texture rect.</returns>
        /// <param name="PADDING">Padding.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="name">Name.</param>
        public RenderTextureRect GetLazyRenderTextureRect(int PADDING, int width, int height, string name)
        {
            var imageId = ImagesDB.GetGlobalImageId(ImagesDB.TextureType.RenderTexture, UnityRenderTargetPool.Instance.RequestUniqueRTid());
            var rt = ObjectsPool<RenderTextureProducer>.Instance.Allocate();
            rt.Init(PADDING, width, height, imageId, name);
            var ret = ObjectsPool<RenderTextureRect>.Instance.Allocate();
            ret.Construct(rt);
            return ret;
        }

        public interface IRenderTextureProducer
        {
            RenderTextureRect DoAllocate();

            int ImageId { get; }
            Size RectSize { get; }
            int Padding { get; }
            string Name { get; }
            void Clear();
        }

        public class RenderTextureProducer : IRenderTextureProducer, ObjectsPool<RenderTextureProducer>.ICollectable
        {
            bool mAllocated = false;
            RenderTextureRect mRenderTarget;
            int mImageId;
            int mWidth;
            int mHeight;
            Size mRectSize;
            int mPadding;
            string mName;

            /// <summary>
            /// Puts a new instance into the same state as one taken back out of the pool.
            /// </summary>
            public RenderTextureProducer()
            {
                this.RestoreAfterCollection();
            }

            public void Init(int PADDING, int width, int height, int imageId, string name)
            {
                mImageId = imageId;
                mWidth = width;
                mHeight = height;
                mRectSize = new Size(width, height);
                mPadding = PADDING;
                mName = name;
            }

            public void RestoreAfterCollection()
            {
                mAllocated = false;
                mCollected = false;
            }

            public void PrepareForCollection()
            {
                mRenderTarget = null;
                mName = string.Empty;
                mRenderTarget = null;
                mCollected = true;
            }

            bool mCollected = false;
            public bool IsCollected { get { return mCollected; } }
            /// <summary>
            /// Allocates the target on the first call only; later calls return the same rectangle
            /// until the producer is collected.
            /// </summary>
            public RenderTextureRect DoAllocate()
            {
                if (!mAllocated)
                {
                    mRenderTarget = UnityRenderTargetPool.Instance.GetRT(mPadding, mWidth, mHeight, mImageId, mName);
                    mAllocated = true;
                }
                return mRenderTarget;
            }

            public int ImageId { get { return mImageId; } }
            public Size RectSize { get { return mRectSize; } }
            public int Padding { get { return mPadding; } }
            public string Name {  get { return mName; } }
            public void Clear()
            {
                ObjectsPool<RenderTextureProducer>.Instance.Free(this);
            }
        }

        // Structure for shared atlasses
        struct SharedRTData
        {
            public RenderTextureRect rTexture;
            public RectanglesList regions;
        }

        // Frees a render texture that was previously requested using GetRenderTextureRect
        public void FreeRenderTexture(ref RenderTextureRect rt)
        {
            if (rt.RTClassType == RTClass.RC_NonShareableRT)
            {
                UnityRenderTargetPool.Instance.FreeRT(rt.RTexture);
            }
            else if (rt.RTClassType == RTClass.RC_GroundTemporalSharedRT)
            {
                FreeSharedTexture(rt);
            }
            rt = null;
        }

        // Part of the process of clearing the temporal textures involve graphic operations
        // so this method must be called after the drawing operations (except render textures requests)
        // in order to be able to preserve the temporal textures
        public void EndOfRendering()
        {
            // Must run before the release pass below, which releases at most one fully released
            // temporal atlas per frame.
            ClearTemporalTextures();
            // see if we can release one of the temporal atlases
            for (int i = mSharedTargets[2].Count - 1; i >= 0; --i)
            {
                if (mSharedTargets[2][i].regions.IsReleased)
                {
                    mSharedTargets[2][i].regions.Clear();
                    mSharedTargets[2][i].rTexture.Release();
                    mSharedTargets[2].RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Empties and clears to transparent every non-empty atlas of stages 0 and 1 each frame.
        /// The active target is reset only if it was changed.
        /// </summary>
        void ClearTemporalTextures()
        {
            bool freeRt = false;
            // we must clear only the ground stage (first two stages)
            for (int i = 0; i < 2; ++i)
            {
                int count = mSharedTargets[i].Count;
                for (int j = 0; j < count; ++j)
                {
                    if (!mSharedTargets[i][j].regions.IsEmpty)
                    {
                        mSharedTargets[i][j].regions.Clear();
                        Graphics.SetRenderTarget(mSharedTargets[i][j].rTexture.RTexture);
                        GL.Clear(false, true, new Color(0, 0, 0, 0));
                        freeRt = true;
                    }
                }
            }
            if (freeRt)
            {
                Graphics.SetRenderTarget(null);
            }
        }

        /// <summary>
        /// Only temporal atlases (stage 2) are searched. A texture that is not found is ignored.
        /// </summary>
        public void FreeSharedTexture(RenderTextureRect rt)
        {
            // releasing a shared texture
            int rText = -1;
            for (int i = 0; i < mSharedTargets[2].Count; ++i)
            {
                if (mSharedTargets[2][i].rTexture.RTexture == rt.RTexture)
                {
                    rText = i;
                }
            }
            if (rText != -1)
            {
                mSharedTargets[2][rText].regions.Release(rt.RegionInfo);
            }
        }

        #region Private Methods

        RenderTextureRect GetSharedRenderTextureRect(int stageId, int width, int height)
        {
            // Maps stage 0 and 1 to the two consecutive shared RTClass values and any other stage
            // to the temporal class. This relies on RC_RTSharedRT directly following
            // RC_GroundSharedRT.
            RTClass rtclass = (stageId < 2) ? ((RTClass)((int)RTClass.RC_GroundSharedRT + stageId)) : RTClass.RC_GroundTemporalSharedRT;
            // we may request some more padding
            // for a quick fix, request +4 and deflate the result
            RectanglesList.RegionInfo rectInfo;
            int count = mSharedTargets[stageId].Count;
            for (int i = 0; i < count; ++i)
            {
                // Each region is requested 4 pixels larger in both dimensions and later shrunk by
                // 2 on each side. Example: a 100x50 request takes a 104x54 region and returns a
                // 100x50 rectangle with a 2 pixel border all round.
                rectInfo = mSharedTargets[stageId][i].regions.Request(width + 4, height + 4);
                if (rectInfo != null)
                {
                    // we only let it have the padding on the left, so
                    // we deflate with half of what we asked for:
                    Geom2d.Rect r = rectInfo.Rect;
                    r.Inflate(-2, -2);
                    int globalId = ImagesDB.GetGlobalImageId(ImagesDB.TextureType.RenderTexture, UnityRenderTargetPool.Instance.RequestUniqueRTid());
                    RenderTextureRect ret = ObjectsPool<RenderTextureRect>.Instance.Allocate();
                    ret.Construct(globalId, r, mSharedTargets[stageId][i].rTexture.RTexture, rtclass, rectInfo, RenderTextureType.Shared);
                    return ret;
                }
            }
            // We must allocate a new atlas
            RectanglesList rectangles = new RectanglesList(RT_ATLAS_SIZE);
            var smallRt = UnityRenderTargetPool.Instance.GetRT(0, RT_ATLAS_SIZE, RT_ATLAS_SIZE, -1, (stageId < 2) ? "stage.atlas" + stageId.ToString(): "shared.atlas");

            SharedRTData srd;
            srd.regions = rectangles;
            srd.rTexture = smallRt;
            mSharedTargets[stageId].Add(srd);

            rectInfo = rectangles.Request(width + 4, height + 4);

            // we only let it have the padding on the left, so
            // we deflate with half of what we asked for:
            Geom2d.Rect r2 = rectInfo.Rect;
            r2.Inflate(-2, -2);
            int globalId2 = ImagesDB.GetGlobalImageId(ImagesDB.TextureType.RenderTexture, UnityRenderTargetPool.Instance.RequestUniqueRTid());
            RenderTextureRect ret2 = ObjectsPool<RenderTextureRect>.Instance.Allocate();
            ret2.Construct(globalId2, r2, smallRt.RTexture, rtclass, rectInfo, RenderTextureType.Shared);
            return ret2;
        }
        #endregion
    }
}
