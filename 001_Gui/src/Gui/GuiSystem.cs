/*
 * Hosts the widget GUI on a Unity camera object. Awake loads resources and builds a root widget
 * with one full-size child for each Layer name, and the Unity callbacks then drive that tree. Key,
 * character and touch input is delivered by walking the tree with a pooled stack and handing each
 * event to Form widgets. LateUpdate runs the Update, UpdateData, UpdateState, UpdateView and
 * LateUpdate chain and refreshes canvases, some of them on a thread pool. OnPreRender draws forms
 * and the battle session and begins rendering, and OnPostRender draws canvases and ends it. Root,
 * the camera transform and GuiCamera are static and shared by every instance.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Common;
using Graphics;
using Geom2d;

using Animations;
using Logic;

namespace Gui
{
    public sealed class GuiSystem : MonoBehaviour
    {
        public static Logic.ManagedBattleData mBattleData = null;

        /// <summary>
        /// Default height of Button and Label rows. With the 5-pixel gap, each default row moves
        /// the cursor down by 45.
        /// </summary>
        private const int	H = 40;	// Button height
        /// <summary>
        /// When set, OnCommandProcess pauses the battle provider on each command it handles.
        /// </summary>
        public static bool	mUseAutopause = false;
        public static bool	mForceServerLatency = false;

        public static float ToolTipDelayTime = 0.4f;

        /// <summary>
        /// Immediate-mode helpers draw at pos and then move pos down by the row height plus 5, so
        /// consecutive calls stack vertically: y goes 10, then 55, then 100 at the default height.
        /// </summary>
        private bool Button( ref Vector2 pos, string text )
        {
            return this.Button(ref pos, 200, H, text);
        }

        private bool Button( ref Vector2 pos, int w, int h, string text )
        {
            bool Res = UnityEngine.GUI.Button( new UnityEngine.Rect( pos.x, pos.y, w, h), text );
            pos.y = pos.y + h + 5;
            return Res;
        }

        private void Label( ref Vector2 pos, string text )
        {
            this.Label(ref pos, 200, H, text);
        }

        private void Label( ref Vector2 pos, int w, int h, string text )
        {
            UnityEngine.GUI.Label( new UnityEngine.Rect( pos.x, pos.y, w, h), text );
            pos.y = pos.y + h + 5;
        }

        /// <summary>
        /// Pauses only when autopause is on and the provider is not already paused.
        /// </summary>
        private void OnCommandProcess(Battle.IBattleProviderControl control)
        {
            if (mUseAutopause && !control.Pause)
                control.Pause = true;
        }

        #region Developer Toggle States
            /// <summary>
            /// Debug toggles. GeometryBounds, WidgetBounds and RedrawHighlight add border or
            /// highlight options in OnPostRender, and the first two can also be flipped at runtime
            /// through the gbounds and wbounds dev properties.
            /// </summary>
            [SerializeField]
            private bool					WidgetBounds = false;
            [SerializeField]
            private bool					GeometryBounds = false;
            [SerializeField]
            private bool					RedrawHighlight = false;

            /// <summary>
            /// Folders handed to ProtoManager and the animation tween prototypes; they are read
            /// only in Awake, so later edits have no effect.
            /// </summary>
            [SerializeField]
            private string					PrototypesPath = "Gui/Proto/";
            [SerializeField]
            private string					AnimationsPath = "Gui/Anim/";

            /// <summary>
            /// Update mirrors this into FormattedText.DrawTextArea and rebuilds all text whenever
            /// the value differs.
            /// </summary>
            [SerializeField]
            private bool					DrawTextArea = false;
            [SerializeField]
            private bool					EditorHdMode = true;
        #endregion

        /// <summary>
        /// Keys polled each frame by KeyUpdate, and each one is sent only on the frame it goes
        /// down. Backspace is absent because Update forwards it from the typed character stream
        /// instead.
        /// </summary>
        private KeyCode[]						mKeys = new KeyCode[]
                                                {
                                                    KeyCode.Tab, KeyCode.Clear, KeyCode.Pause, KeyCode.Escape, KeyCode.Space, KeyCode.Exclaim, KeyCode.DoubleQuote, KeyCode.Hash, KeyCode.Dollar, KeyCode.Ampersand, KeyCode.Quote, KeyCode.LeftParen,
                                                    KeyCode.RightParen, KeyCode.Asterisk, KeyCode.Plus, KeyCode.Comma, KeyCode.Minus, KeyCode.Period, KeyCode.Slash, KeyCode.Alpha0, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3,
                                                    KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9, KeyCode.Colon, KeyCode.Semicolon, KeyCode.Less, KeyCode.Equals, KeyCode.Greater,
                                                    KeyCode.Question, KeyCode.At, KeyCode.LeftBracket, KeyCode.Backslash, KeyCode.RightBracket, KeyCode.Caret, KeyCode.Underscore, KeyCode.BackQuote, KeyCode.A, KeyCode.B, KeyCode.C, KeyCode.D,
                                                    KeyCode.E, KeyCode.F, KeyCode.G, KeyCode.H, KeyCode.I, KeyCode.J, KeyCode.K, KeyCode.L, KeyCode.M, KeyCode.N, KeyCode.O, KeyCode.P, KeyCode.Q, KeyCode.R, KeyCode.S, KeyCode.T, KeyCode.U,
                                                    KeyCode.V, KeyCode.W, KeyCode.X, KeyCode.Y, KeyCode.Z, KeyCode.Delete, KeyCode.Keypad0, KeyCode.Keypad1, KeyCode.Keypad2, KeyCode.Keypad3, KeyCode.Keypad4, KeyCode.Keypad5, KeyCode.Keypad6,
                                                    KeyCode.Keypad7, KeyCode.Keypad8, KeyCode.Keypad9, KeyCode.KeypadPeriod, KeyCode.KeypadDivide, KeyCode.KeypadMultiply, KeyCode.KeypadMinus, KeyCode.KeypadPlus, KeyCode.KeypadEnter, KeyCode.KeypadEquals,
                                                    KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.Insert, KeyCode.Home, KeyCode.End, KeyCode.PageUp, KeyCode.PageDown, KeyCode.F1, KeyCode.F2, KeyCode.F3,
                                                    KeyCode.F4, KeyCode.F5, KeyCode.F6, KeyCode.F7, KeyCode.F8, KeyCode.F9, KeyCode.F10, KeyCode.F11, KeyCode.F12, KeyCode.F13, KeyCode.F14, KeyCode.F15, KeyCode.Numlock, KeyCode.CapsLock,
                                                    KeyCode.ScrollLock, KeyCode.RightShift, KeyCode.LeftShift, KeyCode.RightControl, KeyCode.LeftControl, KeyCode.RightAlt, KeyCode.LeftAlt, KeyCode.RightApple,
                                                    KeyCode.LeftApple, KeyCode.LeftWindows, KeyCode.RightWindows, KeyCode.AltGr, KeyCode.Help, KeyCode.Print, KeyCode.SysReq, KeyCode.Break,
                                                    KeyCode.Return
                                                };

        #region 2D Specific Settings
            #region Fields
                // Camera clear flags can be changed at runtime depending on rendering method
            private UnityEngine.CameraClearFlags	CameraClearFlag = UnityEngine.CameraClearFlags.SolidColor;
            /// <summary>
            /// Seconds between subtree LOD refreshes in LateUpdate; LodUpdateTimer accumulates
            /// frame time toward this period.
            /// </summary>
            [SerializeField]
            private float	LodUpdatePeriod = 1.0f;
            private float	LodUpdateTimer = 0.0f;
            /// <summary>
            /// Set through the redraw dev property. While it is true, Update starts a GPU resource
            /// refresh coroutine every frame.
            /// </summary>
            private bool	RedrawGPUTextures = false;
            #endregion

            #region Camera Transform
                /// <summary>
                /// Camera offset and zoom, applied in reverse to touch positions in SendTouch.
                /// Awake resets them to empty and 1.
                /// </summary>
                public static Vector Translation
                {
                    get;
                    set;
                }

                public static float Scale
                {
                    get;
                    set;
                }

                /// <summary>
                /// Bounds of the root widget, so Root must exist before this is read.
                /// </summary>
                public static Geom2d.Rect Rect
                {
                    get
                    {
                        return Root.Rect;
                    }
                }
            #endregion
        #endregion

        #region Static Instance
            /// <summary>
            /// Assigned in Start, which Unity runs before the first Update that sets its
            /// orthographic size.
            /// </summary>
            public static UnityEngine.Camera GuiCamera;

            /// <summary>
            /// Created once by SpawnRootWidget in Awake. Its direct children are the layer widgets
            /// named after the Layer values.
            /// </summary>
            public static Widget Root
            {
                get;
                private set;
            }
        #endregion

        public static void Invalidate()
        {
            Root.Invalidate();
        }

        /// <summary>
        /// Forces every TextWidget under Root to rebuild its text; Update calls this when text-area
        /// drawing is toggled.
        /// </summary>
        public static void InvalidateAllText()
        {
            var alltexts = Root.SelectDescendantsByType<TextWidget>();
            foreach (var t in alltexts)
                t.InvalidateTextHardcore();
        }

        #region Unity Engine Input
            /// <summary>
            /// Converts a screen touch to GUI space and then offers it to every Form found by a
            /// depth-first walk. Example: position (400,300) with ratio 2, Translation (100,0) and
            /// Scale 1 becomes (200,150) and then (100,150).
            /// </summary>
            public static void SendTouch(global::Touch touch)
            {
                // Account for orientation
                float ratio = GuiScreenInfo.AvRatio();

                touch.position /= ratio;

                // Account for gui camera translation
                touch.position -= Translation;

                // Account for gui camera zoom (i.e. scale)
                touch.position /= Scale;

                bool processed = false;

                // End or Break means the gesture is over, so each form that receives this touch is
                // also told to complete it.
                bool gestureEnded = (touch.type & (TouchType.End | TouchType.Break)) != 0;

                // Non-form widgets are expanded by pushing their children first to last, so the
                // last child pops first and gets the touch before its earlier siblings. Forms are
                // not descended into.
                StackOfWidgets ws = StackPool.Instance.AllocateWidget();
                ws.Push(Root);

                while (ws.Size > 0)
                {
                    Widget w = ws.Pop();

                    Form form = w as Form;
                    if (form != null)
                    {
                        // Unlike keys and characters, a touch does not stop at the first consumer.
                        // Every form sees it, along with the running processed flag from the forms
                        // before it.
                        processed = form.RecieveTouch(touch, processed);
                        if (gestureEnded)
                            form.CompleteGesture();
                    }
                    else
                    {
                        var ChildIter = w.FirstChild;
                        while (ChildIter != null)
                        {
                            ws.Push(ChildIter.Value);
                            ChildIter = ChildIter.Next;
                        }
                    }
                }

                // Returns the pooled stack to the pool; every exit from the walk has to reach this
                // call.
                StackPool.Instance.Free(ref ws);
            }
            /// <summary>
            /// Offers a key to forms in the same last-child-first order as SendTouch and stops at
            /// the first form that returns true.
            /// </summary>
            public static void SendKey(KeyCode theKey)
            {
                StackOfWidgets ws = StackPool.Instance.AllocateWidget();
                ws.Push(Root);
                
                while (ws.Size > 0)
                {
                    Widget w = ws.Pop();
                    
                    Form form = w as Form;
                    if (form != null)
                    {
                        bool processed = form.RecieveKey(theKey);
                        // Breaking here leaves the remaining widgets on the stack unvisited.
                        if (processed)
                            break;
                    }
                    else
                    {
                        LinkedListNode<Widget> ChildIter = w.FirstChild;
                        while (ChildIter != null)
                        {
                            ws.Push(ChildIter.Value);
                            ChildIter = ChildIter.Next;
                        }
                    }
                }
                
                StackPool.Instance.Free(ref ws);
            }
            /// <summary>
            /// Same walk and early stop as SendKey, for a typed character.
            /// </summary>
            public static void SendChar(char c)
            {
                StackOfWidgets ws = StackPool.Instance.AllocateWidget();
                ws.Push(Root);
                
                while (ws.Size > 0)
                {
                    Widget w = ws.Pop();
                    
                    Form form = w as Form;
                    if (form != null)
                    {
                        bool processed = form.RecieveChar(c);
                        if (processed)
                            break;
                    }
                    else
                    {
                        LinkedListNode<Widget> ChildIter = w.FirstChild;
                        while (ChildIter != null)
                        {
                            ws.Push(ChildIter.Value);
                            ChildIter = ChildIter.Next;
                        }
                    }
                }
                
                StackPool.Instance.Free(ref ws);
            }
        #endregion

        /// <summary>
        /// Parents a widget under the layer child whose name equals the enum value's name. An
        /// unknown layer falls back to Root with an error, and a missing Root or a null widget does
        /// nothing.
        /// </summary>
        public static void AttachToLayer(Widget Widget, Layer Layer)
        {
            // Relies on Widget's conversion to bool to test whether Root exists.
            if (Root == false)
            {
                Log.e("Cannot attach widget - Root widget does not exist");
                return;
            }
            if (Widget == null)
                return;

            string name = Layer.ToString();
            Widget Parent = Root.FindChildByName(name);
            if (Parent == null)
            {
                Log.e("Layer widget \"{0}\" not found, attaching to root", name);
                Parent = Root;
            }

            Widget.AttachTo(Parent);
        }

        // Monobehaviour fcns
        #region Monobehaviour Fcns - Do NOT touch if unfamiliar!
            private void Awake()
            {
                // Do not destroy this object since we want to keep it in later scenes.
                UnityEngine.Object.DontDestroyOnLoad(this.gameObject);

                // Resets the camera transform before any touch is converted.
                Translation = Vector.Empty;
                Scale		= 1.0f;

                // HD needs all three conditions: 1334x750 at 326 dpi is HD, while the same size at
                // 160 dpi is SD. The result selects the hd or sd font sets here and the image
                // folders in ImageResource.
                GuiScreenInfo.SetHD(UnityEngine.Screen.dpi >= 200 &&
                                    UnityEngine.Screen.width >= 1334 &&
                                    UnityEngine.Screen.height >= 750);

                Widget.GatherConstructors();

                ProtoManager.Singleton.PrototypesDir = this.PrototypesPath;
                Animation.TweenProto.prototypesPath = this.AnimationsPath;

                ResourceManager.Singleton.Read("config/resources");
                ResourceManager.Singleton.ReadAtlases("atlases");
                // The suffix selects the font variant; the huge font has a single variant and
                // takes no suffix.
                string hdString = GuiScreenInfo.IsHd() ? "(hd)" : "(sd)";
                ResourceManager.Singleton.ReadFonts("fonts/european_small" + hdString);
                ResourceManager.Singleton.ReadFonts("fonts/european_medium" + hdString);
                ResourceManager.Singleton.ReadFonts("fonts/european_large" + hdString);
                ResourceManager.Singleton.ReadFonts("fonts/european_huge");
                ResourceManager.Singleton.ReadFonts("fonts/korean" + hdString);
                Log.i("GuiInit: gui resources loaded.");

                // Only PowerVR chips keep the SolidColor clear, and all others clear nothing. The
                // chosen value stays in CameraClearFlag so the cls property can restore it.
                if (!VideoChip.isPowerVR)
                    CameraClearFlag = UnityEngine.CameraClearFlags.Nothing;

                GetComponent<UnityEngine.Camera>().clearFlags = CameraClearFlag;
                // Dev property cls: 0 forces no clearing, 1 forces a solid colour, and any other
                // value restores the flag chosen above.
                DevStateManager.Instance.AddOnPropChangeEvent("cls",		(propName, propValue) => { if (propValue == "0")		GetComponent<UnityEngine.Camera>().clearFlags = UnityEngine.CameraClearFlags.Nothing;
                                                                               else if (propValue == "1")	GetComponent<UnityEngine.Camera>().clearFlags = UnityEngine.CameraClearFlags.SolidColor;
                                                                               else						GetComponent<UnityEngine.Camera>().clearFlags = CameraClearFlag; });
                DevStateManager.Instance.AddOnPropChangeEvent("redraw",		(propName, propValue) => { RedrawGPUTextures = (propValue == "1");});
                // Dev query that answers with the detected video chip type.
                DevStateManager.Instance.AddQuery("videochip",				(sParams) => { return VideoChip.getType.ToString(); });

                DevStateManager.Instance.AddOnPropChangeEvent("gbounds",	(propName, propValue) => { GeometryBounds = (propValue == "1"); });
                DevStateManager.Instance.AddOnPropChangeEvent("wbounds",	(propName, propValue) => { WidgetBounds = (propValue == "1"); });

                // Root is spawned last, after constructors, prototype paths and resources are in
                // place, and only if it does not exist yet.
                SpawnRootWidget();
            }

            private void Start()
            {
                UnityEngine.Shader.SetGlobalColor("_Tone", UnityEngine.Color.white);
                GuiCamera = GetComponent<UnityEngine.Camera>();

                UnityEngine.AudioListener.volume = 1;
                UnityEngine.AudioListener.pause = false;

                BatchedRender.Initialize();
            }

            private void Update()
            {
                GuiScreenInfo.Update();

                IFpsProvider.Update();
                LODManager.Update();
                
                // Keeps Root sized to the virtual screen, assigning only when the size actually
                // changed.
                Size rootSize = (Size)GuiScreenInfo.VirtualSize();
                if(Root.Size != rootSize)
                    Root.Size = rootSize;

                if (FormattedText.DrawTextArea != DrawTextArea)
                {
                    FormattedText.DrawTextArea = DrawTextArea;
                    InvalidateAllText();
                }
                #region Input Processing (KeyDown only! Must NOT use GetKey or GetButton)
                    // Typed characters go to SendChar. Control characters are dropped, except
                    // backspace, which is sent as a key. Enter also arrives here as a control
                    // character, so it reaches forms only through KeyUpdate's Return entry.
                    foreach (var c in Input.inputString)
                    {
                        if (char.IsControl(c))
                        {
                            if (c == '\b')
                                SendKey(KeyCode.Backspace);
                            continue;
                        }
                        SendChar(c);
                    }

                    KeyUpdate();
                #endregion

                // Starts a new coroutine on every frame while the redraw dev flag is on.
                if (RedrawGPUTextures)
                    StartCoroutine(GameCore.Instance.refreshGPUResources());
					
				// Screen.height is an int, so the division truncates: a 1081-pixel-high screen
				// gives 540. Half the screen height as orthographic size means one world unit per
				// pixel.
				GuiCamera.orthographicSize = UnityEngine.Screen.height / 2;
            }

            private void LateUpdate()
            {
                ContinuousInvoke.Invoke();

                // LOD checks
                LodUpdateTimer += Time.deltaTime;
                // Subtracting the period keeps the remainder: with a 1.0 s period and 1.3 s
                // accumulated, the refresh runs and 0.3 s carries over. At most one refresh
                // happens per frame.
                if (LodUpdateTimer >= LodUpdatePeriod)
                {
                    LodUpdateTimer -= LodUpdatePeriod;
                    Root.UpdateSubtreeLod(LODManager.Level);
                }

                #region Update->State->View->Transform
                    // These passes run on Root in this fixed order every frame, so the view update
                    // sees the data and state produced earlier in the same frame.
                    Root.Update(Time.deltaTime);	// Update gui controller
                    Root.UpdateData();
                    Root.UpdateState();				// Highest levelgui state manager
                    Root.UpdateView();				// Model->View state transition
                    Root.LateUpdate();

                    // Each canvas with 10 or more children gets its own DoCanvasUpdate task on the
                    // pool. Smaller canvases share one instance and run on the main thread inside
                    // the same parallel section.
                    CustomThreadPool.Instance.BeginParallelSection();
                    // Large canvases are updated on the thread pool, small ones right here
                    List<ICanvas> GlobalCanvasList = CanvasWidget.GlobalCanvasList;
                    DoCanvasUpdate doCanvasUpdate = new DoCanvasUpdate();
                    // A null global list counts as zero canvases.
                    for(int i = 0, count = GlobalCanvasList != null ? GlobalCanvasList.Count : 0; i < count; ++i)
                    {
                        ICanvas canvas = GlobalCanvasList[i];
                        if(canvas.GetChildrenCount() >= 10)
                        {
                            CustomThreadPool.Instance.AddTask(new DoCanvasUpdate(), canvas);
                        }
                        else
                        {
                            doCanvasUpdate.Action(canvas);
                        }
                    }
                    CustomThreadPool.Instance.EndParallelSection();
                #endregion
            }

            /// <summary>
            /// Inside FixedUpdate, Time.deltaTime reports the fixed timestep.
            /// </summary>
            private void FixedUpdate()
            {
                Root.FixedUpdate(Time.deltaTime);
            }

            /// <summary>
            /// Children are pushed last to first, so forms get OnDraw in first-to-last sibling
            /// order. The battle test session is drawn if one exists, otherwise the logic session.
            /// Rendering then begins and offscreen jobs run before the camera renders.
            /// </summary>
            private void OnPreRender()
            {
                StackOfWidgets ws = StackPool.Instance.AllocateWidget();
                ws.Push(Root);

                while (ws.Size > 0)
                {
                    Widget w = ws.Pop();

                    Form form = w as Form;
                    if (form != null)
                    {
                        form.OnDraw();
                    }
                    else
                    {
                        var ChildIter = w.LastChild;
                        while (ChildIter != null)
                        {
                            ws.Push(ChildIter.Value);
                            ChildIter = ChildIter.Previous;
                        }
                    }
                }

                StackPool.Instance.Free(ref ws);
				
				if (BattleTest.getSession() != null)
				{
					BattleTest.getSession().draw(GuiCamera);	
				} else if (GameCore.LogicSession != null) {
                    GameCore.LogicSession.draw(GuiCamera);	
                }
			   
				RenderManager.Instance.BeginRender();
				RenderManager.Instance.RenderOffscreenJobs();
            }


            /// <summary>
            /// Runs onscreen jobs, draws canvases with any debug borders the toggles add, and
            /// closes the render begun in OnPreRender.
            /// </summary>
            private void OnPostRender()
            {
                RenderManager.Instance.RenderOnscreenJobs();
                BatchedRender.RenderOptions options = BatchedRender.RenderOptions.NORMAL;

                if (GeometryBounds)
                    options |= BatchedRender.RenderOptions.GEOMETRY_BORDER;

                if (WidgetBounds)
                    options |= BatchedRender.RenderOptions.BBOX_BORDER;

                if (RedrawHighlight)
                    options |= BatchedRender.RenderOptions.INVALIDATED;

                DrawLeafCanvases(options);

				RenderManager.Instance.EndRender();
            }

            /// <summary>
            /// Tear-down order: disable form effects, destroy the widget tree, then release
            /// resources, atlases and the thread pool.
            /// </summary>
            private void OnApplicationQuit()
            {
                Form.enableFx = false;
                Root.Destroy();
                ResourceManager.Singleton.ClearAll();
                AnimationImagesDB.Instance.UnloadAllAtlases();
                CustomThreadPool.Unload();
            }
        #endregion

        /// <summary>
        /// Polls every key in mKeys once per frame and forwards only fresh presses, so a held key
        /// is sent once.
        /// </summary>
        private void KeyUpdate()
        {
            int keyCount = mKeys.Length;
            for (int i = 0; i < keyCount; i++)
            {
                KeyCode keyCode = mKeys[i];
                if (Input.GetKeyDown(keyCode))
                {
                    SendKey(keyCode);
                }
            }
        }

        /// <summary>
        /// Thread-pool task that updates one canvas and schedules its geometry refresh through
        /// AddAfterUnityTasks, instead of running the refresh in the same task.
        /// </summary>
        private class DoCanvasUpdate : CustomThreadPool.IThreadSafeTask
        {
            /// <summary>
            /// Refreshes the geometry of the render object returned by a canvas update.
            /// </summary>
            private class DoRefreshGeometry : CustomThreadPool.IThreadSafeTask
            {
                public override string Name{get{return "Geometry.Refresh";}}
                
                public override void Action(object pRender)
                {
                    IBatchedRender render = pRender as IBatchedRender;
                    render.RefreshGeometry();
                }
            }
            
            public override string Name{get{return "Cunvas.Update";}}
            
            /// <summary>
            /// An argument that is not a canvas is ignored.
            /// </summary>
            public override void Action(object pCanvas)
            {
                ICanvas canvas = pCanvas as ICanvas;
                if(canvas != null)
                {
                    IBatchedRender render = canvas.Update();
                    CustomThreadPool.Instance.AddAfterUnityTasks(new DoRefreshGeometry(), render);
                }
            }
        }

        /// <summary>
        /// Draws each canvas widget reachable from Root, first child before later siblings, and
        /// never descends below a canvas.
        /// </summary>
        private void DrawLeafCanvases(BatchedRender.RenderOptions Options)
        {
            StackOfWidgets ws = StackPool.Instance.AllocateWidget();
            ws.Push(Root);

            while (ws.Size > 0)
            {
                Widget w = ws.Pop();
                
                ICanvas canvas = w.AsICanvas;
                if (canvas != null)
                {
                    canvas.Draw(Options);
                }
                else
                {
                    var ChildIter = w.LastChild;
                    while (ChildIter != null)
                    {
                        ws.Push(ChildIter.Value);
                        ChildIter = ChildIter.Previous;
                    }
                }
            }

            StackPool.Instance.Free(ref ws);
        }

        /// <summary>
        /// Builds Root with one Fill-sized AnchorWidget child per Layer name, in enum order. These
        /// are the parents AttachToLayer looks up by name. Does nothing if Root already exists.
        /// </summary>
        private void SpawnRootWidget()
        {
            if (Root == false)
            {
                Root = Widget.Spawn<Widget>();
                foreach (var layerName in Enum.GetNames(typeof(Layer)))
                {
                    var layerWidget			= Root.SpawnChild<AnchorWidget>();
                    layerWidget.AutoSize	= WidgetAutoSize.Fill;
                    layerWidget.Name		= layerName;
                }
            }
        }
    }
}
