/*
 * Builds and runs a tree of animated symbols. Each symbol has a 1-based timeline of per-frame
 * image data, per-frame lists of active children, optional per-frame commands, modifiers, optional
 * text settings and an event dispatcher. The reading constructor builds a tree from XML, recursing
 * through layers and child symbols; CompleteLoading and PrepareData then resolve textures and
 * masks, and Serialize writes the same element layout back. Tick drives playback: MovePosition
 * advances the frame, InvokeScripts runs the new frame's commands, and then every active child
 * ticks. While a tick or command run is in progress, changes to children or commands are queued
 * and applied when it ends. ChildrenIterator defines the active-child order that rendering,
 * bounds, searches and traversal all use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using UnityEngine;
using Common;
using Logic;

namespace Animations
{
	/// <summary>
	/// One node of the tree. Its state is split into records so clones can share it. The shared
	/// record is always shared. The per-instance record and the modifiers record are copy-on-write.
	/// Text data and frame data are shared by reference. Children, command lists and per-frame
	/// render lists get their own copies in each clone.
	/// </summary>
	[NullableObject]
	public class Symbol : ISymbol, ITextSymbol, IEventDispatcher
	{
        #region public constants
        /// <summary>
        /// Attribute name for how many child elements follow. The frames reader, LayerDataReader
        /// and both serializers all use this one constant, so reading and writing stay in step.
        /// </summary>
        private const string ELEMENTS_COUNT = "e_c";
        /// <summary>
        /// There are two attribute names for a frame or layer matrix. The readers pass true to
        /// Matrix2D.ToMatrix for TRANSFORM and false for _TRANSFORM. The serializers only write
        /// TRANSFORM, using ToString(true).
        /// </summary>
        private const string TRANSFORM = "mat";
        private const string _TRANSFORM = "_mat";
        /// <summary>
        /// Attribute holding the texture identifier as text. The frames reader parses it into
        /// Data.textureId, and Serialize writes the resolved texture's ImageId under it.
        /// </summary>
        private const string TEXTURE = "img";
        private const string DATA = "D";
        private const string TIMELINE = "T";
        /// <summary>
        /// Element names written by Serialize for each child and each frame. The reader does not
        /// check these names; it skips to the next element node and reads it by position.
        /// </summary>
        private const string CHILD = "C";
        private const string FRAME = "F";
        #endregion
        #region private constants
        private const bool COMPRESS_MATRIX = true;
        #endregion

        #region private data
        /// <summary>
        /// Holds name, ID, total frames, labels, scale grid and the shape flag. DoClone hands
        /// clones the same object and the setters write straight into it. A rename or label change
        /// on one clone is therefore seen by all of them.
        /// </summary>
        private SymbolSharedData mSharedData = null;
        /// <summary>
        /// Per-instance record: visibility, root flag, layer, dispatcher and the queues of pending
        /// changes. While mIsSharedData is true, it still belongs to the symbol this one was cloned
        /// from. Every setter clones it before the first write.
        /// </summary>
        private SymbolData _mData = null;
        /// <summary>
        /// Transparency, color, transform and blend modifiers. Like the per-instance record, it is
        /// copy-on-write, controlled by mIsSharedModifiersData.
        /// </summary>
        private ModifiersData mModifiersData = null;
        /// <summary>
        /// Null means the symbol is not text. Clones receive the same object, and the text setters
        /// write into it without copying.
        /// </summary>
        private SymbolTextData mTextData = null;

        /// <summary>
        /// Timeline position, with frames numbered from 1. The value 0 means no frame has been
        /// entered yet; the first MovePosition turns it into 1. mData[0] and mLayersToRender[0] are
        /// never filled by the reader.
        /// </summary>
        public int mCurrentFrame;
        /// <summary>
        /// The frame held before the last _SetCurrentFrame. InvokeScripts skips commands when it
        /// equals mCurrentFrame. MovePosition reads child layer visibility at this frame to decide
        /// which children restart.
        /// </summary>
        public int mPreviousFrame;
        /// <summary>
        /// Signed number of frames added to mCurrentFrame on each MovePosition. 0 holds the current
        /// frame, except on the very first move out of frame 0.
        /// </summary>
        public sbyte mSpeed;
        public Symbol mParent = null;
        /// <summary>
        /// A child's index in this list is the id stored in every render list. Removing a child
        /// shifts later indices down by one, so every list holding ids must be adjusted with it.
        /// </summary>
        public List<Child> mChildren = null;

        /// <summary>
        /// True while _mData (or mModifiersData, for the next flag) is still the record of the
        /// symbol this one was cloned from. The first differing write clones the record and clears
        /// the flag.
        /// </summary>
        private bool mIsSharedData = true;
        private bool mIsSharedModifiersData = true;

        /// <summary>
        /// Indexed by frame from 1 to TotalFrames. Each entry lists the child ids drawn on that
        /// frame, in drawing order; null means none. When a clone drops no children it shares these
        /// arrays, and BringToFront edits them in place.
        /// </summary>
        private short[][] mLayersToRender = null;
        /// <summary>
        /// Children attached at runtime through AttachChild. These lists are not tied to a frame.
        /// The iterator visits the back list (in reverse) before the per-frame list and the top
        /// list after it.
        /// </summary>
        private List<short> mTopLayersToRender = null;
        private List<short> mBackLayersToRender = null;
        /// <summary>
        /// Per-frame image data indexed by frame. Frames covered by one loaded element share a
        /// single Data object, and clones share the whole array. A write through ScaleX is
        /// therefore seen by all of those frames and symbols.
        /// </summary>
        public BaseData[] mData = null;
        /// <summary>
        /// Per-frame command lists, null until a frame first gets a command. When allocated, the
        /// array always has TotalFrames + 1 slots.
        /// </summary>
        public List<ICommand>[] mCommands = null;
        /// <summary>
        /// Set once a symbol has been instantiated, built or cloned. IsReadyForUse also accepts
        /// shape symbols without it.
        /// </summary>
        public bool mInstantiated = false;

        /// <summary>
        /// Target frame waiting to be applied by the next MovePosition. The value -1 means nothing
        /// is scheduled.
        /// </summary>
        private int mScheduledPositionMove = -1;
		
		/// <summary>
		/// True while the current frame's commands are being enumerated. AttachCommand and
		/// DetachCommand queue changes to that frame instead of editing the list being iterated.
		/// </summary>
		private bool mInCommandExecution = false;
		/// <summary>
		/// True during Tick and _ResetAndSetSpeed. AttachChild and DeattachMe queue their work
		/// instead of changing the child list while it is being iterated.
		/// </summary>
		private bool mInTick = false;
		/// <summary>
		/// Set when this symbol's attach or detach has been queued. IsParentReliable reports its
		/// inverse.
		/// </summary>
		private bool mPendingParentChange = false;
        #endregion

        #region internal/test API
        /// <summary>
        /// With false, no records are allocated. DoClone must then supply the shared, per-instance,
        /// text and modifier records before any property is read.
        /// </summary>
        public Symbol(bool allocateSharedData)
            {
			if(allocateSharedData) {
                mSharedData = new SymbolSharedData();
                _mData = new SymbolData();
                mIsSharedData = false;

                mModifiersData = new ModifiersData();
                mIsSharedModifiersData = false;
			}
        }
        /// <summary>
        /// Builds a one-frame symbol with its own records, its frame-1 data scaled by scale, and no
        /// children or layer. mCurrentFrame stays 0, so the first MovePosition enters frame 1.
        /// </summary>
        public Symbol(string symbolName, float scale)
            : this(true)
            {
            mInstantiated = false;

            Name = symbolName;
            Visible = true;

            TotalFrames = 1;

            mInstantiated = true;

            // Arrays are sized TotalFrames + 1 because frames are numbered from 1. Slot 0 stays
            // empty; here it is null.
            mData = new Data[TotalFrames + 1];

            mLayersToRender = new short[TotalFrames + 1][];
            mTopLayersToRender = null;
            mBackLayersToRender = null;

            mChildren = new List<Child>();

            mData[1] = new Data();
            mData[1].scaleX = scale;
            mData[1].scaleY = scale;

            mCurrentFrame = 0;
        }
        #endregion

        /// <summary>
        /// Reads one symbol from the reader's current position. It reads the attributes of the next
        /// "symbol" element, then a "frames" element, then a "children" element. The end of the
        /// children block ends the read. Each child is read as a layer element followed by a nested
        /// symbol read recursively from the same reader. The reader is left after this symbol's
        /// last child, so the caller can continue reading.
        /// </summary>
        public Symbol(CLayer layer, Symbol parent, XmlTextReader xml, float fGlobalScale)
            : this(true)
        {
            // Only the three element names handled below change state. Any other element is passed
            // over by this loop.
            while(xml.Read())
            {
                if(xml.NodeType == XmlNodeType.Element)
                {
                    if(xml.Name == "symbol")
                    {
                        SymbolDataReader symbolData = new SymbolDataReader();
                        Common.XmlAttributes.ReadAttributes(xml, symbolData);
                        Name = symbolData.name;
                        ID = symbolData.id;
                        Visible = symbolData.visible;
                        // Text settings are applied only when is_text is set. IsText must come
                        // first, because the text setters ignore writes while the text record is
                        // null.
                        if(symbolData.is_text)
                        {
                            IsText = true;
                            Text = symbolData.text;
                            FontName = symbolData.font;
                            FontSize = symbolData.size;
                            Bold = symbolData.bold;
                            Italic = symbolData.italic;
                            Underline = symbolData.underline;
                            TextColor = symbolData.color.ToUnityColor(1f);
                            TextBoxWidth = symbolData.text_width;
                            TextBoxHeight = symbolData.text_height;
                            Align = symbolData.text_align;
                        }
                        if(!string.IsNullOrEmpty(symbolData.labels))
                        {
                            Labels = new LabelsList(symbolData.labels);
                        }
                        if(!symbolData.scale_grid.IsEmpty)
                        {
                            ShowScaleGrid = symbolData.scale_grid;
                        }
                        // TotalFrames is set before sizing the arrays. A missing total_frames
                        // attribute falls back to the reader's default of 1.
                        TotalFrames = symbolData.total_frames;
                        mData = new Data[TotalFrames + 1];
                        mLayersToRender = new short[TotalFrames + 1][];
                    }
                    else if(xml.Name == "frames")
                    {
                        int elementsCount = 0;
                        // If the count is missing or unparsable, it stays 0 and no frame elements
                        // are read.
                        int.TryParse(xml.GetAttribute(ELEMENTS_COUNT), out elementsCount);
                        int frame = 1;
                        // One reader object is reused for every frame element. Reset restores its
                        // defaults, so an attribute missing from a later element does not inherit
                        // the value from an earlier one.
                        SymbolFrameDataReader frameData = new SymbolFrameDataReader();
                        for(int i = 0; i < elementsCount; ++i)
                        {
                            // Skips whitespace and other non-element nodes until the next frame
                            // element.
                            while(xml.Read() && xml.NodeType != XmlNodeType.Element)
                            {
                                //cycle till frame data found
                            }
                            frameData.Reset();
                            Common.XmlAttributes.ReadAttributes(xml, frameData);
                            Data data = new Data();
                            // A missing or non-numeric texture leaves textureId at -1.
                            // CompleteLoading treats -1 as no texture and leaves texture null.
                            if(!int.TryParse(frameData.texture, out data.textureId))
                            {
                                data.textureId = -1;
                            }
                            data.transform = frameData.transform;
                            // A uniform scale wins over the per-axis values. Otherwise each axis
                            // falls back to fGlobalScale when it was absent (the reader's -1). For
                            // example, scaleX="2" with no scaleY and a global scale of 0.5 gives
                            // scaleX 2 and scaleY 0.5.
                            if(frameData.scale > 0)
                            {
                                data.scaleX = frameData.scale;
                                data.scaleY = frameData.scale;
                            }
                            else
                            {
                                data.scaleX = frameData.scaleX < 0 ? fGlobalScale : frameData.scaleX;
                                data.scaleY = frameData.scaleY < 0 ? fGlobalScale : frameData.scaleY;
                            }

                            List<short> activeList = null;
                            // The active attribute lists child ids separated by semicolons. Digits
                            // are accumulated into each id, and each semicolon closes one id. For
                            // example, "3;0;12" becomes [3, 0, 12]. An absent attribute leaves
                            // activeList null, meaning no per-frame children.
                            if(frameData.active != string.Empty)
                            {
                                activeList = new List<short>();
                                string activeIds = frameData.active;
                                int len = activeIds.Length;
                                short activeId = 0;
                                for(int j = 0; j < len; ++j)
                                {
                                    if(activeIds[j] == ';')
                                    {
                                        activeList.Add(activeId);
                                        activeId = 0;
                                    }
                                    else
                                    {
                                        activeId = (short)(activeId * 10 + (activeIds[j] - '0'));
                                    }
                                }
                                activeList.Add(activeId);
                            }

                            List<ICommand> commands = null;
                            // The commands block is the next element after the frame element. Its
                            // count attribute says how many times CommandsFactory.LoadCommand is
                            // called on the reader. Null results are dropped, and the loop stops
                            // after that first element.
                            if(frameData.has_commands)
                            {
                                while(xml.Read())
                                {
                                    if(xml.NodeType == XmlNodeType.Element)
                                    {
                                        int commandsCount = 0;
                                        int.TryParse(xml.GetAttribute("count"), out commandsCount);
                                        if(commandsCount > 0)
                                        {
                                            commands = new List<ICommand>(commandsCount);
                                            for(int k = 0; k < commandsCount; ++k)
                                            {
                                                ICommand cmd = CommandsFactory.LoadCommand(xml);
                                                if(cmd != null)
                                                {
                                                    commands.Add(cmd);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                }
                            }

                            // One Data object, one render array and one command list are stored
                            // for every frame the element covers. Changing any of them for one
                            // frame changes it for the whole run.
                            short[] layersToRender = activeList == null ? null : activeList.ToArray();
                            // count is the number of consecutive frames this element stands for.
                            // For example, count=3 arriving while frame is 4 fills frames 4, 5 and
                            // 6 and leaves frame at 7.
                            for(int k = 0; k < frameData.count; ++k)
                            {
                                mData[frame] = data;
                                mLayersToRender[frame] = layersToRender;
                                if(commands != null)
                                {
                                    if(mCommands == null)
                                    {
                                        // Allocated only when some frame has commands, so symbols
                                        // without any keep mCommands null.
                                        mCommands = new List<ICommand>[TotalFrames + 1];
                                    }
                                    mCommands[frame] = commands;
                                }
                                ++frame;
                            }
                        }
                    }
                    else if(xml.Name == "children")
                    {
                        // The list is filled with nulls first so each child can be stored at its
                        // index as it is read.
                        int childrenCount = 0;
                        int.TryParse(xml.GetAttribute("count"), out childrenCount);
                        mChildren = new List<Child>(childrenCount);
                        for(int i = 0; i < childrenCount; ++i)
                        {
                            mChildren.Add(null);
                        }
                        for(int i = 0; i < childrenCount; ++i)
                        {
                            while(xml.Read() && xml.NodeType != XmlNodeType.Element)
                            {
                                //cycle till child data found
                            }
                            // LoadLayer consumes the child's layer element and its frame data. The
                            // nested constructor then reads the child symbol itself.
                            CLayer childLayer = LoadLayer(xml);
                            Symbol childSymbol = new Symbol(childLayer, this, xml, fGlobalScale);
                            mChildren[i] = new Child(childLayer, childSymbol);
                        }
                        // Leaves the outer read loop once the children block is done. This stops
                        // the reader from running into the parent's following content.
                        break;
                    }
                }
            }
            // Parent and layer are assigned only after the whole subtree is read. The Layer setter
            // writes directly here, because this constructor allocated its own records.
            mParent = parent;
            Layer = layer;
        }

        #region movie related properties
        /// <summary>
        /// Reads and writes the shared record, so all clones see the same value. CompleteLoading
        /// sets it from AmISimpleShape.
        /// </summary>
        public bool IsShape
        {
            get
            {
                return mSharedData.mIsShape;
            }
            set
            {
                mSharedData.mIsShape = value;
            }
        }

        public string SharedName
        {
            get
            {
                return mSharedData.mName;
            }
            set
            {
                mSharedData.mName = value;
            }
        }
        public int ID
        {
            get
            {
                return mSharedData.mID;
            }
            set
            {
                mSharedData.mID = value;
            }
        }
        public ScaleGrid ShowScaleGrid
        {
            get
            {
                return mSharedData.mScaleGrid;
            }
            set
            {
                mSharedData.mScaleGrid = value;
            }
        }
        /// <summary>
        /// Setter pattern for the per-instance record. Writing the current value does nothing. The
        /// first differing write on a symbol that still shares the record clones it, so the symbol
        /// it came from keeps its value.
        /// </summary>
        public bool IsRoot
        {
            get
            {
                return _mData.mIsRoot;
            }
            set
            {
                if(_mData.mIsRoot != value)
                {
                    if(mIsSharedData) {
                        mIsSharedData = false;
                        _mData = _mData.Clone();
                    }
                    _mData.mIsRoot = value;
                }
            }
        }
        /// <summary>
        /// The layer placing this symbol on its parent's timeline. Transform, IsVisible, IsMask,
        /// Blending and color lookups all read it at the parent's current frame.
        /// </summary>
        public CLayer Layer
        {
            get
            {
                return _mData.mLayer;
            }
            set
            {
                if(_mData.mLayer != value)
                {
                    if(mIsSharedData) {
                        mIsSharedData = false;
                        _mData = _mData.Clone();
                    }
                    _mData.mLayer = value;
                }
            }
        }
    
        /// <summary>
        /// SymbolData.Clone copies the dispatcher reference. A clone of a symbol that already had a
        /// dispatcher therefore keeps using that same object, and listeners added through either
        /// symbol reach both.
        /// </summary>
        private EventDispatcher EventDispatcher
        {
            get
            {
                return _mData.mEventDispatcher;
            }
            set
            {
                if(_mData.mEventDispatcher != value)
                {
                    if(mIsSharedData) {
                        mIsSharedData = false;
                        _mData = _mData.Clone();
                    }
                    _mData.mEventDispatcher = value;
                }
            }
        }

        /// <summary>
        /// Commands queued by AttachCommand while the current frame's commands run.
        /// EndScriptExecution adds them and clears the list.
        /// </summary>
        public List<ICommand> ListOfCommandsToAdd
        {
            get {
                return _mData.mListOfCommandsToAdd;
                }
            set
            {
                if(_mData.mListOfCommandsToAdd != value)
                {
                    if(mIsSharedData) {
                        mIsSharedData = false;
                        _mData = _mData.Clone();
                    }
                    _mData.mListOfCommandsToAdd = value;
                }
            }
        }
        /// <summary>
        /// Command instance ids queued by DetachCommand during a command run. EndScriptExecution
        /// removes them from the current frame.
        /// </summary>
        public List<int> ListOfCommandsToRemove
        {
            get {
                return _mData.mListOfCommandsToRemove;
                }
            set
            {
                if(_mData.mListOfCommandsToRemove != value)
                {
                    if(mIsSharedData) {
                        mIsSharedData = false;
                        _mData = _mData.Clone();
                    }
                    _mData.mListOfCommandsToRemove = value;
                }
            }
        }
        /// <summary>
        /// Children queued by AttachChild during a tick, each stored as symbol, query and
        /// add-to-back flag. EndOfChildrenModificationProhibition attaches them and finishes each
        /// query.
        /// </summary>
        public List<Triplet<Symbol, OperationQuery, bool>> ListOfChildrenToAdd
        {
            get {
                return _mData.mListOfChildrenToAdd;
                }
            set
            {
                if(_mData.mListOfChildrenToAdd != value)
                {
                    if(mIsSharedData) {
                        mIsSharedData = false;
                        _mData = _mData.Clone();
                    }
                    _mData.mListOfChildrenToAdd = value;
                }
            }
        }
        /// <summary>
        /// Children queued by DeattachMe during a tick, each paired with its query. The list is
        /// stored on the parent, and EndOfChildrenModificationProhibition processes it before any
        /// queued additions.
        /// </summary>
        public List<Pair<Symbol, OperationQuery>> ListOfChildrenToRemove
        {
            get {
                return _mData.mListOfChildrenToRemove;
            }
            set
            {
                if(_mData.mListOfChildrenToRemove != value)
                {
                    if(mIsSharedData) {
                        mIsSharedData = false;
                        _mData = _mData.Clone();
                    }
                    _mData.mListOfChildrenToRemove = value;
                }
            }
        }

        /// <summary>
        /// Setting true creates an empty text record if none exists. Setting false discards the
        /// record and every text setting in it.
        /// </summary>
        public bool IsText
        {
            get
            {
                return mTextData != null;
            }
            set
            {
                if(value && mTextData == null)
                {
                    mTextData = new SymbolTextData();
                }
                else if(!value && mTextData != null)
                {
                    mTextData = null;
                }
            }
        }
        /// <summary>
        /// All text accessors follow one rule: on a non-text symbol, getters return empty or zero
        /// defaults and setters are ignored.
        /// </summary>
        public String Text
        {
            get
            {
                return mTextData == null ? String.Empty : mTextData.mText;
            }
            set
            {
                if(mTextData != null)
                {
                    mTextData.mText = value;
                }
            }
        }
        public String FontName
        {
            get
            {
                return mTextData == null ? String.Empty : mTextData.mFontName;
            }
            set
            {
                if(mTextData != null)
                {
                    mTextData.mFontName = value;
                }
            }
        }
        public int FontSize
        {
            get
            {
                return mTextData == null ? 0 : mTextData.mSize;
            }
            set
            {
                if(mTextData != null)
                {
                    mTextData.mSize = value;
                }
            }
        }
        public bool Bold
        {
            get
            {
                return mTextData == null ? false : mTextData.mBold;
            }
            set
            {
                if(mTextData != null)
                {
                    mTextData.mBold = value;
                }
            }
        }
        public bool Italic
        {
            get
            {
                return mTextData == null ? false : mTextData.mItalic;
            }
            set
            {
                if(mTextData != null)
                {
                    mTextData.mItalic = value;
                }
            }
        }
        public bool Underline
        {
            get
            {
                return mTextData == null ? false : mTextData.mUnderline;
            }
            set
            {
                if(mTextData != null)
                {
                    mTextData.mUnderline = value;
                }
            }
        }
        /// <summary>
        /// On a non-text symbol this returns black, while a newly created text record starts white.
        /// </summary>
        public Color TextColor
        {
            get
            {
                return mTextData == null ? UnityEngine.Color.black : mTextData.mColor;
            }
            set
            {
                if(mTextData != null)
                {
                    mTextData.mColor = value;
                }
            }
        }

        public float TextBoxWidth
        {
            get
            {
                return mTextData == null ? 0 : mTextData.mTextBoxWidth;
            }
            set
            {
                if(mTextData != null)
                {
                    mTextData.mTextBoxWidth = value;
                }
            }
        }
        public float TextBoxHeight
        {
            get
            {
                return mTextData == null ? 0 : mTextData.mTextBoxHeight;
            }
            set
            {
                if(mTextData != null)
                {
                    mTextData.mTextBoxHeight = value;
                }
            }
        }
        public String Align
        {
            get
            {
                return mTextData == null ? String.Empty : mTextData.mAlign;
            }
            set
            {
                if(mTextData != null)
                {
                    mTextData.mAlign = value;
                }
            }
        }
        #endregion

        #region event dispatching system API
        /// <summary>
        /// With no dispatcher, queries return 0 or false and the remove, clear and dispatch calls
        /// do nothing. Only addEventListener creates one.
        /// </summary>
        public int handlersNumber { get { return EventDispatcher != null ? EventDispatcher.handlersNumber : 0; } }
        public void addEventListener(GameEvent gameEvent, EventDispatcher.dispatchHandlerDelegate handler) { _tryCreateInternalDispatcher(); EventDispatcher.addEventListener(gameEvent, handler); }
        public void removeEventListener(GameEvent gameEvent, EventDispatcher.dispatchHandlerDelegate handler) { if(EventDispatcher != null) EventDispatcher.removeEventListener(gameEvent, handler); }
        public bool hasEventListeners(GameEvent gameEvent) { return EventDispatcher != null ? EventDispatcher.hasEventListeners(gameEvent) : false; }
        public bool hasEventListener(GameEvent gameEvent, EventDispatcher.dispatchHandlerDelegate handler) { return EventDispatcher != null ? EventDispatcher.hasEventListener(gameEvent, handler) : false; }
        public void clearHandlers() { if(EventDispatcher != null) EventDispatcher.clearHandlers(); }
        public void clearHandlers(GameEvent gameEvent) { if(EventDispatcher != null) EventDispatcher.clearHandlers(gameEvent); }
        public void dispatchEvent(Logic.Event evt) { if(EventDispatcher != null) EventDispatcher.dispatchEvent(evt); }
        public void setDispatcherDebugInfo(string info) { }
        /// <summary>
        /// Creating the dispatcher goes through the copy-on-write setter. A symbol still sharing
        /// its per-instance record clones it first, so the source symbol is not given the new
        /// dispatcher.
        /// </summary>
        private void _tryCreateInternalDispatcher() { if(EventDispatcher == null) EventDispatcher = new EventDispatcher(this); }
        public EventDispatcher getDispatcher() { return EventDispatcher; }
        #endregion

        #region properties
        /// <summary>
        /// Writes go to the shared record through SharedName, so renaming one clone renames all
        /// symbols sharing that record.
        /// </summary>
        public String Name
        {
            get
            {
                return mSharedData.mName;
            }
            set
            {
                SharedName = value;
            }
        }
        /// <summary>
        /// Borrows a StringBuilder from the pool and empties it before returning it, so the next
        /// borrower starts with no text.
        /// </summary>
        public string FullName
        {
            get
            {
                System.Text.StringBuilder builder = UnsafeObjectsPool<System.Text.StringBuilder>.Instance.Allocate();
                _getFullName(builder);
                string result = builder.ToString();
                builder.Length = 0;
                UnsafeObjectsPool<System.Text.StringBuilder>.Instance.Free(ref builder);
                return result;
            }
        }

        public string FullPath
        {
            get
            {
                System.Text.StringBuilder builder = UnsafeObjectsPool<System.Text.StringBuilder>.Instance.Allocate();
                _getFullPath(builder);
                string result = builder.ToString();
                builder.Length = 0;
                UnsafeObjectsPool<System.Text.StringBuilder>.Instance.Free(ref builder);
                return result;
            }
        }
        /// <summary>
        /// Appends the names of the ancestors that have a grandparent, then this name, joined with
        /// dots. The root and its direct children contribute nothing. For example, in a chain root
        /// &gt; A &gt; B &gt; C, C gives "B.C", B gives "B", and A gives an empty string.
        /// </summary>
        private  void _getFullName(System.Text.StringBuilder builder)
        {
            if(mParent != null && mParent.mParent != null)
            {
                mParent._getFullName(builder);
                if(builder.Length != 0)
                {
                    builder.Append(".");
                }
                builder.Append(Name);
            }
        }
        /// <summary>
        /// Appends Name#frame for each level from the root's child down to this symbol. For
        /// example, root &gt; A at frame 3 &gt; B at frame 1 gives "A#3.B#1". The code reads
        /// mParent.mParent without a null check, so the symbol must have a parent.
        /// </summary>
        private void _getFullPath(System.Text.StringBuilder builder)
        {
            if(mParent.mParent != null)
            {
                mParent._getFullPath(builder);
                if(builder.Length != 0)
                {
                    builder.Append(".");
                }
            }
            builder.Append(Name + "#" + CurrentFrame);
        }

        /// <summary>
        /// Only the symbol's own flag. IsVisible also checks the layer at the parent's frame.
        /// </summary>
        public bool Visible
        {
            get
            {
                return _mData.mVisible;
            }
            set
            {
                if(_mData.mVisible != value)
                {
                    if(mIsSharedData) {
                        mIsSharedData = false;
                        _mData = _mData.Clone();
                    }
                    _mData.mVisible = value;
                }
            }
        }

        /// <summary>
        /// Transform relative to parent
        /// </summary>
        public Matrix2D NativeTransform
        {
            get
            {
                // Only this symbol's own matrix for the current frame, with no layer or modifier
                // applied.
                return mData[mCurrentFrame].transform;
            }
        }
        /// <summary>
        /// Combines the layer matrix at the parent's current frame with the transform modifier
        /// applied to identity. It leaves out the symbol's own frame matrix, which Transform
        /// includes.
        /// </summary>
        public Matrix2D ExternalTransform
        {
            get
            {
                if (CurTransformModifier != null)
                {
                    Matrix2D transform = Matrix2D.identity;
                    transform = CurTransformModifier.ApplyTo(ref transform);
                    return Layer.Transform(mParent.mCurrentFrame).Mult(ref transform);
                }
                else
                {
                    return Layer.Transform(mParent.mCurrentFrame);
                }
            }
        }

        /// <summary>
        /// Transform relative to parent, which builds as follows
        /// TrInSym.Mult(TrInLayer).Mult(TrOfModifier)
        /// </summary>
        public Matrix2D Transform
        {
            get
            {
                // Starts from the frame matrix and lets the transform modifier act on it. The
                // layer matrix at the parent's frame is then multiplied in from the left.
                Matrix2D symToLoc = mData[mCurrentFrame].transform;
                if (CurTransformModifier != null)
                {
                    symToLoc = CurTransformModifier.ApplyTo(ref symToLoc);
                }
                // Without a layer or a parent, it logs an error and returns the frame and modifier
                // part alone.
                if(Layer != null && mParent != null) {
                Matrix2D locToPar = Layer.Transform(mParent.mCurrentFrame);
                symToLoc.MultByFromLeft(ref locToPar);
                } else {
                    Log.e("mParent NullReferenceException");
                }
                return symToLoc;
            }
        }
        /// <summary>
        /// Transform to root node, which builds as follows
        /// TrInSym.Mult(TrInLayer).Mult(TrOfModifier)
        /// </summary>
        public Matrix2D FullTransform
        {
            get
            {
                // Multiplies transforms up the chain until the level whose parent is the root, so
                // the root's own Transform is never included. A direct child of the root returns
                // just its own Transform.
                if (Parent.Parent != null)
                {
                    return Parent.FullTransform.Mult(Transform);
                }
                else
                {
                    return Transform;
                }
            }
        }
        /// <summary>
        /// The current frame's Data acts as the producer of this frame's quads. Data is shared
        /// between frames and clones, so its cached vertices are shared too.
        /// </summary>
        public ISymbolGeometryProducer CurrentFrameImageProducer
        {
            get
            {
                return mData[mCurrentFrame];
            }
        }

        public ISymbol Parent
        {
            get
            {
                return mParent;
            }
        }
        public ISymbol Root
        {
            get
            {
                // Climbs parent links to the symbol that has no parent.
                Symbol r = this;
                while (r.mParent != null)
                    r = r.mParent;
                return r;
            }
        }
        public int NumChildren
        {
            get
            {

                // Counts the children active at the current frame: the per-frame list plus the top
                // and back lists. GetChild(int) takes an index in this range.
                return
                    (mLayersToRender[mCurrentFrame] == null ? 0 : mLayersToRender[mCurrentFrame].Length)
                        + (mTopLayersToRender == null ? 0 : mTopLayersToRender.Count)
                        + (mBackLayersToRender == null ? 0 : mBackLayersToRender.Count);
            }
        }
        /// <summary>
        /// Indexes the active children in the order used by GetActiveChildByOrderId, which differs
        /// from the iterator order.
        /// </summary>
        public ISymbol GetChild(int id)
        {
            Symbol symbol = GetActiveChildByOrderId(id);
            return symbol;
        }
        /// <summary>
        /// Returns the first active child with this name in iterator order, checking replacements
        /// where set. Returns null if none matches.
        /// </summary>
        public ISymbol GetChild(String sName)
        {
            Symbol symbol = GetActiveChild(sName);
            return symbol;
        }
        #endregion

        #region modifiers management
        
        /// <summary>
        /// Setter pattern for the modifier record. A differing write on a symbol still sharing the
        /// record clones it first, so the source symbol keeps its modifiers.
        /// </summary>
        public TransparencyModifier CurTransparencyModifier
        {
            get
            {
                return mModifiersData.mTransparencyModifier;
            }
            set
            {
                if (mModifiersData.mTransparencyModifier != value)
                {
                    if (mIsSharedModifiersData)
                    {
                        mIsSharedModifiersData = false;
                        mModifiersData = mModifiersData.Clone();
                    }
                    mModifiersData.mTransparencyModifier = value;
                    
                }
            }
        }

        public ColorModifier CurColorModifier
        {
            get
            {
                return mModifiersData.mColorModifier;
            }
            set
            {
                if (mModifiersData.mColorModifier != value)
                {
                    if (mIsSharedModifiersData)
                    {
                        mIsSharedModifiersData = false;
                        mModifiersData = mModifiersData.Clone();
                    }
                    mModifiersData.mColorModifier = value;
                }
            }
        }

        public TransformModifier CurTransformModifier
        {
            get
            {
                return mModifiersData.mTranformModifier;
            }
            set
            {
                if (mModifiersData.mTranformModifier != value)
                {
                    if (mIsSharedModifiersData)
                    {
                        mIsSharedModifiersData = false;
                        mModifiersData = mModifiersData.Clone();
                    }
                    mModifiersData.mTranformModifier = value;
                }
            }
        }

        public BlendModeModifier CurBlendModeModifier
        {
            get
            {
                return mModifiersData.mBlendModeModifier;
            }
            set
            {
                if (mModifiersData.mBlendModeModifier != value)
                {
                    if (mIsSharedModifiersData)
                    {
                        mIsSharedModifiersData = false;
                        mModifiersData = mModifiersData.Clone();
                    }
                    mModifiersData.mBlendModeModifier = value;
                }
            }
        }
        #endregion
        /// <summary>
        /// The recursive form sets the speed on every child and every replacement symbol, active or
        /// not. The non-recursive form changes only this symbol.
        /// </summary>
        public void Play(sbyte speed = 1, bool bRecursive = true)
            {
            if(bRecursive)
            {
                SetSpeed(speed);
                }
            else
                {
                PlayThis(speed);
                }
            }
        public int Speed
            {
            get
                {
                return this.mSpeed;
                }
            }
        /// <summary>
        /// Passing the parent as the target limits the walk to this symbol's own Transform. The
        /// result is in the parent's coordinate space.
        /// </summary>
        public Geom2d.Rect GetBounds(bool bLocal)
            {
            return GetBounds(Parent, Matrix2D.identity, false);
            }

        /// <summary>
        /// Accumulates Transform from this symbol upward until it reaches parent. If parent is not
        /// an ancestor, the walk goes to the root. finalTransform is applied on top before the
        /// subtree is measured.
        /// </summary>
        public Geom2d.Rect GetBounds(ISymbol parent, Matrix2D finalTransform, bool excludeMasks)
            {
            Symbol parentToAdd = this;
            Matrix2D curTransform = Matrix2D.identity;
            while (parentToAdd != parent && parentToAdd != null)
                {
                curTransform = parentToAdd.Transform.Mult(ref curTransform);
                parentToAdd = parentToAdd.mParent;
                }
            Geom2d.Rect rect = Geom2d.Rect.Empty;
            rect = GetBounds(finalTransform.Mult(ref curTransform), rect, excludeMasks);
            return rect;
            }

        /// <summary>
        /// Extends bbox with this symbol's texture outline and then with each active child, passing
        /// down the combined transform. If nothing in the subtree has a texture, the rect stays
        /// empty.
        /// </summary>
        private Geom2d.Rect GetBounds(Matrix2D transform, Geom2d.Rect bbox, bool excludeMasks)
        {
            if (HasTexture)
            {
                List<Geom2d.Vector> points = Texture.PointsForBBox;
                int n = points.Count;
                // Texture points are in stored pixels. Dividing by the frame scale converts them
                // to symbol units, matching BasePrepare. For example, a 200-pixel width stored at
                // scaleX 2 spans 100 units.
                float invScaleX = 1 / ScaleX;
                float invScaleY = 1 / ScaleY;
                // An empty rect cannot be unioned, so the first two points seed it and Normalize
                // orders its corners. The remaining points are then unioned in.
                if (bbox.IsEmpty)
                {
                    bbox.pt00 = transform.ApplyTo(points[0].x * invScaleX, points[0].y * invScaleY);
                    bbox.pt11 = transform.ApplyTo(points[1].x * invScaleX, points[1].y * invScaleY);
                    bbox.Normalize();
                }
                else
                {
                    bbox.Union(transform.ApplyTo(points[0].x * invScaleX, points[0].y * invScaleY));
                    bbox.Union(transform.ApplyTo(points[1].x * invScaleX, points[1].y * invScaleY));
                }
                for (int i = 2; i < n; ++i)
                {
                    bbox.Union(transform.ApplyTo(points[i].x * invScaleX, points[i].y * invScaleY));
                }
            }
            // Masks are still descended into unless excludeMasks is set. Replacement symbols take
            // the place of their originals here.
            ChildrenIterator iterator = GetChildIterator();
            while (iterator.MoveNext())
            {
                Symbol child = iterator.GetSymbol();
                if(!(excludeMasks && child.IsMask))
{
                    bbox = child.GetBounds(transform.Mult(child.Transform), bbox, excludeMasks);
                }
            }
            return bbox;
        }

        #region playback management
        /// <summary>
        /// The setter clamps the value to between 0 and TotalFrames and only schedules it; it takes
        /// effect on the next Tick or GoToFrame. For example, with 10 frames, setting 15 schedules
        /// 10.
        /// </summary>
        public int CurrentFrame
            {
            get
                {
                return this.mCurrentFrame;
                }
            set
                {
                int nFrame = value;
                if(nFrame > TotalFrames)
                    nFrame = TotalFrames;
                if(nFrame < 0)
                    nFrame = 0;
                ScheduleMovePosition(nFrame);
                }
            }
        /// <summary>
        /// Lives in the shared record. Changing it does not resize mData, mLayersToRender or
        /// mCommands, which were sized from the value at load time.
        /// </summary>
        public int TotalFrames
            {

        // The length of animation timeline.
            get
                {
                return mSharedData.mTotalFrames;
                }
            set
                {
        mSharedData.mTotalFrames = value;
                }
            }
        /// <summary>
        /// The getter finds the label for the current frame. The setter jumps at once through
        /// GoToFrame(string), including running scripts.
        /// </summary>
        public string CurLabel
            {
            get { return (Labels == null) ? null : Labels.FindLabel(mCurrentFrame); }
            set { GoToFrame(value); }
            }
        public LabelsList Labels
        {
            get { return mSharedData.mLabels; }
            set { mSharedData.mLabels = value; }
        }
        #endregion
        
        public ILayer GetLayer
            {
            get { return Layer; }
            }


        /// <summary>
        /// Builds a new array that leaves slot 0 null and passes every frame's data through
        /// modifier. Only this symbol's reference is replaced; clones keep the old array. Returns
        /// false and changes nothing when modifier is null.
        /// </summary>
        public bool ModifyFramesData(Func<Symbol.BaseData, Symbol.BaseData> modifier)
        {
            if (modifier != null)
            {
                // A run of frames that shared one Data object gets one modifier call per frame.
                // Whether those frames still share an object afterwards depends on what modifier
                // returns.
                BaseData[] modifiedData = new BaseData[mData.Length];
                modifiedData[0] = null;
                for (int i = 1; i < mData.Length; i ++)
                {
                    modifiedData[i] = modifier(mData[i]);
                }
                mData = modifiedData;
                return true;
            }
            return false;

        }
        #region data repository
        public ITextSymbol GetTextInterface 
        {
                get { return IsText ? this : null;}
        }
        /// <summary>
        /// Shape symbols count as ready even when not instantiated.
        /// </summary>
        public bool IsReadyForUse
        {
            get 
            {
                return mInstantiated || IsShape;
            }
        }
        /// <summary>
        /// Returns the inverse of mPendingParentChange, which is set when an attach or detach of
        /// this symbol is queued during a tick.
        /// </summary>
        public bool IsParentReliable
        {
            get 
            {
                return !mPendingParentChange;
            }
        }
        /// <summary>
        /// Counts all children, active or not. The _Active* helpers size their arrays with it.
        /// </summary>
        public int ChildrenCount
            {
            get
                {
                return mChildren.Count;
                }
            }
        #endregion
        #region child management and query
        /// <summary>
        /// Matches either the original symbol or its replacement and returns the first matching
        /// index, or -1. The index is cast to short, the type used by the render lists.
        /// </summary>
        public short GetChildId(Symbol child)
        {
            int childrenCnt = mChildren.Count;
            for (int i = 0; i < childrenCnt; ++i)
            {
                if(mChildren[i].symbol == child)
                {
                    return (short)i;
                }
                else if(mChildren[i].replacedSymbol == child)
                {
                    return (short)i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Non-negative ids index the per-frame list first and the top list after it. Negative ids
        /// index the back list by their magnitude. For example, with frame list [4, 2] and top list
        /// [5], ids 0, 1 and 2 give children 4, 2 and 5, and -1 gives back entry 1.
        /// </summary>
        private Symbol GetActiveChildByOrderId(int orderId)
        {
            int id = 0;
            if (orderId < 0)
                id = mBackLayersToRender[-orderId];
            else
            {
                int cnt = mLayersToRender[mCurrentFrame] == null ? 0 : mLayersToRender[mCurrentFrame].Length;
                if (orderId < cnt)
                    id = mLayersToRender[mCurrentFrame][orderId];
                else
                    id = mTopLayersToRender[orderId - cnt];
            }

            Child child = mChildren[id];
            Symbol symbol = Child.GetSymbol(child);
            return symbol;
        }
        /// <summary>
        /// Linear search over the active children at the current frame; children that are not
        /// active are not found.
        /// </summary>
        public Symbol GetActiveChild(String sName)
        {
           ChildrenIterator iterator = GetChildIterator();
            while (iterator.MoveNext())
            {
                Symbol child = iterator.GetSymbol();
                if (child.Name == sName)
                {
                    return child;
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// The frame must be between 1 and TotalFrames, or -1 for the last frame. Returns true when
        /// the command was added or queued, and false for a null command or an invalid frame.
        /// </summary>
        public bool AttachCommand(ICommand cmd, int nFrameId)
            {
            if(cmd != null && (nFrameId > 0 || nFrameId == -1) && nFrameId <= TotalFrames)
                {
				if(nFrameId == -1)
					nFrameId = TotalFrames;

                // The current frame's list is being enumerated by a foreach, and adding to it
                // would break that enumeration. The command is queued instead. It is added after
                // the run and first executes the next time the frame is entered.
                if(mInCommandExecution && nFrameId == mCurrentFrame)
                    {
                    if(ListOfCommandsToAdd == null)
                        ListOfCommandsToAdd = new List<ICommand>();
                    ListOfCommandsToAdd.Add(cmd);
                    }
                else
                    {
                    AddCommandAt(nFrameId, cmd);
                    }

                return true;
                }
            return false;
            }
        /// <summary>
        /// Removes the first command on the frame with a matching InstanceId. Returns true only for
        /// an immediate removal. A request queued during the current frame's command run, or a
        /// missing command, returns false.
        /// </summary>
        public bool DetachCommand(int cmdId, int nFrameId)
            {
            if(nFrameId > 0 && nFrameId <= TotalFrames)
                {
                if(mInCommandExecution && nFrameId == mCurrentFrame)
                    {
                    if(ListOfCommandsToRemove == null)
                        ListOfCommandsToRemove = new List<int>();
                    ListOfCommandsToRemove.Add(cmdId);
                    }
                else
                    {
                    if(mCommands != null)
                        {
                        List<ICommand> cmds = mCommands[nFrameId];
                        int cnt = cmds == null ? 0 : cmds.Count;
                        for(int i = 0; i < cnt; ++i)
                        {
                            if(cmds[i].InstanceId == cmdId)
                            {
                                cmds.RemoveAt(i);
                                return true;
                            }
                        }
                        }
                    }
                }
            return false;
            }
        /// <summary>
        /// Refuses and returns false during a tick or command run. Otherwise, for every parent
        /// frame, it moves this child's id to the end of that frame's list. Top and back lists are
        /// not touched.
        /// </summary>
        public bool BringToFront()
        {
            if(mInCommandExecution || mInTick)
            {
                return false;
            }
            short nId = mParent.GetChildId(this);

            int n = mParent.TotalFrames;
            for(int i = 1; i <= n; ++i)
            {
                short[] children = mParent.mLayersToRender[i];
                int cnt = children == null ? 0 : children.Length;
                // Nothing is done when the list has one entry or the id is already last. Otherwise
                // the entries after the id shift left. For example, [3, 7, 5] with id 7 becomes
                // [3, 5, 7].
                if(cnt > 1 && children[cnt - 1] != nId)
                {
                    for(int j = cnt - 2; j >= 0; --j)
                    {
                        if(children[j] == nId)
                        {
                            for(int k = j + 1; k < cnt; ++k)
                            {
                                children[k - 1] = children[k];
                            }
                            children[cnt - 1] = nId;
                            break;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Only records the target. MovePosition applies it and then resets it to -1.
        /// </summary>
        private void ScheduleMovePosition(int nNewPos)
        {
            mScheduledPositionMove = nNewPos;
        }

        /// <summary>
        /// Always goes through this so mPreviousFrame holds the frame being left, which script and
        /// child-reset logic compare against.
        /// </summary>
        private void _SetCurrentFrame(int nNewFrame)
        {
            mPreviousFrame = mCurrentFrame;
            mCurrentFrame = nNewFrame;
        }

        /// <summary>
        /// Chooses the next frame, wraps past the end to 1, and, unless skipChildrenReset is set,
        /// restarts children that were hidden on the frame being left.
        /// </summary>
        private void MovePosition(bool skipChildrenReset)
            {
            // A pending target different from the current frame is taken as is. The frame value is
            // not clamped here.
            if(mScheduledPositionMove != -1 && mScheduledPositionMove != mCurrentFrame)
                {
                _SetCurrentFrame(mScheduledPositionMove);
                }
            else
                {
                // The first move from frame 0 with speed 0 still enters frame 1. With speed 1,
                // frame 0 becomes frame 1 through the advance branch.
                if(mCurrentFrame == 0 && mSpeed == 0)  //first tick and sleeping state
                    {
                    _SetCurrentFrame(1);   //movie is playing 1st frame
                    }
                else
                    {
                    _SetCurrentFrame(mCurrentFrame + mSpeed);
                    }
                }
            mScheduledPositionMove = -1;

            //Play next frame
            if(mCurrentFrame > TotalFrames)
                {
                // Wraps to frame 1 after passing the last frame. For example, with 5 frames at
                // frame 5 and speed 1, the result is 6, which becomes 1, while mPreviousFrame
                // stays 5.
                mCurrentFrame = 1;
                }

            // _ResetAndSetSpeed skips this because it resets every child itself.
            if(!skipChildrenReset)
                {
                ChildrenIterator iter = GetChildIterator();
                while(iter.MoveNext())
                    {
                    Child child = iter.GetChild();
                    // A child whose layer was not visible on the frame just left restarts its
                    // original symbol at speed 1, from its first frame.
                    bool bLastVisible = child.layer.Visible(mPreviousFrame);
                    if(bLastVisible == false)
                        {
                        child.symbol._ResetAndSetSpeed(1);
                        }
                    }
                }
            }

        /// <summary>
        /// Flags shapes first, then resolves each frame's textureId into a texture from the named
        /// bundle, then recurses into every original child. It runs through every frame slot, so a
        /// Data object shared by several frames is resolved once for each of them.
        /// </summary>
        public void CompleteLoading(string bundleName)
        {
            // AmISimpleShape reads name, frame count, children, commands and modifiers, none of
            // which depend on the textures resolved below.
            IsShape = AmISimpleShape();
            int totalBasedata = mData.Length;
            for (int i = 1; i < totalBasedata; ++i)
            {
                mData[i].texture = mData[i].textureId != -1 ? AnimationImagesDB.Instance.GetOrCreateTextureRect(bundleName, mData[i].textureId) : null;
            }

            int totalChildren = mChildren.Count;
            for (int i = 0; i < totalChildren; ++i)
            {
                mChildren[i].symbol.CompleteLoading(bundleName);
            }
        }

        #region cloning

        /// <summary>
        /// Makes an empty symbol without its own records; DoClone then fills it from this one.
        /// </summary>
        public virtual Symbol Clone(Predicate<ISymbol> criterion)
        {
            Symbol symbolClone = new Symbol(false);
            DoClone(symbolClone, criterion);

            return symbolClone;
        }
        /// <summary>
        /// The copy keeps the shared records (per-instance and modifiers marked shared), frame
        /// state and frame data. Children are cloned recursively with the same criterion, and
        /// command lists and render lists are copied. Children the criterion rejects are dropped,
        /// and the render-list ids are renumbered to match.
        /// </summary>
        public void DoClone(Symbol symbol, Predicate<ISymbol> criterion)
        {
            symbol.mInstantiated = true;

            // From here the clone shares name, ID, labels, frame count and text with this symbol.
            // The per-instance and modifier records are shared only until a setter writes to them.
            symbol.mSharedData = mSharedData;
            symbol.mTextData = mTextData;
            symbol._mData = _mData;
            symbol.mIsSharedData = true;
            symbol.mModifiersData = mModifiersData;
            symbol.mIsSharedModifiersData = true;

            symbol.mCurrentFrame = mCurrentFrame;
            symbol.mPreviousFrame = mPreviousFrame;
            symbol.mSpeed = mSpeed;

            // The clone starts detached. Child clones get this clone as parent below, while the
            // top-level caller must attach the clone itself.
            symbol.mParent = null;
            short[] removedChildren = null;
            short removedChildrenCount = 0;
            int numChildren;
            if (mChildren != null)
            {
                numChildren = mChildren.Count;
                if (criterion != null)
                {
                    // Each slot holds -1 for a dropped child, or the number of children dropped
                    // before it, which is how far its id moves down. The criterion is applied to
                    // the original symbol, not the replacement.
                    removedChildren = new short[numChildren];
                    for (int i = 0; i < numChildren; ++i)
                    {
                        if (!criterion(mChildren[i].symbol))
                        {
                            removedChildren[i] = -1;
                            removedChildrenCount += 1;
                        }
                        else
                        {
                            removedChildren[i] = removedChildrenCount;
                        }
                    }
                }
                // The capacity excludes the dropped children.
                symbol.mChildren = new List<Child>(numChildren - removedChildrenCount);
                for (int i = 0; i < numChildren; ++i)
                {
                    if (removedChildren == null || removedChildren[i] != -1)
                    {

                        // Child.Clone copies the layer reference and clones the original symbol;
                        // any replacement symbol is not carried into the clone.
                        Child child = mChildren[i].Clone(criterion);
                        symbol.mChildren.Add(child);
                        child.symbol.mParent = symbol;
                    }
                }
            }

            if (mCommands != null)
            {
                // The array is the same size as the source's. Each non-null list is copied, but
                // the ICommand objects in it are the same instances.
                numChildren = mCommands.Length;
                symbol.mCommands = new List<ICommand>[numChildren];
                for (int i = 0; i < numChildren; ++i)
                {
                    symbol.mCommands[i] = null;
                    if (mCommands[i] != null)
                    {
                        symbol.mCommands[i] = new List<ICommand>(mCommands[i]); // clone
                    }
                }
            }

            // Frame data is shared, so ScaleX writes and texture resolution affect both symbols.
            symbol.mData = mData; //copy reference

            numChildren = mLayersToRender.Length;
            symbol.mLayersToRender = new short[numChildren][];
            for (int i = 0; i < numChildren; ++i)
            {
                // Arrays are rebuilt only when children were dropped, removing their ids and
                // shifting the rest. For example, with four children and index 1 dropped, the
                // shifts are [0, -1, 1, 1], so [0, 2, 3] becomes [0, 1, 2]. Otherwise the arrays
                // are shared.
                if (mLayersToRender[i] != null && removedChildrenCount != 0)
                {
                    List<short> list = ListPool<short>.Instance.Allocate();
                    int count = mLayersToRender[i].Length;
                    for (int j = 0; j < count; ++j)
                    {
                        short next = mLayersToRender[i][j];
                        if (removedChildren[next] != -1)
                        {
                            list.Add((short)((int)next - removedChildren[next]));
                        }
                    }
                    symbol.mLayersToRender[i] = list.ToArray();
                    ListPool<short>.Instance.Free(ref list);
                }
                else
                {
                    symbol.mLayersToRender[i] = mLayersToRender[i];
                }
            }
            // Runtime-attached children are copied into mChildren but are not in any render list
            // of the clone, so the iterator does not visit them.
            symbol.mBackLayersToRender = null;
            symbol.mTopLayersToRender = null;
        }

        #endregion		

        /// <summary>
        /// Clones and rewinds to frame 0. The first MovePosition then lands on frame 1 (with speed
        /// 0 or 1), and since the previous frame is 0, frame 1's commands run.
        /// </summary>
        public Symbol Instantiate(Predicate<ISymbol> criterion)
        {
            Symbol symbol = Clone(criterion);			
            symbol.mCurrentFrame = 0;
            symbol.mPreviousFrame = 0;
           
            return symbol;
        }
        private void AddCommand(ICommand cmd)
            {
            AddCommandAt(mCurrentFrame, cmd);
            }
        /// <summary>
        /// Allocates the command array and the frame's list on first use. Callers pass a frame
        /// already checked against TotalFrames.
        /// </summary>
        private void AddCommandAt(int nFrame, ICommand cmd)
            {
            if(mCommands == null)
                {
                mCommands = new List<ICommand>[TotalFrames + 1];
                }
            if(mCommands[nFrame] == null)
                {
                mCommands[nFrame] = new List<ICommand>();
                }
            mCommands[nFrame].Add(cmd);
            }
        /// <summary>
        /// Changes only this symbol's speed; children keep theirs.
        /// </summary>
        public void PlayThis(sbyte speed)
            {
            this.mSpeed = speed;
            }

        /// <summary>
        /// Sets the speed on every child and replacement in mChildren, not only the active ones.
        /// </summary>
        private void SetSpeed(sbyte speed)
            {
            this.mSpeed = speed;
            int childrenCnt = mChildren.Count;
            for(int i = 0; i < childrenCnt; ++i)
                {
                mChildren[i].symbol.SetSpeed(speed);
                if(mChildren[i].replacedSymbol != null)
                    {
                    mChildren[i].replacedSymbol.SetSpeed(speed);
                    }
                }
            }

        /// <summary>
        /// Runs the current frame's commands only when the frame actually changed, so a symbol held
        /// on one frame does not repeat them. The Begin and End calls around the loop queue any
        /// command edits made by the commands themselves.
        /// </summary>
        private void InvokeScripts()
            {
            //Play scripts of newly entered frame
            if(mPreviousFrame != mCurrentFrame && mCommands != null)
                {
                // The frame's list is checked for null, because mCommands holds a list only for
                // frames that have commands.
                List<ICommand> cmds = mCommands[mCurrentFrame];
                if(cmds != null)
                    {
                    BeginScriptExecution();
                    foreach(var cmd in mCommands[mCurrentFrame])
                        {
                        cmd.ApplyTo(this);
                        }
                    EndScriptExecution();
                    }
                }
            }

        /// <summary>
        /// Runs this symbol's scripts before those of its active children, depth first, with
        /// replacements taking the place of their originals.
        /// </summary>
        private void InvokeScriptsRecursive()
            {
            InvokeScripts();

            ChildrenIterator iter = GetChildIterator();
            while(iter.MoveNext())
                {
                Symbol symbol = iter.GetSymbol();
                symbol.InvokeScriptsRecursive();
                }
            }
    /// <summary>
    /// Resets the whole subtree, then runs the scripts of the frames just entered. The reset itself
    /// never invokes scripts.
    /// </summary>
    public void ResetAndSetSpeed(sbyte speed)
        {
            _ResetAndSetSpeed (speed);
            InvokeScriptsRecursive ();
        }

        /// <summary>
        /// Clears modifiers, handlers and any scheduled move, shows the symbol, and rewinds to
        /// frame 0 with the new speed. MovePosition(true) then enters the starting frame. Every
        /// child and replacement, active or not, is reset the same way.
        /// </summary>
        private void _ResetAndSetSpeed(sbyte speed)
            { 
            BeginOfChildrenModificationProhibition(); //we don't need to modificate our children collection while we're in tick!
            CurTransparencyModifier = null;
            CurColorModifier = null;
            CurTransformModifier = null;
            clearHandlers();   
            mScheduledPositionMove = -1;
            mCurrentFrame = 0;
            mSpeed = speed;            
            Visible = true;
            // With speed 0 or 1 this enters frame 1, leaving mPreviousFrame at 0, so
            // ResetAndSetSpeed's script pass runs frame 1's commands.
            MovePosition(true);            
        
            int iCnt = mChildren.Count;            
            for(int i = 0; i < iCnt; ++i)
                {
				Child curChild = mChildren[i];
                curChild.symbol._ResetAndSetSpeed(speed);
                if(curChild.replacedSymbol != null)
	                {
	                curChild.replacedSymbol._ResetAndSetSpeed(speed);
	                }
                }
			EndOfChildrenModificationProhibition();
            }

        /// <summary>
        /// One playback step: choose the new frame, run its commands, then tick each active child
        /// and its replacement in iterator order. Attach and detach requests made during the step
        /// are queued and applied at the end.
        /// </summary>
        public void Tick()
            {
			BeginOfChildrenModificationProhibition();
			
            MovePosition(false);
            InvokeScripts();

            // The iterator is built after the move and the commands, so it reflects the new frame.
            // It caches list sizes, which is why child changes must wait until the step ends.
            ChildrenIterator iter = GetChildIterator();
            while(iter.MoveNext())
                {
                Child child = iter.GetChild();
                child.symbol.Tick();
                if(child.replacedSymbol != null)
                    {
                    child.replacedSymbol.Tick();
                    }
                } 
			
			EndOfChildrenModificationProhibition(); 			
            }
			
		/// <summary>
		/// Only sets the flag. All deferred work happens in the matching End call.
		/// </summary>
		private void BeginOfChildrenModificationProhibition()
			{
			mInTick = true;
			}
		
		private void EndOfChildrenModificationProhibition()
			{
			// The flag is cleared first, so the DeattachMe and AttachChild calls below run
			// immediately instead of queuing again.
			mInTick = false;
			// This list is filled on this symbol by its children's DeattachMe calls. Removals run
			// before additions, and each request's query is finished after the operation.
			List<Pair<Symbol, OperationQuery> > tmpChildrenToRemove = ListOfChildrenToRemove;
			if(tmpChildrenToRemove != null)
			    {
                int cnt = tmpChildrenToRemove.Count;
                for(int i = 0; i < cnt; ++i)
				    {
	                tmpChildrenToRemove[i].first.DeattachMe();
	                tmpChildrenToRemove[i].second.Finish();
				    }
				tmpChildrenToRemove.Clear();
			    }
				
			// Queued additions are attached in request order, each going to the back or top list
			// according to its stored flag.
			List<Triplet<Symbol, OperationQuery, bool> > tmpChildrenToAdd = ListOfChildrenToAdd;
			if(tmpChildrenToAdd != null)
			    {
                int cnt = tmpChildrenToAdd.Count;
                for(int i = 0; i < cnt; ++i)
					{
	                AttachChild(tmpChildrenToAdd[i].first, tmpChildrenToAdd[i].third);
	                tmpChildrenToAdd[i].second.Finish();
					}
				tmpChildrenToAdd.Clear();
			    }
			}

        /// <summary>
        /// Only sets the flag. EndScriptExecution applies the queued command edits.
        /// </summary>
        private void BeginScriptExecution()
            {
            mInCommandExecution = true;
            }

        private void EndScriptExecution()
            {
            // The flag is cleared first so DetachCommand and AttachCommand edit the current
            // frame's list directly. Removals are applied before additions.
            mInCommandExecution = false;
            if(ListOfCommandsToRemove != null)
                {
                foreach(var cmd in ListOfCommandsToRemove)
                    {
                    DetachCommand(cmd, mCurrentFrame);
                    }
                ListOfCommandsToRemove.Clear();
                }

            if(ListOfCommandsToAdd != null)
                {
                foreach(var cmd in ListOfCommandsToAdd)
                    {
                    AttachCommand(cmd, mCurrentFrame);
                    }
                ListOfCommandsToAdd.Clear();
                }
            }

        //search label
        public int FindLabel(String label)
            {
            // Returns the labelled frame, or -1 when there are no labels or the label is not
            // found.
            int nFrame = -1;
            if(Labels == null || !Labels.TryToFind(label, out nFrame))
                {
                nFrame = -1;
                }
            return nFrame;
            }

        /// <summary>
        /// Jumps immediately instead of waiting for a tick. The move restarts children hidden on
        /// the frame being left, and scripts run for the whole active subtree. The target is not
        /// clamped; a frame beyond TotalFrames ends on 1 through the wrap in MovePosition.
        /// </summary>
        public void GoToFrame(int frameId)
            {
            ScheduleMovePosition(frameId);
            MovePosition(false);
            InvokeScriptsRecursive();
            }

        public void GoToFrame(String label)
            {
            // Without labels, the jump goes to frame 1.
            int nFrame = 1;
            if(Labels != null)
                {
                Labels.TryToFind(label, out nFrame);
                }
            GoToFrame(nFrame);
            }

        /// <summary>
        /// Replaces the layer in the parent's child record, on this symbol and on any replacement,
        /// and returns the old layer. Returns null when newLayer is null or when this symbol is
        /// only the replacement in its parent's record. A parent is required.
        /// </summary>
        public CLayer SetLayer(CLayer newLayer)
        {
            if (newLayer != null)
            {
                short childId = mParent.GetChildId(this);
                // GetChildId also matches replacements, so this check makes sure the record's
                // original symbol is this one.
                if (childId != -1 && mParent.mChildren[childId].symbol == this)
                {
                    CLayer oldLayer = mParent.mChildren[childId].layer;
                    mParent.mChildren[childId].layer = newLayer;
                    Layer = newLayer;
                    if (mParent.mChildren[childId].replacedSymbol != null)
                    {
                        mParent.mChildren[childId].replacedSymbol.Layer = newLayer;
                    }
                    return oldLayer;
                }
            }
            return null;
        }


        /// <summary>
        /// Outside a tick, the child is appended at once and put in the top or back list. Inside a
        /// tick, the request is queued with an InProgress query that is finished when the tick
        /// ends, and the child is marked as having a pending parent change.
        /// </summary>
        public OperationQuery AttachChild(Symbol symbol, bool addToBack = false)
		{
			if(!mInTick)
			{
                // The layer starts at frame 1 and spans TotalFrames. TrivialLayer reports itself
                // visible on every frame, with identity transform and no color change.
                CLayer layer = new TrivialLayer(1, TotalFrames);
                symbol.Layer = layer;
                symbol.mParent = this;

                Child child = new Child(layer, symbol);
                short id = (short)mChildren.Count;
                mChildren.Add(child);

                // The new id is the old child count, so it refers to the record just appended.
                if(addToBack)
                {
                    if(mBackLayersToRender == null)
                        {
                        mBackLayersToRender = new List<short>();
                        }
                    mBackLayersToRender.Add(id);
                }
                else
                {
                    if(mTopLayersToRender == null)
                        {
                        mTopLayersToRender = new List<short>();
                        }
                    mTopLayersToRender.Add(id);
                }

                mPendingParentChange = false;
				return OperationQuery.Done;
			}
			else
			{
			    // The returned query is the one stored in the queue. Callers can wait on it until
			    // EndOfChildrenModificationProhibition finishes it.
			    OperationQuery query = OperationQuery.InProgress;
                if (ListOfChildrenToAdd == null)
                {
                    ListOfChildrenToAdd = new List<Triplet<Symbol, OperationQuery, bool> >();
                }
                ListOfChildrenToAdd.Add(new Triplet<Symbol, OperationQuery, bool>(symbol, query, addToBack));
                symbol.mPendingParentChange = true;
                return query;
		   }
        }

        /// <summary>
        /// Removes this symbol from its parent and renumbers every render list that refers to later
        /// children. During this symbol's own tick, the request is queued on the parent instead.
        /// Returns Fail when there is no parent.
        /// </summary>
        public OperationQuery DeattachMe()
        {
            if(mParent != null) // We can deatach only real child of parent, but since we can deatach only attached children there's no need for real child check
            {
				// The check reads this symbol's own tick flag, while the queue goes on the
				// parent's list.
				if(!mInTick)
				{
					short nId = mParent.GetChildId(this);
					
					// delete from _layersToRenders with clearing holes
					int nLayerFlags = 0;
					// The parent's back and top lists are edited through these references. The
					// flag records where the id was found: 1 for back, 2 for top, and 3 when it
					// came from the per-frame lists.
					List<short>[] layers = {mParent.mBackLayersToRender, mParent.mTopLayersToRender};
					for(int k = 0; k < 2; ++k)
					{
						if(nLayerFlags == 0 && layers[k] != null)
						{
							int cnt = layers[k].Count;
	                        for(int i = 0; i < cnt; ++i)
	                        {
	                            if(layers[k][i] == nId)
	                            {
	                                layers[k].RemoveAt(i);
	                                nLayerFlags = k + 1;
	                                break;
	                            }
	                        }
						}
					}
					// The id was in neither runtime list, so it is removed from every frame's
					// per-frame list of the parent.
					if(nLayerFlags == 0)
					{
						nLayerFlags = 3;
	                    int n = mParent.TotalFrames;
	                    for(int i = 1; i <= n; ++i)
	                    {
	                        if(mParent.mLayersToRender[i] != null)
	                        {
	                        // The frame's ids are copied into a pooled list, every occurrence of
	                        // the id is removed, and the frame's array is replaced with one from
	                        // ArrayPool.
	                        List<short> list = ListPool<short>.Instance.AllocateAndCopyFrom(mParent.mLayersToRender[i]);
	                        list.RemoveAll(
								delegate(short x)
	                            {
	                                return x == nId;
	                            }
	                        );
	                        mParent.mLayersToRender[i] = ArrayPool.Instance.AllocateAndCopyFrom(list);
	                        ListPool<short>.Instance.Free(ref list);
	                        // Ids above the removed one are decremented to match the shift in
	                        // mChildren. For example, [1, 3, 4] with id 3 becomes [1, 4] and then
	                        // [1, 3].
	                        int curentToRenderFramesCount = mParent.mLayersToRender[i].Length;
	                        for(int j = 0; j < curentToRenderFramesCount; ++j)
	                        {
	                            if(mParent.mLayersToRender[i][j] > nId)
	                                mParent.mLayersToRender[i][j]--;
	                        }
	                        }
	                    }
					}
					// Removing the record shifts every later child down by one.
					mParent.mChildren.RemoveAt(nId);
					// The flag is always non-zero at this point, so ids above the removed one in
					// the top and back lists are always decremented.
					if(nLayerFlags != 0)
					{
						// move others to left
						for(int k = 0; k < 2; ++k)
						{
							if(layers[k] != null)
							{
								int cnt = layers[k].Count;
		                        for(int i = 0; i < cnt; ++i)
		                        {
		                            if(layers[k][i] > nId)
		                                layers[k][i]--;
		                        }
							}
						}
					}
							
					// The symbol is fully detached: it has no parent and no pending change.
					mParent = null;
					mPendingParentChange = false;
					return OperationQuery.Done;
				}
				else
				{
					// The parent processes this entry in EndOfChildrenModificationProhibition by
					// calling DeattachMe again once the tick flags are clear.
					OperationQuery query = OperationQuery.InProgress;	
					if(mParent.ListOfChildrenToRemove == null)
					{
						mParent.ListOfChildrenToRemove = new List<Pair<Symbol, OperationQuery> >();
					}
					mParent.ListOfChildrenToRemove.Add(new Pair<Symbol, OperationQuery>(this, query));
	                mPendingParentChange = true;
					return query;						
				}
            }
            return OperationQuery.Fail;
        }
        /// <summary>
        /// Drops every child and clears each frame's per-frame list. Always returns true.
        /// </summary>
        public bool EraseChildren()
        {
            mChildren.Clear();
            for (int i = 1; i <= TotalFrames; ++i )
            {
                mLayersToRender[i] = null;
            }
            return true;
        }

        /// <summary>
        /// path.Step decides from this name and depth whether the search has finished, failed, or
        /// continues into the children.
        /// </summary>
        public Symbol FindChildInSubtree(SearchPath path, int depth = 0)
            {
            SearchPath.Progress pr = path.Step(Name, depth);
            switch (pr)
            {
                case SearchPath.Progress.InProgress:
                    break;
                case SearchPath.Progress.Done:
                    return this;
                case SearchPath.Progress.Fail:
                    return null;
            }
                // Children are searched depth first in iterator order, and the first match is
                // returned.
                ChildrenIterator iter = GetChildIterator();
                while(iter.MoveNext())
                {
                Symbol symbol = iter.GetSymbol();
                Symbol res = symbol.FindChildInSubtree(path, depth + 1);
                    if(res != null)
                    {
                        return res;
                    }
                }
            return null;
            }

        /// <summary>
        /// action returns whether to descend below the node it was given. traverseType selects
        /// which symbol of each child is visited: the original only, the replacement if set
        /// (otherwise the original), or both.
        /// </summary>
        public void DoAction(
            SymbolAction action,
            int nDepth,
            bool bRecursive, 
            TraverseType traverseType
            ) {

            bool continueRecursion = action(this, nDepth);
            if(bRecursive && continueRecursion)
                {
                ChildrenIterator iter = GetChildIterator();
                while(iter.MoveNext())
                    {
                    Child child = iter.GetChild();
                    // Traversal covers only the children active at the current frame, because it
                    // goes through the iterator.
                    switch(traverseType)
                    {
                    case TraverseType.OnlyMainNodes:
                        child.symbol.DoAction( action, nDepth + 1, bRecursive, traverseType );
                        break;
                    case TraverseType.AttachedOrMainNodes:
                        Child.GetSymbol(child).DoAction( action, nDepth + 1, bRecursive, traverseType );
                        break;
                    case TraverseType.AttachedAndMainNodes:
                        child.symbol.DoAction( action, nDepth + 1, bRecursive, traverseType );
                        if(child.replacedSymbol != null)
                            {
                            child.replacedSymbol.DoAction( action, nDepth + 1, bRecursive, traverseType );
                            }
                        break;
                    }
                    }
                }
            }

        public override string ToString()
		{
			return Name;
		}
		/// <summary>
		/// Hashes by ID, which clones share through the shared record. Equality is not overridden
		/// here, so it stays reference-based.
		/// </summary>
		public override int GetHashCode()
		{
			return ID;
		}

        /// <summary>
        /// Appends one line per symbol, indented by depth, with name, ID, frame and frame 1's
        /// texture. Each active child is printed with its layer and recursed into, using its
        /// replacement where set.
        /// </summary>
        public void Print(String sTab, StringBuilder str)
        {
            str.AppendLine(sTab + "SYMBOL: " + Name + ":" + ID + " [" + mCurrentFrame + " from " + TotalFrames + "]" + mData[1].texture);
            ChildrenIterator iterator = GetChildIterator();
            while(iterator.MoveNext())
                {
                Child child = iterator.GetChild();
                str.Append(sTab + "    " + child.layer.ToString());
                Child.GetSymbol(child).Print(sTab + "    ", str);
                }
        }

        /// <summary>
        /// Treated as a simple shape only when all of these hold: one frame, no children, no
        /// commands on frame 1, a name starting with "instance" or "@", and no color, transparency
        /// or transform modifier.
        /// </summary>
        private bool AmISimpleShape()
        {
            return (TotalFrames == 1 && mChildren.Count == 0 && (mCommands == null || mCommands[1] == null) &&
                    (Name.StartsWith("instance") || Name.StartsWith("@")) &&
                    (CurColorModifier == null && CurTransparencyModifier == null && CurTransformModifier == null));
        }
        /// <summary>
        /// The array is sized by ChildrenCount, which counts all children, but filled only with the
        /// active ones. Trailing slots stay null when fewer children are active.
        /// </summary>
        private Child[] _ActiveChildren
        {
            get
            {
                int cnt = ChildrenCount;
                Child[] _renderChildren = new Child[cnt];
                int index = 0;
                ChildrenIterator iterator = GetChildIterator();
                while (iterator.MoveNext())
                {
                    Child child = iterator.GetChild();
                    _renderChildren[index++] = child;
                }
                return _renderChildren;
            }
        }
        /// <summary>
        /// Same sizing as above, but it stores each child's original symbol, ignoring any
        /// replacement.
        /// </summary>
        private Symbol[] _ActiveRealChildren
        {
            get
            {
                int cnt = ChildrenCount;
                Symbol[] _renderChildren = new Symbol[cnt];
                int index = 0;
                ChildrenIterator iterator = GetChildIterator();
                while (iterator.MoveNext())
                {
                    Child child = iterator.GetChild();
                    _renderChildren[index++] = child.symbol;
                }
                return _renderChildren;
            }
        }
        /// <summary>
        /// Same sizing as above, but it stores the symbol the iterator yields, which is the
        /// replacement where one is set.
        /// </summary>
        private Symbol[] _ActiveAttachedChildren
        {
            get
            {
                int cnt = ChildrenCount;
                Symbol[] _renderChildren = new Symbol[cnt];
                int index = 0;
                ChildrenIterator iterator = GetChildIterator();
                while (iterator.MoveNext())
                {
                    _renderChildren[index++] = iterator.GetSymbol();
                }
                return _renderChildren;
            }
        }
        /// <summary>
        /// Counts this symbol plus every original child subtree, whether active or not. Replacement
        /// symbols are not counted.
        /// </summary>
        public int TreeSize()
            {
            int n = 0;
            foreach(var child in mChildren)
                {
                n += child.symbol.TreeSize();
                }
            return n + 1;
            }

        /// <summary>
        /// Writes go into the current frame's Data object. That object is shared with other frames
        /// of the same loaded run and with every clone.
        /// </summary>
        public float ScaleX
            {
            get
                {
                return mData[mCurrentFrame].scaleX;
                }
            set
                {
                mData[mCurrentFrame].scaleX = value;
                }
            }
        public float ScaleY
            {
            get
                {
                return mData[mCurrentFrame].scaleY;
                }
            set
                {
                mData[mCurrentFrame].scaleY = value;
                }
            }

        /// <summary>
        /// Visible only when the symbol's own flag is set and its layer covers the parent's current
        /// frame. A parent is required.
        /// </summary>
        public bool IsVisible
            {
            get
                {
                return this.Visible && Layer.Visible(mParent.mCurrentFrame);
                }
            }

        /// <summary>
        /// A color modifier replaces the layer's color entirely. Otherwise a transparency modifier,
        /// if any, is applied to the layer color at the parent's frame.
        /// </summary>
        public ColorTransform GetColorTransform
            {
            get
                {
                if(CurColorModifier != null)
                    {
                    return CurColorModifier.Color;
                    }
                {
                ColorTransform colorTransform = Layer.GetColorTransform(mParent.mCurrentFrame);
                if(CurTransparencyModifier != null)
                    {
                    return CurTransparencyModifier.ApplyTo(colorTransform);
                    }
                return colorTransform;
                }
                }
            }
        /// <summary>
        /// A blend-mode modifier overrides the layer's blend mode.
        /// </summary>
        public BlendMode Blending
            {
            get
                {
                if(CurBlendModeModifier != null)
                {
                    return CurBlendModeModifier.Blending;
                }
                return Layer.Blending;
                }
            }
        public bool IsMask
            {
            get
                {
                return Layer.IsMask;
                }
            }

        /// <summary>
        /// True when this symbol's layer, or any ancestor's layer up to the first ancestor without
        /// a layer, is a mask.
        /// </summary>
        public bool IsInMask
        {
            get
            {
                bool bIsInMask = Layer.IsMask;
                if(mParent != null && mParent.Layer != null) {
                    bIsInMask = bIsInMask || mParent.IsInMask;
                }
                return bIsInMask;
            }
        }

        /// <summary>
        /// Walks from this symbol upward. At each level it adds the mask that the level's layer
        /// names for the parent's current frame. The walk stops after a level whose own layer is a
        /// mask.
        /// </summary>
        public List<Symbol> MaskedBy
            {
            get
                {
                List<Symbol> masks = null;
                Symbol child = this;
                while(child != null && child.mParent != null)
                    {
                    if(child.Layer != null)
                    {
                        Symbol mask = child.Layer.MaskedBy(child.mParent.mCurrentFrame);
                        if(mask != null)
                        {
							if(masks == null)
							    {
                                masks = ListPool<Symbol>.Instance.Allocate();							
							    }
                            masks.Add(mask);
                        }
	                    if(child.IsMask)
	                    {
	                        break;
	                    }
                    }
                    child = child.mParent;
                    }
                // Returns null when no mask was found. Otherwise the list comes from ListPool and
                // is not returned to it here.
                return masks;
                }
            }
        /// <summary>
        /// Walks the subtree depth first using the list as a stack. Each node's transform
        /// accumulates from parentTransform. For every textured node it compares texture pixels
        /// with the transformed size, keeps the largest ratio per axis, and caps the result at 1.
        /// Without any texture, the result is (1, 1).
        /// </summary>
        public Geom2d.Vector MaskScale(Matrix2D parentTransform)
            {
            Geom2d.Vector scale = new Geom2d.Vector(0, 0);
            bool hasNoImagesInMask = true;
            List<KeyValuePair<Symbol, Matrix2D> > queue = ListPool<KeyValuePair<Symbol, Matrix2D> >.Instance.Allocate();
            queue.Add(new KeyValuePair<Symbol, Matrix2D>(this, parentTransform));
            while(queue.Count > 0)
                {
                int n = queue.Count - 1;
                Symbol symbol = queue[n].Key;
                Matrix2D transform = queue[n].Value;
                queue.RemoveAt(n);
                transform = transform.Mult(symbol.Transform);

                if(symbol.HasTexture)
                    {
                    Geom2d.Vector origin = transform.ExtractTranslate;
                    // The texture size is taken in symbol units and transformed; subtracting the
                    // transformed origin leaves its on-screen extent.
                    Geom2d.Vector sz = transform.ApplyTo(symbol.Texture.Width/symbol.ScaleX, symbol.Texture.Height/symbol.ScaleY);
                    Geom2d.Vector curScale = sz - origin;
                    // Ratio of stored pixels to on-screen size. For example, 200 pixels at scaleX
                    // 2 is 100 units: shown 50 wide, the ratio is 4 and is capped to 1; shown 400
                    // wide, it is 0.5.
                    scale.x = Math.Max(scale.x, Math.Abs(symbol.Texture.Width / curScale.x));
                    scale.y = Math.Max(scale.y, Math.Abs(symbol.Texture.Height / curScale.y));
                    hasNoImagesInMask = false;
                    }

                ChildrenIterator iterator = symbol.GetChildIterator();
                while(iterator.MoveNext())
                    {
                    queue.Add(new KeyValuePair<Symbol, Matrix2D>(iterator.GetSymbol(), transform));
                    }
                }
            ListPool<KeyValuePair<Symbol, Matrix2D> >.Instance.Free(ref queue);
            return hasNoImagesInMask ? Geom2d.Vector.One : new Geom2d.Vector(Math.Min(scale.x, 1), Math.Min(scale.y, 1));
            }

        /// <summary>
        /// True when the current frame's Data has a resolved texture. Before CompleteLoading, every
        /// frame reports false.
        /// </summary>
        public bool HasTexture
            {
            get
                {
                return mData[mCurrentFrame].texture != null;
                }
            }
        public ITextureRect Texture
            {
            get
                {
                return mData[mCurrentFrame].texture;
                }
            }

        /// <summary>
        /// Calls Release on each frame entry's texture, then recurses into every original child.
        /// Frames that share one Data object release the same texture once per frame.
        /// </summary>
        public virtual void ReleaseData()
        {
            int frmCnt = TotalFrames;
            for (int i = 1; i <= frmCnt; ++i)
            {
                if (mData[i].texture != null)
                {
                    mData[i].texture.Release();
                }
            }
			int childrenCnt = (mChildren == null) ? 0 : mChildren.Count;
			for (int j = 0; j < childrenCnt; ++j)
			{
				mChildren[j].symbol.ReleaseData();
			}
        }

        /// <summary>
        /// The iterator copies the list sizes when it is created. It must be created after any
        /// change to the children that should be visible to it.
        /// </summary>
        public ChildrenIterator GetChildIterator()
            {
            return new ChildrenIterator(this);
            }

        /// <summary>
        /// Exposes the per-frame array itself. Assigning a new array replaces it for this symbol
        /// only.
        /// </summary>
        public short[][] LayersToRender
            {
            get
                {
                return mLayersToRender;
                }
            set
                {
                mLayersToRender = value;
                }
            }

        /// <summary>
        /// Always 0 here; Child.ToString prints it.
        /// </summary>
        public long UniqueID
            {
            get
                {
                return 0;
                }
            }

        #region children iterator
        /// <summary>
        /// Iterates over active children: back list from its last entry to its first, then the
        /// current frame's per-frame list, then the top list. For example, back [6, 7], frame [0,
        /// 2] and top [5] give 7, 6, 0, 2, 5. It is a struct, so a copy carries its own position.
        /// </summary>
        public struct ChildrenIterator
            {
            private int mBackSize;
            private int mBaseSize;
            private int mTopSize;
            private int mTotalSize;
            private int mPosition;

            private Symbol symbol;

            /// <summary>
            /// Sizes are captured here, but the lists are read live in GetChild. Entries removed
            /// after construction would throw on access, which is why changes are queued during a
            /// tick.
            /// </summary>
            public ChildrenIterator(Symbol symbol)
                {
                this.symbol = symbol;
                mBackSize = symbol.mBackLayersToRender == null ? 0 : symbol.mBackLayersToRender.Count;
                mTopSize = symbol.mTopLayersToRender == null ? 0 : symbol.mTopLayersToRender.Count;
				mBaseSize = symbol.mLayersToRender[symbol.mCurrentFrame] == null ? 0 : symbol.mLayersToRender[symbol.mCurrentFrame].Length;
                mTotalSize = mBackSize + mBaseSize + mTopSize;
                mPosition = -1;
                }

            /// <summary>
            /// Position starts at -1, so MoveNext must be called before the first GetChild or
            /// GetSymbol.
            /// </summary>
            public bool MoveNext()
                {
                ++ mPosition;
                return mPosition < mTotalSize;
                }

            /// <summary>
            /// Returns the child record, which gives access to the layer and to both the original
            /// and the replacement symbol.
            /// </summary>
            public Child GetChild()
                {
                if(mPosition < mBackSize)
                    {
                    return symbol.mChildren[symbol.mBackLayersToRender[mBackSize - mPosition - 1]];
                    }
                int essense = (mPosition - mBackSize);
                if(essense < mBaseSize)
                    {
                    return symbol.mChildren[symbol.mLayersToRender[symbol.mCurrentFrame][essense]];
                    }
                return symbol.mChildren[symbol.mTopLayersToRender[essense - mBaseSize]];
                }
            /// <summary>
            /// Same position mapping as GetChild, but it returns the replacement symbol when one is
            /// set.
            /// </summary>
            public Symbol GetSymbol()
                {
                if(mPosition < mBackSize)
                    {
                    return Child.GetSymbol(symbol.mChildren[symbol.mBackLayersToRender[mBackSize - mPosition - 1]]);
                    }
                int essense = (mPosition - mBackSize);
                if(essense < mBaseSize)
                    {
                    return Child.GetSymbol(symbol.mChildren[symbol.mLayersToRender[symbol.mCurrentFrame][essense]]);
                    }
                return Child.GetSymbol(symbol.mChildren[symbol.mTopLayersToRender[essense - mBaseSize]]);
                }
            }
        #endregion
        /// <summary>
        /// Record shared by a symbol and every clone made from it. DoClone never copies it.
        /// </summary>
        private class SymbolSharedData
        {
            public bool         mIsShape = false;
            public String       mName = null;
            public int          mID;
            public LabelsList   mLabels = null;
            public int          mTotalFrames;
            public ScaleGrid    mScaleGrid = ScaleGrid.Void;
        };
        private class SymbolData
        {
            public bool mVisible;
            public bool mIsRoot;
            public CLayer mLayer;
            public List<ICommand> mListOfCommandsToAdd;
            public List<int> mListOfCommandsToRemove;
            public List<Triplet<Symbol, OperationQuery, bool> > mListOfChildrenToAdd;
            public List<Pair<Symbol, OperationQuery> > mListOfChildrenToRemove;

            public EventDispatcher mEventDispatcher = null;

            /// <summary>
            /// Shallow copy: the layer, dispatcher and pending lists are shared with the copy until
            /// a setter assigns a different object.
            /// </summary>
            public SymbolData Clone()
            {
                SymbolData data = new SymbolData();
                data.mVisible = mVisible;
                data.mIsRoot = mIsRoot;
                data.mLayer = mLayer;                
                data.mEventDispatcher = mEventDispatcher;                  
                data.mListOfCommandsToAdd = mListOfCommandsToAdd;
                data.mListOfCommandsToRemove = mListOfCommandsToRemove;
                data.mListOfChildrenToAdd = mListOfChildrenToAdd;
                data.mListOfChildrenToRemove = mListOfChildrenToRemove;
                return data;
            }
        };
     
        #region Modifiers
        /// <summary>
        /// Copy-on-write record of the four modifiers. Clone copies the modifier references, not
        /// the modifiers.
        /// </summary>
        private class ModifiersData
        {
            public TransparencyModifier mTransparencyModifier = null;
            public ColorModifier        mColorModifier = null;
            public TransformModifier    mTranformModifier = null;
            public BlendModeModifier    mBlendModeModifier = null;

            public ModifiersData Clone()
            {
                ModifiersData data = new ModifiersData();
                data.mTransparencyModifier = mTransparencyModifier;
                data.mColorModifier = mColorModifier;
                data.mTranformModifier = mTranformModifier;
                data.mBlendModeModifier = mBlendModeModifier;
                return data;
            }
        };
        #endregion

        /// <summary>
        /// Text settings. A new record starts white with empty text and font.
        /// </summary>
        private class SymbolTextData
        {
            public string mText = String.Empty;
            public string mFontName = String.Empty;
            public int mSize;
            public bool mBold;
            public bool mItalic;
            public bool mUnderline;
            public Color mColor = new Color(1, 1, 1);
            public float mTextBoxWidth;
            public float mTextBoxHeight;
            public String mAlign;
        }
        /// <summary>
        /// One entry in the parent's child list: the layer placing it on the parent's timeline, the
        /// symbol loaded or attached, and an optional replacement.
        /// </summary>
        public sealed class Child
            {
            public CLayer layer;
            public Symbol symbol;
            /// <summary>
            /// When set, iteration, lookup by name and DoAction (depending on traversal type) use
            /// this instead of symbol; ticks, resets and speed changes reach both.
            /// </summary>
            public Symbol replacedSymbol;

            public Child(CLayer layer, Symbol symbol)
                {
                this.layer = layer;
                this.symbol = symbol;
                this.replacedSymbol = null;
                }
            /// <summary>
            /// The clone keeps the layer reference, clones only the original symbol, and starts
            /// with no replacement.
            /// </summary>
            public Child Clone(Predicate<ISymbol> criterion)
                {
                return new Child(layer, symbol.Clone(criterion));
                }
            /// <summary>
            /// Returns the replacement when present, otherwise the original. This is the symbol
            /// that most queries and the iterator see.
            /// </summary>
            public static Symbol GetSymbol(Child self)
                {
                return self.replacedSymbol == null ? self.symbol : self.replacedSymbol;
                }

            public override string ToString()
                {
                if (symbol == null)
                    return "null";
                String s = symbol.Name + "#" + symbol.UniqueID;
                if(replacedSymbol != null)
                    {
                    s += "[" + replacedSymbol.Name + "#" + replacedSymbol.UniqueID + "]";
                    }

                return s;
                }
            }

        #region BaseData
        /// <summary>
        /// Image data for one or more frames: the frame matrix, the scale at which texture pixels
        /// are stored, the texture id from XML, and the texture resolved by CompleteLoading.
        /// Prepare caches vertices that ProduceGeometry later transforms.
        /// </summary>
        public abstract class BaseData : ISymbolGeometryProducer
        {
            #region public fields

            public Matrix2D transform = Matrix2D.identity;
            public float scaleX = 1.0f;
            public float scaleY = 1.0f;
            public int textureId = -1;
            public ITextureRect texture;
            #endregion
            #region private fields

            /// <summary>
            /// Cached by Prepare and read by ProduceGeometry. Because Data objects are shared
            /// between frames and clones, the most recent Prepare call's result is the one used.
            /// </summary>
            protected int mRectsCount = 0;
            protected Vector2[] mVertices = null;
            protected Vector2[] mTexCoords = null;
            protected Matrix2D mLocTransform;
            protected Matrix2D mGlobTransform;
            #endregion
            #region constructors

            protected BaseData()
            {
            }

            protected BaseData(BaseData src)
            {
                this.transform = src.transform;
                this.scaleX = src.scaleX;
                this.scaleY = src.scaleY;
                this.textureId = src.textureId;
                this.texture = src.texture;
            }

            #endregion
            #region public methods

            public virtual void Reset()
            {
            }
            /// <summary>
            /// Stores the parent-space transform and the global transform, then builds a single
            /// textured quad. A texture must be resolved first.
            /// </summary>
            public override void Prepare(Symbol parent, ref Matrix2D transformBeforeParent, ref Matrix2D parentTransform, ref Matrix2D localLayerAndUserTransform )
            {
                mLocTransform = parentTransform.Mult( localLayerAndUserTransform );
                mGlobTransform = transformBeforeParent;

                BasePrepare();
            }
            public override ITextureRect Texture
            {
                get { return texture; }
            }
            #endregion


            /// <summary>
            /// Builds a single quad whose size is the texture's pixel size divided by the frame
            /// scale, placed by the frame matrix. For example, a 64x32 sprite stored at scale 2
            /// gives a 32x16 quad before the matrix.
            /// </summary>
            protected void BasePrepare()
            {
                Geom2d.Rect sprite = texture.PixelRect;
                Geom2d.Rect subrect = texture.TexRect;

                float fWd = sprite.Width / scaleX;
                float fHt = sprite.Height / scaleY;

                mRectsCount = 1;
                mVertices = new Vector2[4]
                {
                    transform.ApplyTo(new Vector2(0,0)),
                    transform.ApplyTo(new Vector2(fWd, 0)), 
                    transform.ApplyTo(new Vector2(fWd, fHt)), 
                    transform.ApplyTo(new Vector2(0, fHt))
                };

                // Texture coordinates come from the texture's sub-rectangle, with V flipped as 1 -
                // y.
                mTexCoords = new Vector2[4]
                {
                    new Vector2(subrect.pt00.x, 1 -subrect.pt00.y), 
                    new Vector2(subrect.pt11.x, 1 -subrect.pt00.y), 
                    new Vector2(subrect.pt11.x, 1 -subrect.pt11.y), 
                    new Vector2(subrect.pt00.x, 1 -subrect.pt11.y)
                };
            }

            /// <summary>
            /// Applies the global transform combined with the local one to each of the four cached
            /// vertices and reports one quad.
            /// </summary>
            public override int ProduceGeometry(List<Vector2> vertices, List<Vector2> textures)
            {
                Matrix2D transform = mGlobTransform.Mult(mLocTransform);
                for (int i = 0; i < 4; ++i)
                {
                    vertices.Add(transform.ApplyTo(mVertices[i]));
                    textures.Add(mTexCoords[i]);
                }
                return 1;
            }
        }
        #endregion

        #region data
        /// <summary>
        /// Adds nine-slice scaling on top of BaseData: when the parent symbol has a scale grid, the
        /// frame is drawn as a 3x3 grid of quads.
        /// </summary>
        public sealed class Data : BaseData
        {
            private ScaleGrid      mScaleGrid;
            public Data()
            {
            }

            /// <summary>
            /// Clearing the cached grid makes the next Prepare rebuild the geometry.
            /// </summary>
            public override void Reset()
            {
                mScaleGrid = null;
            }

            /// <summary>
            /// Rebuilds only when the grid setting changed, or when a grid is in use and the local
            /// transform is a positive scale-and-shift. That second case rebuilds on every call,
            /// because the sliced vertices depend on the local transform.
            /// </summary>
            public override void Prepare(Symbol parent, ref Matrix2D transformBeforeParent, ref Matrix2D parentTransform, ref Matrix2D localLayerAndUserTransform)
            {
                ScaleGrid newSetting = (parent != null) ? parent.ShowScaleGrid : ScaleGrid.Void;

                mLocTransform = parentTransform.Mult(localLayerAndUserTransform);
                mGlobTransform = transformBeforeParent;
                
                if (newSetting != mScaleGrid || (!mScaleGrid.IsEmpty && mLocTransform.IsPositiveScaleAndShift()))
                {
                    mScaleGrid = newSetting;

                    // With no grid, or a local transform that is not a positive scale-and-shift,
                    // it falls back to the single quad.
                    if (mScaleGrid.IsEmpty || !mLocTransform.IsPositiveScaleAndShift())
                    {
                        BasePrepare();
                    }
                    else
                    {
                        Geom2d.Rect sprite = texture.PixelRect;
                        Geom2d.Rect subrect = texture.TexRect;

                        float fWd = sprite.Width / scaleX;
                        float fHt = sprite.Height / scaleY;

                        mRectsCount = 9;

                        // The sprite's corners in symbol space, and the same corners after the
                        // local transform.
                        Geom2d.Vector pt00 = transform.ApplyTo(0, 0);
                        Geom2d.Vector pt11 = transform.ApplyTo(fWd, fHt);
                        Geom2d.Vector pt00t = mLocTransform.ApplyTo(pt00);
                        Geom2d.Vector pt11t = mLocTransform.ApplyTo(pt11);

                        // We internal and sprite, because we don't need inner rect which is outside of the sprite
                        Geom2d.Rect internal_rect = mScaleGrid.InnerRect;
                        // The grid's inner rectangle is clipped to the sprite. If clipping leaves
                        // nothing, the whole sprite becomes the inner part: the middle cell covers
                        // everything and the border cells have zero size.
                        internal_rect = internal_rect.Intersect(new Geom2d.Rect(
                            pt00,
                            pt11
                            ));
                        if (internal_rect.IsEmpty)
                        {
                            internal_rect = new Geom2d.Rect(
                            pt00,
                            pt11
                            );
                        }

                        // internal scaleGrid NOT transformed by parent matrix
                        Geom2d.Vector first_internal_local = pt00t + (internal_rect.pt00 - pt00);
                        Geom2d.Vector second_internal_local = pt11t - (pt11 - internal_rect.pt11);

                        float invw = 1.0f / (pt11.x - pt00.x);
                        float invh = 1.0f / (pt11.y - pt00.y);
                        // The border widths keep their untransformed size while the middle
                        // stretches. For example, a sprite from 0 to 100 with inner 10 to 90 under
                        // a local scale of 2 gives x cut points 0, 10, 190, 200.
                        float[] xs = new float[] { pt00t.x, 
                                                   first_internal_local.x, 
                                                   second_internal_local.x, 
                                                   pt11t.x };
                        float[] ys = new float[] { pt00t.y, 
                                                   first_internal_local.y, 
                                                   second_internal_local.y, 
                                                   pt11t.y };

                        // Texture cut points sit at the same fractions of the sprite as the inner
                        // edges. For example, an edge 10 pixels into a 100-pixel sprite lies 10%
                        // into the sub-rectangle.
                        float[] tus = new float[] { 
                            subrect.pt00.x, 
                            subrect.pt00.x + subrect.Width * ((internal_rect.pt00.x - pt00.x) * invw),
                            subrect.pt00.x + subrect.Width * ((internal_rect.pt11.x - pt00.x) * invw),
                            subrect.pt11.x };
                        float[] tvs = new float[] { 
                            subrect.pt00.y, 
                            subrect.pt00.y + subrect.Height * ((internal_rect.pt00.y - pt00.y) * invh),
                            subrect.pt00.y + subrect.Height * ((internal_rect.pt11.y - pt00.y) * invh),
                            subrect.pt11.y };

                        // Nine cells with four vertices each, filled column by column: the outer
                        // loop walks the x intervals and the inner loop walks the y intervals.
                        mVertices = new Vector2[mRectsCount * 4];
                        mTexCoords = new Vector2[mRectsCount * 4];
                        int vId = 0;
                        for (int j = 0; j < 3; ++j)
                        {
                            float left = xs[j];
                            float right = xs[j + 1];
                            float tleft = tus[j];
                            float tright = tus[j + 1];

                            for (int i = 0; i < 3; ++i)
                            {
                                float top = ys[i];
                                float bot = ys[i + 1];
                                float ttop = tvs[i];
                                float tbot = tvs[i + 1];

                                mVertices[vId] = new Vector2(left, top);
                                mVertices[vId + 1] = new Vector2(right, top);
                                mVertices[vId + 2] = new Vector2(right, bot);
                                mVertices[vId + 3] = new Vector2(left, bot);

                                // V is flipped as 1 - v, as in BasePrepare.
                                mTexCoords[vId] = new Vector2(tleft, 1 - ttop);
                                mTexCoords[vId + 1] = new Vector2(tright, 1 - ttop);
                                mTexCoords[vId + 2] = new Vector2(tright, 1 - tbot);
                                mTexCoords[vId + 3] = new Vector2(tleft, 1 - tbot);

                                vId += 4;
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Sliced vertices already include the local transform, so only the global transform is
            /// applied here and the cell count is returned. A single quad goes through the base
            /// path, which applies both transforms.
            /// </summary>
            public override int ProduceGeometry(List<Vector2> vertices, List<Vector2> textures)
            {
                if (mRectsCount != 1)
                {                    
                    Matrix2D transform = mGlobTransform;
                    int totalCoords = mRectsCount * 4;
                    for (int i = 0; i < totalCoords; ++i)
                    {
                        vertices.Add(transform.ApplyTo(mVertices[i]));
                        textures.Add(mTexCoords[i]);
                    }
                    return mRectsCount;
                }
                return base.ProduceGeometry(vertices, textures);
            }
        }
        #endregion
        #region layers

        /// <summary>
        /// Places a child on its parent's timeline: a start frame, a length in parent frames, mask
        /// and blend flags, and one data entry per covered frame, indexed by frame minus start.
        /// </summary>
        public class CLayer : ILayer
        {
            public Int16 mStartFrame;
            public Int16 mLength;
            public bool mIsMask;
            public BlendMode mBlendMode;
            /// <summary>
            /// Indexed by LocalPosition, so entry 0 belongs to mStartFrame.
            /// </summary>
            protected CLayer.Data[] mData;

            #region public methods

            public CLayer()
            {
                mStartFrame = 1;
                mLength = 0;
                mIsMask = false;
                mBlendMode = BlendMode.normal;
                mData = new CLayer.Data[0];
            }
            public CLayer(CLayer.Data data)
            {
                mStartFrame = 1;
                mLength = 1;
                mIsMask = false;
                mBlendMode = BlendMode.normal;
                mData = new CLayer.Data[] { data };
            }

			/// <summary>
			/// Appends the other layer's length and data without checking CanMerge; callers check
			/// first.
			/// </summary>
			public void Append(CLayer layer)
			{
				mLength += layer.mLength;
                List<CLayer.Data> combined = new List<CLayer.Data>(mData);
                combined.AddRange(layer.mData);
                mData = combined.ToArray();
			}
			/// <summary>
			/// True when the other layer begins exactly where this one ends and has the same mask
			/// flag and blend mode. For example, start 1 with length 4 merges with a layer starting
			/// at 5.
			/// </summary>
			public bool CanMerge(CLayer layer)
			{
				return mStartFrame + mLength == layer.mStartFrame &&
					mIsMask == layer.mIsMask &&
					mBlendMode == layer.mBlendMode;
			}

            #endregion
            public int Position
                {
                get
                    {
                    return mStartFrame;
                    }
                }

            public int Length
                {
                get
                    {
                    return mLength;
                    }
                }
            public bool IsMask
                {
                get
                    {
                    return mIsMask;
                    }
                }
            public BlendMode Blending
                {
                get
                    {
                    return mBlendMode;
                    }
                }
            /// <summary>
            /// Frames covered are from start up to, but not including, start plus length. For
            /// example, start 3 with length 2 covers frames 3 and 4.
            /// </summary>
            public bool IsActiveFrame(int frameId)
                {
                return mStartFrame <= frameId && mStartFrame + mLength > frameId;
                }
            public virtual Data[] DataList
                {
                get
                    {
                    return mData;
                    }
                set
                    {
                    mData = value;
                    }
                }

            /// <summary>
            /// Outside the covered frames, the layer has no mask.
            /// </summary>
            public virtual Symbol MaskedBy(int nCurrentFrame)
                {
                int n = LocalPosition(nCurrentFrame);
            if(n < 0 || n >= mLength)
                    {
                    return null;
                    }
                    return mData[n].mask;
                }
            /// <summary>
            /// Visibility is the same range test as IsActiveFrame.
            /// </summary>
            public virtual bool Visible(int nCurrentFrame)
            {
                int n = LocalPosition(nCurrentFrame);
                if (n < 0 || n >= mLength)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// No range check is made, so callers must ask only for frames the layer covers.
            /// </summary>
            public virtual Matrix2D Transform(int nCurrentFrame)
                {
                return mData[LocalPosition(nCurrentFrame)].Transform;
                }

            public virtual ColorTransform GetColorTransform(int nCurrentFrame)
                {
                return mData[LocalPosition(nCurrentFrame)].ColorTransform;
                }

            /// <summary>
            /// The printed end frame is exclusive.
            /// </summary>
            public override string ToString()
                {
                return "LAYER [" + mStartFrame + " - " + (mStartFrame + mLength) + "]";
                }

            #region private methods

            /// <summary>
            /// Converts a parent frame to an index into the data array.
            /// </summary>
            protected int LocalPosition(int nCurrentFrame)
                {
                return nCurrentFrame - mStartFrame;
                }

            #endregion
#region Data
            /// <summary>
            /// One frame's placement data. maskID is the ID of a sibling symbol used as a mask, or
            /// -1 for none; PrepareData resolves it into mask.
            /// </summary>
            public abstract class Data
            {
                public Symbol mask = null;
				public int maskID = -1;

                protected Data() { }

                public virtual Matrix2D Transform
                {
                    get;
                    set;
                }
				
				public virtual ColorTransform ColorTransform
                {
                    get;
                    set;
                }

				/// <summary>
				/// Equality rather than ordering: equal transform, the same color transform and the
				/// same mask ID. SerializeLayer uses it to merge runs of identical frames.
				/// </summary>
				public bool CompareTo(Data data)
				{
					return Transform.IsEqual(data.Transform) && ColorTransform == data.ColorTransform && maskID == data.maskID;
				}
            }
            /// <summary>
            /// Looks up both the matrix and the color transform in TransformsDB by one id. The
            /// setters ignore writes.
            /// </summary>
            public class StaticData : Data
            {
                private int transformId = -1;
                protected StaticData() { }

                public StaticData(int transformId)
                {
                    this.transformId = transformId;
                }
                public override Matrix2D Transform
                {
                    get
                    {
                        return TransformsDB.GetGTransform(transformId);
                    }
                    set{}
                }
				
				public override ColorTransform ColorTransform
                {
                    get
                    {
                        return TransformsDB.GetCTransform(transformId);
                    }
                    set{}
                }

                public int TransformId { get {return transformId;} }
			}
            /// <summary>
            /// Holds its own matrix and color transform, defaulting to identity and the void color
            /// transform.
            /// </summary>
            public class ChangebleData : Data
            {
                private Matrix2D transform = Matrix2D.identity;
                private ColorTransform colorTransform = ColorTransform.VoidTransform;

                public ChangebleData()
                { }

                public ChangebleData(Matrix2D transform, ColorTransform colorTransform)
                {
                    this.transform = transform;
                    this.colorTransform = colorTransform;
                }
                public override Matrix2D Transform
                    {
                    get
                        {
                        return transform;
                        }
                    set
                        {
                        transform = value;
                        }
                    }
				
	            public override ColorTransform ColorTransform
	                {
	                get
	                    {
	                    return colorTransform;
	                    }
	                set
	                    {
	                    colorTransform = value;
	                    }
	                }
            }
            #endregion
            }
        /// <summary>
        /// A layer with no per-frame data. It is visible on every frame regardless of its range,
        /// with identity transform, void color and no mask. DataList returns a new empty array each
        /// time and ignores assignment.
        /// </summary>
        public class TrivialLayer : CLayer
            {
            public TrivialLayer(int nStartFrame, int nLength) : this(nStartFrame, nLength, false) { }            
            public TrivialLayer(int nStartFrame, int nLength, bool isMask)
                {
                mStartFrame = (short)nStartFrame;
                mLength = (short)nLength;
                mData = null;
                mIsMask = isMask;
                }

            public override Data[] DataList
                {
                get
                    {
                    return new Data[0];
                    }
                set
                    {
                    }
                }
            public override ColorTransform GetColorTransform(int nCurrentFrame)
                {
                return ColorTransform.VoidTransform;
                }

            public override Matrix2D Transform(int nCurrentFrame)
                {
                return Matrix2D.identity;
                }
            public override bool Visible(int nCurrentFrame)
            {
                return true;
            }

            public override Symbol MaskedBy(int nCurrentFrame)
                {
                return null;
                }
            }
        /// <summary>
        /// Trivial layer that always reports the same mask symbol.
        /// </summary>
        public class TrivialMaskedLayer : TrivialLayer
            {
            private Symbol mMaskedBy;

            public TrivialMaskedLayer(int nStartFrame, int nLength, Symbol maskedBy) : base(nStartFrame, nLength)
                {
                mMaskedBy = maskedBy;
                }

            public override Symbol MaskedBy(int nCurrentFrame)
                {
                return mMaskedBy;
                }
            }
        #endregion
        #region serialization
        #region reading helpers structs
        /// <summary>
        /// Each field starts at the value used when its attribute is absent. SetAttribute returns
        /// false for unknown names and for values that fail to parse.
        /// </summary>
        private class SymbolDataReader : Common.IAttributes
        {
            public string name = string.Empty;
            public int id = -1;
            public int total_frames = 1;
            public string labels;
            public bool visible = true;
            public bool is_text = false;
            public string text = string.Empty;
            public string font = string.Empty;
            public int size = 0;
            public bool bold = false;
            public bool italic = false;
            public bool underline = false;
            public Color32 color = new Color32(255, 255, 255);
            public float text_width = 0;
            public float text_height = 0;
            public string text_align = String.Empty;
            public ScaleGrid scale_grid = ScaleGrid.Void;

            public override bool SetAttribute(string _name, string _value)     // Common.IAttributes
            {
                switch (_name)
                {
                    case "name":
                        name = _value;
                        return true;
                    case "id":
                        return int.TryParse(_value, out id);
                    case "total_frames":
                        return int.TryParse(_value, out total_frames);
                    case "labels":
                        labels = _value;
                        return true;
                    // A scale grid that parses as empty counts as not set.
                    case "scale_grid":
                        scale_grid = new ScaleGrid(_value);
                        return !scale_grid.IsEmpty;
                    case "visible":
                        return bool.TryParse(_value, out visible);
                    case "is_text":
                        return bool.TryParse(_value, out is_text);
                    case "text":
                        text = _value;
                        return true;
                    case "font":
                        font = _value;
                        return true;
                    case "size":
                        return int.TryParse(_value, out size);
                    case "bold":
                        return bool.TryParse(_value, out bold);
                    case "italic":
                        return bool.TryParse(_value, out italic);
                    case "underline":
                        return bool.TryParse(_value, out underline);
                    case "color":
                        return Color32.TryParse(_value, ref color);
                    case "text_width":
                        return float.TryParse(_value, out text_width);
                    case "text_height":
                        return float.TryParse(_value, out text_height);
                    case "text_align":
                        text_align = _value;
                        return true;
                    default:
                        return false;
                }
            }
        }
        /// <summary>
        /// The scale fields default to -1, meaning absent, which the reader replaces with the
        /// uniform scale or the global scale.
        /// </summary>
        private class SymbolFrameDataReader : Common.IAttributes
        {
            public int count = 1;
            public Matrix2D transform = Matrix2D.identity;
            public float scale = -1;
            public float scaleX = -1;
            public float scaleY = -1;
            public string texture;
            public string active = string.Empty;
            public bool has_commands;

            public void Reset()
            {
                count = 1;
                transform = Matrix2D.identity;
                scale = -1;
                scaleX = -1;
                scaleY = -1;
                texture = null;
                active = string.Empty;
                has_commands = false;
            }

            public override bool SetAttribute(string _name, string _value)     // Common.IAttributes
            {
                switch (_name)
                {
                    case "count":
                        return int.TryParse(_value, out count);
                    case TRANSFORM:
                        transform = Matrix2D.ToMatrix(_value, true);
                        return true;
                    case _TRANSFORM:
                        transform = Matrix2D.ToMatrix(_value, false);
                        return true;
                    case TEXTURE:
                        texture = _value;
                        return true;
                    case "active":
                        active = _value;
                        return true;
                    case "has_commands":
                        return bool.TryParse(_value, out has_commands);
                    case "scale":
                        return float.TryParse(_value, out scale);
                    case "scaleX":
                        return float.TryParse(_value, out scaleX);
                    case "scaleY":
                        return float.TryParse(_value, out scaleY);
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// layerName is accepted and ignored. An unknown blendMode logs a warning and falls back to
        /// normal.
        /// </summary>
        private class LayerDataReader : Common.IAttributes
        {
            public short start;
            public short length;
            public int elements_count;
            public bool is_mask = false;
            public BlendMode blendMode = BlendMode.normal;

            public override bool SetAttribute(string _name, string _value)     // Common.IAttributes
            {
                switch (_name)
                {
                    case "start":
                        return Int16.TryParse(_value, out start);
                    case "length":
                        return Int16.TryParse(_value, out length);
                    case ELEMENTS_COUNT:
                        return int.TryParse(_value, out elements_count);
                    case "is_mask":
                        return bool.TryParse(_value, out is_mask);
                    case "layerName":
                        return true;
                    case "blendMode":
                        switch (_value)
                        {
                            case "normal":
                                blendMode = BlendMode.normal;
                                break;
                            case "multiply":
                                blendMode = BlendMode.multiply;
                                break;
                            case "add":
                                blendMode = BlendMode.add;
                                break;
                            default:
                                Log.w("Unsuported blend mode detected: " + _value);
                                blendMode = BlendMode.normal;
                                break;
                        }
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// A frame entry gives either a single transform id, a semicolon list of ids, a packed id
        /// list, or an explicit matrix and color, plus an optional mask sibling ID.
        /// </summary>
        private class LayerFrameDataReader : Common.IAttributes
        {
            public int count = 1;
            public int id = -1;
            public string ids;
            public string _ids;
            public Matrix2D transform = Matrix2D.identity;
            public ColorTransform color = ColorTransform.VoidTransform;
			public int masked_by = -1;

            public void Reset()
            {
                count = 1;
				id = -1;
				ids = null;
                _ids = null;
                transform = Matrix2D.identity;
                color = ColorTransform.VoidTransform;
                masked_by = -1;
            }

            public override bool SetAttribute(string _name, string _value)     // Common.IAttributes
            {
                switch (_name)
                {
                    case "count":
                        return int.TryParse(_value, out count);
                    case "id":
                        return int.TryParse(_value, out id);
                    case "ids":
                        ids = _value;
                        return true;
                    case "_ids":
                        _ids = _value;
                        return true;
                    case _TRANSFORM:
                        transform = Matrix2D.ToMatrix(_value, false);
                        return true;
                    case TRANSFORM:
                        transform = Matrix2D.ToMatrix(_value, true);
                        return true;
                    case "color":
                        color = new ColorTransform(_value);
                        return true;
                    case "visible":
                        return true;
                    case "filters":
                        return true;
                    case "masked":
                        return int.TryParse(_value, out masked_by);
                    default:
                        return false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Reads the next element as the layer header, then elements_count frame elements,
        /// expanding each into one or more data entries. It stops after the first header, leaving
        /// the reader where the child symbol begins.
        /// </summary>
        private static CLayer LoadLayer(XmlTextReader xml)
            {
            var layer = new CLayer();
            while(xml.Read())
                {
                if(xml.NodeType == XmlNodeType.Element)
                    {
                    LayerDataReader layerData = new LayerDataReader();
                    Common.XmlAttributes.ReadAttributes(xml, layerData);
                    layer.mStartFrame = layerData.start;
                    layer.mLength = layerData.length;
                    layer.mIsMask = layerData.is_mask;
                    layer.mBlendMode = layerData.blendMode;
                    //Parse frame data
                    List<CLayer.Data> mLayerData = new List<CLayer.Data>(layer.mLength);
                    // One frame reader is reused and Reset before each element, so attributes do
                    // not carry over between elements.
                    LayerFrameDataReader frameData = new LayerFrameDataReader();
                    for(int i = 0; i < layerData.elements_count; ++i)
                        {
                        while(xml.Read() && xml.NodeType != XmlNodeType.Element)
                            {
                            //cycle till frame data found, actually our xml doesn't contain any string data
                            }
                        frameData.Reset();
                        Common.XmlAttributes.ReadAttributes(xml, frameData);
                        // Id lists are honored only when count is 1. With a larger count, only id
                        // or the explicit matrix and color are repeated.
                        if(frameData.count == 1)
                        {
                            if (frameData.ids != null)
                            {
                                // Each parsable id becomes its own single-frame entry, and
                                // unparsable ones are skipped. For example, "4;9;9" gives three
                                // entries with ids 4, 9 and 9.
                                string[] vals = frameData.ids.Split(new char[] { ';' });
                                int u;
                                for (int j = 0; j < vals.Length; ++j)
                                {
                                    if (int.TryParse(vals[j], out u))
                                    {
										CLayer.Data dataItem = new CLayer.StaticData(u);
                                        dataItem.maskID = frameData.masked_by;
                                        mLayerData.Add(dataItem);
                                    }
                                }
                            }
                            else if (frameData._ids != null)
                            {
                                // The packed form is unpacked into ints, and each becomes a
                                // single-frame entry.
                                int[] vals = Base64.Unpack<int>( frameData._ids);
                                int totalVals = vals.Length;
                                for (int j = 0; j < totalVals; ++j)
                                {
									CLayer.Data dataItem = new CLayer.StaticData(vals[j]);
                                    dataItem.maskID = frameData.masked_by;
                                    mLayerData.Add(dataItem);
                                }
                            }
                            else
                            {
                                // A single id selects a TransformsDB entry; without one, the
                                // explicit matrix and color are stored.
                                CLayer.Data dataItem = null;
                                if (frameData.id != -1)
                                {
									dataItem = new CLayer.StaticData(frameData.id);
                                }
                                else
                                {
									dataItem = new CLayer.ChangebleData(frameData.transform, frameData.color);
                                }
                                dataItem.maskID = frameData.masked_by;
                                mLayerData.Add(dataItem);
                                    
                            }
                        }
                        else
                        {
                            // Creates count separate entries with the same values.
                            for(int k = 0; k < frameData.count; ++k)
                            {
                                CLayer.Data dataItem = null;
                                if (frameData.id != -1)
                                {
									dataItem = new CLayer.StaticData(frameData.id);
                                }
                                else
                                {
									dataItem = new CLayer.ChangebleData(frameData.transform, frameData.color);
                                }
                                dataItem.maskID = frameData.masked_by;
                                mLayerData.Add(dataItem);
                            }
                        }
                    }

                    layer.DataList = mLayerData.ToArray();
                    break;
                    }
                }
            return layer;
            }

        /// <summary>
        /// Resolves each layer entry's maskID into the parent's child with that ID, then recurses
        /// into every original child. The root has no parent, so it is skipped.
        /// </summary>
        public void PrepareData()
        {
            if(mParent != null)
            {
                CLayer.Data[] layerData = Layer.DataList;
                int cnt = layerData.Length;
                int maskID = -1;
                Symbol mask = null;
                for(int i = 0; i < cnt; ++i)
                {
                    //checkMask
                    if(layerData[i].maskID != -1)
                        {
						Symbol symMask = null;
						// Consecutive entries with the same mask ID reuse the last lookup. For
						// example, IDs 5, 5, 5, 7 search the siblings twice. An ID that matches no
						// sibling resolves to null.
						if (maskID == layerData[i].maskID)
                            {
						    symMask = mask;
						    }
						else
						    {
							maskID = layerData[i].maskID;
							List<Child> childrenOfParent = mParent.mChildren;
							int numChildrenOfParent = childrenOfParent.Count;
							for (int j = 0; j < numChildrenOfParent; ++j)
							    {
								if (childrenOfParent[j].symbol.ID == maskID)
								    {
									symMask = childrenOfParent[j].symbol;
									break;
								    }
							    }
							mask = symMask;
						    }
                       layerData[i].mask = symMask;
                        }
                }
            }
            foreach(Child child in mChildren)
                {
                child.symbol.PrepareData();
                }
        }

	    /// <summary>
	    /// Writes the layer header and its frame elements in the form LoadLayer reads. Identical
	    /// consecutive entries become one element with a count, and runs of single unmasked static
	    /// entries collapse into id lists.
	    /// </summary>
	    private static void SerializeLayer( XmlWriter xml, CLayer layer )
        {
            xml.WriteStartElement( "T" );
            xml.WriteAttributeString("start", layer.mStartFrame.ToString() );
            xml.WriteAttributeString("length", layer.mLength.ToString() );

            if (layer.mIsMask)
            {
                xml.WriteAttributeString("is_mask", "true");
            }
            if (layer.mBlendMode != BlendMode.normal)
            {
                xml.WriteAttributeString("blendMode", layer.mBlendMode.ToString());
            }

            // The first entry is read unconditionally, so the layer must have at least one data
            // entry.
            CLayer.Data[] layerData = layer.DataList;
            int cnt = layerData.Length;
            List<Pair<int, CLayer.Data>> groupedData = new List<Pair<int, CLayer.Data>>();
            groupedData.Add( new Pair<int,CLayer.Data>( 1, layerData[0]) );
            for(int i = 1; i < cnt; ++i)
            {
                Pair<int, CLayer.Data> lastPair = groupedData[groupedData.Count - 1];
                if(lastPair.second.CompareTo(layerData[i]))
                {
                    lastPair.first++;
                }
                else
                {
                    groupedData.Add( new Pair<int,CLayer.Data>( 1, layerData[i]) );
                }
            }
            cnt = groupedData.Count;
            List<Triplet<int, List<int> , CLayer.Data>> listOfIds = new List<Triplet<int, List<int>, CLayer.Data> >();

            for (int i = 0; i < cnt; ++i)
            {
                // Runs longer than one, masked entries and changeable entries each get their own
                // element. The remaining single static entries are appended to an open id list or
                // start a new one.
                if (groupedData[i].first > 1 || groupedData[i].second.maskID != -1 || !(groupedData[i].second is CLayer.StaticData))
                {
                    Triplet<int, List<int>, CLayer.Data> obj = new Triplet<int, List<int>, CLayer.Data>(groupedData[i].first, null, groupedData[i].second);
                    listOfIds.Add(obj);
                }
                else
                {
                    int a = ((CLayer.StaticData)groupedData[i].second).TransformId;
                    if (listOfIds.Count > 0 && listOfIds[listOfIds.Count - 1].second != null)
                    {
                        listOfIds[listOfIds.Count - 1].second.Add(a);
                    }
                    else
                    {
                        Triplet<int, List<int>, CLayer.Data> obj = new Triplet<int, List<int>, CLayer.Data>(1, new List<int>(new int[] { a }), null);
                        listOfIds.Add(obj);
                    }
                }
            }
            // For example, static ids 4, 4, 9, 12 with no masks group as (2 x 4), (1 x 9), (1 x
            // 12). That yields two elements: count=2 id=4, and ids="9;12".
            cnt = listOfIds.Count;
            xml.WriteAttributeString( ELEMENTS_COUNT, cnt.ToString() );
            for(int i = 0; i < cnt; ++i)
            {
                    xml.WriteStartElement("D");
                    int multiplier = listOfIds[i].first;
                    List<int> id = listOfIds[i].second;
                    CLayer.Data transformData = listOfIds[i].third;
                    if(multiplier != 1)
                    {
                        xml.WriteAttributeString("count", multiplier.ToString());
                    }
                    if(id != null)
                    {
                        // One id is written as id, two or three as a semicolon list, and four or
                        // more in packed form. LoadLayer accepts all three.
                        if (id.Count == 1)
                        {
                            xml.WriteAttributeString("id", id[0].ToString());
                        }
                        else if (id.Count < 4)
                        {
                            string val = id[0].ToString();
                            for (int j = 1; j < id.Count; ++j)
                            {
                                val += ";" + id[j].ToString();
                            }
                            xml.WriteAttributeString("ids", val);
                        }
                        else
                        {
                            xml.WriteAttributeString("_ids", Base64.Pack<int>( id.ToArray()));
                        }
                    }
                    else
                    {
                        // A changeable entry writes only a matrix that is not identity and a color
                        // transform that is not void. An entry with neither reads back as identity
                        // and void.
                        if(transformData is CLayer.StaticData)
                        {
                            xml.WriteAttributeString("id", ((CLayer.StaticData)transformData).TransformId.ToString());
                        }
                        else
                        {
                            Matrix2D matrix = transformData.Transform;

                            if(!matrix.IsIdentity())
                            {
                                String matrixVal = matrix.ToString(true);
                                xml.WriteAttributeString(TRANSFORM, matrixVal);
                            }
                            if(!transformData.ColorTransform.IsVoid)
                            {
                                xml.WriteAttributeString("color", transformData.ColorTransform.ToString());
                            }
                        }
                        // Id-list elements never need this attribute, because only unmasked
                        // entries enter them.
                        if(transformData.maskID != -1)
                        {
                            xml.WriteAttributeString("masked", transformData.maskID.ToString());
                        }
                    }
                    xml.WriteEndElement();
            }
            xml.WriteEndElement();
        }
        /// <summary>
        /// Writes the symbol element: attributes only where they differ from the reader's defaults,
        /// then frames merged into runs, then each child as its layer followed by its symbol. This
        /// is the order the reading constructor expects.
        /// </summary>
        public void Serialize(XmlWriter xml, float globalScale)
        {
            xml.WriteStartElement("symbol");

            xml.WriteAttributeString("name", Name);
            xml.WriteAttributeString("id", ID.ToString());
            xml.WriteAttributeString("total_frames", TotalFrames.ToString());
            if(Labels != null)
            {
                xml.WriteAttributeString("labels", Labels.ToString());
            }
            if(!ShowScaleGrid.IsEmpty)
            {
                xml.WriteAttributeString("scale_grid", ShowScaleGrid.ToString());
            }
            // visible is written only when false, since the reader defaults to true.
            if(!Visible)
            {
                xml.WriteAttributeString("visible", "false");
            }
            if(IsText)
            {
                xml.WriteAttributeString("is_text", "true");
                xml.WriteAttributeString("text", Text);
                xml.WriteAttributeString("font", FontName);
                xml.WriteAttributeString("size", FontSize.ToString());
                xml.WriteAttributeString("color", new Color32(TextColor.r, TextColor.g, TextColor.b).ToString());
                if(Bold == true)
                {
                    xml.WriteAttributeString("bold", "true");
                }
                if( Underline == true)
                {
                    xml.WriteAttributeString( "underline", "true");
                }
                if(Italic == true)
                {
                    xml.WriteAttributeString("italic", "true");
                }
                xml.WriteAttributeString( "text_width", TextBoxWidth.ToString() );
                xml.WriteAttributeString("text_height",TextBoxHeight.ToString() );
                xml.WriteAttributeString("text_align", Align );
            }

            // Each run records the frame matrix, texture id string, active list string, commands
            // and both scales, with how many consecutive frames share them.
            List<Pair<int, Sextet< Matrix2D, string, string, List<ICommand>, float , float > > > groupedData = 
                new List<Pair<int, Sextet< Matrix2D, string, string, List<ICommand>, float , float > > >();
            for(int i = 1; i <= TotalFrames; ++i)
            {
                Matrix2D matrix = mData[i].transform;
                // A frame without a resolved texture writes no texture attribute, so it reads back
                // with textureId -1.
                string textureFilename = mData[i].texture == null ? null : mData[i].texture.ImageId.ToString();
                List<ICommand> cmds = mCommands == null ? null : mCommands[i];
                string active = null;
                // Builds the semicolon form the reader parses; for example, [3, 0, 12] becomes
                // "3;0;12". An empty array gives an empty string, which is not written and reads
                // back as null.
                if(mLayersToRender[i] != null)
                    {
                    active = string.Empty;
                    int cnt = mLayersToRender[i].Length;
        	        for(int j = 0; j < cnt; ++j)
        		        {
                        active += (j == 0 ? string.Empty : ";") + mLayersToRender[i][j].ToString();
        		        }
                    }

                float scaleX = mData[i].scaleX;
                float scaleY = mData[i].scaleY;

                // A frame with commands always starts a new run and never absorbs the next frame.
                // A frame without commands merges only when the matrix, texture, active string and
                // both scales (within 0.0001) match the previous run.
                bool bCanBeGrouped = false;
                if(groupedData.Count != 0 && cmds == null)
                {
                    Sextet< Matrix2D, string, string, List<ICommand>, float , float > lastItem = groupedData[groupedData.Count - 1].second;
                    bCanBeGrouped = lastItem.first.IsEqual(matrix) && lastItem.second == textureFilename && lastItem.third == active
                                        && lastItem.fourth == null && Mathf.Abs(lastItem.fifth - scaleX)  < 0.0001f && Mathf.Abs(lastItem.sixth - scaleY)  < 0.0001f;
                }
                if( bCanBeGrouped )
                {
                    groupedData[groupedData.Count - 1].first++;
                }
                else
                {
                    Sextet<Matrix2D, string, string, List<ICommand>, float, float > triplet =
                        new Sextet<Matrix2D, string, string, List<ICommand>, float, float >(matrix, textureFilename, active, cmds, scaleX, scaleY);
                    groupedData.Add(new Pair<int,Sextet< Matrix2D, string, string, List<ICommand>, float , float > >(1, triplet));
                }
            }

            int num = groupedData.Count;
            xml.WriteStartElement("frames");
            xml.WriteAttributeString(ELEMENTS_COUNT, num.ToString() );
            for(int i = 0; i < num; ++i)
            {
                xml.WriteStartElement(FRAME);
                int multiplier = groupedData[i].first;
                if(multiplier != 1)
                {
                    xml.WriteAttributeString("count", multiplier.ToString());
                }
                Sextet< Matrix2D, string, string, List<ICommand>, float, float > data = groupedData[i].second;
                Matrix2D matrix = data.first;
                if(!matrix.IsIdentity())
                {
                    string matrixVal = matrix.ToString(true);
                    xml.WriteAttributeString(TRANSFORM, matrixVal);
                }
                if(!string.IsNullOrEmpty(data.second))
                {
                    xml.WriteAttributeString(TEXTURE, data.second);
                }
                // Scales whose relative difference is below 1e-5 are written as one uniform scale;
                // otherwise both axes are written. For example, 2 and 2 write scale=2.
                if(UnityEngine.Mathf.Abs((data.fifth - data.sixth) / (data.fifth + data.sixth)) < 1E-05f)
                    xml.WriteAttributeString("scale", data.fifth.ToString());
                else
                    {
                    xml.WriteAttributeString("scaleX", data.fifth.ToString());
                    xml.WriteAttributeString("scaleY", data.sixth.ToString());
                    }
                if(!string.IsNullOrEmpty(data.third))
                {
                    xml.WriteAttributeString("active", data.third);
                }
                // Commands are nested inside the frame element with their count, matching the
                // element the reader expects after has_commands.
                if(data.fourth != null)
                    {
                    xml.WriteAttributeString("has_commands", "true");
                    xml.WriteStartElement("commands");
                    int commands = data.fourth.Count;
                    xml.WriteAttributeString("count", commands.ToString());
                    for(int j = 0; j < commands; ++j)
                        {
                        data.fourth[j].SerializeTo(xml);
                        }
                    xml.WriteEndElement(); //commands end
                    }
                xml.WriteEndElement(); //Frame
            }
            xml.WriteEndElement(); //Frames        

            // Children are written in mChildren order, so their indices match the ids in the
            // per-frame lists written above.
            xml.WriteStartElement("children");
            xml.WriteAttributeString("count", mChildren.Count.ToString());
            int childCnt = mChildren.Count;
            for(int i = 0; i < childCnt; ++i)
            {
                xml.WriteStartElement(CHILD);
                SerializeLayer(xml, mChildren[i].layer);
                mChildren[i].symbol.Serialize(xml, globalScale);
                xml.WriteEndElement();
            }
            xml.WriteEndElement();
            xml.WriteEndElement();
        }

        /// <summary>
        /// Sets every reference field to null, dropping this symbol's hold on its records,
        /// children, parent and lists. Value fields such as the frame, speed and flags keep their
        /// values.
        /// </summary>
        protected virtual void __ClearNullableFields()
        {
            _mData = null;
            mBackLayersToRender = null;
            mChildren = null;
            mCommands = null;
            mData = null;
            mLayersToRender = null;
            mModifiersData = null;
            mParent = null;
            mSharedData = null;
            mTextData = null;
            mTopLayersToRender = null;
        }
        #endregion
    }
}
