using System.Collections.Generic;

/// <summary>
/// Every resource pool of the game: ticked each frame by GameCore and cleared together when a
/// heavy screen closes.
/// </summary>
[ThreadSafe]
public sealed class ResourcePoolsManager
{
    public static readonly ResourcePoolsManager Instance = new ResourcePoolsManager();

    private readonly List<IResourcePool> mPools = new List<IResourcePool>();

    private ResourcePoolsManager()
    {
    }

    public void Registrate(IResourcePool pool)
    {
        lock (mPools) {
            if (!mPools.Contains(pool)) {
                mPools.Add(pool);
            }
        }
    }

    private IResourcePool[] Snapshot()
    {
        lock (mPools) {
            return mPools.ToArray();
        }
    }

    public void OnTick(float dt)
    {
        foreach (var pool in Snapshot()) {
            pool.OnTick(dt);
        }
    }

    public void ClearAll()
    {
        foreach (var pool in Snapshot()) {
            pool.Clear();
        }
    }
}
