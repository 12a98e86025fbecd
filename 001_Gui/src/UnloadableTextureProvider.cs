/*
 * Reference-counted wrapper around a Texture2D whose destruction is deferred. When the last
 * reference is released, the texture goes onto a per-thread list, and DeferredProcess, registered
 * with DeferredWorkCollector, destroys everything queued on all threads.
 */
using UnityEngine;
using System.Collections.Generic;

internal class UnloadableTextureProvider : TrivialTextureProvider
{
    private         int         mRefCount = 1;
    /// <summary>
    /// Each thread adds to its own list under that list's lock. The shared outer list is locked
    /// when a thread registers its list and while DeferredProcess walks it.
    /// </summary>
    [System.ThreadStatic] private static List<Texture2D>                  mTexturesToDelete = null;
    /// <summary>
    /// Holds every thread's delete list, added the first time that thread queues a texture.
    /// </summary>
    private         static List<List<Texture2D>>                         mListOfThexturesToDelete = new List<List<Texture2D>>();
    
    public UnloadableTextureProvider(Texture2D texture, string name) :
        base(texture, name)
    {
    }

    static UnloadableTextureProvider()
    {
        DeferredWorkCollector.Registrate(DeferredProcess);
    }
    
    static void DeferredProcess()
    {
        lock (mListOfThexturesToDelete)
        {
            // Lists are visited under the outer lock, so a thread registering its list waits until
            // this pass ends.
            for (int i = 0; i < mListOfThexturesToDelete.Count; ++i)
            {
                List<Texture2D> currentDeleteList = mListOfThexturesToDelete[i];
                lock (currentDeleteList)
                {
                    for (int j = 0; j < currentDeleteList.Count; ++j)
                    {
                        // The true argument allows destroying asset textures as well.
                        Object.DestroyImmediate(currentDeleteList[j], true);
                    }
                    currentDeleteList.Clear();
                }
            }
        }
    }

    #region implementation of ITextureProvider
    public override ITextureProvider    AddRef()
    {
        ++mRefCount;
        return this;
    }
    public override int                 Release()
    {
        --mRefCount;

        // Destruction is queued only on the release that reaches zero while a texture is still
        // held.
        if (mRefCount == 0 && mTexture != null)
        {
            if (mTexturesToDelete == null)
            {
                lock (mListOfThexturesToDelete)
                {
                    mTexturesToDelete = new List<Texture2D>();
                    mListOfThexturesToDelete.Add(mTexturesToDelete);
                }
            }
            lock (mTexturesToDelete)
            {
                mTexturesToDelete.Add(mTexture);
            }
                
            // The provider is emptied right away, so IsValid becomes false before the texture is
            // actually destroyed.
            mTexture = null;
        
            mWidth = 0;
            mHeight = 0;
            mInternalFormat = (TextureFormat)(-1);
            mNativeTexturePtr = System.IntPtr.Zero;
        }


        return mRefCount;
    }
    #endregion
}
