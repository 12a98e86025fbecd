using UnityEngine;

/// <summary>
/// Source of one engine texture. Providers that count references override AddRef and Release; a
/// lock keeps a loaded texture from being unloaded while a material holds it.
/// </summary>
public abstract class ITextureProvider
{
    protected int mLockCount;

    public virtual ITextureProvider AddRef()
    {
        return this;
    }

    /// <summary>
    /// Returns the references left; a provider that does not count them always has one.
    /// </summary>
    public virtual int Release()
    {
        return 1;
    }

    public void Lock()
    {
        ++mLockCount;
    }

    public void Unlock()
    {
        --mLockCount;
    }

    /// <summary>
    /// Marks the texture as just used; reloadable providers then keep it loaded longer.
    /// </summary>
    public virtual void Refresh()
    {
    }

    public abstract Texture Texture { get; }
    public abstract bool IsValid { get; }
    public abstract bool IsLoaded { get; }
    public abstract void Unload();
    public abstract int Width { get; }
    public abstract int Height { get; }
    public abstract string Name { get; }
    public abstract bool IsRenderTarget { get; }
    public abstract int Format { get; }
    public abstract System.IntPtr GetNativeTexturePtr();
    public abstract bool CanMerge(ITextureProvider tex);

    public override string ToString()
    {
        return "[TextureProvider " + Name + " " + Width + "x" + Height + "]";
    }
}
