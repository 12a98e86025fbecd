using System;
using System.Runtime.InteropServices;

/// <summary>
/// Base of the pools of reusable memory. Each pool registers itself with ResourcePoolsManager,
/// which ticks it and clears it with the others.
/// </summary>
[ThreadSafe]
public abstract class ResourcePool : IResourcePool
{
    protected ResourcePool()
    {
        ResourcePoolsManager.Instance.Registrate(this);
    }

    public abstract void Clear();

    public virtual bool GetReservedMemory(out int cpuMem, out int gpuMem)
    {
        cpuMem = 0;
        gpuMem = 0;
        return true;
    }

    public virtual void OnTick(float dt)
    {
    }

    /// <summary>
    /// Bytes one value of the type takes in a pooled container: its own size for a value type, a
    /// reference for anything else.
    /// </summary>
    protected static int SizeOf(Type type)
    {
        if (type.IsValueType) {
            try {
                return Marshal.SizeOf(type);
            }
            catch (ArgumentException) {
            }
        }
        return IntPtr.Size;
    }
}
