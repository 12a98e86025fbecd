/*
 * Builds and runs a retained GUI tree. Each widget holds a rectangle relative to its parent, an
 * ordered list of children, and a lifecycle age that moves from New through Constructing,
 * Constructed and Destroying to Destroyed. Widgets are created either from a prototype fetched by
 * id, whose type name maps to a parameterless constructor cached by reflection, or directly from a
 * generic type. Construction applies prototype attributes to bound fields or properties, spawns
 * child prototypes, and binds named descendants into fields. Per-frame passes walk the tree
 * recursively: Update, LateUpdate and FixedUpdate call every node, while UpdateData, UpdateState
 * and UpdateView run callbacks only below a dirty flag. Screen geometry is composed from the root
 * down on demand, and hit testing combines the visible clip, touch margins and an optional outline
 * region.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using Animations;
using Common;
using Tuple;
using UnityEngine;

namespace Gui
{
    [TypeName("widget")]
    public class Widget : RegisteredObject
    {
        /// <summary>
        /// Lifecycle stage kept in the private age field. Construct_Impl accepts only New,
        /// Destroy_Schedule accepts only Constructed, and Destroy_Complete accepts only Destroying;
        /// any other stage logs a warning or error and the call does nothing.
        /// </summary>
        public enum Age
        {
            /// <summary>
            /// Initial stage right after the C# constructor; Construct_Impl will run only from
            /// here.
            /// </summary>
            New,
            /// <summary>
            /// Set while the construction hooks, prototype attributes and child spawning run.
            /// </summary>
            Constructing,
            /// <summary>
            /// The only stage in which the implicit bool conversion returns true and Destroy can
            /// start.
            /// </summary>
            Constructed,
            /// <summary>
            /// Set by Destroy_Schedule; it stays here until the destruction hook chain calls
            /// Destroy_Complete, which may be deferred.
            /// </summary>
            Destroying,
            /// <summary>
            /// Final stage, set after children are destroyed and before _OnDestroyed runs.
            /// </summary>
            Destroyed
        }

        /// <summary>
        /// Sibling order in this list drives traversal order for every update pass, every search,
        /// and the order in which PrintHierarhy lists children. AttachTo appends to the end, and
        /// BringToTop or BringToBottom move a node to either end.
        /// </summary>
        private readonly LinkedList<Widget> Children = new LinkedList<Widget>();
        
//////////////////////////////////////////////////////////
// INSTANCE

        // === Properties:
        public bool IsRoot { get { return GuiSystem.Root == this; } }
        /// <summary>
        /// Set through SetAddedToHierarchy, which walks the whole subtree. AttachTo sets it when
        /// the new parent is already in the hierarchy or is the root.
        /// </summary>
        public bool IsAddedToHierarchy { get; private set; }

        /// <summary>
        /// Changed only by AttachTo, so Parent and the parent's Children list always stay
        /// consistent with each other.
        /// </summary>
        public Widget Parent { get; private set; }

        /// <summary>
        /// Exposes the list node so callers can walk siblings through Next without allocating.
        /// Changing the hierarchy during such a walk can invalidate the node.
        /// </summary>
        public LinkedListNode<Widget> FirstChild { get { return Children.First; } }
        public LinkedListNode<Widget> LastChild { get { return Children.Last; } }
        /// <summary>
        /// Counts direct children only, not descendants.
        /// </summary>
        public int ChildCount { get { return Children.Count; } }
        /// <summary>
        /// Returns a fresh copy on each call, so attaching or detaching while iterating the copy
        /// does not disturb the loop; the cost is one allocation per call.
        /// </summary>
        public List<Widget> ChildList { get { return new List<Widget>(Children); } }

        /// <summary>
        /// Set by the spawn helpers before Construct_Impl runs, so construction hooks can already
        /// read it. It is empty for Spawn&lt;T&gt;(), null for the hook-only Spawn overload, and
        /// the prototype's hint for prototype spawns.
        /// </summary>
        public string Hint { get; private set; }

        [BindAttribute( "name" )]
        public string Name { get; set; }
        [BindAttribute( "tag" )]
        public string Tag { get; set; }

        /// <summary>
        /// Own visibility ANDed with the parent's cached value. It is refreshed only by
        /// UpdateWorldAttributes during an UpdateView pass, so it lags a Visible change until the
        /// next pass.
        /// </summary>
        public bool worldVisible { get { return _worldVisible; } }


        /// <summary>
        /// Position and size relative to the parent. Every geometry setter below writes into the
        /// same _rect and calls InvalidateView only when the value actually differs, so repeated
        /// equal writes cost nothing.
        /// </summary>
        [BindAttribute( "rect" )]
        public virtual Geom2d.Rect Rect
        {
            get { return _rect; }
            set
            {
                if ( _rect != value )
                {
                    _rect = value;
                    InvalidateView();
                }
            }
        }

        public virtual Geom2d.Vector Position
        {
            get { return _rect.Position; }
            set
            {
                if ( _rect.Position != value )
                {
                    _rect.Position = value;
                    InvalidateView();
                }
            }
        }

        public virtual Geom2d.Size Size
        {
            get { return _rect.Size; }
            set
            {
                if ( _rect.Size != value )
                {
                    _rect.Size = value;
                    InvalidateView();
                }
            }
        }

        public float X
        {
            get { return _rect.X; }
            set
            {
                if ( _rect.X != value )
                {
                    _rect.X = value;
                    InvalidateView();
                }
            }
        }

        public float Y
        {
            get { return _rect.Y; }
            set
            {
                if ( _rect.Y != value )
                {
                    _rect.Y = value;
                    InvalidateView();
                }
            }
        }

        public virtual float Width
        {
            get { return _rect.Width; }
            set
            {
                if ( _rect.Width != value )
                {
                    _rect.Width = value;
                    InvalidateView();
                }
            }
        }

        public virtual float Height
        {
            get { return _rect.Height; }
            set
            {
                if ( _rect.Height != value )
                {
                    _rect.Height = value;
                    InvalidateView();
                }
            }
        }

        /// <summary>
        /// Bound to the "visible" prototype attribute. Writes through the binding go straight to
        /// the field and skip InvalidateView; construction calls Invalidate afterwards anyway.
        /// </summary>
        [BindAttribute( "visible" )]
        protected bool _visible = true;

        public virtual bool Visible
        {
            get { return _visible; }
            set
            {
                if ( _visible != value )
                {
                    _visible = value;
                    InvalidateView();
                }
            }
        }

        /// <summary>
        /// Only stored and exposed here; no code in this class reads it.
        /// </summary>
        [BindAttribute( "want_touches" )]
        protected bool _wantTouches; // default behaviour for touch handling

        public bool WantTouches
        {
            get { return _wantTouches; }
            set { _wantTouches = value; }
        }

        /// <summary>
        /// Only stored and exposed here; no code in this class reads it.
        /// </summary>
        [BindAttribute( "consume_touches" )]
        protected bool _consumeTouches;

        public bool ConsumeTouches
        {
            get { return _consumeTouches; }
            set { _consumeTouches = value; }
        }

        /// <summary>
        /// Outline description from the prototype. _OnConstructed turns it into
        /// _outlineTouchRegion; it must run after attributes are applied so this field is already
        /// filled.
        /// </summary>
        [BindAttribute( "touch_outline" )]
        protected string _touchOutline;
        private OutlineTouchRegion _outlineTouchRegion;

        /// <summary>
        /// Extra touch area around the rect. TouchRect subtracts left and top from the origin and
        /// adds both sides to the size.
        /// </summary>
        [BindAttribute( "touch_margin" )]
        protected Geom2d.RectIndent _touchMargin = Geom2d.RectIndent.Empty;

        // level of details [0..1]
        public float Lod { get; private set; }
        
        // if level of details is more then threshold, [0] widget and it's descendants wouldn't contribute to scene
        [BindAttribute( "LodThreshold" )]
        public float LodThreshold { get; set; }

        /// <summary>
        /// Returns the margin value used by TouchRect.
        /// </summary>
        public Geom2d.RectIndent GetTouchMargin()
        {
            return _touchMargin;
        }

        public void SetTouchMargin( Geom2d.RectIndent touchMargin )
        {
            _touchMargin = touchMargin;
        }

        //////////////////////////////////////////////////////////
        // Transform properties:

        [ThreadStatic]
        private static StackOfWidgets _widgetStack;
        
        /// <summary>
        /// The same rectangle expressed in the widget's own space, so its origin is always (0,0).
        /// For example, a rect of (30,40,100,20) gives (0,0,100,20).
        /// </summary>
        public Geom2d.Rect LocalRect { get { return new Geom2d.Rect( 0, 0, _rect.Width, _rect.Height ); } }
        
        /// <summary>
        /// Translation part of the full screen transform, meaning the on-screen position of the
        /// local origin.
        /// </summary>
        public Geom2d.Vector ScreenPos { get { return ScreenTransform().ExtractTranslate; } }

        /// <summary>
        /// Maps the local rect through the full screen transform, so parent offsets and inner
        /// transforms of every ancestor are included.
        /// </summary>
        public Geom2d.Rect ScreenRect { get { return ScreenTransform().ApplyTo( LocalRect ); } }

        /// <summary>
        /// These four are filled once in _Construct with "as" casts. Each is null when the concrete
        /// type does not implement that interface, which spares callers a repeated type test.
        /// </summary>
        public ICanvas AsICanvas { get; private set; }
        public ICanvasElement AsICanvasElement { get; private set; }
        public IStaticGeometrySource AsIStaticGeometrySource { get; private set; }
        public IDynamicGeometrySource AsIDynamicGeometrySource { get; private set; }

        /// <summary>
        /// Extra transform a widget applies to its children's space, on top of its own placement.
        /// The default adds nothing; ScreenTransform applies it for ancestors but not for the
        /// widget itself.
        /// </summary>
        public virtual void ApplyInnerTransform( ref Matrix2D userTransform )
        {
        }

        /// <summary>
        /// Places the widget inside its parent by translating by the rect's top-left corner.
        /// </summary>
        public virtual void ApplyLocalTransform(ref Matrix2D userTransform)
        {
            userTransform.AddTranslateRight(_rect.pt00.x, _rect.pt00.y);
        }

        /// <summary>
        /// Composes placement from the root down. Ancestors are pushed child-to-root onto the
        /// shared stack, then popped root-first, and each applies its local then inner transform;
        /// the widget itself adds only its local transform. With no inner transforms, a root at
        /// (10,20), a parent at (5,5) and this widget at (1,1) give a translation of (16,26).
        /// </summary>
        public Matrix2D ScreenTransform()
        {
            var result = Matrix2D.identity;

            // The stack is thread-static and created lazily on first use per thread, because a
            // ThreadStatic field initializer would run on only one thread. The stack is emptied by
            // the pop loop before each return, so repeated calls reuse it.
            if( _widgetStack == null )
            {
                _widgetStack = new StackOfWidgets( 16 );
            }

            var next = this.Parent;
            while (next != null)
            {
                _widgetStack.Push( next );

                next = next.Parent;
            }

            while ( !_widgetStack.IsEmpty() )
            {
                var widget = _widgetStack.Pop();
                widget.ApplyLocalTransform( ref result );
                widget.ApplyInnerTransform( ref result );
            }

            ApplyLocalTransform( ref result );

            return result;
        }

        /// <summary>
        /// Lets a container narrow the visible screen area for its descendants. The default leaves
        /// the rectangle untouched.
        /// </summary>
        protected virtual void ClipInnerScreenVisibleRect( ref Geom2d.Rect rect )
        {
        }

        /// <summary>
        /// Starts from the whole GUI rect and lets each ancestor clip it, nearest parent first. The
        /// widget's own clip is not applied. With only default clips, the result is GuiSystem.Rect.
        /// </summary>
        public Geom2d.Rect ScreenVisibleRect()
        {
            var result = GuiSystem.Rect;

            var it = Parent;
            while (it != null)
            {
                it.ClipInnerScreenVisibleRect(ref result);

                it = it.Parent;
            }

            return result;
        }

        /// <summary>
        /// Uses only this widget's inner transform, not its placement in the parent, so it converts
        /// between children-space and this widget's local space.
        /// </summary>
        public Geom2d.Vector InnerToLocal( Geom2d.Vector position )
        {
            Matrix2D transform = Matrix2D.identity;
            ApplyInnerTransform( ref transform );
            return transform.ApplyTo( position );
        }

        public Geom2d.Vector LocalToInner( Geom2d.Vector position )
        {
            Matrix2D transform = Matrix2D.identity;
            ApplyInnerTransform( ref transform );
            return transform.Invert.ApplyTo( position );
        }

        /// <summary>
        /// Screen transform plus this widget's inner transform, which maps a point given in the
        /// coordinate space of this widget's children onto the screen.
        /// </summary>
        public Geom2d.Vector InnerToScreen( Geom2d.Vector position )
        {
            Matrix2D transform = ScreenTransform();
            ApplyInnerTransform( ref transform );
            return transform.ApplyTo( position );
        }

        /// <summary>
        /// Inverse of InnerToScreen; it needs the combined matrix to be invertible.
        /// </summary>
        public Geom2d.Vector ScreenToInner( Geom2d.Vector position )
        {
            Matrix2D transform = ScreenTransform();
            ApplyInnerTransform( ref transform );
            return transform.Invert.ApplyTo( position );
        }

        public Geom2d.Vector LocalToScreen( Geom2d.Vector position )
        {
            return ScreenTransform().ApplyTo( position );
        }

        public Geom2d.Rect LocalToScreen( Geom2d.Rect rect )
        {
            return ScreenTransform().ApplyTo( rect );
        }

        /// <summary>
        /// Inverse of the full screen transform. HitTest uses it to bring touch points into local
        /// space before comparing against TouchRect.
        /// </summary>
        public Geom2d.Vector ScreenToLocal( Geom2d.Vector position )
        {
            return ScreenTransform().Invert.ApplyTo( position );
        }

        /// <summary>
        /// Touch area in local coordinates, grown by the margin. A 100x40 rect with margins left 5,
        /// top 2, right 5, bottom 2 gives (-5,-2,110,44). Negative margins shrink the area instead.
        /// </summary>
        public Geom2d.Rect TouchRect()
        {
            float x = -_touchMargin.left;
            float y = -_touchMargin.top;
            float w = (_rect.pt11.x - _rect.pt00.x) + _touchMargin.left + _touchMargin.right;
            float h = (_rect.pt11.y - _rect.pt00.y) + _touchMargin.top + _touchMargin.bottom;

            return new Geom2d.Rect( x, y, w, h );
        }

        /// <summary>
        /// Null unless a touch_outline attribute was set. A null region makes HitTest accept the
        /// whole TouchRect.
        /// </summary>
        public virtual ITouchRegion TouchRegion { get { return _outlineTouchRegion; } }

        // === Attributes (Widget may change them according to device OPTIONAL):

        protected virtual bool DeviceSpecificAlign { get { return false; } }

        /// <summary>
        /// First construction hook, called before _ConstructHierarchy and before prototype
        /// attributes are applied. Attributes can therefore override defaults set here, such as
        /// LodThreshold.
        /// </summary>
        [PartiallyOverridable]
        protected virtual void _Construct()
        {
            // A threshold of 1 makes ComputeLod return 0 for any global level, so the widget
            // ignores level of detail unless a prototype or subclass lowers the threshold.
            LodThreshold = 1.0f;

            AsICanvas = this as ICanvas;
            AsICanvasElement = this as ICanvasElement;
            AsIStaticGeometrySource = this as IStaticGeometrySource;
            AsIDynamicGeometrySource = this as IDynamicGeometrySource;
        }

        /// <summary>
        /// Runs after _Construct and before prototype children are spawned, so children created
        /// here come first in the Children list.
        /// </summary>
        [PartiallyOverridable]
        protected virtual void _ConstructHierarchy()
        {
        }

        /// <summary>
        /// Runs once the age is Constructed and all prototype attributes, children and bindings are
        /// in place.
        /// </summary>
        [PartiallyOverridable]
        protected virtual void _OnConstructed()
        {
            if (_touchOutline != null) {
                _outlineTouchRegion = new OutlineTouchRegion(_touchOutline);
            }
        }

        [PartiallyOverridable]
        protected virtual void _OnDestroying()
        {
        }

        /// <summary>
        /// Called from Destroy_Complete after the widget is detached from its parent and before its
        /// children are destroyed, so children are still reachable here.
        /// </summary>
        [PartiallyOverridable]
        protected virtual void _OnDestroy()
        {
            _outlineTouchRegion = null;
        }

        [PartiallyOverridable]
        protected virtual void _OnDestroyed()
        {
        }

        /// <summary>
        /// Does nothing when the type has no widget binding table or when the root is null.
        /// Otherwise it searches the whole subtree, including the root itself, for named widgets.
        /// </summary>
        public void BindWidgets( Widget TraverseRoot )
        {
            if ( null != _WidgetBindings &&
                 null != TraverseRoot )
            {
                BindWidgets_Impl( TraverseRoot );
            }
        }

        /// <summary>
        /// Post-order walk: children are visited before their parent. When two widgets share a
        /// name, the one visited last overwrites the field, so an ancestor beats its descendants
        /// and a later sibling beats an earlier one.
        /// </summary>
        private void BindWidgets_Impl( Widget TraverseRoot )
        {
            var child = TraverseRoot.FirstChild;
            while( null != child )
            {
                BindWidgets_Impl( child.Value );
                child = child.Next;
            }

            var Name = TraverseRoot.Name;
            if( !String.IsNullOrEmpty( Name ) )
            {
                _BindWidget( Name, TraverseRoot );
            }
        }

        /// <summary>
        /// The default returns the current size, so SetActualSize changes nothing unless a subclass
        /// computes a different size.
        /// </summary>
        public virtual Geom2d.Size GetActualSize()
        {
            return _rect.Size;
        }

        public virtual void SetActualSize()
        {
            Size = GetActualSize();
        }

        // === Callbacks:

        public virtual void OnAddedToParent()
        {
        }

        /// <summary>
        /// Called by AttachTo after the old parent's list and OnChildRemoved have been updated, and
        /// before the hierarchy flag is cleared.
        /// </summary>
        public virtual void OnRemovedFromParent()
        {
        }

        /// <summary>
        /// Sets the flag and fires the matching callback on this widget first, then recurses, so
        /// parents always hear about hierarchy changes before their descendants.
        /// </summary>
        private void SetAddedToHierarchy(bool Value)
        {
            IsAddedToHierarchy = Value;
            if (IsAddedToHierarchy) {
                OnAddedToHierarchy();
            } else {
                OnRemovedFromHierarchy();
            }
            
            LinkedListNode<Widget> it = FirstChild;
            while ( it != null )
            {
                var child = it.Value;
                child.SetAddedToHierarchy(Value);
                it = it.Next;
            }
        }

        /// <summary>
        /// Fired for every widget in a subtree when it joins a tree that is in the hierarchy or
        /// attached directly under the root.
        /// </summary>
        public virtual void OnAddedToHierarchy()
        {
        }

        public virtual void OnRemovedFromHierarchy()
        {
        }

        public virtual void OnChildAdded( Widget child )
        {
        }

        public virtual void OnChildRemoved( Widget child )
        {
        }

        public virtual void OnUpdate( float delta )
        {
        }

        public virtual void OnLateUpdate()
        {
        }

        public virtual void OnFixedUpdate( float delta )
        {
        }

        public virtual void OnUpdateSession()
        {
        }

        public virtual void OnUpdateData()
        {
        }

        // time-dependent states only. NO DATA!
        public virtual void OnUpdateState()
        {
        }

        // [0] pure visual attributes. caused by OnUpdateState() or pure animated
        public virtual void OnUpdateView()
        {
        }

        // level of details is changing. 

        public void UpdateSubtreeLod(float GlobalLod) 
        {
            // Pre-order: the parent recomputes its level first, then every descendant receives the
            // same global value and applies its own threshold.
            UpdateLod(GlobalLod);

            var it = FirstChild;
            while (it != null)
            {
                var child = it.Value;
                child.UpdateSubtreeLod(GlobalLod);

                it = it.Next;
            }
        }
        public void UpdateLod(float GlobalLod) 
        {
            // OnLodChange fires only when the computed value actually changes, so repeated calls
            // with the same global level are cheap.
            float lod = ComputeLod(GlobalLod, LodThreshold);
            
            if ( Lod != lod ) {
                Lod = lod;
                OnLodChange();
            }
        }
        /// <summary>
        /// Maps the global level into the range above the threshold. With threshold 0.6 and global
        /// 0.8, it returns (0.8-0.6)/(1-0.6) = 0.5. Any global level at or below the threshold
        /// gives 0, and a threshold of 1 or more always gives 0, which also avoids dividing by
        /// zero.
        /// </summary>
        private static float ComputeLod(float GlobalLod, float LodThreshold)
        {
            var localLod = 0f;

            if (LodThreshold < 1f && GlobalLod > LodThreshold)
            {
                localLod = (GlobalLod - LodThreshold) / (1.0f - LodThreshold);
            }

            return localLod;
        }

        protected virtual void OnLodChange() {}

        // === Private methods:

        protected virtual void UpdateWorldAttributes()
        {
            // Relies on UpdateView being pre-order, which ensures the parent's _worldVisible has
            // already been refreshed in the same pass.
            _worldVisible = _visible;

            var parent = Parent;
            if (parent != null) {
                _worldVisible &= parent._worldVisible;
            }
        }

        // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // //
        // === PUBLIC METHODS: // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // 
        // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // 

        public virtual void GotFocus()
        {
        }

        public virtual void LostFocus()
        {
        }

        /// <summary>
        /// Three checks must all pass: the point lies inside the clip from ancestors, inside the
        /// margin-expanded TouchRect once converted to local space, and on an opaque part of the
        /// touch region when one exists. The widget's own Visible flag is not checked here.
        /// </summary>
        public bool HitTest(Geom2d.Vector screenPos)
        {
            bool hit = false;
            if (ScreenVisibleRect().Contains(screenPos))
            {
                var local = ScreenToLocal(screenPos);
                if (TouchRect().Contains(local))
                {
                    var region = TouchRegion;
                    hit = region == null || region.IsOpaque(local);
                }
            }
            return hit;
        }

        public virtual void HandleTouch(Touch touch)
        {
        }

        public virtual void HandleGesture()
        {
        }

        public virtual void HandleKey(KeyCode key)
        {
        }

        public virtual void HandleChar(char input)
        {
        }

        /// <summary>
        /// Only marks the flag; the OnUpdateView callback runs on the next UpdateView pass.
        /// </summary>
        public void InvalidateView()
        {
            _invalidView = true;
        }

        /// <summary>
        /// Marking state dirty also marks the view dirty, because the view is derived from the
        /// state.
        /// </summary>
        public void InvalidateState()
        {
            _invalidState = true;
            InvalidateView();
        }

        /// <summary>
        /// Cascades through InvalidateState, so dirty data leads to all three callbacks on the next
        /// passes.
        /// </summary>
        public void InvalidateData()
        {
            _invalidData = true;
            InvalidateState();
        }

        public void Invalidate()
        {
            InvalidateData();
        }

        // needed for state machines to implement session and need to be synchronized with other widgets
        public void Update(float delta)
        {
            // Children are updated before their parent (post-order), so a parent's OnUpdate sees
            // children that have already advanced.
            var it = Children.First;
            while (it != null)
            {
                it.Value.Update(delta);

                it = it.Next;
            }

            // An exception from one widget is logged and swallowed, so siblings and ancestors
            // still get their update.
            try {
                OnUpdate( delta );
            } catch (Exception exception) {
                Log.wtf(exception);
            }
        }

        /// <summary>
        /// Unlike Update and FixedUpdate, this pass runs the parent before its children.
        /// </summary>
        public void LateUpdate()
        {
            try {
                OnLateUpdate();
            }
            catch (Exception exception) {
                Log.wtf( exception );
            }

            var it = FirstChild;
            while (it != null)
            {
                it.Value.LateUpdate();

                it = it.Next;
            }
        }

        /// <summary>
        /// Post-order like Update: children first, then the widget itself.
        /// </summary>
        public void FixedUpdate(float delta)
        {
            var it = FirstChild;
            while (it != null)
            {
                it.Value.FixedUpdate(delta);

                it = it.Next;
            }

            try {
                OnFixedUpdate( delta );
            } catch (Exception exception) {
                Log.wtf(exception);
            }
        }
        
        /// <summary>
        /// Pre-order: a widget resets its own data before its children reset theirs.
        /// </summary>
        public void ResetData()
        {
            try {
                ResetOwnData();
            } catch( Exception exception ) {
                Log.wtf( exception );
            }

            var it = FirstChild;
            while (it != null)
            {
                it.Value.ResetData();

                it = it.Next;
            }
        }

        public virtual void ResetOwnData()
        {
        }

        public void UpdateData()
        {
            UpdateData( false );
        }

        /// <summary>
        /// When this widget's data is dirty or the pass is forced, OnUpdateData runs, the flag is
        /// cleared, and every descendant is forced too, even if their own flags are clean. Clean
        /// subtrees still get visited, which lets deeper dirty widgets update without forcing their
        /// siblings.
        /// </summary>
        public void UpdateData( bool force )
        {
            bool forceChildren = _invalidData || force;
            if ( forceChildren ) {
                // The flag is cleared before the callback, so an Invalidate call made inside
                // OnUpdateData stays set for the next pass.
                _invalidData = false;
                try {
                    OnUpdateData();
                } catch (Exception exception) {
                    Log.wtf(exception);
                }
            }

            var it = FirstChild;
            while (it != null)
            {
                it.Value.UpdateData( forceChildren );

                it = it.Next;
            }
        }

        public void UpdateState()
        {
            UpdateState( false );
        }

        /// <summary>
        /// Same dirty-flag cascade as UpdateData, applied to the state flag and OnUpdateState.
        /// </summary>
        public void UpdateState(bool force)
        {
            bool forceChildren = _invalidState || force;
            if ( forceChildren ) {
                _invalidState = false;
                try {
                    OnUpdateState();
                }
                catch (Exception exception) {
                    Log.wtf(exception);
                }
            }

            var it = FirstChild;
            while (it != null)
            {
                it.Value.UpdateState( forceChildren );

                it = it.Next;
            }
        }

        public void UpdateView()
        {
            UpdateView( false );
        }

        /// <summary>
        /// Same cascade as UpdateData. Forced children also recompute worldVisible, so a visibility
        /// change on a parent reaches the whole subtree in one pass.
        /// </summary>
        public void UpdateView(bool force)
        {
            bool forceChildren = _invalidView || force;
            if ( forceChildren ) {
                _invalidView = false;
                try {
                    OnUpdateView();

                    // Skipped when OnUpdateView throws, because both calls share one try block; in
                    // that case worldVisible keeps its old value until the next view pass.
                    UpdateWorldAttributes();
                } catch( Exception exception ) {
                    Log.wtf( exception );
                }
            }

            var it = FirstChild;
            while (it != null)
            {
                it.Value.UpdateView( forceChildren );

                it = it.Next;
            }
        }

        /// <summary>
        /// Produces one line per widget in the form [full type name:"name"], indented by 4 more
        /// spaces per level. Null entries in the child list are skipped.
        /// </summary>
        public string PrintHierarhy( int nPadding )
        {
            string szResult = ( new String(' ',nPadding) )
                + "[" + GetType() + ":\"" + Name + "\"]" + "\n";

            nPadding += 4;

            for( LinkedListNode<Widget> child = Children.First;
                null != child;
                child = child.Next )
            {
                if( null != child.Value )
                {
                    szResult += child.Value.PrintHierarhy( nPadding );
                }
            }

            return szResult;
        }

        /// <summary>
        /// Gives "name&lt;TypeName&gt;" for named widgets and only the short type name otherwise;
        /// for example, "ok&lt;Button&gt;".
        /// </summary>
        public override string ToString()
        {
            string res = GetType().Name;
            if (!string.IsNullOrEmpty(Name)) {
                res = Name + "<" + res + ">";
            }
            return res;
        }

        /// <summary>
        /// Does nothing when the parent is unchanged. Otherwise, the old parent loses this widget
        /// and gets OnChildRemoved, then OnRemovedFromParent runs and the hierarchy flag is
        /// cleared. The widget is then appended to the new parent, the callbacks fire in the
        /// mirrored order, and the hierarchy flag is set when applicable. Passing null detaches.
        /// </summary>
        public void AttachTo(Widget NewParent)
        {
            if (Parent != NewParent) // __POINTER_COMPARISON__
            {
                if (Parent != null)
                {
                    // LinkedList.Remove searches the list for the value, so detaching costs time
                    // proportional to the number of siblings.
                    Parent.Children.Remove(this);
                    Parent.OnChildRemoved( this );
                    OnRemovedFromParent();

                    if (IsAddedToHierarchy)
                    {
                        SetAddedToHierarchy( false );
                    }
                }

                Parent = NewParent;

                if (Parent != null)
                {
                    Parent.Children.AddLast(this);
                    Parent.OnChildAdded(this);
                    OnAddedToParent();

                    // The root can lack IsAddedToHierarchy itself, so it is checked separately;
                    // this lets direct children of the root join the hierarchy.
                    if (Parent.IsAddedToHierarchy || Parent.IsRoot)
                    {
                        SetAddedToHierarchy( true );
                    }

                    // Marks data, state and view dirty, so the next update passes refresh the
                    // moved widget with its new parent.
                    Invalidate();
                }
            }
        }

        public void Detach()
        {
            AttachTo(null);
        }

        /// <summary>
        /// Returns null when the prototype is unknown or spawning fails; the result is then
        /// dereferenced by the attach call.
        /// </summary>
        public Widget SpawnChild(string prototypeId)
        {
            var result = Spawn(prototypeId);
            result.AttachTo(this);
            return result;
        }

        public T SpawnChild<T>() where T : Widget, new()
        {
            var result = Spawn<T>();
            result.AttachTo(this);
            return result;
        }

        public T SpawnChild<T>(string hint) where T : Widget, new()
        {
            var result = Spawn<T>(hint);
            result.AttachTo(this);
            return result;
        }

        /// <summary>
        /// Works on a copy, because each Detach removes the widget from Children. The copy is
        /// returned so the caller still holds the former children.
        /// </summary>
        public LinkedList<Widget> DetachChilds()
        {
            var result = new LinkedList<Widget>(Children);
            if (result.Count > 0) {
                var it = result.First;
                while (it != null) {
                    it.Value.Detach();
                    it = it.Next;
                }
            }
            return result;
        }

        public void DestroyChilds()
        {
            if (Children.Count > 0) {
                // Also copies the list first, since each Destroy detaches the child from this
                // widget. A child whose destruction is deferred by a hook stays attached until its
                // hook chain completes.
                LinkedList<Widget> childs = new LinkedList<Widget>(Children);
                var it = childs.First;
                while (it != null) {
                    it.Value.Destroy();
                    it = it.Next;
                }
            }
        }

        /// <summary>
        /// Scans direct children in sibling order and returns the first one of type T that
        /// satisfies the predicate, or null.
        /// </summary>
        public T FindChild<T>(Predicate<T> Predicate) where T : Widget
        {
            T result = null;

            var it = FirstChild;
            while (it != null)
            {
                var candidate = it.Value as T;
                if (candidate != null && Predicate(candidate))
                {
                    result = candidate;
                    break;
                }

                it = it.Next;
            }

            return result;
        }

        public T FindChildByType<T>() where T : Widget
        {
            T result = null;

            var it = FirstChild;
            while (it != null) {
                var candidate = it.Value as T;
                if (candidate != null) {
                    result = candidate;
                    break;
                }

                it = it.Next;
            }
            
            return result;
        }

        /// <summary>
        /// Uses string equality, so a null name argument matches the first child whose Name is
        /// null.
        /// </summary>
        public Widget FindChildByName(string Name)
        {
            Widget result = null;

            var it = FirstChild;
            while (it != null)
            {
                var candidate = it.Value;
                if (candidate.Name == Name)
                {
                    result = candidate;
                    break;
                }

                it = it.Next;
            }

            return result;
        }

        public Widget FindChildByTag( string Tag )
        {
            Widget result = null;

            var it = FirstChild;
            while( it != null )
            {
                var candidate = it.Value;
                if( candidate.Tag == Tag )
                {
                    result = candidate;
                    break;
                }

                it = it.Next;
            }

            return result;
        }

        /// <summary>
        /// Depth-first pre-order search. A non-matching child's subtree is searched fully before
        /// the next sibling, so a match deep under the first child wins over a matching later
        /// sibling.
        /// </summary>
        public T FindDescendant<T>(Predicate<T> Predicate) where T : Widget
        {
            T result = null;

            var it = FirstChild;
            while (it != null)
            {
                var child = it.Value;
                var candidate = child as T;
                if (candidate != null && Predicate(candidate))
                {
                    result = candidate;
                }
                else
                {
                    result = child.FindDescendant(Predicate);
                }
                    
                if (result != null)
                {
                    break;
                }

                it = it.Next;
            }

            return result;
        }

        /// <summary>
        /// Same depth-first order: if the first child's subtree holds "ok" two levels down and the
        /// second child is named "ok", the deeper one is returned.
        /// </summary>
        public Widget FindDescendantByName( string Name )
        {
            Widget result = null;

            var it = FirstChild;
            while( it != null )
            {
                var candidate = it.Value;
                if( candidate.Name == Name )
                {
                    result = candidate;
                }
                else
                {
                    result = candidate.FindDescendantByName( Name );
                }

                if( result != null )
                {
                    break;
                }

                it = it.Next;
            }

            return result;
        }

        public T FindDescendantByType<T>() where T : Widget
        {
            T result = null;

            var it = FirstChild;
            while( it != null )
            {
                var child = it.Value;
                var candidate = child as T;
                if( candidate != null )
                {
                    result = candidate;
                }
                else
                {
                    result = child.FindDescendantByType<T>();
                }

                if( result != null )
                {
                    break;
                }

                it = it.Next;
            }

            return result;
        }

        /// <summary>
        /// Walks from the parent up to the root and returns the nearest match; the widget itself is
        /// never tested.
        /// </summary>
        public T FindAncestor<T>( Predicate<T> Predicate ) where T : Widget
        {
            T result = null;

            var ancestor = Parent;
            while( ancestor != null )
            {
                var candidate = ancestor as T;
                if (candidate != null && Predicate(candidate))
                {
                    result = candidate;
                    break;
                }

                ancestor = ancestor.Parent;
            }

            return result;
        }

        public T FindAncestorByType<T>() where T : Widget
        {
            T result = null;

            var ancestor = Parent;
            while( ancestor != null )
            {
                var candidate = ancestor as T;
                if( candidate != null )
                {
                    result = candidate;
                    break;
                }

                ancestor = ancestor.Parent;
            }

            return result;
        }

        public IList<T> SelectChildren<T>(Predicate<T> Predicate) where T : Widget
        {
            IList<T> result = new List<T>();
            SelectChildren( result, Predicate );
            return result;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, so several selections can be gathered
        /// into one list.
        /// </summary>
        public void SelectChildren<T>(IList<T> OutList, Predicate<T> Predicate) where T : Widget
        {
            var it = FirstChild;
            while (it != null)
            {
                var candidate = it.Value as T;
                if (candidate != null && Predicate(candidate))
                {
                    OutList.Add(candidate);
                }

                it = it.Next;
            }
        }

        public IList<Widget> SelectChildrenByName( string Name )
        {
            IList<Widget> result = new List<Widget>();
            SelectChildrenByName( result, Name );
            return result;
        }

        public void SelectChildrenByName( IList<Widget> OutList, string Name )
        {
            var it = FirstChild;
            while( it != null )
            {
                var candidate = it.Value;
                if( candidate.Name == Name )
                {
                    OutList.Add( candidate );
                }

                it = it.Next;
            }
        }

        public IList<Widget> SelectChildrenByTag( string Tag )
        {
            IList<Widget> result = new List<Widget>();
            SelectChildrenByTag( result, Tag );
            return result;
        }

        public void SelectChildrenByTag( IList<Widget> OutList, string Tag )
        {
            var it = FirstChild;
            while( it != null )
            {
                var candidate = it.Value;
                if( candidate.Tag == Tag )
                {
                    OutList.Add( candidate );
                }

                it = it.Next;
            }
        }

        public IList<T> SelectChildrenByType<T>() where T : Widget
        {
            IList<T> result = new List<T>();
            SelectChildrenByType( result );
            return result;
        }

        public void SelectChildrenByType<T>(IList<T> OutList) where T : Widget
        {
            var it = FirstChild;
            while (it != null)
            {
                var candidate = it.Value;

                if (candidate is T)
                {
                    OutList.Add(candidate as T);
                }

                it = it.Next;
            }
        }

        public IList<T> SelectDescendants<T>(Predicate<T> Predicate) where T : Widget
        {
            IList<T> result = new List<T>();
            SelectDescendants( result, Predicate );
            return result;
        }

        /// <summary>
        /// Unlike FindDescendant, this keeps recursing into matching widgets too, so nested matches
        /// are all collected in pre-order.
        /// </summary>
        public void SelectDescendants<T>(IList<T> OutList, Predicate<T> Predicate) where T : Widget
        {
            var it = FirstChild;
            while (it != null)
            {
                var candidate = it.Value;

                var candidateT = candidate as T;
                if (candidateT != null && Predicate(candidateT))
                {
                    OutList.Add(candidateT);
                }

                candidate.SelectDescendants(OutList, Predicate);

                it = it.Next;
            }
        }

        public IList<Widget> SelectDescendantsByName( string Name )
        {
            IList<Widget> result = new List<Widget>();
            SelectDescendantsByName( result, Name );
            return result;
        }

        public void SelectDescendantsByName( IList<Widget> OutList, string Name )
        {
            var it = FirstChild;
            while( it != null )
            {
                var candidate = it.Value;
                if( candidate.Name == Name )
                {
                    OutList.Add( candidate );
                }

                candidate.SelectDescendantsByName( OutList, Name );

                it = it.Next;
            }
        }

        public IList<Widget> SelectDescendantsByTag( string Tag )
        {
            IList<Widget> result = new List<Widget>();
            SelectDescendantsByTag( result, Tag );
            return result;
        }

        public void SelectDescendantsByTag( IList<Widget> OutList, string Tag )
        {
            var it = FirstChild;
            while( it != null )
            {
                var candidate = it.Value;
                if( candidate.Tag == Tag )
                {
                    OutList.Add( candidate );
                }

                candidate.SelectDescendantsByTag( OutList, Tag );

                it = it.Next;
            }
        }

        public IList<T> SelectDescendantsByType<T>() where T : Widget
        {
            IList<T> result = new List<T>();
            SelectDescendantsByType( result );
            return result;
        }

        public void SelectDescendantsByType<T>(IList<T> OutList) where T : Widget
        {
            var it = FirstChild;
            while (it != null)
            {
                var candidate = it.Value;

                var candidateT = candidate as T;
                if (candidateT != null)
                {
                    OutList.Add(candidateT);
                }

                candidate.SelectDescendantsByType(OutList);

                it = it.Next;
            }
        }

        /// <summary>
        /// Moves this widget to the end of its parent's child list, which makes it the last one
        /// visited by every pass and search. Find scans the list linearly.
        /// </summary>
        public void BringToTop()
        {
            if (Parent != null)
            {
                var thisnode = Parent.Children.Find(this);
                var list = thisnode.List;

                if (list.Last != thisnode)
                {
                    list.Remove(thisnode);
                    list.AddLast(thisnode);
                }
            }
        }

        /// <summary>
        /// Mirror of BringToTop: moves the node to the front so it is visited first.
        /// </summary>
        public void BringToBottom()
        {
            if (Parent != null)
            {
                var thisnode = Parent.Children.Find(this);
                var list = thisnode.List;

                if (list.First != thisnode)
                {
                    list.Remove(thisnode);
                    list.AddFirst(thisnode);
                }
            }
        }

//////////////////////////////////////////////////////////
// PRIVATE

        private static readonly Dictionary<string, ConstructorInfo> constructorCache = new Dictionary<string, ConstructorInfo>();
        /// <summary>
        /// Maps a child name to the field that receives the widget of that name during BindWidgets.
        /// It is filled lazily by _InitBindings from the type.
        /// </summary>
        private Dictionary<string, FieldInfo> _WidgetBindings;
        /// <summary>
        /// Maps an attribute name to a field or a property. _SetAttribute uses the field when both
        /// are present.
        /// </summary>
        private Dictionary<string, CTuple<FieldInfo, PropertyInfo>> _AttributeBindings;

        private Age age;
        /// <summary>
        /// A fresh widget starts as a 2 by 2 rect at its parent's origin until something resizes
        /// it.
        /// </summary>
        private Geom2d.Rect _rect = new Geom2d.Rect(0, 0, 2, 2);
        /// <summary>
        /// All three dirty flags start set, so the first data, state and view passes after spawning
        /// run every callback.
        /// </summary>
        private bool _invalidView = true;
        private bool _invalidState = true;
        private bool _invalidData = true;
        /// <summary>
        /// Chain of deferrable steps run by Destroy; each step receives a continuation that
        /// eventually leads to Destroy_Complete.
        /// </summary>
        private Action<Action> destructionHook;
        protected bool _worldVisible = true;

        // for binding ---------------------
        private void _InitBindings()
        {
            // Tables are looked up once per instance and kept; later calls do not replace them.
            var type = GetType();

            if( null == _WidgetBindings )
            {
                _WidgetBindings = WidgetBindings.Get( type );
            }

            if( null == _AttributeBindings )
            {
                _AttributeBindings = AttributeBindings.Get( type );
            }
        }

        /// <summary>
        /// Silently ignores names with no matching field. A failure to assign, for example from a
        /// type mismatch, is logged and does not stop the binding walk.
        /// </summary>
        private void _BindWidget( string BindingKey, Widget Value )
        {
            if( null != _WidgetBindings )
            {
                FieldInfo MemberField = null;
                if( _WidgetBindings.TryGetValue( BindingKey, out MemberField ) )
                {
                    try
                    {
                        MemberField.SetValue( this, Value );
                    }
                    catch( Exception e )
                    {
                        Log.e
                        ( "Failed to set (bind) {0}.{1} \"{2}\" reference to {3} - {4}"
                        ,   MemberField.DeclaringType.Name
                        ,   MemberField.Name
                        ,   BindingKey
                        ,   Value.GetType().Name
                        ,   ( e.Message )
                        );
                        Log.wtf( e );
                    }

                }
            }
        }

        /// <summary>
        /// Parses the attribute's string into the bound member's type only when no parsed value is
        /// cached. The parsed value is stored back on the attribute object, so applying the same
        /// attribute again skips parsing. When parsing fails, the value stays null and the
        /// assignment is still attempted, with its failure logged separately.
        /// </summary>
        private void _SetAttribute( WidgetProto.Attribute Attribute )
        {
            if( null != _AttributeBindings )
            {
                CTuple<FieldInfo, PropertyInfo> bindingInfo = null;
                if( _AttributeBindings.TryGetValue( Attribute.name, out bindingInfo ) )
                {
                    var fieldInfo = bindingInfo.First;
                    var propInfo = bindingInfo.Second;

                    if( null != fieldInfo )
                    {
                        var Value = Attribute.valueObject;
                        if( null == Value )
                        {
                            try
                            {
                                Value = Common.Convert.Parse( fieldInfo.FieldType, Attribute.valueString );
                                Attribute.valueObject = Value;
                            }
                            catch( Exception e )
                            {
                                Log.e
                                ( "Failed to parse {0}.{1} \"{2}\" attribute value \"{3}\" - {4}"
                                , fieldInfo.DeclaringType.Name
                                , fieldInfo.Name
                                , Attribute.name
                                , Attribute.valueString
                                , ( e.Message )
                                );
                            }
                        }

                        try
                        {
                            fieldInfo.SetValue( this, Value );
                        }
                        catch( Exception e )
                        {
                            Log.e
                            ( "Failed to set {0}.{1} \"{2}\" attribute value \"{3}\" - {4}"
                            , fieldInfo.DeclaringType.Name
                            , fieldInfo.Name
                            , Attribute.name
                            , Attribute.valueString
                            , ( e.Message )
                            );
                        }
                    }
                    else if( null != propInfo )
                    {
                        var Value = Attribute.valueObject;
                        if( null == Value )
                        {
                            try
                            {
                                Value = Common.Convert.Parse( propInfo.PropertyType, Attribute.valueString );
                                Attribute.valueObject = Value;
                            }
                            catch( Exception e )
                            {
                                Log.e
                                ( "Failed to parse {0}.{1} \"{2}\" attribute value \"{3}\" - {4}"
                                , propInfo.DeclaringType.Name
                                , propInfo.Name
                                , Attribute.name
                                , Attribute.valueString
                                , ( e.Message )
                                );
                            }
                        }

                        try
                        {
                            propInfo.SetValue( this, Value, null );
                        }
                        catch( Exception e )
                        {
                            Log.e
                            ( "Failed to set {0}.{1} \"{2}\" attribute value \"{3}\" - {4}"
                            , propInfo.DeclaringType.Name
                            , propInfo.Name
                            , Attribute.name
                            , Attribute.valueString
                            , ( e.Message )
                            );
                        }
                    }
                }
                else
                {
                    // Reached when the type has binding tables but none lists this attribute name.
                    // When the type has no table at all, the attribute is dropped without a log.
                    Log.e
                    (   "Failed to set {0} \"{1}\" attribute value \"{2}\" - Unknown attribute"
                    ,   GetType().Name
                    ,   Attribute.name
                    ,   Attribute.valueString
                    );
                }
            }
        }
        // ----------------------- for binding

        private void Construct_Impl( WidgetProto extProto )
        {
            // The MethodIn call is paired with MethodOut in the finally block, so the early return
            // on a wrong age still closes the pair.
            Profiler.MethodIn();
            
            try {
                if (age != Age.New) {
                    Log.e("Attempt to construct {0} {1}\n", age, GetType().Name);
                    return;
                }
                age = Age.Constructing;
                
                // Bindings must exist before prototype attributes are applied and before
                // BindWidgets, both of which look them up.
                _InitBindings();
                
                _Construct();
                _ConstructHierarchy();
                if (extProto != null)
                {
                    ApplyProto_Impl(extProto);
                }
                
                // Runs after prototype children are spawned, so named widgets from the prototype
                // tree can be bound into fields.
                BindWidgets(this);
            
                age = Age.Constructed;
                _OnConstructed();
                
                // Marks everything dirty once construction is finished.
                Invalidate();
            } finally {
                Profiler.MethodOut();
            }
        }

        /// <summary>
        /// Uses the constructor cached on the prototype, or else looks up the type name in the
        /// cache filled by GatherConstructors and stores the result on the prototype for later
        /// spawns. Returns null when the type name is unknown or the constructor throws.
        /// </summary>
        private static Widget Spawn_Impl(WidgetProto prototype)
        {
            Widget result = null;

            Profiler.MethodIn();

            try
            {
                var constructor = prototype.constructor;
                if (constructor == null && constructorCache.TryGetValue(prototype.typeName, out constructor))
                {
                    prototype.constructor = constructor;
                }

                if (constructor == null)
                {
                    Log.e("Failed to spawn widget \"{0}\" - unknown TypeName\n", prototype.typeName);
                    return null;
                }

                try {
                    result = constructor.Invoke(null) as Widget;
                } catch (Exception exception) {
                    Log.e("Failed to spawn widget \"{0}\" - {1}\n", prototype.typeName, exception.Message);
                    Log.wtf(exception);
                    return null;
                }

                // Hint is set before construction so the construction hooks can read it.
                result.Hint = prototype.hint;
                result.Construct_Impl(prototype);

                return result;
            }
            finally
            {
                Profiler.MethodOut();
            }
        }

        /// <summary>
        /// Any exception from the constructor or from Construct_Impl is logged. If the object was
        /// created before the failure, it is still returned; its age then shows how far
        /// construction got.
        /// </summary>
        private static T Spawn_Impl<T>(string hint) where T : Widget, new()
        {
            Profiler.MethodIn();
            
            try {
                T result = null;

                try {
                    result = new T();
                    result.Hint = hint;
                    result.Construct_Impl(null);
                } catch (Exception exception) {
                    Log.e("Failed to spawn {0} - {1}\n", typeof(T).Name, exception.Message);
                    Log.wtf(exception);
                }

                return result;
            } finally {
                Profiler.MethodOut();
            }
        }
        
        /// <summary>
        /// The hook runs after the C# constructor but before Construct_Impl, so it can set fields
        /// that _Construct and the later hooks will read.
        /// </summary>
        private static T Spawn_Impl<T>(string hint, Action<T> ConstructionHook) where T : Widget, new()
        {
            Profiler.MethodIn();

            try {
                T result = null;

                try {
                    result = new T();
                    result.Hint = hint;
                    if (ConstructionHook != null) {
                        ConstructionHook(result);
                    }
                    result.Construct_Impl(null);
                } catch (Exception exception) {
                    Log.e("Failed to spawn {0} - {1}", typeof(T).Name, exception.Message);
                    Log.wtf(exception);
                }

                return result;
            } finally {
                Profiler.MethodOut();
            }
        }

        /// <summary>
        /// Applies attributes first, so that spawned child prototypes attach to a widget that
        /// already carries its configured values. Null attribute entries are skipped, and children
        /// that fail to spawn are left out without breaking the loop. New children are appended
        /// after any existing ones.
        /// </summary>
        private void ApplyProto_Impl(WidgetProto prototype)
        {
            Profiler.MethodIn();

            try {
                if (prototype == null) {
                    Log.e("Failed to apply widget prototype - Protype is null");
                    return;
                }
                
                if (prototype.attributes != null) {
                    uint count = (uint)prototype.attributes.Length;
                    for (uint i=0; i<count; i++) {
                        var attribute = prototype.attributes[i];
                        if (attribute != null) {
                            _SetAttribute(attribute);
                        }
                    }
                }
                
                if (prototype.childs != null) {
                    uint count = (uint)prototype.childs.Length;
                    for (uint i=0; i<count; i++) {
                        var childProto = prototype.childs[i];
                        var child = Spawn_Impl(childProto);
                        if (child != null) {
                            child.AttachTo(this);
                        }
                    }
                }

                Invalidate();
            }
            finally
            {
                Profiler.MethodOut();
            }
        }

        public Age GetAge()
        {
            return age;
        }

        /// <summary>
        /// Can also be called on a constructed widget: attributes are overwritten and the
        /// prototype's children are added next to the current ones. Returns false only when no
        /// prototype exists for the id.
        /// </summary>
        public bool ApplyProto(string PrototypeId)
        {
            bool result = false;

            var proto = ProtoManager.Singleton.GetProto(PrototypeId);
            if (proto != null) {
                ApplyProto_Impl(proto);
                result = true;
            }

            return result;
        }

        public static Widget Spawn(string prototypeId)
        {
            Widget result = null;
            
            var proto = ProtoManager.Singleton.GetProto(prototypeId);
            if (proto != null) {
                result = Spawn_Impl(proto);
            } else {
                Log.e("Failed to spawn widget - Prototype \"{0}\" not found", prototypeId);
            }

            return result;
        }

        // for initial type construction, to avoid ctor/prototype conflict
        public static T Spawn<T>() where T : Widget, new()
        {
            // Passes an empty hint, while the hook-only overload below passes null.
            return Spawn_Impl<T>(String.Empty);
        }
        
        // for external spawning without prototype
        public static T Spawn<T>( string hint ) where T : Widget, new()
        {
            // Builds the widget directly from the type, with no prototype, so only _Construct and
            // _ConstructHierarchy configure it.
            return Spawn_Impl<T>( hint );
        }
        
        // for external spawning without prototype, with additional late construction hook
        public static T Spawn<T>( Action<T> ConstructionHook ) where T : Widget, new()
        {
            // The hook runs before construction; see Spawn_Impl with a hook.
            return Spawn_Impl<T>( null, ConstructionHook );
        }
        
        // for external spawning without prototype, with additional late construction hook
        public static T Spawn<T>( string hint, Action<T> ConstructionHook ) where T : Widget, new()
        {
            // Same as the previous overload, with a caller-supplied hint.
            return Spawn_Impl<T>( hint, ConstructionHook );
        }

        /// <summary>
        /// Wraps a plain action as a chain step that runs synchronously and then continues. A newly
        /// injected hook runs before those injected earlier: with A injected, then B, destruction
        /// runs B, then A, then completes.
        /// </summary>
        public void InjectDestructionHook(Action hook)
        {
            if (hook == null) {
                return;
            }
            if (destructionHook == null) {
                destructionHook = callback =>
                {
                    hook();
                    callback();
                };
                return;
            }
            var previousHook = destructionHook;
            destructionHook = callback =>
            {
                hook();
                previousHook(callback);
            };
        }

        /// <summary>
        /// The hook receives a continuation and may call it later, which defers Destroy_Complete.
        /// If some hook never calls its continuation, the widget stays in the Destroying age. A
        /// newly injected hook runs first and decides when the earlier chain proceeds.
        /// </summary>
        public void InjectDestructionHook(Action<Action> hook)
        {
            if (hook == null) {
                return;
            }
            if (destructionHook == null) {
                destructionHook = hook;
                return;
            }
            var previousHook = destructionHook;
            destructionHook = callback =>
            {
                hook(new Action(() => { previousHook(callback); }));
            };
        }

        /// <summary>
        /// Two phases: Destroy_Schedule moves a constructed widget to Destroying and fires
        /// _OnDestroying, then the hook chain, or a direct call, reaches Destroy_Complete.
        /// Destroy_Complete does real work only when the age is Destroying.
        /// </summary>
        public void Destroy()
        {
            Destroy_Schedule();

            if (destructionHook != null) {
                destructionHook(Destroy_Complete);
            } else {
                Destroy_Complete();
            }
        }

        /// <summary>
        /// Warns and leaves the age unchanged unless the widget is Constructed, for example on a
        /// second Destroy call after destruction finished.
        /// </summary>
        private void Destroy_Schedule()
        {
            if (age != Age.Constructed) {
                Log.w( "Attempt to destroy {0} {1}\n", age, GetType().Name );
                return;
            }
            age = Age.Destroying;

            try
            {
                _OnDestroying();
            }
            catch( Exception exception )
            {
                Log.e("{0}._OnDestroying() - {1}\n", GetType().Name, exception.Message);
                Log.wtf(exception);
            }
        }

        // Не взоврётся от лишнего вызова Destroy, рукожоп гарантирован
        private void Destroy_Complete()
        {
            // Order matters here: the widget detaches from its parent first, so the parent stops
            // visiting it. _OnDestroy then runs while the children are still attached, the
            // children are destroyed, and only then does the age become Destroyed before
            // _OnDestroyed runs.
            Profiler.MethodIn();
            
            try {
                if (age != Age.Destroying) {
                    Log.w("Attempt to destroy {0} {1}\n", age, GetType().Name);
                    return;
                }

                Detach();
                
                try {
                    _OnDestroy();
                } catch (Exception exception) {
                    Log.e("{0}._OnDestroy() - {1}\n", GetType().Name, exception.Message);
                    Log.wtf(exception);
                }

                DestroyChilds();

                age = Age.Destroyed;
                try {
                    _OnDestroyed();
                } catch (Exception exception) {
                    Log.e("{0}._OnDestroyed() - {1}\n", GetType().Name, exception.Message);
                    Log.wtf(exception);
                }
            } finally {
                Profiler.MethodOut();
            }
        }

        /// <summary>
        /// Prefers the name given in TypeNameAttribute and falls back to the short CLR type name.
        /// The Widget class itself resolves to "widget".
        /// </summary>
        private static string ResolveTypeName(MarkedType markedType)
        {
            string result = null;

            var attribute = markedType.attribute as TypeNameAttribute;
            if (attribute != null) {
                result = attribute.TypeName;
            }
            if (result == null) {
                result = markedType.type.Name;
            }

            return result;
        }

        /// <summary>
        /// Fills the static constructor cache used by prototype spawning; until it runs, spawning
        /// by type name fails unless a prototype already carries a constructor. Entries are skipped
        /// with a logged error when the type is not a Widget, the name is empty, the name is
        /// already taken, where the first registration wins, or no parameterless instance
        /// constructor exists.
        /// </summary>
        public static void GatherConstructors()
        {
            Profiler.MethodIn();

            try {
                foreach (var markedType in MarkedType.GetMarkedTypes(typeof(TypeNameAttribute), false))
                {
                    if (!typeof(Widget).IsAssignableFrom(markedType.type)) {
                        Log.e( string.Format("{0} at {1} was ingnored - Type can not be assigned to Widget", typeof(TypeNameAttribute).Name, markedType.type.Name) );
                        continue;
                    }

                    var nodeTypeName = ResolveTypeName(markedType);
                    if (string.IsNullOrEmpty(nodeTypeName)) {
                        Log.e( string.Format("{0} at {1} was ingnored - Invalid TypeName", typeof(TypeNameAttribute).Name, markedType.type.Name) );
                        continue;
                    }

                    if (constructorCache.ContainsKey(nodeTypeName)) {
                        Log.e( string.Format("{0} at {1} was ingnored - TypeName \"{2}\" already specified for {3}", typeof(TypeNameAttribute).Name, markedType.type.Name, nodeTypeName, constructorCache[nodeTypeName].DeclaringType.Name) );
                        continue;
                    }

                    // Accepts public and non-public parameterless instance constructors.
                    ConstructorInfo constructor = markedType.type.GetConstructor
                    (   BindingFlags.Public
                        | BindingFlags.NonPublic
                        | BindingFlags.Instance
                    ,   null
                    ,   Type.EmptyTypes
                    ,   null
                    );
                    if (null == constructor) {
                        Log.e( string.Format("{0} at {1} was ingnored - Default constructor not found", typeof(TypeNameAttribute).Name, markedType.type.Name) );
                        continue;
                    }

                    constructorCache.Add(nodeTypeName, constructor);
                }
            }
            finally {
                Profiler.MethodOut();
            }
        }

        /// <summary>
        /// Lets callers test a widget with "if (w)": the result is true only when the reference is
        /// non-null and the age is Constructed. It is false for widgets that are still being
        /// constructed, being destroyed, or already destroyed.
        /// </summary>
        public static implicit operator bool( Widget Instance )
        {
            return ( null != Instance ) && ( Instance.age == Age.Constructed );
        }
    }
}
