/*
 * Provides the base modal hint popup: it places a tooltip next to a hinted point and closes itself
 * on input. Construction puts the form on the top layer as a full-screen modal that takes and
 * consumes touches, adds a Magnifier child, and subscribes to server time ticks, which are relayed
 * through the timer event until destruction unsubscribes. Subclasses fill the bound content widget
 * through addLine. Each view update first sizes the tooltip to its content, then positions it from
 * the quadrant the hinted point lies in and clamps it to the screen.
 */
using System;
using System.Collections.Generic;
using GameUtils;
using Logic;

namespace Gui
{
  public abstract class HintForm : Form, IFancyForm
  {
    protected HintForm()
      : base()
    {
    }

    [BindWidget("image_fill")]
    protected ImageWidget _fillImage;

    [BindWidget("tooltip")]
    protected Widget _hintWidget;

    [BindWidget("content")]
    protected TouchAreaWidget _contentWidget;

    [BindAttribute("hint_offset")]
    protected int _hintOffset;

    protected HintParams _hintParams;

    /// <summary>
    /// Hinted point in form-local coordinates, set by SetHintedPos; it stays Geom2d.Vector.Empty
    /// until then.
    /// </summary>
    Geom2d.Vector _hintedPos = Geom2d.Vector.Empty;

    protected List<Widget> _lines = new List<Widget>();

    /// <summary>
    /// Set by the first Begin touch, so Move or End touches that arrive before any Begin do not
    /// close the hint.
    /// </summary>
    bool _beginTouchRecieved;

    Action<Action> IFancyForm.CreateAppearEffect()
    {
      return (callback) => { Fx_FadeIn(callback); };
    }

    Action<Action> IFancyForm.CreateConcealEffect()
    {
      return (callback) => { Fx_FadeOut(callback); };
    }

    protected override void _Construct()
    {
      base._Construct();

      this.Layer = Gui.Layer.Top;
      this.FormType = Type.Modal;
      this.AutoSize = WidgetAutoSize.Fill;
      this.WantTouches = true;
      this.ConsumeTouches = true;
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();

      LogicSession.serverTimeEvent += updateTime;
    }

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();

      this.SpawnChild<Magnifier>();
    }

    /// <summary>
    /// Any other activated form closes this hint; a null form or this form itself leaves it open.
    /// </summary>
    void _HandleFormActivation(Form form)
    {
      if (form != null && form != this)
      {
        this.Destroy();
      }
    }

    /// <summary>
    /// Server time is unsubscribed before base teardown, so updateTime stops firing. Timer
    /// listeners are dropped before base._OnDestroy and touch listeners after it.
    /// </summary>
    protected override void _OnDestroy()
    {
      _lines.Clear();

      LogicSession.serverTimeEvent -= updateTime;

      this.timer = null;

      base._OnDestroy();

      this.beganRecieveTouches = null;
    }

    public override void HandleTouch(Touch touch)
    {
      base.HandleTouch(touch);

      if (this.beganRecieveTouches != null)
        this.beganRecieveTouches(this);

      if (touch.type == TouchType.Begin)
        _beginTouchRecieved = true;

      if (_beginTouchRecieved)
      {
        // && binds tighter than ||, so this closes on a Move with zero extent or on any End; a
        // drag with nonzero extent keeps the hint open until release.
        if (touch.extent == 0.0f && touch.type == TouchType.Move || touch.type == TouchType.End)
        {
          // Destroy runs only while the form is still in the Constructed age, so repeated input
          // does not destroy it twice.
          if (this.GetAge() == Widget.Age.Constructed)
            Destroy();
        }
      }
    }

    public override void HandleKey(UnityEngine.KeyCode key)
    {
      base.HandleKey(key);

      if (this.GetAge() == Widget.Age.Constructed)
        Destroy();
    }


    public event Action<HintForm> beganRecieveTouches;
    public event Action<DateTime> timer;

    public override void OnUpdateView()
    {
      base.OnUpdateView();
      _fitInternal();
    }

    /// <summary>
    /// Size comes first because _UpdateHintPos reads _hintWidget.Size.
    /// </summary>
    protected virtual void _fitInternal()
    {
      _UpdateHintSize();
      _UpdateHintPos();
    }

    private void _UpdateHintSize()
    {
      _contentWidget.Position = Geom2d.Vector.Empty;

      Geom2d.Size content = _contentWidget.Size;

      _hintWidget.Size = content;
    }

    /// <summary>
    /// Puts the tooltip on the side of the hinted point that faces the form center, offset by
    /// _hintOffset on both axes. For example, point (500,100), center (400,300), hint 200x80 and
    /// offset 10 take the second branch, giving (500-200-10, 100+10) = (290,110).
    /// </summary>
    private void _UpdateHintPos()
    {
      Geom2d.Vector center = this.LocalRect.Center;
      Geom2d.Vector hintSize = new Geom2d.Vector(_hintWidget.Size);

      if (_hintedPos.x >= center.x)
      {
        if (_hintedPos.y >= center.y)
          _hintWidget.Position = _hintedPos - hintSize + new Geom2d.Vector(-_hintOffset, -_hintOffset);
        else
          _hintWidget.Position = _hintedPos + new Geom2d.Vector(-hintSize.x - _hintOffset, _hintOffset);
      }
      else if (_hintedPos.y >= center.y)
      {
        _hintWidget.Position = _hintedPos + new Geom2d.Vector(_hintOffset, -hintSize.y - _hintOffset);
      }
      else
      {
        _hintWidget.Position = _hintedPos + new Geom2d.Vector(_hintOffset, _hintOffset);
      }

      // Keeps both coordinates at least _hintOffset.
      _hintWidget.Position = new Geom2d.Vector(Math.Max(_hintOffset, _hintWidget.Position.x),
          Math.Max(_hintOffset, _hintWidget.Position.y));

      // If the tooltip runs past the virtual screen height, it shifts back by the overflow plus
      // _hintOffset, but never further than leaves _hintOffset before it. Example: height 600, Y
      // 550, tooltip 100, offset 10 gives delta min(60, 540) = 60, so Y becomes 490.
      if (_hintWidget.Y + _hintWidget.Height > GuiScreenInfo.VirtualRect().Height)
      {
        float delta = Math.Min(_hintWidget.Y + _hintWidget.Height + _hintOffset - GuiScreenInfo.VirtualRect().Height, _hintWidget.Y - _hintOffset);
        _hintWidget.Y = _hintWidget.Y - delta;
      }
    }

    public void SetHintParams(HintParams p)
    {
      _hintParams = p;
    }

    /// <summary>
    /// Returns the parameter only when it exists and is a T; otherwise default(T), so a missing
    /// flag reads as false and a missing int as 0.
    /// </summary>
    protected T _checkHintParam<T>(string prm)
    {
      if (_hintParams != null)
      {
        var value = _hintParams.GetValue(prm);
        if (value != null && value is T)
          return (T)value;
      }
      return default(T);
    }

    /// <summary>
    /// Does nothing when no content widget is bound.
    /// </summary>
    protected void _ClearContent()
    {
      if (_contentWidget != null)
      {
        _lines.Clear();
        _contentWidget.DestroyChilds();
      }
    }

    public void addLine(Widget lineWidget)
    {
      if (lineWidget == null && _contentWidget != null)
        return;
      
      _lines.Add(lineWidget);
      lineWidget.AttachTo(_contentWidget);
    }
    
    /// <summary>
    /// Invalidating the view makes the next OnUpdateView reposition the tooltip.
    /// </summary>
    public void SetHintedPos(Geom2d.Vector screenPos)
    {
      _hintedPos = ScreenToInner(screenPos);
      InvalidateView();
    }

    public void updateTime(DateTime serverTime)
    {
      if (this.timer != null)
        timer(serverTime);
    }
  }
}
