/*
 * Keeps a shared stack of cleared List<T> instances per element type so callers reuse lists
 * instead of allocating; Allocate pops or creates, Free clears and pushes, both under a lock on
 * the backing list.
 */
using System.Collections.Generic;

public class ListPool<T> : ResourcePool
{
    private List<List<T>> mData = new List<List<T>>();

    public static ListPool<T> Instance = new ListPool<T>();

    public override void Clear()
    {
        lock (mData)
        {
            mData.Clear();
        }
    }

    public override bool GetReservedMemory(out int cpuMem, out int gpuMem)
    {
        gpuMem = 0;
        cpuMem = 0;
        lock (mData)
        {
            int total = mData.Count;
            for (int i = 0; i < total;++i)
            {
                var list = mData[i];
                // Counts four bytes per capacity slot whatever T is, plus one object-sized slot
                // per pooled list reference.
                cpuMem += list.Capacity * 4;
            }
            cpuMem += mData.Capacity * SizeOf(typeof(object));
        }
        return true;
    }

    // allocate new one if none!
    public List<T> Allocate()
    {
        lock (mData)
        {
            int last = mData.Count - 1;
            if (last >= 0)
            {
                List<T> ret = mData[last];
                mData.RemoveAt(last);
                return ret;
            }
        }
        return new List<T>();
    }

    public List<T> AllocateAndCopyFrom(T[] array)
    {
        List<T> ret = Allocate();
        ret.AddRange(array);
        return ret;
    }

    /// <summary>
    /// Nulls the caller's reference after pooling, so the freed list is not reached through it;
    /// null input does nothing.
    /// </summary>
    public void Free(ref List<T> list)
    {
        if (list != null)
        {
            list.Clear();
            lock (mData)
            {
                mData.Add(list);
            }
            list = null;
        }
    }
}
