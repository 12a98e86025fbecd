/*
 * Flattens a visible symbol hierarchy into one batch of textured rects by walking it recursively,
 * accumulating transforms, blend mode and color transform along the way. A symbol that acts as a
 * mask is not drawn in the batch. It is built into a child tree that renders offscreen into its
 * own render texture, and symbols that list it in MaskedBy are drawn with a masked technique that
 * samples that texture. The child trees, the render texture and the pooled lists belong to the
 * tree. They are freed when its reference count reaches zero, and the tree then returns to its
 * object pool. When a draw is scheduled, the child mask trees are scheduled before the tree that
 * samples them.
 */
using System;
using System.Collections.Generic;
using Geom2d;
using UnityEngine;

namespace Animations
{
    public class GeometryTree : ITextureRect, ObjectsPool<GeometryTree>.ICollectable
    {
        /*
         * Associates bitmap data from getImage (such as WebBitmap, RenderTexture, etc) with matrix and colorTransform used in a call
         * Used to build a tree of symbol hierarchy or set of sprites, that appear on screen
         * 
         */
        readonly BatchedGeometry geometry = new BatchedGeometry();

        /// <summary>
        /// Created only by an offscreen build, and sized to the rounded-up bounds. Released in
        /// ClearData.
        /// </summary>
        protected RenderTextureRect dstTexture;
        /// <summary>
        /// Minimum corner of the bounds, subtracted in offscreen and mask builds so the content
        /// starts at the texture origin.
        /// </summary>
        public Vector2 Shift = Vector2.zero;
        UnityEngine.Rect bounds = new UnityEngine.Rect();

        /// <summary>
        /// Mask trees built during the walk. This tree releases them when it is cleared.
        /// </summary>
        List<GeometryTree> internalMasks;
        List<Vector> bboxPoints;
        string dbgName = string.Empty;
        public UnityEngine.Rect Bounds => this.bounds;
        /// <summary>
        /// Texture pixels per unit of bounds on each axis. Masks read it as their density scale.
        /// </summary>
        private Vector mMaskScale = Vector.One;

        public GeometryTree() : base(-1) { }

        /// <summary>
        /// Passes removeMaskFlag false, so a root that is itself a mask is built into a child mask
        /// tree and not drawn in this batch.
        /// </summary>
        public void Construct(Symbol root, Matrix2D transform, ColorTransform colorTransform, bool onscreenRendering, Symbol externalMask)
        {
            Construct(root, transform, colorTransform, onscreenRendering, removeMaskFlag: false, externalMask: externalMask);
        }

        void Construct(Symbol root, Matrix2D transform, ColorTransform cTransform, bool onscreenRendering, bool removeMaskFlag, Symbol externalMask)
        {
            // Masks found during the walk join this list, which every recursive call shares. The
            // external mask is added first, so symbols masked by its ID can find it.
            var rootMasks = ListPool<MaskInfo>.Instance.Allocate();
            if (externalMask != null)
            {
                var newMask = new MaskInfo();
                newMask.mask = externalMask.Texture;
                newMask.maskId = externalMask.ID;
                newMask.transform = externalMask.Transform;
                newMask.densityScale = Vector.One;
                rootMasks.Add(newMask);
            }

            geometry.BuildStarted();
            // The caller's transform starts as the before-parent transform and the parent
            // transform starts as identity. PushGeometry merges them one level down.
            PushGeometry(root, transform, Matrix2D.identity, cTransform, BlendMode.normal, removeMaskFlag, rootMasks, null);
            geometry.BuildFinished();

            ListPool<MaskInfo>.Instance.Free(ref rootMasks);
            bounds = geometry.Bounds();

            if (onscreenRendering)
            {
                // Content smaller than half a pixel on either axis is dropped. The early return
                // skips the Shift and the bbox points, so PointsForBBox falls back to the base
                // points.
                if (bounds.width < 0.5f || bounds.height < 0.5f) // Size is too small, don't render it on screen
                {
                    geometry.Clear();
                    geometry.BuildFinished();
                    return;
                }
            }

            if (!onscreenRendering)
            {
                float width = bounds.width;
                float height = bounds.height;
                // For a mask build, the texture size is multiplied by the root's mask scale, so
                // the mask's resolution follows that scale.
                if (removeMaskFlag && root.IsMask)
                {
                    mMaskScale = root.MaskScale(transform);
                    width *= mMaskScale.x;
                    height *= mMaskScale.y;
                }

                // Rounds up unless the fraction is tiny: 10.2 becomes 11 and 10.0 stays 10.
                int intWidth = (int)(width + 0.999f);
                int intHeight = (int)(height + 0.999f);

                // Recomputed from the rounded sizes, so it keeps the mask scale set above. Bounds
                // 10 wide with mask scale 2 gives 20 pixels and a density of 2. Bounds 10.2 wide
                // with mask scale 1 gives 11/10.2, about 1.08.
                mMaskScale = new Vector(intWidth / bounds.width, intHeight / bounds.height);

                string name = dbgName;

                dstTexture = RTProducer(intWidth, intHeight, name);
            }

            // Moves the bounds' minimum corner to the origin, then scales to pixels. With xMin 5
            // and scale 2, x 5 maps to 0 and x 10 maps to 10.
            if (!onscreenRendering || removeMaskFlag)
            {
                Shift = new Vector2(bounds.xMin, bounds.yMin);
                geometry.Transform = Matrix2D.Scale(mMaskScale.x, mMaskScale.y) * Matrix2D.Translate(-Shift.x, -Shift.y);
            }

            // Points are taken through the final geometry transform. An onscreen build that is not
            // a mask keeps the existing Transform.
            ProcessBboxPoints(geometry.Transform);
        }

        void ProcessBboxPoints(Matrix2D transform)
        {
            // With no quads, bboxPoints is left as it was.
            if (geometry.Count == 0)
            {
                return;
            }
            // This local hides the field. It is stored into the field only after every vertex has
            // been added.
            var bboxPoints = ListPool<Vector>.Instance.Allocate();
            for (int quadIdx = 0; quadIdx < geometry.Count; ++quadIdx)
            {
                var verts = geometry[quadIdx].vertices;
                // A quad with a null vertex list adds no points.
                var vertsCount = verts?.Count ?? 0;
                for (int ptIdx = 0; ptIdx < vertsCount; ++ptIdx)
                {
                    // NOTE: Bbox points remain in geometry tree root coordinate system!
                    bboxPoints.Add(transform.ApplyTo(verts[ptIdx].x, verts[ptIdx].y));
                }
            }
            this.bboxPoints = bboxPoints;
        }

        /// <summary>
        /// Virtual, so a subclass can supply its own target. The name passed on gets a "(lazy)"
        /// suffix.
        /// </summary>
        public virtual RenderTextureRect RTProducer(int width, int height, string name)
        {
            return RenderManager.Instance.GetRenderTextureRect(RTClass.Animation, width, height, $"{name}(lazy)");
        }

        /// <summary>
        /// Pool hook: revives the reference count and clears the collected flag before the tree is
        /// reused.
        /// </summary>
        public void RestoreAfterCollection()
        {
            _ReviveRefCount();
            mCollected = false;
        }

        public void PrepareForCollection()
        {
            mCollected = true;
        }

        protected bool mCollected;
        public bool IsCollected => mCollected;

        /// <summary>
        /// Releasing each mask tree may return it to the pool if this tree held its last reference.
        /// The render texture, the geometry and the bbox list are cleared as well.
        /// </summary>
        void ClearData()
        {
            if (internalMasks != null)
            {
                int count = internalMasks.Count;
                for (int i = 0; i < count; ++i)
                {
                    internalMasks[i].Release();
                }
                ListPool<GeometryTree>.Instance.Free(ref internalMasks);
            }

            if (dstTexture != null)
            {
                dstTexture.Release();
                dstTexture = null;
            }

            geometry.Clear();

            ListPool<Vector>.Instance.Free(ref bboxPoints);
        }

        protected virtual void ClearInstance()
        {
            ObjectsPool<GeometryTree>.Instance.Free(this);
        }

        /// <summary>
        /// The data is cleared before the instance returns to the pool, so a reused tree starts out
        /// empty.
        /// </summary>
        void Clear()
        {
            ClearData();
            ClearInstance();
        }

        /// <summary>
        /// Only the release that brings the count to zero clears the tree and returns it to the
        /// pool. Earlier releases just return the count.
        /// </summary>
        public override int Release()
        {
            int val = base.Release();

            if (val == 0)
            {
                Clear();
            }

            return val;
        }
        public override T QueryInterface<T>() { return this as T; }

        /// <summary>
        /// Mask trees render into their own textures, which the masked draw techniques of this
        /// geometry sample.
        /// </summary>
        public void ScheduleInternalJobs()
        {
            if (internalMasks != null)
            {
                int count = internalMasks.Count;
                for (int i = 0; i < count; ++i)
                {
                    internalMasks[i].ScheduleDraw(null);
                }
            }
        }

        public RenderManager.IJobHandler ScheduleDraw(RenderTextureRect rTexture)
        {
            ScheduleInternalJobs();

            // A null target falls back to the tree's own texture, which only an offscreen build
            // creates.
            rTexture = rTexture ?? this.dstTexture;

            var res = RenderManager.Instance.ScheduleRenderJob(geometry, rTexture, true, false, string.Empty);

            return res;
        }
        public RenderManager.IJobHandler ScheduleTemporalDraw(int indirection, RenderTextureRect targetRT, bool clearRT, Geom2d.Size targetRTSize)
        {
            ScheduleInternalJobs();

            RenderManager.IJobHandler handler = null;
            if (targetRT != null)
            {
                handler = RenderManager.Instance.ScheduleRenderJob(geometry, targetRT, clearRT, false, string.Empty);
            }
            else
            {
                // With no target texture, the job is scheduled by size and indirection, and it
                // does not take the clearRT flag.
                handler = RenderManager.Instance.ScheduleRenderJob(geometry, targetRTSize, indirection, false);
            }
            handler.TakeControlOf(this);
            return handler;
        }

        public void RenderNow(UnityEngine.Color colorTransform)
        {
            RenderManager.Instance.RenderNow(geometry, colorTransform);
        }

        /// <summary>
        /// maskId is matched against the IDs in a symbol's MaskedBy. transform places the mask
        /// texture, and densityScale holds the mask's pixels per unit.
        /// </summary>
        struct MaskInfo
        {
            public int maskId;
            public ITextureRect mask;
            public Matrix2D transform;
            public Vector densityScale;
        }

        void PushGeometry(Symbol element, Matrix2D transformBeforeParent, Matrix2D parentTransform, ColorTransform cTransform,
                          BlendMode blendMode, bool removeMaskFlag, List<MaskInfo> masks, BaseDrawTechnique overrideDrawTech)
        {
            // An invisible symbol skips its whole subtree, masks included.
            if (!element.IsVisible)
            {
                return;
            }
            BlendMode symBlendMode = element.Blending;
            // A blend mode other than normal carries down to descendants, until one of them sets
            // its own.
            if (symBlendMode != BlendMode.normal)
            {
                blendMode = symBlendMode;
            }

            // A mask is not drawn here and its children are not walked. Its rendered tree goes
            // into the shared masks list, so any symbol visited after it in the walk can be masked
            // by it.
            if (!removeMaskFlag && element.IsMask)
            {
                transformBeforeParent = transformBeforeParent.Mult(ref parentTransform);
                var childGraph = ObjectsPool<GeometryTree>.Instance.Allocate();

                // removeMaskFlag true makes the child tree draw the mask symbol itself instead of
                // turning it into a mask again.
                childGraph.Construct(
                    element,
                    transformBeforeParent,
                    cTransform,
                    onscreenRendering: false,
                    removeMaskFlag: true,
                    externalMask: null);

                // A mask under half a pixel on either axis is released at once, so symbols masked
                // by it draw without it.
                if (childGraph.bounds.width < 0.5f || childGraph.bounds.height < 0.5f)
                {
                    // skip if there's no data there
                    childGraph.Release();
                }
                else
                {
                    MaskInfo newMask;
                    newMask.maskId = element.ID;
                    newMask.mask = childGraph;
                    // A translation by the child's Shift puts the mask texture back at its bounds
                    // corner.
                    newMask.transform = Matrix2D.Translate(childGraph.Shift.x, childGraph.Shift.y);
                    newMask.densityScale = childGraph.mMaskScale;
                    masks.Add(newMask);
                    if (internalMasks == null)
                    {
                        internalMasks = ListPool<GeometryTree>.Instance.Allocate();
                    }
                    internalMasks.Add(childGraph);
                }
            }
            else
            {

                // Only the level that creates a masked technique releases it. Descendants use it
                // through overrideDrawTech.
                bool ownsMaskedDrawTech = false;
                var symbolMasks = element.MaskedBy;
                if (symbolMasks != null)
                {
                    int symbolMaskCount = symbolMasks.Count;
                    // For each mask listed in MaskedBy, this holds its index in masks, or -1 when
                    // no mask with that ID has been found earlier in the walk.
                    int[] maskIndices = ArrayPool.Instance.Allocate<int>(symbolMaskCount);
                    for (int i = 0; i < symbolMaskCount; ++i)
                    {
                        maskIndices[i] = -1;
                    }
                    // If two entries share a mask ID, the later one wins, because a later i
                    // overwrites the index.
                    for (int j = masks.Count, i = 0; i < j; ++i)
                    {
                        for (int k = 0; k < symbolMaskCount; ++k)
                        {
                            if (masks[i].maskId == symbolMasks[k].ID)
                            {
                                maskIndices[k] = i;
                                break;
                            }
                        }
                    }
                    // The MaskedBy list goes back to the pool here, once its IDs are no longer
                    // needed.
                    ListPool<Symbol>.Instance.Free(ref symbolMasks);
                    var maskInfos = ListPool<MaskedAnimationDrawTechnique.MaskInfo>.Instance.Allocate();
                    for (int i = 0; i < symbolMaskCount; ++i)
                    {
                        if (maskIndices[i] != -1)
                        {
                            var maskInfo = masks[maskIndices[i]];
                            var finalMaskScale = maskInfo.transform.ExtractScale;
                            var maskMaskScale = masks[maskIndices[i]].densityScale;
                            // Divides the transform's scale by the mask density. A scale of 1 with
                            // density 2 gives 0.5 per axis.
                            var finalMaskItemScale = new Vector(finalMaskScale.x / maskMaskScale.x, finalMaskScale.y / maskMaskScale.y);
                            var maskedSymDesc = new MaskedAnimationDrawTechnique.MaskInfo(maskInfo.mask, maskInfo.transform.ExtractTranslate, // translate after masking
                                finalMaskItemScale);
                            maskInfos.Add(maskedSymDesc);
                        }
                    }
                    ArrayPool.Instance.Free<int>(ref maskIndices);
                    // If none of the listed masks was found, the list is freed and any inherited
                    // override technique stays in force.
                    if (maskInfos.Count > 0)
                    {
                        var maskedSymbolDescCasted = ObjectsPool<MaskedAnimationDrawTechnique>.Instance.Allocate();
                        maskedSymbolDescCasted.Construct(blendMode, false, maskInfos);
                        overrideDrawTech = maskedSymbolDescCasted;
                        ownsMaskedDrawTech = true;
                    }
                    else
                    {
                        ListPool<MaskedAnimationDrawTechnique.MaskInfo>.Instance.Free(ref maskInfos);
                    }
                }
                cTransform.Combine(element.GetColorTransform);

                var imageExtractor = element.CurrentFrameImageProducer;

                // A frame without a texture adds no rect, but the symbol's children are still
                // walked.
                if (imageExtractor.Texture != null)
                {
                    var externalTransform = element.ExternalTransform;
                    imageExtractor.Prepare(element.mParent, ref transformBeforeParent, ref parentTransform, ref externalTransform);
                    // Each rect takes its own reference to the technique. With no override, the
                    // technique is picked by blend mode.
                    var desc = (overrideDrawTech ?? AnimationDrawTechnique.Techniques[(int)blendMode]).AddRef();
                    geometry.AddRect(imageExtractor, ref cTransform, desc);
                }

                // The parent's transform is merged only now, and this element's own Transform
                // becomes the parent for its children. Each transform is therefore applied one
                // level down.
                transformBeforeParent.MultBy(ref parentTransform);
                parentTransform = element.Transform;

                var it = element.GetChildIterator();
                while (it.MoveNext())
                {
                    var child = it.GetSymbol();
                    PushGeometry(child, transformBeforeParent, parentTransform, cTransform, blendMode, false, masks, overrideDrawTech);
                }

                //release in reversed order wtr Retain order
                if (ownsMaskedDrawTech)
                {
                    // This runs after every child has taken its reference, so releasing here does
                    // not pull the technique from under them.
                    overrideDrawTech.Release();
                    overrideDrawTech = null;
                }
            }
        }

        #region ITextureRect implementation

        /// <summary>
        /// These members forward to the render texture, and give 0, -1, empty or null when there is
        /// none.
        /// </summary>
        public override bool IsValid { get { return true; } }

        public override bool CanMerge(ITextureRect texRect)
        {
            return false;
        }

        public override int Width => dstTexture?.Width ?? 0;

        public override int Height => dstTexture?.Height ?? 0;

        public override int ImageId => dstTexture?.ImageId ?? -1;

        public override Geom2d.Rect TexRect => dstTexture != null ? dstTexture.TexRect : Geom2d.Rect.Empty;

        public override Geom2d.Rect PixelRect => dstTexture != null ? dstTexture.PixelRect : Geom2d.Rect.Empty;

        public override ITextureProvider Texture => dstTexture?.Texture;

        public override ITextureProvider TextureAChannel => null;

        public override AlphaCompressionFormat AlphaFormat => AlphaCompressionFormat.None;

        public override string StrDesc
        {
            get
            {
                string strDstTexture = "null";
                if (dstTexture != null)
                {
                    strDstTexture = dstTexture.StrDesc;
                    // Indents the nested description so it sits under its label.
                    strDstTexture = $"\n    {strDstTexture.Replace("\n", "\n    ")}";
                }
                return $"{base.StrDesc}\n-GeometryTree:\n  geometry: {geometry}\n  bounds: {bounds}\n  dbgName:  {dbgName}\n  Shift:  {Shift}\n  dstTextur:  {strDstTexture}";
            }
        }

        /// <summary>
        /// Falls back to the base points when no bbox points were collected.
        /// </summary>
        public override List<Geom2d.Vector> PointsForBBox => bboxPoints != null ? bboxPoints : base.PointsForBBox;

        #endregion
    }
}
