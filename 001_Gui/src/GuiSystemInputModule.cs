/*
 * Turns Unity touch and mouse input into one gesture stream for the GUI. Each frame, Process
 * collects pointer positions and reduces them to a center and an extent. A three-state machine
 * then sends Begin, Hold, Move, Break and End touches through Gui.GuiSystem.SendTouch. The left
 * mouse button acts as one finger, and a right-button drag imitates a two-finger pinch. Awake
 * converts the hold and move thresholds from millimetres to pixels once. lastTouches keeps the
 * previous frame's points so that End can report where the gesture stopped.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Geom2d;
using Logic;
using static Config;
using Gui;

public class GuiSystemInputModule : BaseInputModule
{
    /// <summary>
    /// Gesture phase: None has no pointer down, Holding means the pointer stays near the anchor,
    /// and Moving means it has left the anchor.
    /// </summary>
    private enum State
    {
        None,
        Holding,
        Moving
    }

    private State state = State.None;
    /// <summary>
    /// Seconds spent inside the move-to-hold radius while Moving; it is reset whenever the pointer
    /// leaves that radius.
    /// </summary>
    private float holdTime = 0f;
    private float holdExt = 0f;
    private Vector[] lastTouches = new Vector[0];
    /// <summary>
    /// Anchor center and extent that the pointer is measured against; only Begin and large moves in
    /// Moving set them.
    /// </summary>
    private Vector holdPos = Vector.Empty;

    /// <summary>
    /// These start at float.Epsilon and hold real pixel values only after Awake has run.
    /// </summary>
    private static float holdToMove_Distance = float.Epsilon;
    private static float moveToHold_Distance = float.Epsilon;
    private static float moveToHold_HoldTime = float.Epsilon;
    private static UnityEngine.Vector3 mouseTouchPivot = UnityEngine.Vector3.zero;

    public bool IsEnabled { get; set; }

    protected override void Awake()
    {
        IsEnabled = true;
         // Runs before the thresholds are computed, since MmToPx reads GuiScreenInfo.Width.
         GuiScreenInfo.Update();

        holdToMove_Distance = MmToPx(2);
        moveToHold_Distance = MmToPx(2);
        moveToHold_HoldTime = 0.1f;
    }

    public override bool ShouldActivateModule()
    {
        // Lets outside code switch this module off without removing it from the EventSystem.
        return base.ShouldActivateModule() && IsEnabled;
    }

    public override void Process()
    {
        Vector[] touches = GetTouches();
        Vector center = ComputeCenter(touches);
        float extent = ComputeExtent(center, touches);

        int tsz = touches.Length;
        int lts = lastTouches.Length;
        switch (state)
        {
            case State.None:
                if (tsz > 0)
                {
                    holdTime = 0f;
                    holdPos = center;
                    holdExt = extent;
                    // Begin carries the first frame's points, which also become the anchor for
                    // hold detection.
                    SendTouch(TouchType.Begin, touches);
                    state = State.Holding;
                }
                break;
            case State.Holding:
                if (tsz < 1)
                {
                    // The current list is empty here, so End reports the previous frame's points.
                    SendTouch(TouchType.End, lastTouches);
                    state = State.None;
                }
                else if (tsz != lts && lts > 0)
                {
                    // A change in finger count sends Break and keeps the state and anchor as they
                    // are.
                    SendTouch(TouchType.Break, touches);
                }
                else if (Vector.Distance(holdPos, center) + Mathf.Abs(holdExt - extent) >= holdToMove_Distance)
                {
                    SendTouch(TouchType.Move, touches);
                    state = State.Moving;
                }
                else
                {
                    SendTouch(TouchType.Hold, touches);
                }
                break;
            case State.Moving:
                if (tsz < 1)
                {
                    SendTouch(TouchType.End, lastTouches);
                    state = State.None;
                }
                else if (tsz != lts && lts > 0)
                {
                    SendTouch(TouchType.Break, touches);
                }
                else if (Vector.Distance(holdPos, center) + Mathf.Abs(holdExt - extent) <= moveToHold_Distance)
                {
                    // The pointer must stay within the radius for 0.1 s of accumulated frame time
                    // before Moving falls back to Holding.
                    holdTime += Time.deltaTime;
                    if (holdTime >= moveToHold_HoldTime)
                    {
                        SendTouch(TouchType.Hold, touches);
                        state = State.Holding;
                    }
                    else
                    {
                        SendTouch(TouchType.Move, touches);
                    }
                }
                else
                {
                    // Moving beyond the radius re-anchors at the current point. Stillness is
                    // therefore measured from the last large move.
                    holdTime = 0f;
                    holdPos = center;
                    holdExt = extent;
                    SendTouch(TouchType.Move, touches);
                }
                break;
        }

        lastTouches = touches;
    }

    private static Vector[] GetTouches()
    {
        Geom2d.Vector[] touches = null;
        // While the on-screen keyboard is shown, no touches are reported, so any active gesture
        // ends.
        if(!UnityEngine.TouchScreenKeyboard.visible)
        {
            if(Input.touchCount > 0)
            {
                touches = new Vector[Input.touchCount];
                for(int i = 0, isz = Input.touchCount; i < isz; i++)
                {
                    UnityEngine.Touch touch = Input.GetTouch(i);
                    float x = touch.position.x;
                    float y = touch.position.y;
                    // The y axis is flipped so positions are measured from the top of the screen.
                    touches[i] = new Vector(x, GuiScreenInfo.Height - y);
                }
            }
            else if(Input.GetMouseButton(0))
            {
                touches = new Vector[1];
                touches[0] = new Vector(Input.mousePosition.x, GuiScreenInfo.Height - Input.mousePosition.y);
            }
            else if(Input.GetMouseButton(1))
            {
                if(Input.GetMouseButtonDown(1))
                { 
                    // The pivot is captured only on the press frame and stays fixed while the
                    // button is held.
                    mouseTouchPivot = Input.mousePosition;
                }

                Vector3 delta = new Vector3(0, GuiScreenInfo.Height / 4f);
                // The half-gap starts at a quarter of the screen height and moves with the
                // vertical drag, clamped to the range 0 to Height/2. For example, with Height 800
                // the half-gap is 200, and dragging up 50 px gives points at pivot ±250.
                delta.y += Mathf.Clamp(Input.mousePosition.y - mouseTouchPivot.y, -delta.y, delta.y);

                UnityEngine.Vector3 pos1 = mouseTouchPivot + delta;
                UnityEngine.Vector3 pos2 = mouseTouchPivot - delta;
                touches = new Vector[2];
                touches[0] = new Vector(pos1.x, GuiScreenInfo.Height - pos1.y);
                touches[1] = new Vector(pos2.x, GuiScreenInfo.Height - pos2.y);
            }
        }
        
        if(touches == null)
        { 
            touches = new Vector[0];
        }
        
        return touches;
    }
    
    private void SendTouch(TouchType touchType, Vector[] touches)
    {
        if(touches != null)
        {
            // Center and extent are recomputed from the list passed in, which for End is the
            // previous frame's points.
            Vector center = ComputeCenter(touches);
            float extent = ComputeExtent(center, touches);
            Touch touch = new Touch{ type = touchType, position = center, extent = extent};
            Gui.GuiSystem.SendTouch(touch);
        }
    }

	/// <summary>
	/// Running midpoint rather than a plain average: each new point moves the sum halfway toward
	/// itself. For (0,0), (4,0), (8,0) the result is 2 after the second point and 5 at the end. Two
	/// points give their exact midpoint.
	/// </summary>
	private static Vector ComputeCenter(params Vector[] vertices)
	{
        if(vertices == null)
        {
            return Vector.Empty;
        }
        
		int cnt = vertices.Length;
		if(cnt < 1) 
        {
            return Vector.Empty;
        }
		else if(cnt < 2) 
        {
            return vertices[0];
        }
		
		Vector sum = vertices[0];
		for(int i = 1; i < cnt; i++)
		{
			Vector vect = vertices[i];
			sum += (vect - sum) / 2;
		}
		
		return sum;
	}

	/// <summary>
	/// Twice the mean distance from the center. Two points 10 px apart give distances of 5 each, so
	/// the extent is 10, their separation. Fewer than two points give 0.
	/// </summary>
	private static float ComputeExtent(Vector center, params Vector[] vertices)
	{
        if(vertices == null)
        {
            return 0;
        }
        
		int cnt = vertices.Length;
		if(cnt < 2) 
        {
            return 0f;
        }

		float ext = 0f;
		for(int i = 0; i < cnt; i++)
		{
            ext += Vector.Distance(center, vertices[i]);
		}
        ext /= cnt;
		ext *= 2f;

		return ext;
	}
    
    private static float MmToPx(float mm)
    {
        // Falls back to 96 dpi in the editor or when Unity reports no dpi.
        float dpi = (Platform.Editor || Screen.dpi <= 0f) ? 96 : Screen.dpi;
        float width = GuiScreenInfo.Width;
        // Screen width in millimetres, so mm/iw is a fraction of the width. At 96 dpi and 960 px
        // wide, iw is 254 and 2 mm becomes about 7.56 px.
        float iw = 25.4f * (width / dpi);
		float mmtoiw = mm / iw;
		return mmtoiw * width;
	}
}
