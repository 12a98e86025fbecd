/*
 * Builds animation symbol trees in code instead of loading them. A Root element creates the top
 * symbol with a fixed frame count. SetData fills per-frame transform and texture. AddChild
 * attaches a new or existing symbol on a layer and returns the child element, so it can be filled
 * in turn. Construct comes last: it records which child layers are active in each frame of each
 * symbol in the tree, then hands out the finished symbol.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Animations
{
    class AniComposer
    {
        public class Element
        {
            /// <summary>
            /// Frames are numbered from 1, so the arrays get lenght+1 slots and slot 0 stays empty.
            /// For lenght 3, mData[1..3] are created and mData[0] is null. The symbol starts
            /// uninstantiated so that Construct will prepare it.
            /// </summary>
            protected Element(int lenght)
            {
                mIsExternal = false;
                mSymbol = new Symbol(true);
                mSymbol.mInstantiated = false;
                mSymbol.Name = "@@" + ID++;
                mSymbol.Visible = true;
                mSymbol.TotalFrames = lenght;
                mSymbol.mData = new Symbol.Data[lenght + 1];
                mSymbol.LayersToRender = new short[lenght + 1][];
                mSymbol.mChildren = new List<Symbol.Child>();

                for (int i = 1; i <= lenght; i++)
                    mSymbol.mData[i] = new Symbol.Data();

                mSymbol.mCurrentFrame = 0;
            }

            protected Element(Symbol symbol)
            {
                mIsExternal = true;
                mSymbol = symbol;
            }

            public Symbol SymbolPreview()
            {
                return mSymbol;
            }

            public Element Name(string name)
            {
                mSymbol.Name = name;
                return this;
            }

            /// <summary>
            /// frameId indexes mData directly, so for an element built with a length it must lie in
            /// 1..length.
            /// </summary>
            public Element SetData(int frameId, Matrix2D transform, ITextureRect texture)
            {
                mSymbol.mData[frameId].transform = transform;
                mSymbol.mData[frameId].texture = texture;
                mSymbol.mData[frameId].Reset();
                return this;
            }

            /// <summary>
            /// Returns the child element, not this, so chained calls configure the child; both the
            /// parent's children entry and the child's parent link are set.
            /// </summary>
            public Element AddChild(int childLength, Symbol.CLayer layer)
            {
                Element ret = new Element(childLength);
                ret.mSymbol.Layer = layer;
                mSymbol.mChildren.Add(new Symbol.Child(layer, ret.mSymbol));
                ret.mSymbol.mParent = mSymbol;
                return ret;
            }

            public Element AddChild(Symbol externalChild, Symbol.CLayer layer)
            {
                Element ret = new Element(externalChild);
                ret.mSymbol.Layer = layer;
                mSymbol.mChildren.Add(new Symbol.Child(layer, ret.mSymbol));
                ret.mSymbol.mParent = mSymbol;
                return ret;
            }

            protected bool mIsExternal = false;
            protected Symbol mSymbol;
            private static int ID = 0;
        }

        public class Root : Element
        {
            public Root(int length) : base(length) { }

            /// <summary>
            /// Prepares the tree once, then clears mSymbol, so a second call returns null and does
            /// no preparation.
            /// </summary>
            public Symbol Construct()
            {
                if (mSymbol != null)
                {
                    List<short> list = ListPool<short>.Instance.Allocate();
                    Prepare(mSymbol, list);
                    ListPool<short>.Instance.Free(ref list);
                }

                Symbol ret = mSymbol;
                mSymbol = null;
                return ret;
            }
           
            /// <summary>
            /// For each frame, stores the indices of children whose layer is active; a frame with
            /// no active child keeps a null entry. tmpList is shared down the recursion and is
            /// empty whenever Prepare recurses. Symbols already marked instantiated are skipped.
            /// </summary>
            private static void Prepare(Symbol s, List<short> tmpList)
            {
                if (s.mInstantiated == true)
                    return;

                for (int i = 1; i <= s.TotalFrames; i++)
                {
                    for (int j = 0; j < s.mChildren.Count; j++)
                        if (s.mChildren[j].layer.IsActiveFrame(i))
                            tmpList.Add((short)j);

                    if (tmpList.Count > 0)
                    {
                        s.LayersToRender[i] = tmpList.ToArray();
                        tmpList.Clear();
                    }
                }

                s.mInstantiated = true;

                Symbol.ChildrenIterator it = s.GetChildIterator();
                while (it.MoveNext())
                    Prepare(it.GetSymbol(), tmpList);
            }
        }
    }
}
