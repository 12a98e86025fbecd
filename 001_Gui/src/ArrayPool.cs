using System;
using System.Collections.Generic;

/// <summary>
/// Allows you to allocate and free allocated resources as needed, instead of constantly allocating and releasing temporary arrays.
/// </summary>

[ThreadSafe]
public class ArrayPool : ResourcePool
{
	/// <summary>
	/// Keyed by element type, then by exact length: slot N holds only free arrays of length N, and
	/// may be null.
	/// </summary>
	Dictionary<Type, List<List<object>>> mPool = new Dictionary<Type, List<List<object>>>();

	[ThreadSafe]
	private ArrayPool() { }
	/// <summary>
	/// One pool per thread; the null initializer runs only once, so Instance creates each thread's
	/// pool on first use.
	/// </summary>
	[ThreadStatic]
	static ArrayPool _Instance = null;
	[ThreadSafe]
	public static ArrayPool Instance { get { if (_Instance == null)
			{
				_Instance = new ArrayPool();
			}return _Instance; } }
	[ThreadSafe]
	public T[] Allocate<T>(int size)
	{
		// Last object in the list, it will be removed if found.
		object obj = null;

		List<List<object>> arrayList = null;
		if (mPool.TryGetValue(typeof(T), out arrayList))
		{
			// Pads slots up to index size, so even a miss grows the list to size+1 entries.
			while (arrayList.Count <= size)
			{
				arrayList.Add(null); // total hack
			}
			List<object> subList = arrayList[size];
			if (subList != null && subList.Count > 0)
			{
				obj = subList[subList.Count - 1];
				subList.RemoveAt(subList.Count - 1);
			}
		}
		// A reused array keeps its previous contents; nothing clears it.
		T[] ret = obj as T[];
		if (ret != null)
		{
			return ret;
		}
		else
		{
			T[] array = new T[size];
			return array;
		}
	}
	/// <summary>
	/// Allocate shorthand method for copying a list into an array.
	/// </summary>
	[ThreadSafe]
	public T[] AllocateAndCopyFrom<T>(List<T> list)
	{
		T[] array = Allocate<T>(list.Count);
		list.CopyTo(array);
		return array;
	}

	[ThreadSafe]
	public void Free<T>(ref T[] array)
	{
		if (array != null)
		{
			int size = array.Length;

			Type arrayType = typeof(T);
			// find the arraylist of list of size "size"
			List<List<object>> arrayList = null;
			if (!mPool.TryGetValue(arrayType, out arrayList))
			{
				arrayList = new List<List<object>>();
				mPool[arrayType] = arrayList;
			}

			while (arrayList.Count <= size)
			{
				arrayList.Add(null);
			}
			if (arrayList[size] == null)
			{
				arrayList[size] = new List<object>();
			}
			arrayList[size].Add(array);

			// Nulls the caller's reference; an array freed twice would be handed out twice.
			array = null;
		}
	}

	[ThreadSafe]
	public override void Clear()
	{
		mPool = new Dictionary<Type, List<List<object>>>(); // garbage that needs to occur
	}

	[ThreadSafe()]
	public override bool GetReservedMemory(out int cpuMem, out int gpuMem)
	{
		cpuMem = 0;
		gpuMem = 0;
		int listOverhead = SizeOf(typeof(List<object>));
		int typeOverhead = SizeOf(typeof(Type));
		foreach (var poolKeyValuePair in mPool)
		{
			List<List<object>> arrays = poolKeyValuePair.Value;
			Type arrayType = poolKeyValuePair.Key;
			int elementSize = SizeOf(arrayType);

			int lArraysCount = arrays.Count;
			for (int i = 0; i < lArraysCount; i++)
			{
				List<object> internalList = arrays[i];
				if (internalList != null)
				{
					// Count all pooled arrays of this size/type
					int lInternalListCount = internalList.Count;
					for (int j = 0; j < lInternalListCount; j++)
					{
						if (internalList[j] is Array)
						{
							var a = internalList[j] as Array;
							// Two pooled arrays of length 10 with element size 4 add 80.
							cpuMem += a.Length * elementSize;
						}
					}
					// Count unpooled internal list array capacities of this size/type
					cpuMem += internalList.Capacity * listOverhead;
				}
			}

			// Count all arrays and hte arrays that hold them...
			cpuMem += listOverhead + typeOverhead;
		}

		return true;
	}
}
