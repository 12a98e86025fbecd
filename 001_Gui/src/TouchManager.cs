using UnityEngine;

/// <summary>
/// Отвечает за перевод действий пальцами по тачскрину в события выбранных форм
/// </summary>
public sealed class TouchManager
{
    /// <summary>
    /// Gesture phase. Update advances it once per frame from the number of touch points and their
    /// spread.
    /// </summary>
    private enum State
    {
        None,       /// Ничего не происходит, пальцы не касаются экрана
        Holding,    /// Пальцы касаются экрана, но не двигаются
        Moving,     /// Пальцы двигаются по экрану
    }

    private State state;                                    /// Текущее состояние
    private Geom2d.Vector[] lastTouches = new Geom2d.Vector[0];     /// Когда пальцы не касаются экрана, используется эта переменная
    private float holdTime;                                 /// Сколько времени прошло с последнего движения
    private static float holdToMove_Distance = float.Epsilon;   /// Состояние "Удержание" становится состоянием "Движение" если сумма изменений
    private Geom2d.Vector holdPos = Geom2d.Vector.Empty;             /// расстояния и изменения размеров превышает это значение
    private float holdExt;                                  /// Позиция и размер фигуры в прошлом кадре
    private static float moveToHold_Distance = float.Epsilon;   /// Состояние "Движение" становится состоянием "Удержание" если сумма изменений
    private static float moveToHold_HoldTime = float.Epsilon;   /// расстояния и изменения размеров не превысил это значение на протяжении 
    /// этого времени

    public TouchManager()
    {
    }

    #region Mouse
    /// <summary>
    /// Screen position where the right mouse button went down. The emulated pinch stays centred on
    /// it while the button is held.
    /// </summary>
    private static Vector3 mouseTouchPivot = Vector3.zero;

    /// <summary>
    /// Получить список точек-касаний независимо от платформы. Для PC можно считать клики мыши
    /// </summary>
    private static Geom2d.Vector[] GetTouches()
    {
        Geom2d.Vector[] touches = null;

        // While the on-screen keyboard is shown no points are reported, so an active gesture ends
        // on that frame.
        if (TouchScreenKeyboard.visible == false)
        {
            // Real touches take priority. The mouse is read only when no finger is down.
            if (Input.touchCount > 0)
            {
                touches = new Geom2d.Vector[Input.touchCount];
                for (int i = 0; i < Input.touchCount; i++)
                {
                    UnityEngine.Touch t = Input.GetTouch(i);
                    float x = t.position.x;
                    float y = t.position.y;
                    // Y is flipped so points use a top-left origin, the same as the two mouse
                    // branches.
                    touches[i] = new Geom2d.Vector(x, Screen.height - y);
                }
            }
            else if (Input.GetMouseButton(0) == true)
            {
                touches = new Geom2d.Vector[1];
                touches[0] = new Geom2d.Vector(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            }
            else if (Input.GetMouseButton(1) == true)
            {
                if (Input.GetMouseButtonDown(1) == true)
                {
                    mouseTouchPivot = Input.mousePosition;
                }

                // The right button emulates a two-finger pinch on a vertical line through the
                // pivot. The half-gap starts at a quarter of the screen height, and dragging moves
                // it within 0..height/2. Example with height 800: dragging 100 px up gives a
                // half-gap of 300, so the points are 600 apart. Dragging 300 px down is clamped to
                // -200, so both points coincide.
                Vector3 mulDelta = new Vector3(0, Screen.height / 4.0f);
                mulDelta.y += Mathf.Clamp(Input.mousePosition.y - mouseTouchPivot.y, -mulDelta.y, mulDelta.y);

                Vector3 m1 = mouseTouchPivot + mulDelta;
                Vector3 m2 = mouseTouchPivot - mulDelta;
                touches = new Geom2d.Vector[2];
                touches[0] = new Geom2d.Vector(m1.x, Screen.height - m1.y);
                touches[1] = new Geom2d.Vector(m2.x, Screen.height - m2.y);
            }
        }

        if (touches == null)
        {
            // Callers rely on a non-null array. No input yields length 0.
            touches = new Geom2d.Vector[0];
        }

        return touches;
    }
    #endregion

    #region Sending touches
    private static void SendTouch(TouchType touchType, Geom2d.Vector[] touches)
    {
        if (touches == null)
        {
            return;
        }

        /// Вычисляем центр фигуры образованной точками-касаний
        Geom2d.Vector pos = ComputeCenter(touches);
        /// Вычисляем "размер" фигуры, образованной точками-касаний
        float ext = ComputeExtent(pos, touches);
        
        /// Передаем полученные данные дальше
        Gui.GuiSystem.SendTouch(new Touch() { type = touchType, position = pos, extent = ext });
    }

    /// <summary>
    /// Вычисляет центр фигуры, образованной вершинами
    /// </summary>
    private static Geom2d.Vector ComputeCenter(params Geom2d.Vector[] vertices)
    {
        if (vertices == null)
        {
            return Geom2d.Vector.Empty; 
        }

        int cnt = vertices.Length;

        if (cnt < 1)
        {
            return Geom2d.Vector.Empty;
        }
        if (cnt < 2)
        {
            return vertices[0];
        }

        // Repeated halving gives the midpoint for two points but not the mean for more. For
        // example, x values 0, 0, 6 give 3, so later points weigh more.
        Geom2d.Vector center = vertices[0];
        for (int i = 1; i < cnt; i++)
        {
            Geom2d.Vector vert = vertices[i];
            center = center + (vert - center) / 2.0f;
        }

        return center;
    }

    /// <summary>
    /// Вычисляет размер фигуры, образованной точками-касаний пальцев
    /// Это удвоенное среднее расстояние от вершин фигуры до центра
    /// Если на тачскрине только 1 точка, размер равен 0
    /// Если точек-касаний 2, это расстояние между точками-касаниями
    /// </summary>
    private static float ComputeExtent(Geom2d.Vector center, params Geom2d.Vector[] vertices)
    {
        if (vertices == null)
        {
            return 0;
        }

        int cnt = vertices.Length;

        if (cnt < 2)
        {
            return 0;
        }

        float ext = 0.0f;

        for (int i = 0; i < cnt; i++)
        {
            ext += Geom2d.Vector.Distance(center, vertices[i]);
        }

        // Example: points (0,0) and (10,0) with centre (5,0) give distances 5 and 5. The mean is 5
        // and the result is 10, which is the gap between them.
        ext /= cnt;
        ext *= 2.0f;

        return ext;
    }
    #endregion

    #region Finite state machine
    private static float MmToPx(float mm)
    {
        // The editor assumes 96 dpi. The steps reduce to mm / 25.4 * dpi, so at 96 dpi 2 mm is
        // about 7.6 px. A dpi of 0 (unknown density) is taken as 96 too.
        float dpi = (Common.Platform.EDITOR || Screen.dpi <= 0f) ? 96 : Screen.dpi;
        float screenWidth = Screen.width;
        float mmInPx = 25.4f * (screenWidth / dpi);
        float mulDpi = mm / mmInPx;
        float px = mulDpi * screenWidth;
        return px;
    }

    public void Awake()
    {
        // Thresholds are static and shared by all instances. Until this runs they stay at
        // float.Epsilon, so almost any change counts as movement.
        holdToMove_Distance = MmToPx(2.0f);
        moveToHold_Distance = MmToPx(2.0f);
        moveToHold_HoldTime = 0.1f;
    }


    public void Update()
    {
        var touches = GetTouches();
        
        Geom2d.Vector pos = ComputeCenter(touches);
        float ext = ComputeExtent(pos, touches);

        int curTouches = touches.Length;
        int lastT = this.lastTouches.Length;

        switch (state)
        {
            // An unknown state is handled as None.
            default:

            case State.None:            //Пальцы еще не касаются ничего

                #region None
                if (curTouches > 0)             //Пальцы уже коснулись тачскрина
                {
                    holdTime = 0;               //Болтаем пальцами не считается
                    // This is the reference pose for the hold-to-move test. Holding never updates
                    // it, so slow drift adds up until it passes the threshold.
                    holdPos = pos;
                    holdExt = ext;

                    SendTouch(TouchType.Begin, touches);

                    state = State.Holding;  //Устанавливаем состояние "Удержание"

                }
                #endregion

                break;

            case State.Holding:         //Пальцы касаются поверхности

                #region Holding
                if (curTouches < 1)             //Пальцы больше не касаются поверхности
                {
                    // The current array is empty here, so End reports last frame's points to keep
                    // their position and extent.
                    SendTouch(TouchType.End, lastTouches);

                    state = State.None;     //Устанавливаем состояние "Ничего"

                }
                else if (curTouches != lastT && lastT > 0)
                {
                    // A change in finger count sends Break without changing state or the reference
                    // pose. On the next frame the counts match again.
                    SendTouch(TouchType.Break, touches);
                }
                else if (Geom2d.Vector.Distance(holdPos, pos) + Mathf.Abs(holdExt - ext) >= holdToMove_Distance)   //Произошло достаточно большое изменение
                {
                    // The test sums centre shift and extent change, so a pinch with no pan also
                    // starts a move.
                    SendTouch(TouchType.Move, touches);

                    state = State.Moving;       //Устанавливаем состояние "Движение"

                }
                else    //Пальцы не убрали с поверхности, их положение не сильно изменилось
                {
                    SendTouch(TouchType.Hold, touches);
                }
                #endregion

                break;

            case State.Moving:

                #region Moving
                if (curTouches < 1)             //Пальцы больше не касаются поверхности
                {
                    SendTouch(TouchType.End, lastTouches);

                    state = State.None;     //Устанавливаем состояние "Ничего"

                }
                else if (curTouches != lastT && lastT > 0)
                {
                    SendTouch(TouchType.Break, touches);
                }
                else if (Geom2d.Vector.Distance(holdPos, pos) + Mathf.Abs(holdExt - ext) <= moveToHold_Distance)  //Давно не было существенных изменений
                {
                    // Small changes do not reset the reference. holdTime therefore counts only
                    // consecutive frames that stay within moveToHold_Distance of it, and at 0.1 s
                    // the state returns to Holding.
                    holdTime += Time.deltaTime;

                    if (holdTime >= moveToHold_HoldTime)    //Пальцы длжны двигаться определенное время, чтобы состояние сменилось
                    {
                        SendTouch(TouchType.Hold, touches);

                        state = State.Holding;
                    }
                    else    //У пользователя еще есть шанс снова поймать состояние "Move"
                    {
                        // Move is still sent until the hold time is reached.
                        SendTouch(TouchType.Move, touches);
                    }
                }
                else    //Произошло очередное движение
                {
                    holdTime = 0;               //Болтаем пальцами не считается
                    // Each large change becomes the new reference, so the stillness test compares
                    // against the latest move, not the starting point.
                    holdPos = pos;
                    holdExt = ext;

                    SendTouch(TouchType.Move, touches);
                }
                #endregion

                break;
        }
        
        // Kept for the next frame's finger-count test and for the points that End reports.
        lastTouches = touches;
    }
    #endregion
}
