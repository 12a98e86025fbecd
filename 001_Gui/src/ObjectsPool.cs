using System;
using System.Collections.Generic;

/// <summary>
/// Per-type pool of reusable objects. Allocate hands out a freed object (calling its
/// RestoreAfterCollection) or makes a new one; Free takes it back (calling PrepareForCollection).
/// Freeing an object twice is refused.
/// </summary>
public class ObjectsPool<T> : ResourcePool where T : class
{
    public interface ICollectable
    {
        bool IsCollected { get; }
        void PrepareForCollection();
        void RestoreAfterCollection();
    }

    public static readonly ObjectsPool<T> Instance = new ObjectsPool<T>();

    private readonly Stack<T> mFree = new Stack<T>();

    public T Allocate()
    {
        T item = null;
        lock (mFree)
        {
            if (mFree.Count > 0)
                item = mFree.Pop();
        }
        if (item == null)
            return (T)Activator.CreateInstance(typeof(T), true);
        ICollectable collectable = item as ICollectable;
        if (collectable != null)
            collectable.RestoreAfterCollection();
        return item;
    }

    public void Free(T item)
    {
        if (item == null)
            return;
        ICollectable collectable = item as ICollectable;
        if (collectable != null)
        {
            if (collectable.IsCollected)
            {
                Log.e("ObjectsPool<{0}>: object freed twice", typeof(T).Name);
                return;
            }
            collectable.PrepareForCollection();
        }
        lock (mFree)
        {
            mFree.Push(item);
        }
    }

    public override void Clear()
    {
        lock (mFree)
        {
            mFree.Clear();
        }
    }
}

/// <summary>
/// Pool of plain objects (StringBuilder…) that know nothing of pooling: the caller resets an
/// object before freeing it. Free nulls the caller's reference.
/// </summary>
public class UnsafeObjectsPool<T> : ResourcePool where T : class, new()
{
    public static readonly UnsafeObjectsPool<T> Instance = new UnsafeObjectsPool<T>();

    private readonly Stack<T> mFree = new Stack<T>();

    public T Allocate()
    {
        lock (mFree)
        {
            if (mFree.Count > 0)
                return mFree.Pop();
        }
        return new T();
    }

    public void Free(ref T item)
    {
        if (item == null)
            return;
        lock (mFree)
        {
            mFree.Push(item);
        }
        item = null;
    }

    public override void Clear()
    {
        lock (mFree)
        {
            mFree.Clear();
        }
    }
}
