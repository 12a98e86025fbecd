using System;
using System.Collections.Generic;

/// <summary>
/// Work that other threads queue for the render thread (mesh refreshes, texture and material
/// frees): each owner registers its processing once, and Run calls all of them, in the order
/// registered, before rendering.
/// </summary>
[ThreadSafe]
public static class DeferredWorkCollector
{
    private static readonly List<Action> mWork = new List<Action>();

    public static void Registrate(Action work)
    {
        lock (mWork)
        {
            mWork.Add(work);
        }
    }

    public static void Run()
    {
        Action[] work;
        lock (mWork)
        {
            work = mWork.ToArray();
        }
        foreach (Action action in work)
            action();
    }
}
