/*
 * Stores a square grid of booleans as a quadtree so that uniform blocks collapse into one node.
 * The constructor builds a full tree from a row-major table, one leaf per cell, then Simplify
 * merges equal siblings bottom-up; At walks down from the root to the cell. Nodes come from and
 * return to a static pool shared by all instances, so after Release the instance must not be
 * queried. Each level halves the side, so the size must be a power of two.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Quadtree storing boolean flags. Good for grids.
/// </summary>

internal class Flags2DArray
{
	static List<Node> pool = new List<Node>();
	
	int mSize;
	Node root;
	
	public Flags2DArray(int size, bool[] table) {
		mSize = size;
		root = BuildNode(0, 0, size, table);
		root.Simplify();
	}
	
	static Flags2DArray()
	{
		RunUnitTest();
	}

	/// <summary>
	/// Leaves hold 1 for true or -1 for false, and 0 marks an inner node. Its children cover lt (x
	/// and y below half), rt (x at or above half), rb (both at or above half) and lb (y at or above
	/// half).
	/// </summary>
	private class Node
	{
		public sbyte value;
		public Node lt;
		public Node rt;
		public Node rb;
		public Node lb;
		
		public Node()
		{
		}
		
		/// <summary>
		/// The sum is exactly 4 or -4 only when all four children ended as leaves with the same
		/// sign, and then this node becomes that leaf. A mixed sum such as 1+1+1-1 = 2, or any
		/// inner child, keeps the split.
		/// </summary>
		public void Simplify() {
			if(value != 0)
				return;
			
			lt.Simplify();
			rt.Simplify();
			rb.Simplify();
			lb.Simplify();
			
			int val = lt.value + rt.value + rb.value + lb.value;
			if(val == -4 || val == 4) {
				value = lt.value;
				
				FreeNode(lt);
				lt = null;
				
				FreeNode(rt);
				rt = null;
				
				FreeNode(rb);
				rb = null;
				
				FreeNode(lb);
				lb = null;
			}
		}
		
		/// <summary>
		/// Coordinates are relative to this node. For example, with size 4 the cell (3,1) goes to
		/// rt as (1,1) with size 2.
		/// </summary>
		public sbyte ValueAt(int x, int y, int size) {
			if(value != 0)
				return value;
			
			int half = size / 2;
			if(x < half) {
				if(y < half)
					return lt.ValueAt(x, y, half);
				else
					return lb.ValueAt(x, y - half, half);
			} else {
				if(y < half)
					return rt.ValueAt(x - half, y, half);
				else
					return rb.ValueAt(x - half, y - half, half);
			}
		}
	}
	
	Node BuildNode(int x, int y, int size, bool[] table) {
		Node node = GetNode();

		if(size == 1) {
			node.value = (sbyte)(table[x + y * mSize] ? 1 : -1);
		} else {
			int half = size >> 1;
			node.value = 0;
			node.lt = BuildNode(x, y, half, table);
			node.rt = BuildNode(x + half, y, half, table);
			node.rb = BuildNode(x + half, y + half, half, table);
			node.lb = BuildNode(x, y + half, half, table);
		}
		
		return node;
	}
	
	public bool At(int x, int y) {
		sbyte value = root.ValueAt(x, y, mSize);
		return value > 0;
	}

	static Node GetNode() {
		int cnt = pool.Count;
		if(cnt > 0) {
			Node node = pool[cnt - 1];
			pool.RemoveAt(cnt - 1);
			return node;
		}
		return new Node();
	}
	
	static void FreeNode(Node node) {
		node.value = 0;
		node.lb = null;
		node.lt = null;
		node.rb = null;
		node.rt = null;
		pool.Add(node);
	}
	
	static void RunUnitTest() {
		
		for(int i = 0; i < 10; ++i)
		{
			int size = 1 << i;
			bool[] table = new bool[size*size];
			System.Random r = new System.Random(777);
			for(int j = 0; j < table.Length; ++j)
				table[j] = (r.Next() % 2) == 0;
			
			Flags2DArray test = new Flags2DArray(size, table);
			for(int y = 0; y < size; ++y)
				for(int x = 0; x < size; ++x) {
					if(test.At(x, y) != table[x + y*size]) {
						bool check = test.At(x, y);
					}
				}
			
			test.Release();
		}
		Log.d("Flags2DArray UT is done");
	}
	
	public void Release()
	{
		Release(ref root);
	}
	
	/// <summary>
	/// Children are released before FreeNode clears the links that reach them.
	/// </summary>
	private void Release(ref Node node)
	{
		if(node != null)
		{
			Release(ref node.lb);
			Release(ref node.lt);
			Release(ref node.rb);
			Release(ref node.rt);
			FreeNode(node);
		}
	}
}
