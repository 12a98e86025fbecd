using System.Threading;

/// <summary>
/// Base of the objects shared by reference count: one reference at creation, one more per
/// _IncRefCount, and _DecRefCount returns how many are left.
/// </summary>
public class RefCounter
{
    private int mRefCount = 1;

    protected int _IncRefCount()
    {
        return Interlocked.Increment(ref mRefCount);
    }

    protected int _DecRefCount()
    {
        return Interlocked.Decrement(ref mRefCount);
    }

    /// <summary>
    /// A pooled object handed out again starts over with one reference.
    /// </summary>
    protected void _ReviveRefCount()
    {
        mRefCount = 1;
    }
}
