/*
 * A GUI widget that is its own batched render target: it gathers the drawable descendant elements
 * into one BatchedRenderWrapper and draws them with a shared transform and color. ICanvas.Update
 * walks the widget subtree and asks each canvas element to yield geometry into the renderer in
 * traversal order, discarding elements outside the clip area. Element code then works through the
 * id-based AddElement, Set and Remove members. UpdateGeometry gives the GUI buffer one rect backed
 * by the renderer, and Draw renders it. The renderer lives from _OnConstructed to _OnDestroyed,
 * and every renderer call is skipped while it is null.
 */
using System.Collections.Generic;
using Animations;
using Graphics;
using UnityEngine;
using Geom2d;
using Rect = Geom2d.Rect;

namespace Gui
{
    [TypeName("Canvas")]
    public class CanvasWidget : CanvasElementWidget, ICanvas,
                                IStaticGeometrySource, IDynamicGeometrySource
    {
        /// <summary>
        /// Created once in _OnConstructed and released in _OnDestroyed. The members below check it
        /// for null, so after destruction they do nothing or return a neutral value.
        /// </summary>
        private BatchedRenderWrapper renderer;
        /// <summary>
        /// Holds the single ImageRect handed to the dynamic geometry buffer; its entries are
        /// released and replaced whenever the visual rect changes.
        /// </summary>
        private readonly List<ImageRect> geometry = new List<ImageRect>(1);
        /// <summary>
        /// The rect last used to build the geometry. Comparing against it avoids rebuilding the
        /// ImageRect on every update, and resetting it to Empty forces a rebuild.
        /// </summary>
        private Rect lastGeometryRect = Rect.Empty;

        private ITransformSource transformSource;
        /// <summary>
        /// Number of descendants visited during the last ICanvas.Update walk.
        /// </summary>
        private int mChildrenCount;
        #region WIDGET PROPERTIES
        /// <summary>
        /// When set, content is limited to the canvas's own rect: both the screen visible rect and
        /// the element traversal drop what falls outside it.
        /// </summary>
        [BindAttribute("clip")] protected bool Clip { get; set; }
        #endregion

        #region COLOR
        /// <summary>
        /// Extra transform applied to the canvas content after the widget's own inner transform;
        /// ClearTransform resets it.
        /// </summary>
        Matrix2D mInnerTransform = Matrix2D.identity;
        Color canvasColor = Color.white;

        public Color CanvasColor()
        {
            return canvasColor;
        }

        public void CanvasColor(Color color)
        {
            canvasColor = color;
        }

        public void ClearTransform()
        {
            mInnerTransform = Matrix2D.identity;
        }

        public void ApplyTransform(Matrix2D transform)
        {
            // Successive calls accumulate into the inner transform until ClearTransform resets it
            // to identity.
            mInnerTransform.MultByFromLeft(ref transform);
        }

        /// <summary>
        /// Composes, in order, the base inner transform, this canvas's inner transform and then the
        /// optional external transform source. Draw, UpdateGeometry and Update all rely on this
        /// chain.
        /// </summary>
        public override void ApplyInnerTransform(ref Matrix2D userTransform)
        {
            base.ApplyInnerTransform(ref userTransform);
            userTransform.MultBy(ref mInnerTransform);
            if (transformSource != null)
            {
                transformSource.ApplyTransform(ref userTransform);
            }
        }

        protected override void ClipInnerScreenVisibleRect(ref Rect rect)
        {
            base.ClipInnerScreenVisibleRect(ref rect);
            if (Clip)
            {
                // Narrows the inherited visible rect to the canvas's own screen rect, so children
                // cannot be seen past its edges.
                Rect visibleRect = LocalToScreen(LocalRect);
                rect = rect.Intersect(visibleRect);
            }
        }

        public void SetTransformSource(ITransformSource transformSource)
        {
            this.transformSource = transformSource;
        }

        #endregion

        #region CONSTRUCT-DESTRUCT SECTION
        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // The null check keeps a repeated construct from replacing a live renderer.
            if(renderer == null)
            {
                // The renderer is backed by the white miscellaneous image.
                int globalImageId = ImagesDB.GetGlobalImageId(ImagesDB.TextureType.MISCELLANEOUS,
                                                              ImagesDB.MiscText.WHITE);
                renderer = new BatchedRenderWrapper(globalImageId, new BatchedRender());
            }
        }

        protected override void _OnDestroyed()
        {
            if(renderer != null)
            {
                // The renderer is released before the base teardown, and the field is then set to
                // null so the guarded ICanvas members become no-ops.
                renderer.Release();
                renderer = null;
            }
            base._OnDestroyed();
        }

        #endregion

        #region IGuiBufferSource SECTION

        void IStaticGeometrySource.CreateGeometry(IStaticGeometryBuffer buffer, Matrix2D transform)
        {
        }

        /// <summary>
        /// Registry of canvases currently in the hierarchy, kept up to date by OnAddedToHierarchy
        /// and OnRemovedFromHierarchy.
        /// </summary>
        public static List<ICanvas> GlobalCanvasList = new List<ICanvas>();
        
        public override void OnUpdateView()
        {
            // Clearing the cached rect makes the next UpdateGeometry rebuild the ImageRect even if
            // its rect has not changed.
            lastGeometryRect = Rect.Empty;
            base.OnUpdateView();
        }

        public override void OnAddedToHierarchy()
        {
            base.OnAddedToHierarchy();
            GlobalCanvasList.Add(this);
        }

        public override void OnRemovedFromHierarchy()
        {
            base.OnRemovedFromHierarchy();
            GlobalCanvasList.Remove(this);
        }

        void IDynamicGeometrySource.UpdateGeometry(IDynamicGeometryBuffer buffer, Matrix2D transform)
        {
            Rect visualRect;
            // With clipping, the quad covers just the canvas rect. Without it, the whole GUI
            // screen rect is mapped back into local space through the inverse screen transform, so
            // content anywhere on screen stays covered.
            if (Clip)
            {
                visualRect = transform.ApplyTo(LocalRect);
            }
            else
            {
                Matrix2D m = ScreenTransform().Invert;
                Rect rect = m.ApplyToBBox(GuiSystem.Rect);
                visualRect = transform.ApplyTo(rect);
            }
            // Geometry is rebuilt only when the rect changed. The old ImageRects are released
            // before the list is cleared, and the buffer then receives the one new rect bound to
            // the renderer.
            if (visualRect != lastGeometryRect)
            {
                lastGeometryRect = visualRect;
                for(int i = 0, count = geometry.Count; i < count; i++)
                {
                    geometry[i].Release();
                }
                geometry.Clear();
                geometry.Add(new ImageRect(visualRect, renderer));
                buffer.SetImageRectList(geometry);
            }
            // The renderer's transform (screen transform followed by the inner transform chain)
            // and its color are refreshed on every call, even when the geometry is reused.
            if(renderer != null)
            {
                Matrix2D m = ScreenTransform();
                ApplyInnerTransform(ref m);
                renderer.ClearTransform();
                renderer.ApplyTransform(ref m);
                renderer.SetColor(canvasColor);
            }
        }

        #endregion

        #region ICANVAS SECTION

        int ICanvas.GetChildrenCount()
        {
            return mChildrenCount;
        }

        /// <summary>
        /// Walks the subtree depth first without recursion, using pooled stacks of widgets and
        /// matrices, and num mirrors the stack depth. Matrices start at identity, so element
        /// matrices are relative to the canvas content and not to the screen.
        /// </summary>
        IBatchedRender ICanvas.Update()
        {
            Rect visibleScreenRect = Rect.Empty;
            // The canvas rect is mapped through the inverse of its inner transform chain, into the
            // same space as the traversal matrices. When Clip is off the rect stays Empty and is
            // not used.
            if (Clip)
            {
                Matrix2D temp = Matrix2D.identity;
                ApplyInnerTransform(ref temp);
                visibleScreenRect = temp.Invert.ApplyToBBox(LocalRect);
            }
            mChildrenCount = 0;
            StackMatrix2D matrixStack = StackPool.Instance.AllocateMatrix2D();
            StackOfWidgets widgetStack = StackPool.Instance.AllocateWidget();

            Matrix2D matrix = Matrix2D.identity;

            Widget widget = this;
            // Each yielded id becomes the anchor for the next element, so elements sit in the
            // renderer in traversal order; the first element is placed after -1.
            int insert_after = -1;
            matrixStack.Push(ref matrix);
            widgetStack.Push(widget);
            int num = 1;
            bool clip = Clip;
            // The first pop is the canvas itself: its transforms are skipped, and its children are
            // always pushed even though it is an ICanvas.
            bool useFakeAttachment = true;
            while (num > 0)
            {
                num--;
                widget = widgetStack.Pop();
                matrixStack.Pop(out matrix);
                if (!useFakeAttachment)
                {
                    // A child receives its parent's matrix after the parent's inner transform,
                    // then applies its own local transform before yielding.
                    widget.ApplyLocalTransform(ref matrix);
                    ICanvasElement element = widget.AsICanvasElement;
                    if (element != null)
                    {
                        // Elements whose transformed rect misses the visible area are discarded
                        // from this canvas instead of yielded.
                        if (clip && !visibleScreenRect.IsIntersect(matrix.ApplyTo(widget.LocalRect)))
                        {
                            element.Discard(this);
                        }
                        else
                        {
                            int id = element.Yield(this, ref matrix, insert_after);
                            // A negative id means nothing was placed, so the insertion anchor
                            // stays unchanged.
                            if (id > -1)
                            {
                                insert_after = id;
                            }
                        }
                    }
                    widget.ApplyInnerTransform(ref matrix);
                }
                ICanvas c = widget.AsICanvas;
                // A nested ICanvas is yielded as an element, but its children are left to it and
                // are not walked here.
                if (useFakeAttachment || c == null)
                {
                    // Children are pushed last to first so that they pop first to last. For
                    // children A, B and C the push order is C, B, A, so A is handled next.
                    LinkedListNode<Widget> node = widget.LastChild;
                    while (node != null)
                    {
                        num++;
                        matrixStack.Push(ref matrix);
                        widgetStack.Push(node.Value);
                        mChildrenCount ++;
                        node = node.Previous;
                    }
                }
                useFakeAttachment = false;
            }
            // The stacks go back to the pool before the method returns the renderer, which now
            // holds this pass's elements.
            StackPool.Instance.Free(ref matrixStack);
            StackPool.Instance.Free(ref widgetStack);
            return renderer;
        }

        void ICanvas.Draw(BatchedRender.RenderOptions options)
        {
            if(renderer != null)
            {
                // Colorize is requested only for a non-white canvas color; white takes the plain
                // path.
                if(canvasColor != Color.white)
                {
                    options |= BatchedRender.RenderOptions.COLORIZE;
                }
                Matrix2D m = ScreenTransform();
                ApplyInnerTransform(ref m);
                renderer.ClearTransform();
                renderer.ApplyTransform(ref m);
                renderer.Draw(Rect.Empty, Matrix2D.identity, canvasColor, options);
            }
        }

        int ICanvas.AddElement(bool dynamic)
        {
            // The renderer takes a static flag, so dynamic is inverted. Without a renderer the
            // result is -1, which Update treats as no element placed.
            return renderer != null ? renderer.RequestGeometryId(!dynamic) : -1;
        }

        bool ICanvas.RemoveElement(int id)
        {
            return (renderer != null) && renderer.FreeGeometryId(id);
        }

        void ICanvas.PlaceElementAfter(int id, int after)
        {
            if(renderer != null)
            {
                renderer.PlaceAfter(id, after);
            }
        }

        void ICanvas.SetImageRectList(int id, List<ImageRect> theList, Rect theBBox)
        {
            if(renderer != null)
            {
                renderer.SetImageRectList(id, theList, theBBox);
            }
        }

        void ICanvas.SetFillRect(int id, Rect theRect, MaterialHolder material, Color theColor, Rect theBBox)
        {
            if(renderer != null)
            {
                // The renderer takes the color before the material, the reverse of this
                // interface's parameter order.
                renderer.SetFillRect(id, theRect, theColor, material, theBBox);
            }
        }

        void ICanvas.ClearElement(int id)
        {
            if(renderer != null)
            {
                renderer.SetEmpty(id);
            }
        }

        void ICanvas.SetColor(Color color)
        {
            if(renderer != null)
            {
                renderer.SetColor(color);
            }
        }

        void ICanvas.SetElementColor(int id, Color color)
        {
            if(renderer != null)
            {
                renderer.AdjustColor(id, color);
            }
        }

        Color ICanvas.GetElementColor(int id)
        {
            // White is the neutral color returned when no renderer exists.
            return renderer != null ? renderer.GetColorModifier(id) : Color.white;
        }

        void ICanvas.ClearElementTransformation(int id)
        {
            if(renderer != null)
            {
                renderer.ClearTransformation(id);
            }
        }

        void ICanvas.ApplyElementTransformation(int id, ref Matrix2D mTransform)
        {
            if(renderer != null)
            {
                renderer.ApplyTransformation(id, ref mTransform);
            }
        }

        void ICanvas.SetElementHwClipRect(int id, Rect rect)
        {
            if(renderer != null)
            {
                renderer.SetClipping(id, rect);
            }
        }
        #endregion
    }
}
