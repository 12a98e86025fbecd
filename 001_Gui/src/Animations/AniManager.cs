/*
 * Keeps a process-wide table of animation symbols keyed by name and creates playable animations
 * from it. LoadDB parses an XML document into root symbols. PrepareDB then completes loading of
 * each stored symbol with its bundle name. AniManager's Instantiate methods build a CAnimation
 * from the symbol looked up by name.
 */
using System.IO;
using System.Xml;
using System;
using System.Collections.Generic;

namespace Animations
{
    public class AnimationsDB
    {
        public delegate void LoadUnlodInformer(float fProgress, string sName);

        protected class AnimationInfo
        {
            public AnimationInfo(Symbol animation, string bundleName, float globalScale)
            {
                this.animation = animation;
                this.bundleName = bundleName;
                this.globalScale = globalScale;
            }

            public Symbol animation;
            public string bundleName = string.Empty;
            public float globalScale = 1.0f;
        }

        protected static Dictionary<string, AnimationInfo> mAnimations = new Dictionary<string, AnimationInfo>();

        public static void ClearDB()
        {
            mAnimations.Clear();
        }

        /// <summary>
        /// Progress is reported before each animation is parsed, as the count done so far over
        /// elements_count. With 4 elements it reports 0, 0.25, 0.5 and 0.75. A later animation with
        /// the same name replaces the earlier entry.
        /// </summary>
        public static void LoadDB(byte[] bytes, LoadUnlodInformer action)
        {
            XmlTextReader reader = new XmlTextReader(new MemoryStream(bytes));
            if (reader != null)
            {
                reader.XmlResolver = null;
                int totalAnimationCount = 1;
                int currentAnimationCount = 0;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "animations")
                        int.TryParse(reader.GetAttribute("elements_count"), out totalAnimationCount);

                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "animation")
                    {
                        string name = reader.GetAttribute("name");
                        string bundleName = reader.GetAttribute("bundle_name");
                        float globalScalef = -1f;
                        float.TryParse(reader.GetAttribute("scale"), out globalScalef);

                        if (action != null)
                            action(currentAnimationCount++ / (float)totalAnimationCount, name);

                        Symbol symbolRoot = new Symbol(null, null, reader, globalScalef);
                        symbolRoot.IsRoot = true;
                        symbolRoot.PrepareData();

                        lock (mAnimations)
                        {
                            mAnimations[name] = new AnimationInfo(symbolRoot, bundleName, globalScalef);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works on the entries LoadDB stored, passing each root symbol the bundle name read along
        /// with it.
        /// </summary>
        public static void PrepareDB()
        {
            Dictionary<string, AnimationInfo>.Enumerator iterator = mAnimations.GetEnumerator();
            while (iterator.MoveNext())
            {
                iterator.Current.Value.animation.CompleteLoading(iterator.Current.Value.bundleName);
            }
        }
    }

    public class AniManager : AnimationsDB
    {
        public static CAnimation Instantiate(string name)
        {
            return Instantiate(name, null);
        }

        public static CAnimation Instantiate(string name, Predicate<ISymbol> criterion)
        {
            return Instantiate(name, criterion, false);
        }

        /// <summary>
        /// An unknown name does not throw; the CAnimation is built with a null symbol. The shorter
        /// overloads pass a null criterion and no clipping.
        /// </summary>
        public static CAnimation Instantiate(string name, Predicate<ISymbol> criterion, bool useCliping)
        {
            AnimationInfo info;
            mAnimations.TryGetValue(name, out info);
            CAnimation animation = new CAnimation(info != null ? info.animation : null, criterion, useCliping);
            return animation;
        }

        /// <summary>
        /// Needs an entry named empty_shape to have been loaded; otherwise the result wraps a null
        /// symbol.
        /// </summary>
        public static CAnimation InstantiateEmpty()
        {
            return Instantiate("empty_shape");
        }

        /// <summary>
        /// Removing a name that is not present does nothing.
        /// </summary>
        public static void RemoveAnimation(string name)
        {
            mAnimations.Remove(name);
        }
    }
}
