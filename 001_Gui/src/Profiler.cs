using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Times method bodies: MethodIn at the start, MethodOut at the end; each pair logs the method
/// and its time. The calls are compiled in only with the PROFILER symbol.
/// </summary>
public static class Profiler
{
    [ThreadStatic] private static Stack<long> mStarts;

    [Conditional("PROFILER")]
    public static void MethodIn()
    {
        if (mStarts == null)
            mStarts = new Stack<long>();
        mStarts.Push(Stopwatch.GetTimestamp());
    }

    [Conditional("PROFILER")]
    public static void MethodOut()
    {
        if (mStarts == null || mStarts.Count == 0)
            return;
        double ms = (Stopwatch.GetTimestamp() - mStarts.Pop()) * 1000.0 / Stopwatch.Frequency;
        var method = new StackFrame(1).GetMethod();
        Log.d("Profiler: {0}.{1} {2:0.###} ms", method.DeclaringType != null ? method.DeclaringType.Name : "?", method.Name, ms);
    }
}
