/*
 * A doubly linked list held in a List of elements, where each entry is addressed by an integer id
 * equal to its slot and -1 means no element. Removed slots go on a free list, and the most
 * recently freed id is reused first. Ids of live entries never change, and the list is walked with
 * Head or Tail and Next or Previous.
 */
using System.Collections.Generic;

public class IndexedList<TData> where TData : class
{
	public IndexedList()
	{
		Clear();
	}

	public void Clear()
	{
		mCount = 0;
		nHead = -1;
		nTail = -1;
		vList.Clear();
		vFreeIds.Clear();
	}

	public int AddFirst(TData data)
	{
		return AddAfter(data, -1);
	}

	public int AddLast(TData data)
	{
		return AddAfter(data, nTail);
	}

	/// <summary>
	/// Passing -1 inserts at the head; otherwise nPreviousId must name a live element. The new
	/// entry takes over that element's old successor and becomes the tail when it is inserted after
	/// the old tail.
	/// </summary>
	public int AddAfter(TData data, int nPreviousId)
	{
		mCount++;
		int nId;
		Element element;
		
		if (vFreeIds.Count > 0)
		{
			nId = vFreeIds[vFreeIds.Count - 1];
			vFreeIds.RemoveAt(vFreeIds.Count - 1);
			
			element = vList[nId];
			element.data = data;
			element.nPrevious = -1;
			element.nNext = -1;
		} else
		{
			nId = vList.Count;
			element = new Element(data);
			vList.Add(element);
		}
		
		if (nPreviousId == -1)
		{
			// first element or only after the head
			if (nHead != -1)
			{
				vList[nHead].nPrevious = nId;
			}
			element.nNext = nHead;
			element.nPrevious = -1;
			element.bInitialized = true;
			nHead = nId;
			if (nTail == -1)
			{
				// set the tail
				nTail = nHead;
			}
		} else
		{
			// consequent element
			element.nPrevious = nPreviousId;
			element.nNext = vList[nPreviousId].nNext;
			element.bInitialized = true;
			vList[element.nPrevious].nNext = nId;
			if (element.nNext != -1)
			{
				vList[element.nNext].nPrevious = nId;
			}
			if (nTail == nPreviousId)
			{
				// new tail
				nTail = nId;
			}
		}

		return nId;
	}

	/// <summary>
	/// Head and tail are fixed first, then the neighbours are relinked. Removing B from A-B-C sets
	/// A's next to C and C's previous to A.
	/// </summary>
	public void Remove(int nElementId)
	{
		Element element = vList[nElementId];

		// the new link lost
		if (nHead == nElementId)
		{
			nHead = element.nNext;
		} else
		{
			vList[element.nPrevious].nNext = element.nNext;
		}
		if (nTail == nElementId)
		{
			nTail = element.nPrevious;
		} else
		{
			vList[element.nNext].nPrevious = element.nPrevious;
		}

		element.nNext = -1;
		element.nPrevious = -1;
		element.bInitialized = false;
		vFreeIds.Add(nElementId);
		mCount--;
	}

	// Move nElement after nAfterThis (-1 to move it in the head)
	public bool MoveAfter(int nElement, int nAfterThis)
	{
		if (nElement == nAfterThis || nAfterThis == vList[nElement].nPrevious)
		{
			return false;
		}
		Element element = vList[nElement];
		Remove(nElement);
		int nNewIndex = AddAfter(element.data, nAfterThis);
		return true;
	}

	public int Head()
	{
		return nHead;
	}

	public int Tail()
	{
		return nTail;
	}

	public int Next(int nId)
	{
		return vList[nId].nNext;
	}

	public int Previous(int nId)
	{
		return vList[nId].nPrevious;
	}

	public TData this[int index]
	{
		get
		{
			return vList[index].data;
		}
		set
		{
			vList[index].data = value;
		}
	}

	public int Count()
	{
		return mCount;
	}

	public int Capacity()
	{
		return vList.Capacity;
	}

	class Element
	{
		public Element(TData data)
		{
			nPrevious = -1;
			nNext = -1;
			this.data = data;
			bInitialized = false;
		}

		public int nPrevious;
		public int nNext;
		public TData data;
		public bool bInitialized;
	}

	int mCount;
	int nHead;
	int nTail;
	List<Element> vList = new List<Element>();
	List<int> vFreeIds = new List<int>();
};
