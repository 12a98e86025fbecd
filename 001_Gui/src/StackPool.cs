/*
 * Keeps a separate pool of reusable stacks for each of the four stack kinds, so callers can reuse
 * cleared stacks instead of creating new ones. Each Allocate method takes the most recently freed
 * stack from its list, or makes a new one when the list is empty. Each Free clears the stack, adds
 * it to its list and nulls the caller's variable. The instance is per thread, so a stack freed on
 * another thread joins that thread's pool.
 */
using System;
using System.Collections.Generic;

internal class StackPool : ResourcePool
{
	private List<StackBool> mStackBool = new List<StackBool>();
	private List<StackVector2D> mStackVector2D = new List<StackVector2D>();
	private List<StackMatrix2D> mStackMatrix2D = new List<StackMatrix2D>();
	private List<StackOfWidgets> mStackWidget = new List<StackOfWidgets>();

	[ThreadSafe]
	private StackPool() { }

	/// <summary>
	/// ThreadStatic gives each thread its own pool, which Instance creates on that thread's first
	/// access.
	/// </summary>
	[ThreadStatic]
	static StackPool _Instance = null;
	[ThreadSafe]
	public static StackPool Instance { get { if (_Instance == null) { _Instance = new StackPool(); } return _Instance; } }

	[ThreadSafe]
	public StackBool AllocateBool() { return DoAllocate(mStackBool); }
	[ThreadSafe]
	public void Free(ref StackBool stack) { DoFree(mStackBool, ref stack); }

	[ThreadSafe]
	public StackVector2D AllocateVector2D() { return DoAllocate(mStackVector2D); }
	[ThreadSafe]
	public void Free(ref StackVector2D stack) { DoFree(mStackVector2D, ref stack); }

	[ThreadSafe]
	public StackMatrix2D AllocateMatrix2D() { return DoAllocate(mStackMatrix2D); }
	[ThreadSafe]
	public void Free(ref StackMatrix2D stack) { DoFree(mStackMatrix2D, ref stack); }

	[ThreadSafe]
	public StackOfWidgets AllocateWidget() { return DoAllocate(mStackWidget); }
	[ThreadSafe]
	public void Free(ref StackOfWidgets stack) { DoFree(mStackWidget, ref stack); }
	
	[ThreadSafe]
	private T DoAllocate<T>(List<T> stackList) where T : new()
	{
		var count = stackList.Count;
		if (count > 0)
		{
			T obj = stackList[count - 1];
			stackList.RemoveAt(count - 1);
			return obj;
		}
		// For class types the default is null, so a new instance is created.
		return default(T) == null ? (T)Activator.CreateInstance(typeof(T)) : default(T);
	}

	[ThreadSafe]
	private void DoFree<T>(List<T> stackList, ref T stack) where T : IBaseFastStack
	{
		if (stack != null)
		{
			// Clearing here means the next caller always gets an empty stack.
			stack.Clear();
			stackList.Add(stack);
			// Resetting the caller's variable keeps it from using a stack that is now pooled.
			stack = default(T);
		}
	}

	[ThreadSafe]
	public override void Clear()
	{
		mStackBool.Clear();
		mStackVector2D.Clear();
		mStackMatrix2D.Clear();
		mStackWidget.Clear();
	}

	[ThreadSafe()]
	public override bool GetReservedMemory(out int cpuMem, out int gpuMem)
	{
		cpuMem = 0;
		gpuMem = 0;
		return true;
	}
} // END class StackPool
