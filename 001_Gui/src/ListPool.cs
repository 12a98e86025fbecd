/*
 * Pools cleared lists for five fixed element types (short, int, Vector, Geometry, Symbol), each in
 * its own stack of spare lists. The public Allocate and Free overloads route to the generic
 * DoAllocate and DoFree with the matching stack, which is locked on its own during each call.
 * GetReservedMemory sums an estimate over all five stacks.
 */
using Animations;
using Geom2d;
using System.Collections.Generic;

public class ListPool : ResourcePool
{
    /// <summary>
    /// Held only by Clear; allocating and freeing lock the individual stacks instead.
    /// </summary>
    private object mTotalLock = new object();

    private List<List<short>> mListShort = new List<List<short>>();
    private List<List<int>> mListInt = new List<List<int>>();
    private List<List<Vector>> mListGeom2dVector = new List<List<Vector>>();

    private List<List<Geometry>> mListAnimationsGeometry = new List<List<Geometry>>();
    private List<List<Symbol>> mListAnimationsSymbols = new List<List<Symbol>>();

    public static ListPool Instance = new ListPool();

    public override void Clear()
    {
        lock (mTotalLock)
        {
            mListShort.Clear();
            mListInt.Clear();
            mListGeom2dVector.Clear();
            mListAnimationsGeometry.Clear();
            mListAnimationsSymbols.Clear();
        }
    }

    /// <summary>
    /// Returns a pooled list filled with the array's values in order; it may carry spare capacity
    /// from earlier use.
    /// </summary>
    public List<int> AllocateAndCopyFrom<T>(int[] array)
    {
        List<int> ret = this.AllocateInt();
        ret.AddRange(array);
        return ret;
    }

    public List<short> AllocateAndCopyFrom<T>(short[] array)
    {
        List<short> ret = this.AllocateShort();
        ret.AddRange(array);
        return ret;
    }

    public List<short> AllocateShort()
    {
        return DoAllocate(mListShort);
    }

    public List<int> AllocateInt()
    {
        return DoAllocate(mListInt);
    }

    public List<Vector> AllocateGeom2dVector()
    {
        return DoAllocate(mListGeom2dVector);
    }

    public List<Geometry> AllocateAnimationsGeometry()
    {
        return DoAllocate(mListAnimationsGeometry);
    }

    public List<Symbol> AllocateAnimationsSymbols()
    {
        return DoAllocate(mListAnimationsSymbols);
    }

    public void Free(ref List<short> list)
    {
        DoFree(ref list, mListShort);
    }

    public void Free(ref List<int> list)
    {
        DoFree(ref list, mListInt);
    }

    public void Free(ref List<Vector> list)
    {
        DoFree(ref list, mListGeom2dVector);
    }

    public void Free(ref List<Geometry> list)
    {
        DoFree(ref list, mListAnimationsGeometry);
    }

    public void Free(ref List<Symbol> list)
    {
        DoFree(ref list, mListAnimationsSymbols);
    }

    /// <summary>
    /// Takes the most recently freed list, last in first out, so reused lists keep the capacity
    /// they grew to; an empty stack yields a new list.
    /// </summary>
    private List<T> DoAllocate<T>(List<List<T>> bd)
    {
        List<T> ret = null;
        lock (bd)
        {
            if (bd.Count > 0)
            {
                ret = bd[bd.Count - 1];
                bd.RemoveAt(bd.Count - 1);
            }
            else
            {
                ret = new List<T>();
            }
        }

        return ret;
    }

    /// <summary>
    /// Clears before pooling and nulls the caller's reference; a null list is ignored.
    /// </summary>
    private void DoFree<T>(ref List<T> list, List<List<T>> bd)
    {
        if (list != null)
        {
            list.Clear();
            lock (bd)
            {
                bd.Add(list);
            }
            list = null;
        }
    }

    public override bool GetReservedMemory(out int cpuMem, out int gpuMem)
    {
        cpuMem = 0; gpuMem = 0;
        GetSize(ref cpuMem, mListShort);
        GetSize(ref cpuMem, mListInt);
        GetSize(ref cpuMem, mListGeom2dVector);
        GetSize(ref cpuMem, mListAnimationsGeometry);
        GetSize(ref cpuMem, mListAnimationsSymbols);
        return true;
    }

    /// <summary>
    /// Adds Capacity times SizeOf(T) per pooled list plus one object slot per list reference; for
    /// example, pooled lists of capacity 8 and 16 add 24 times SizeOf(T) plus the outer list's
    /// capacity times SizeOf(object).
    /// </summary>
    private void GetSize<T> (ref int cpuMem, List<List<T>> listOfLists)
    {
        lock (listOfLists)
        {
            int total = listOfLists.Count;
            for (int i = 0; i < total; ++i)
            {
                var list = listOfLists[i];
                cpuMem += list.Capacity * SizeOf(typeof(T));
            }
            cpuMem += listOfLists.Capacity * SizeOf(typeof(object));
        }
    }
}
