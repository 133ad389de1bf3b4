// Stand-in for Unity's (pre-5.5) UnityEngine.Profiler: inert holder, not the real library. Memory figures come
// from the .NET garbage collector.
using System;

namespace UnityEngine
{
    public sealed class Profiler
    {
        public static uint GetTotalAllocatedMemory()
        {
            return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue);
        }
    }
}
