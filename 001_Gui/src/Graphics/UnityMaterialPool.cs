using System.Collections.Generic;
using UnityEngine;

namespace Graphics
{
    /// <summary>
    /// Materials registered by shader name, handed out as holders. A freed holder goes back to
    /// the free list of its shader and is handed out again by the next Create.
    /// </summary>
    [ThreadSafe]
    public static class UnityMaterialPool
    {
        private sealed class PooledMaterial : MaterialHolder
        {
            private readonly string mName;

            public PooledMaterial(Material baseMaterial, string name) : base(baseMaterial)
            {
                mName = name;
            }

            public void Take()
            {
                mInUse = true;
            }

            protected override void DoFree()
            {
                ResetTextures();
                lock (mMaterials) {
                    mFree[mName].Push(this);
                }
            }
        }

        private static readonly Dictionary<string, Material> mMaterials = new Dictionary<string, Material>();
        private static readonly Dictionary<string, Stack<PooledMaterial>> mFree = new Dictionary<string, Stack<PooledMaterial>>();

        /// <summary>
        /// Registers the material under its shader's name; the first one registered for a name
        /// stays.
        /// </summary>
        public static void RegistrateMaterial(Material material)
        {
            string name = material.shader.name;
            lock (mMaterials) {
                if (!mMaterials.ContainsKey(name)) {
                    mMaterials.Add(name, material);
                    mFree.Add(name, new Stack<PooledMaterial>());
                }
            }
        }

        public static bool IsRegistrated(string shaderName)
        {
            lock (mMaterials) {
                return mMaterials.ContainsKey(shaderName);
            }
        }

        /// <summary>
        /// A holder for the shader's material, in use until its Free; null for a shader never
        /// registered.
        /// </summary>
        public static MaterialHolder Create(string shaderName)
        {
            PooledMaterial holder = null;
            lock (mMaterials) {
                Material material;
                if (!mMaterials.TryGetValue(shaderName, out material)) {
                    Log.e("Material \"{0}\" is not registered", shaderName);
                    return null;
                }
                var free = mFree[shaderName];
                holder = free.Count > 0 ? free.Pop() : new PooledMaterial(material, shaderName);
            }
            holder.Take();
            return holder;
        }
    }
}
