/*
 * Matches a dot-separated path one name at a time as a traversal reports names with their depths.
 * With a start depth, shallower names are skipped, a mismatch fails and the match is Done once
 * every segment is used. With -1 the match floats and restarts from the first segment on a
 * mismatch. As a struct, each copy keeps its own position.
 */
using System.Collections.Generic;
using System;

namespace Animations
{
// represents search path in ActionScript naming terms (e.g. _root.letters.L1.C11.C11) or quick search pattern (e.g. $/movie_name/Emo????/emoErr)
public struct SearchPath
{
	/// <summary>
	/// The split results are cached per path string and shared by all instances.
	/// </summary>
	private static Dictionary<string, string[]> _cache = new Dictionary<string, string[]>();
	private static string[] _emptyPath = new string[0];
	public static SearchPath Root = new SearchPath(string.Empty, 0);
	
	public string fullPath;
	private string[] mPath;
	
	private int mPos;
	
	private int mBasicDepth;

	public SearchPath(string path) : this(path, -1)
	{}

	public SearchPath(string path, int startDepth)
	{
		fullPath = path;
		
		string[] ret = null;
		if (!_cache.TryGetValue(path, out ret) || ret == null)
		{
		    ret = path.Split(new char[]{'.'});
			_cache.Add(path, ret);
		}
		
		mPath = ret;
		
		
		mPos = 0;
	
		mBasicDepth = startDepth;
		
		// An empty path with a start depth becomes zero segments one level shallower, so the first
		// Step at or below that depth reports Done. Root stays at depth 0.
		if (mBasicDepth != -1 && mPath.Length == 1 && mPath[0] == string.Empty)
		{
			//Do not touch Root!
			//стрёмная конструктия, потому что мне не хочется иметь ссылку на движок (для logger)
			mBasicDepth = Math.Max(0, mBasicDepth - 1);
			mPath = _emptyPath;
		}
	}

	public enum Progress
	{
		InProgress,
		Done,
		Fail
	}
	
    /// <summary>
    /// For "a.b" with depth 2, Step("x",1) is InProgress, Step("a",2) moves on to "b" and
    /// Step("b",3) is Done. When floating, "a" followed by "c" restarts the match, and "c" does not
    /// match "a", so the result stays InProgress.
    /// </summary>
    public Progress Step(string name, int depth)
	{
		if (mBasicDepth != -1)
		{
			if (depth < mBasicDepth)
				return Progress.InProgress;
			
			if (mPos >= mPath.Length)
				return Progress.Done;
			
			if (name != CurName)
				return Progress.Fail;
		}
		else
		{
			if (name != CurName)
			{
				Reset();
				if (name != CurName)
					return Progress.InProgress;
			}
		}
		++mPos;
		if (IsDone)
			return Progress.Done;

		return Progress.InProgress;
	}
	
    private string CurName
    {
        get
        {
            return mPath[mPos];
        }
    }

	private bool IsDone
	{
		get
		{
			return mPos >= mPath.Length;
		}
	}
	
	private void Reset()
	{
		mPos = 0;
	}
	
  	public override string ToString()
    {
        if (mPath == null)
            return "NULL";

        string ret = string.Empty;
        foreach (string s in mPath)
        {
            if (ret != string.Empty)
                ret += '.';
            ret += s;
        }
        return (ret + "(" + mBasicDepth + ")");
    }
    
}
}
