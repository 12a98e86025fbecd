/*
 * Hands out rectangles of render textures. A NamedTexture request gets its own target from
 * UnityRenderTargetPool. The temporal, permanent and shared classes get a padded region packed
 * into an atlas page, kept in lists 0, 1 and 2 of mSharedTargets. GetSharedRenderTextureRect asks
 * each page's RectanglesList for room and adds a new page when none has any. EndOfRendering
 * empties and clears every used page in lists 0 and 1, and drops one fully released shared page
 * per call. FreeSharedTexture hands shared regions back; all work on the page lists is done under
 * a lock on mSharedTargets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Graphics
{
///
/// @addtogroup GraphicsDevice
/// @{
///

public class RenderTargetsManager
{
    /// <summary>
    /// Side in pixels of a new atlas page; it is doubled until a request plus its 2-pixel border on
    /// each side fits.
    /// </summary>
    private const int RT_ATLAS_SIZE = 1024;

    // ------------------------------------------------------------------------

    public RenderTargetsManager()
    {
    }

    // ------------------------------------------------------------------------

    [ThreadSafe]
    public RenderTextureRect GetRenderTextureRect(RTClass rtClass, int width, int height, string name)
    {
        // NamedTexture gets a dedicated render target; the other three classes only choose which
        // page list of mSharedTargets to pack into.
        switch (rtClass) {
            case RTClass.NamedTexture:
                // The rect is placed at the same 2-pixel indent that atlas regions use, and the
                // indent is also passed to Construct.
                int indent = 2;
                int imageId = ImagesDB.GetGlobalImageId(ImagesDB.TextureType.RenderTarget, UnityRenderTargetPool.Instance.RequestUniqueRTid());

                var rt = UnityRenderTargetPool.Instance.GetRT(width, height, name);
                RenderTextureRect rtr = ObjectsPool<RenderTextureRect>.Instance.Allocate();
                rtr.Construct(imageId, new Geom2d.Rect(indent, indent, width, height), rt, RTClass.NamedTexture, null, indent);
                // The reference returned by GetRT is released as soon as the rect has been built
                // around the texture.
                rt.Release();
            	return rtr;

            // Indices 0, 1 and 2 pick the page list; GetSharedRenderTextureRect turns the index
            // back into an RTClass.
            case RTClass.TemporalTexture:
                return GetSharedRenderTextureRect(0, width, height);

            case RTClass.PermanentTexture:
                return GetSharedRenderTextureRect(1, width, height);

            case RTClass.SharedTexture:
                return GetSharedRenderTextureRect(2, width, height);
        }
        // Any class not listed in the switch, such as RTClass.StaticTexture, yields null.
        return null;
    }

    // ------------------------------------------------------------------------

    [ThreadSafe]
    public void FreeRenderTexture(RenderTextureRect rt)
    {
        // Only shared-class regions are handed back here; temporal and permanent regions are
        // reclaimed when EndOfRendering clears their pages, and named textures are left alone.
        if (rt.RTClassType == RTClass.SharedTexture) {
            FreeSharedTexture(rt);
        }
    }

    // ------------------------------------------------------------------------

    public void EndOfRendering()
    {
        // ClearTemporalTextures runs inside this lock, so no page is added while pages are being
        // cleared.
        lock (mSharedTargets) {
        ClearTemporalTextures();
        // The shared list is walked backward so RemoveAt keeps the remaining indices valid; the
        // break means at most one fully released page is freed per call.
        for (int i = mSharedTargets[2].Count - 1; i >= 0; --i) {
            if (mSharedTargets[2][i].regions.IsReleased) {
                mSharedTargets[2][i].regions.Clear();
                int result = mSharedTargets[2][i].rTexture.Release();
                mSharedTargets[2].RemoveAt(i);
                break;
            }
        }
        }
    }

    // ------------------------------------------------------------------------

    private void ClearTemporalTextures()
    {
        // Records whether any page was bound as a render target, so the binding is reset only in
        // that case.
        bool texturesDirty = false;
        // Only lists 0 and 1 are visited; pages with no allocated regions are skipped.
        for (int j = 0; j < 2; ++j) {
            for (int ic = mSharedTargets[j].Count, i = 0; i < ic; ++i) {
                if (!mSharedTargets[j][i].regions.IsEmpty) {
                    mSharedTargets[j][i].regions.Clear();

                    UnityEngine.Graphics.SetRenderTarget(mSharedTargets[j][i].rTexture.TMPTexture);
                    // Clears colour to transparent black and leaves depth alone, so the page is
                    // empty for the next frame's regions.
                    GL.Clear(false, true, new Color(0, 0, 0, 0));

                    texturesDirty = true;
                }
            }
        }
        if (texturesDirty) {
            // Rebinding null restores the default target after the pages have been cleared.
            UnityEngine.Graphics.SetRenderTarget(null);
        }
    }

    // ------------------------------------------------------------------------

    [ThreadSafe]
    public void FreeSharedTexture(RenderTextureRect rt)
    {
        lock (mSharedTargets) {
            int ind = -1;
            // The loop runs to the end and keeps the last page whose texture matches; if none
            // matches, the region is not released.
            for (int i = 0; i < mSharedTargets[2].Count; ++i) {
                if (mSharedTargets[2][i].rTexture == rt.Texture) {
                    ind = i;
                }
            }
            if (ind != -1) {
                mSharedTargets[2][ind].regions.Release(rt.RegionInfo);
            }
        }
    }

    // ------------------------------------------------------------------------

    [ThreadSafe]
    private RenderTextureRect GetSharedRenderTextureRect(int stageId, int width, int height)
    {
        // Maps the list index back to a class: 0 gives TemporalTexture, 1 gives the value one
        // after it, and anything else gives SharedTexture.
        RTClass rtClass = (RTClass)(stageId < 2? ((int)RTClass.TemporalTexture + stageId): (int)RTClass.SharedTexture);
        RectanglesList.RegionInfo region;
        RenderTextureProvider rTexture;

        lock (mSharedTargets) {
            for (int im = mSharedTargets[stageId].Count, m = 0; m < im; ++m) {
                SharedRTData sd = mSharedTargets[stageId][m];
                // Every region is asked for 2 pixels larger on each side; a 100x50 request takes
                // 104x54, and Inflate(-2, -2) shrinks it back to the inner 100x50. The first page
                // with room wins.
                region = sd.regions.Request(width + 2 * 2, height + 2 * 2);
                if (region != null) {
                    Geom2d.Rect regionRect = region.Rect;
                    regionRect.Inflate(-2, -2);

                    int imId = ImagesDB.GetGlobalImageId(ImagesDB.TextureType.RenderTarget, UnityRenderTargetPool.Instance.RequestUniqueRTid());
                    RenderTextureRect retVal = ObjectsPool<RenderTextureRect>.Instance.Allocate();
                    retVal.Construct(imId, regionRect, mSharedTargets[stageId][m].rTexture, rtClass, region, 2);
                    return retVal;
                }
            }

            // No page had room, so a new 1024x1024 page is added; a request bigger than that gets
            // a page large enough to hold it (a power of two, as the page's lines are).
            int pageSize = RT_ATLAS_SIZE;
            // Example: a 1021x10 request needs 1025 pixels, which is more than 1024, so the page
            // grows to 2048.
            while (pageSize < Mathf.Max(width, height) + 2 * 2)
                pageSize *= 2;
            RectanglesList tmpSharedTextureRegions = new RectanglesList(pageSize);
            // The request is made on the new, empty page, which is sized to hold it.
            region = tmpSharedTextureRegions.Request(width + 2 * 2, height + 2 * 2);
            
            rTexture = UnityRenderTargetPool.Instance.GetRT(pageSize, pageSize, (stageId < 2? "stage.atlas" + stageId: "shared.atlas"));
            SharedRTData sdt = new SharedRTData();
            sdt.regions = tmpSharedTextureRegions;
            sdt.rTexture = rTexture;
            // The new page goes to the end of the list, so later requests try older pages first.
            mSharedTargets[stageId].Add(sdt);
        }

        // This runs outside the lock because region and rTexture are locals that were filled in
        // under it.
        Geom2d.Rect regionRect2 = region.Rect;
        regionRect2.Inflate(-2, -2);

        int imageId2 = ImagesDB.GetGlobalImageId(ImagesDB.TextureType.RenderTarget, UnityRenderTargetPool.Instance.RequestUniqueRTid());
        RenderTextureRect retVal2 = ObjectsPool<RenderTextureRect>.Instance.Allocate();
        retVal2.Construct(imageId2, regionRect2, rTexture, rtClass, region, 2);
        return retVal2;
    }

    // ------------------------------------------------------------------------
    // holders

    List<SharedRTData>[] mSharedTargets = {new List<SharedRTData>(), new List<SharedRTData>(), new List<SharedRTData>()};

    /// <summary>
    /// Pairs one atlas page texture with the allocator that tracks which of its regions are in use.
    /// </summary>
    private struct SharedRTData
    {
        public RenderTextureProvider rTexture;
        public RectanglesList regions;
    }
}

///
/// @} // end of addtogroup GraphicsDevice
///

} // namespace Graphics
