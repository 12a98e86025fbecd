/*
 * Keeps static screen metrics for the GUI. Update copies the current Screen size into cached
 * fields and rebuilds the global camera transform. Every other getter reads those cached values,
 * so they stay 0 and identity until Update has run. Layout scales a 2048x1536 design space by
 * AvRatio, and the HD switch chooses how widget positions are rounded.
 */
using System;

using UnityEngine;

using Animations;
using Geom2d;

// current screen metrics
public class GuiScreenInfo
{
	//------------------
	
	public static void Update()
	{
		mCurWidth = Screen.width;
		mCurHeight = Screen.height;
		// Unary minus binds before the integer division, so an odd width truncates toward zero:
		// 1335 gives -667.
		mCurGlobalCameraTransform = Matrix2D.TRS( -Screen.width/2, Screen.height/2, 0, 1, -1 );
		mWasInitialized = true;
	}

	//------------------

    public const float TARGET_SCREEN_WIDTH = 2048.0f;
    public const float TARGET_SCREEN_HEIGHT = 1536.0f;

    public const int HD_SCREEN_WIDTH = 1334;
    public const int HD_SCREEN_HEIGHT = 750;
    public const int HD_SCREEN_DPI = 200;

    static private bool	isHd = true;
	private static int mCurWidth = 0;
	private static int mCurHeight = 0;
	
	private static Matrix2D	mCurGlobalCameraTransform = Matrix2D.identity;	
	private static bool mWasInitialized = false;

    public static bool IsHd()
    {
    	return isHd;
    }

	public static bool IsHdText()
	{
		return IsHd();
	}

    /// <summary>
    /// Outside HD mode, clears the lowest bit so positions land on even values: 7 becomes 6, and -3
    /// becomes -4.
    /// </summary>
    public static int RoundWidgetPos(int val)
    {
        if (isHd)
            return val;

        return val = val & (~1);
    }

    public static float RoundWidgetPos(float val)
    {
        if (isHd)
            return (float)Mathf.Round((float)val);

        // Halving, rounding and doubling snaps to the nearest even whole number: 7.4 becomes 3.7,
        // rounds to 4, then doubles to 8.
        val = (float)Mathf.Round((float)val * 0.5f) * 2;
        return val;
    }
	
	//------------------
	
	public static int Width
	{
		get { return mCurWidth; }
	}
	
	public static int Height
	{
		get { return mCurHeight; }
	}
	
	/// <summary>
	/// Picks the tighter axis. At 1334x750 the ratios are 0.651 and 0.488, so 0.488 is used and
	/// VirtualSize becomes about 2732x1536, keeping the full design height. Before Update has run,
	/// Width and Height are 0, so this returns 0.
	/// </summary>
	public static float AvRatio()
	{
		return Math.Min( Width / TARGET_SCREEN_WIDTH, Height / TARGET_SCREEN_HEIGHT );
	}
	
	public static Matrix2D Local2GlobalTransform()
	{
		float aspect = AvRatio();
		return Matrix2D.Scale( aspect, aspect );
	}

	//--------------------
	
	public static Vector ActualSize()
    {
        return new Vector(Width, Height);
    }

	public static Vector VirtualSize()
	{
		return ActualSize() / AvRatio();
	}
	
	public static Geom2d.Rect VirtualRect()
    {
        return new Geom2d.Rect(Vector.Zero, VirtualSize());
    }
	
	//------------------
	
	public static float Aspect()
	{
		return (float)Width / (float)Height;
	}

	//------------------
	
	public static void SetHD( bool isHD )
	{
		isHd = isHD;
	}
	
	public static Matrix2D GlobalCameraTransform { get { return mCurGlobalCameraTransform; } }
}
