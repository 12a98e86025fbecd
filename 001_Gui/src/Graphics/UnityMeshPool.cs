using System.Collections.Generic;

namespace Graphics
{
    /// <summary>
    /// Quad meshes kept by their quad count: a freed mesh is handed out again for the same count
    /// instead of building a new engine mesh.
    /// </summary>
    [ThreadSafe]
    public sealed class UnityMeshPool
    {
        private sealed class PooledMesh : UnityMesh
        {
            public PooledMesh(int quadsNumber) : base(quadsNumber)
            {
            }

            public void Take()
            {
                mInUse = true;
            }
        }

        public static readonly UnityMeshPool Instance = new UnityMeshPool();

        private readonly Dictionary<int, Stack<PooledMesh>> mFree = new Dictionary<int, Stack<PooledMesh>>();

        private UnityMeshPool()
        {
        }

        public UnityMesh AllocateMeshForNQuads(int quadsNumber)
        {
            PooledMesh mesh = null;
            lock (mFree) {
                Stack<PooledMesh> free;
                if (mFree.TryGetValue(quadsNumber, out free) && free.Count > 0) {
                    mesh = free.Pop();
                }
            }
            if (mesh == null) {
                return new PooledMesh(quadsNumber);
            }
            mesh.Take();
            return mesh;
        }

        /// <summary>
        /// Takes back a mesh this pool made; any other mesh is left to its owner to destroy.
        /// </summary>
        public bool FreeMesh(UnityMesh mesh)
        {
            var pooled = mesh as PooledMesh;
            if (pooled == null) {
                return false;
            }
            lock (mFree) {
                Stack<PooledMesh> free;
                if (!mFree.TryGetValue(pooled.QuadsNumber, out free)) {
                    free = new Stack<PooledMesh>();
                    mFree.Add(pooled.QuadsNumber, free);
                }
                free.Push(pooled);
            }
            return true;
        }
    }
}
