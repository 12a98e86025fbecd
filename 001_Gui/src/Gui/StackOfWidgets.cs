/*
 * Provides stacks that reuse one growing array. FastStack owns the storage and the count. The
 * typed subclasses push and pop widgets, flags, matrices and vectors, and take the struct ones by
 * ref.
 */
using System;
using Animations;
using Geom2d;
using Gui;

/// <summary>
/// A stack the pool can hand out again: it is cleared when freed.
/// </summary>
public interface IBaseFastStack
{
    void Clear();
}

/// <summary>
/// Array-backed stack that keeps its storage between uses, so walking a tree allocates nothing.
/// </summary>
public abstract class FastStack<T> : IBaseFastStack
{
    private T[] mItems;
    private int mSize;

    protected FastStack(int capacity)
    {
        // A capacity of zero or less still gets room for one item, so doubling always grows the
        // array.
        mItems = new T[capacity > 0 ? capacity : 1];
    }

    public int Size
    {
        get { return mSize; }
    }

    public bool IsEmpty()
    {
        return mSize == 0;
    }

    protected void DoPush(ref T item)
    {
        if (mSize == mItems.Length) {
            // When full, the storage doubles, for example from 16 to 32, and it never shrinks.
            Array.Resize(ref mItems, mItems.Length * 2);
        }
        mItems[mSize++] = item;
    }

    protected T DoPop()
    {
        // Precondition: the stack is not empty; callers check IsEmpty or Size first.
        T item = mItems[--mSize];
        // The freed slot is reset so the array keeps no reference to a popped widget.
        mItems[mSize] = default(T);
        return item;
    }

    public void Clear()
    {
        // Only the used slots are cleared, and the capacity is kept for the next use.
        Array.Clear(mItems, 0, mSize);
        mSize = 0;
    }
}

public sealed class StackOfWidgets : FastStack<Widget>
{
    public StackOfWidgets() : this(16)
    {
    }

    public StackOfWidgets(int capacity) : base(capacity)
    {
    }

    public void Push(Widget widget)
    {
        DoPush(ref widget);
    }

    public Widget Pop()
    {
        return DoPop();
    }
}

public sealed class StackBool : FastStack<bool>
{
    public StackBool() : base(16)
    {
    }

    public void Push(bool value)
    {
        DoPush(ref value);
    }

    public bool Pop()
    {
        return DoPop();
    }
}

public sealed class StackMatrix2D : FastStack<Matrix2D>
{
    public StackMatrix2D() : base(16)
    {
    }

    public void Push(ref Matrix2D matrix)
    {
        DoPush(ref matrix);
    }

    public void Pop(out Matrix2D matrix)
    {
        matrix = DoPop();
    }
}

public sealed class StackVector2D : FastStack<Vector>
{
    public StackVector2D() : base(16)
    {
    }

    public void Push(ref Vector vector)
    {
        DoPush(ref vector);
    }

    public void Pop(out Vector vector)
    {
        vector = DoPop();
    }
}
