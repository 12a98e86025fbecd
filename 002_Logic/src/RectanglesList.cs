/*
 * Packs rectangles into a square of side mSize using horizontal shelves. Each line is a strip with
 * a power-of-two height that is filled left to right. Request picks a line, splitting an empty one
 * in halves when the request is much shorter, and returns a region handle. Release or Clear frees
 * regions, but a line only regains width from its right end, and split lines are not joined again
 * until Clear.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Class to manage allocated areas inside of square area.
/// The allocation strategy is just put in in the first place
/// where two partitions can be created. Max size of the partition
/// is 2**n.
/// </summary>

public class RectanglesList
{
	public RectanglesList(int size)
	{
		mSize = size;
		Clear();
	}

	/// <summary>
	/// True only while no line has been split. After any split it stays false even when every
	/// region is released, until Clear.
	/// </summary>
	public bool IsEmpty {
		get
		{
			return mLines.Count == 1 && mLines[0].size == mSize;
		}
	}
	
	public bool IsReleased {
		get
		{
			return mTotalAllocations == 0;
		}
	}

	/// <summary>
	/// Invalidates every outstanding handle. ToArray is needed because MarkFree removes entries
	/// from the list being iterated.
	/// </summary>
	public void Clear()
	{
		foreach(LineInfo bs in mLines)
			foreach(RegionInfoInternal alloc in bs.regions.ToArray())
				alloc.MarkFree();
		
		mLines.Clear();
		
		mLines.Add(new LineInfo(mSize, 0));
		mTotalAllocations = 0;
	}

	/// <summary>
	/// The constructor is protected, so handles come only from Request. After release, IsValid is
	/// false and Rect gives Rect.Empty.
	/// </summary>
	public class RegionInfo
	{
		protected RegionInfo(int xPos, int yPos, int width, int height)
		{
			this.isUsed = true;
			this.xPos = xPos;
			this.yPos = yPos;
			this.width = width;
			this.height = height;
		}
		public bool IsValid {
			get {
				return isUsed;
			}
		}
		public int Width {
			get {
				return width;
			}
		}
		public int Height {
			get {
				return height;
			}
		}
		
		public int X {
			get {
				return xPos;
			}
		}
		public int Y {
			get {
				return yPos;
			}
		}
		
		public Geom2d.Rect Rect {
			get
			{
				if(isUsed)
				{
					return new Geom2d.Rect(xPos, yPos, width, height);
				}
				else
				{
					return Geom2d.Rect.Empty;
				}
			}
		}

		protected bool isUsed;
		protected int xPos;
		protected int yPos;
		protected int width;
		protected int height;
	}

	private class RegionInfoInternal : RegionInfo
	{
		public RegionInfoInternal(RectanglesList belongsTo, LineInfo line, int xPos, int width, int height) : base(xPos, line.extentY, width, height)
		{
			this.line = line;
			this.belongsTo = belongsTo;
		}
		
		/// <summary>
		/// Pops freed regions only from the end of the line, so freeing a middle region returns no
		/// width until every region after it is freed too. Clearing line makes a second call leave
		/// the line alone.
		/// </summary>
		public void MarkFree()
		{
			isUsed = false;
			
			if(line != null)
			{
				while(line.regions.Count > 0 && !line.regions[line.regions.Count - 1].IsValid)
				{
					line.used -= line.regions[line.regions.Count - 1].width;
					line.regions.RemoveAt(line.regions.Count - 1);
				}
				line = null;
			}
		}
		
		public RectanglesList Owner {
			get {
				return belongsTo;
			}
		}
		
		private LineInfo line;
		protected RectanglesList belongsTo;
	}
	
	/// <summary>
	/// size is the line height, used is the x where the next region starts, and extentY is the
	/// line's top y.
	/// </summary>
	private class LineInfo
	{
		public int size;
		public int used;
		public int extentY;
		public List<RegionInfoInternal> regions;
		
		public LineInfo(int size, int extentY)
		{
			this.size = size;
			this.used = 0;
			this.extentY = extentY;
			this.regions = new List<RegionInfoInternal>();
		}
		
		public RegionInfoInternal AddRegion(RectanglesList owner, int width, int height)
		{
			RegionInfoInternal alloc = new RegionInfoInternal(owner, this, used, width, height);
			used += width;
			regions.Add(alloc);
			return alloc;
		}
	}

	public RegionInfo Request(int width, int height)
	{
		// The rounded height decides which lines fit, while the region itself keeps the exact
		// height.
		int desiredHeightSize = NextPowerOf2(height);
		int emptyLine = -1;
		int nonemptyLine = -1;
		// try to add to the first notempty line which would fit the allocation
		for(int i = 0, cnt = mLines.Count; i < cnt; ++i)
		{
			// emptyLine is the smallest unused line that is tall enough. nonemptyLine is the
			// smallest tall-enough line with mSize - used width left, and it may be the same line.
			if(mLines[i].used == 0 && mLines[i].size >= desiredHeightSize)
			{
				if(emptyLine == -1 || mLines[emptyLine].size > mLines[i].size)
					emptyLine = i;
			}
			
			if(mLines[i].size >= desiredHeightSize && mSize - mLines[i].used >= width)
			{
				if(nonemptyLine == -1 || mLines[nonemptyLine].size > mLines[i].size)
					nonemptyLine = i;
			}
		}
		
		// ok, nothing is found, return no result
		if(nonemptyLine == -1)
			return null;
		
		// try to split the empty line into two
		if(emptyLine != -1 && mLines[emptyLine].size >= 2*desiredHeightSize && mLines[nonemptyLine].size >= 2*desiredHeightSize)
		{
			// Halves the empty line, keeping the top half in place and inserting the bottom half
			// after it. For example, size 8 with height 3 (rounded to 4) gives lines of 4 at y 0
			// and y 4, and the region goes in the first.
			while(mLines[emptyLine].size >= 2*desiredHeightSize)
			{
				mLines[emptyLine] = new LineInfo(mLines[emptyLine].size/2, mLines[emptyLine].extentY);
				LineInfo line = new LineInfo(mLines[emptyLine].size, mLines[emptyLine].extentY + mLines[emptyLine].size);
				mLines.Insert(emptyLine + 1, line);
			}
			nonemptyLine = emptyLine;
		}
		
		RegionInfoInternal reg = mLines[nonemptyLine].AddRegion(this, width, height);
		mTotalAllocations++;
		
		return reg;
	}

	/// <summary>
	/// Ignores null, foreign and already freed handles, so the allocation count drops once per
	/// region.
	/// </summary>
	public void Release(RegionInfo regionInfo)
	{
		RegionInfoInternal regInfo = regionInfo as RegionInfoInternal;
		if(regInfo != null && regInfo.Owner == this && regInfo.IsValid)
		{
			regInfo.MarkFree();
			mTotalAllocations--;
		}
	}

	private int NextPowerOf2(int n)
	{
		// Recurses on the rounded-up half: 5 gives 2*NP(3), which is 2*2*NP(2), which is 8.
		if(n <= 1)
			return 1;
		return 2*NextPowerOf2((n+1)/2);
	}

	/// <summary>
	/// Runs the randomized test for sizes 1 to 512, reporting progress as the sum of sizes done
	/// over 1024 before each, and stops at the first failing size.
	/// </summary>
	public static bool RunUnitTest(Action<float> onProgress)
	{
		float max = 1024;
		int done = 0;
		for(int i = 0; i < 10; ++i)
		{
			int size = 1 << i;
			onProgress(done/max);
			done += size;
			if(!RunUnitTest(size))
			{
				Debug.LogError(size);
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// About 80% of steps request a region with up to nine tries, and the rest release the head of
	/// allocations. tester records each cell's owner id, so any overlap, or a release that finds
	/// another id, fails the test.
	/// </summary>
	private static bool RunUnitTest(int size)
	{
		RectanglesList list = new RectanglesList(size);
		int[,] tester = new int[size, size];
		for(int x = 0; x < size; ++x)
			for(int y = 0; y < size; ++y)
				tester[x, y] = -1;
		
		int regionsCount = 0;
		IndexedList<RegionInfo> allocations = new IndexedList<RegionInfo>();
		
		for(int cnt = 0; cnt < size*5; ++cnt)
		{
			if(UnityEngine.Random.value > 0.2f)
			{
				// allocate
				for(int trie = 1; trie < 10; ++trie)
				{
					int w = UnityEngine.Random.Range((int)(0.1f*size) + 1, size);
					int h = UnityEngine.Random.Range((int)(0.1f*size) + 1, size);
					RegionInfo rg = list.Request(w, h);
					if(rg != null)
					{
						// store it
						int randomPos = UnityEngine.Random.Range(0, regionsCount);
						int start = allocations.Head();
						int i;
						for(i = 0; i < randomPos; ++i)
							start = allocations.Next(start);
						
						int newIndx = allocations.AddAfter(rg, start);

						for(int x = rg.X; x < rg.X + rg.Width; ++x)
						{
							for(int y = rg.Y; y < rg.Y + rg.Height; ++y)
							{
								if(tester[x, y] != -1)
									return false;
								tester[x, y] = newIndx;
							}
						}
						break;
					}
				}
			} else
			{
				// release
				int first = allocations.Head();
				if(first != -1)
				{
					RegionInfo rg = allocations[first];
					allocations.Remove(first);
					
					for(int x = rg.X; x < rg.X + rg.Width; ++x)
					{
						for(int y = rg.Y; y < rg.Y + rg.Height; ++y)
						{
							if(tester[x, y] != first)
								return false;
							tester[x, y] = -1;
						}
					}
					
					list.Release(rg);
				}
				
			}
			
		}

		// Releases every remaining region with the same per-cell check.
		while(allocations.Head() != -1)
		{
			// release
			int first = allocations.Head();
			RegionInfo rg = allocations[first];
			allocations.Remove(first);
			
			for(int x = rg.X; x < rg.X + rg.Width; ++x)
			{
				for(int y = rg.Y; y < rg.Y + rg.Height; ++y)
				{
					if(tester[x, y] != first)
						return false;
					tester[x, y] = -1;
				}
			}
			
			list.Release(rg);
		}
		
		list.Clear();
		return true;
	}

	private int mSize;
	private List<LineInfo> mLines = new List<LineInfo>();
	private int mTotalAllocations;
}
