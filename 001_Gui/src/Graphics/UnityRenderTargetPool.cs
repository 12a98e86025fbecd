/*
 * Pools render textures for the process through one instance. GetRT reuses a free provider of the
 * same width and height or makes a new one, then names and activates it. FreeRT deactivates a
 * provider and adds it to the free list. A lock guards the free list, and ids come from an atomic
 * counter.
 */
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Render targets by size: a freed target is deactivated and handed out again for the next
/// request of the same size; Clear destroys the free ones.
/// </summary>
[ThreadSafe]
public sealed class UnityRenderTargetPool : IUnityRenderTargetPool
{
    public static readonly UnityRenderTargetPool Instance = new UnityRenderTargetPool();

    private readonly List<IRenderTextureProviderConrol> mFree = new List<IRenderTextureProviderConrol>();
    private int mLastRTid;

    private UnityRenderTargetPool()
    {
    }

    public RenderTextureProvider GetRT(int width, int height, string dbgName)
    {
        IRenderTextureProviderConrol control = null;
        lock (mFree) {
            // The list is searched from the end, so the most recently freed match is reused first.
            for (int i = mFree.Count - 1; i >= 0; --i) {
                var provider = mFree[i].QueryProvider();
                if (provider.Width == width && provider.Height == height) {
                    control = mFree[i];
                    mFree.RemoveAt(i);
                    break;
                }
            }
        }
        // Creating, naming and activating happen outside the lock.
        if (control == null) {
            control = new RenderTextureProvider(width, height);
        }
        control.SetName(dbgName);
        control.Activate();
        return control.QueryProvider();
    }

    public void FreeRT(IRenderTextureProviderConrol renderTexture)
    {
        if (renderTexture == null) {
            return;
        }
        renderTexture.Deactivate();
        lock (mFree) {
            // A target freed twice is listed only once, so two callers cannot get it at the same
            // time.
            if (!mFree.Contains(renderTexture)) {
                mFree.Add(renderTexture);
            }
        }
    }

    public int RequestUniqueRTid()
    {
        // Ids start at 1 and stay unique across threads.
        return Interlocked.Increment(ref mLastRTid);
    }

    public void Clear()
    {
        lock (mFree) {
            for (int i = 0; i < mFree.Count; ++i) {
                mFree[i].Destroy();
            }
            mFree.Clear();
        }
    }
}
