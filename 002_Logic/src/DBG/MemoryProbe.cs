/*
 * Probe whose readings are the managed heap size in megabytes, taken after garbage collection so
 * that unreachable objects are excluded.
 */
using System;

namespace DBG
{
    internal class MemoryProbe : BasicProbe
    {
        public override void Begin()
        {
            GC.Collect();
            base.Begin();
        }
        protected override double GetValue()
        {
            long rawTrackedMemory = GC.GetTotalMemory(true);
            return rawTrackedMemory / 1048576.0;
        }
    }
}
