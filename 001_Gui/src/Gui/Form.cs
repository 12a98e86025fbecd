/*
 * Manages top-level GUI forms: each constructed form sits in a static list ordered by layer, which
 * static queries walk, and each form routes touch, key and character input to its own widgets. A
 * touch is hit-tested down the widget tree to collect the widgets under it, and those keep
 * receiving touches until CompleteGesture ends the gesture. Keys and characters go to the focused
 * widget or the form. Construction registers the form, checks the tutorial and may start an appear
 * effect; destruction may run a conceal effect, fires the destroying and destroyed events and
 * unregisters the form. The Fx helpers build scale and alpha animations stepped frame by frame
 * through ContinuousInvoke.
 */
using System;
using System.Collections.Generic;
using static Logic.Tutorial;
using UnityEngine;

namespace Gui
{
  public class Form : CanvasWidget
  {
    /// <summary>
    /// Number of update calls each effect waits before its clock starts; while waiting, time stays
    /// zero, so the update keeps reporting that it is still running.
    /// </summary>
    private const int  FX_FRAME_DELAY     = 2;
    /// <summary>
    /// Length of every effect in seconds; effect progress k is time divided by this, clamped to
    /// 0..1.
    /// </summary>
    public  const float FX_DURATION       = 0.2f;
    /// <summary>
    /// Shapes the fade-in curve k / (1 + (k-1)*0.7): at k = 0.5 the alpha is already about 0.77, so
    /// the form shows quickly and then eases to full.
    /// </summary>
    public  const float FX_CONST_ALPHA    = 0.7f;

    /// <summary>
    /// Modal forms report every touch, key and character as consumed; Normal and Tool behave alike
    /// in this class.
    /// </summary>
    public enum Type
    {
      Normal,
      Modal,
      Tool
    }
    
    /// <summary>
    /// Constructed forms sorted by descending integer Layer, with a newly placed form ahead of
    /// existing ones of equal layer; queries walk it from the front, so the first match comes from
    /// the highest layer.
    /// </summary>
    private static readonly LinkedList<Form> formList = new LinkedList<Form>();
    
    [BindAttribute("form_type")]    protected Type        _formType;
    [BindAttribute("layer")]        protected Layer       _layer            = Layer.Main;
    [BindAttribute("tooltip_form")] protected string      _toolTipName;
    [BindAttribute("tooltip_delay")]protected float       _toolTipDelay;
    [BindAttribute("sound_button")] protected string      _soundButton;
    [BindAttribute("sound_checkbox")]protected string     _soundCheckbox;

    /// <summary>
    /// Widgets hit during the current gesture; they get every following touch until CompleteGesture
    /// sends them HandleGesture and empties the set.
    /// </summary>
    private readonly HashSet<Widget> _touchedWidgets = new HashSet<Widget>();
    private Widget _focusedWidget = null;

    /// <summary>
    /// Global switch read at construction and destruction; when false, no appear or conceal effect
    /// is created.
    /// </summary>
    public static bool enableFx = true;
    /// <summary>
    /// Handed to the appear effect in _OnConstructed, so it must be set before construction
    /// completes; it and startConcealAction are cleared when destruction starts.
    /// </summary>
    public Action endAppearAction;
    public Action startConcealAction;
    public Geom2d.Vector touchShift = Geom2d.Vector.Empty;
    public event Action<Form> destroying;
    public event Action<Form> destroyed;

    public Type FormType
    {
      get { return _formType; }
      protected set { _formType = value; }
    }
    
    public Layer Layer
    {
      get { return _layer; }
      // Before construction only the value is stored, since _OnConstructed does the placement;
      // afterwards the form is re-sorted in the list and re-attached to the new layer.
      set
      {
        if (_layer != value)
        {
          _layer = value;
          if (Age.Constructed == GetAge())
          {
            FormList_Place();
            GuiSystem.AttachToLayer(this, Layer);
          }
        }
      }
    }

    public Widget FocusedWidget
    {
      get { return _focusedWidget; }
    }
    
    public Form()
    {
      _vertAnchor = WidgetVertAnchor.None;
      _horzAnchor = WidgetHorzAnchor.None;
      _autoSize   = WidgetAutoSize.None;
      _wantTouches= true;
      _toolTipName= string.Empty;
      _toolTipDelay = 0.5f;//sec
    }
    
    protected override void _OnConstructed()
    {
      base._OnConstructed();
      
      FormList_Place();
      GuiSystem.AttachToLayer(this, Layer);
      
      // A form blocked by the tutorial is destroyed at once and is neither invalidated nor
      // reported to the tutorial as opened.
      if (!TutorialForm.CanShow(this))
      {
        Log.e("{0} activation failed: form is blocked (destroyed!) by tutorial", GetType().Name);
        Destroy();
        return;
      }
      
      Invalidate();

      if (enableFx)
      {
        var fancyForm = (this as IFancyForm);
        if (fancyForm != null)
        {
          var appearEffect = fancyForm.CreateAppearEffect();
          if (appearEffect != null)
          {
            appearEffect(endAppearAction);
          }
        }
      }
      
      TutorialForm.TryStart(ActionType.FormOpen, this);
    }
    
    protected override void _OnDestroying()
    {
      // Handlers run once, then the event is cleared so they are neither fired again nor kept
      // referenced.
      if (null != destroying)
      {
        destroying(this);
        destroying = null;
      }
      
      if (enableFx)
      {
        var fancyForm = (this as IFancyForm);
        if (fancyForm != null)
        {
          var concealEffect = fancyForm.CreateConcealEffect();
          if (concealEffect != null)
          {
            // startConcealAction runs only when a conceal effect exists, just before that effect
            // is injected as a destruction hook.
            if (startConcealAction != null)
            {
              startConcealAction();
            }
            
            InjectDestructionHook(concealEffect);
          }
        }
      }
      
      endAppearAction = null;
      startConcealAction = null;
      base._OnDestroying();
    }
    
    protected override void _OnDestroy()
    {
      // The form leaves the static list before destroyed handlers run, so queries made from those
      // handlers no longer find it.
      FormList_Remove();
      OnRemovedFromHierarchy();
      
      if (null != destroyed)
      {
        destroyed(this);
        destroyed = null;
      }
      
      TutorialForm.TryStart(ActionType.FormClose, this);
      base._OnDestroy();
    }
    
    public void SetFocus(Widget target)
    {
      // do nothing if already focused
      if (_focusedWidget == target)
        return;
      
      if (_focusedWidget != null)
        _focusedWidget.LostFocus();
      // Focus is refused for null, the form itself, or a widget whose nearest Form ancestor is
      // another form; focus is then cleared, after the old widget has already received LostFocus.
      if (target != null && 
          target != this &&
          target.FindAncestorByType<Form>() == this 
          )// only if target is child of current Form 
      {
        _focusedWidget = target;
        _focusedWidget.GotFocus();
      } else {
        _focusedWidget = null;
      }
      InvalidateView();
    }

    /// <summary>
    /// If form is modal returns true to stop handling any touches
    /// </summary>
    public bool RecieveTouch(Touch screenTouch, bool isConsumed)
    {
      if (Age.Constructed == GetAge())
      {
        // Once an earlier form consumed the touch, no new widgets are hit-tested, but widgets
        // already collected in this gesture still receive it.
        if (!isConsumed)
          isConsumed = _DeliverTouch(this, screenTouch.position);

        if (_touchedWidgets.Count > 0)
        {
          // The set is copied because widgets that stopped wanting touches are removed from it
          // inside the loop.
          var items = new List<Widget>(_touchedWidgets);
          for (int i=0; i<items.Count; i++)
          {
            var wdgt = items[i];
            // Widgets no longer constructed stay in the set and are skipped until CompleteGesture.
            if (Age.Constructed == wdgt.GetAge())
            {
              if (wdgt.WantTouches)
              {
                try
                {
                  var touch = screenTouch;
                  touch.position = wdgt.ScreenToLocal(screenTouch.position);
                  wdgt.HandleTouch(touch);
                }
                catch (Exception e)
                {
                  Log.wtf("Widget was unable to handle touch", e);
                  Debug.LogException(e);
                }
              }
              else
              {
                // A widget that stopped wanting touches leaves the gesture early and gets
                // HandleGesture now rather than at CompleteGesture.
                _touchedWidgets.Remove(wdgt);
                wdgt.HandleGesture();
              }
            }
          }
        }

        // The focused widget follows every touch, even outside its bounds, unless it already got
        // this touch as a touched widget.
        if (_focusedWidget != null && 
            !_touchedWidgets.Contains(_focusedWidget) &&// Reduce redundant calls of HandleTouch()
            _focusedWidget.GetAge() == Age.Constructed)
        {
          var touch = screenTouch;
          touch.position = _focusedWidget.ScreenToLocal(screenTouch.position);
          _focusedWidget.HandleTouch(touch);
        }
      }
      return isConsumed || FormType == Type.Modal;
    }

    public void CompleteGesture()
    {
      // Exceptions from one widget are logged so the others still finish; the set is cleared
      // afterwards in every case.
      foreach (var widget in _touchedWidgets)
      {
        try
        {
          widget.HandleGesture();
        }
        catch (Exception e)
        {
          Log.wtf(e);
        }
      }
      _touchedWidgets.Clear();
    }
    
    /// <summary>
    /// Iterative post-order walk of the visible widget tree with two pooled stacks: a widget pushed
    /// with false is, when popped, pushed back with true and its visible children go above it, so
    /// all its descendants are tested before it. Children are pushed from FirstChild on, so the
    /// last child's subtree is tested first. An invisible widget hides its whole subtree.
    /// </summary>
    private bool _DeliverTouch(Widget target, Geom2d.Vector screenPos)
    {
      var widgetsToCheck = StackPool.Instance.AllocateWidget();
      var boola = StackPool.Instance.AllocateBool();
            
      if (target.Visible)
      {
        widgetsToCheck.Push(target);
        boola.Push(false);
      }

      bool oneTouch = false;
      while (!widgetsToCheck.IsEmpty())
      {
        target = widgetsToCheck.Pop();
        bool isChild = boola.Pop();
        if (isChild)
        {
          bool wantTouches = target.WantTouches;
          bool consumes = target.ConsumeTouches;
          if (wantTouches || consumes)
          {
            if (target.HitTest(screenPos))
            {
              _touchedWidgets.Add(target);
              // The first hit widget that consumes touches ends the walk and makes the result
              // true; widgets collected earlier stay in the set. Example: children [A, B] both
              // hit, B consuming: B's subtree and B are tested, the walk stops, and A and the
              // parent are never tested.
              if (consumes)
              {
                oneTouch = true;
                break;
              }
            }
          }
        }
        else
        {
          widgetsToCheck.Push(target);
          boola.Push(true);
          for (var child=target.FirstChild; child!=null; child=child.Next)
          {
            var widget = child.Value;
            if (widget.Visible)
            {
              widgetsToCheck.Push(widget);
              boola.Push(false);
            }
          }
        }
      }
      
      // Both stacks return to the pool, also after an early break.
      StackPool.Instance.Free(ref widgetsToCheck);
      StackPool.Instance.Free(ref boola);
      return oneTouch;
    }

    /// <summary>
    /// Keys go to the focused widget, otherwise to the form itself; exceptions are logged so
    /// dispatch continues.
    /// </summary>
    public bool RecieveKey(KeyCode key)
    {
      try
      {
        if (_focusedWidget != null)
          _focusedWidget.HandleKey(key);
        else
          HandleKey(key);
      }
      catch (Exception e)
      {
        Log.wtf(e);
      }
      return FormType == Type.Modal;
    }

    public bool RecieveChar(char input)
    {
      try
      {
        if (_focusedWidget != null)
          _focusedWidget.HandleChar(input);
        else
          HandleChar(input);
      }
      catch (Exception e)
      {
        Log.wtf(e);
      }
      return FormType == Type.Modal;
    }

    public virtual void OnDraw() {}
    
    //
    // form collection
    //
    
    private void FormList_Place()
    {
      // Removing first means re-placing after a layer change never duplicates the form. The walk
      // skips nodes with a higher layer and inserts before the first node whose layer is not
      // higher, appending if all are higher. Example: layers [3, 2, 1] plus a layer-2 form give
      // [3, 2new, 2, 1]; a layer-0 form stops at the last node and is added after it.
      formList.Remove(this);
      if (formList.Count < 1)
      {
        formList.AddFirst(this);
        return;
      }

      var node = formList.First;
      while ((int)node.Value.Layer > (int)Layer && node.Next != null)
        node = node.Next;

      if ((int)node.Value.Layer > (int)Layer)
        formList.AddAfter(node, this);
      else
        formList.AddBefore(node, this);
    }
    
    private void FormList_Remove()
    {
      formList.Remove(this);
    }
    
    /// <summary>
    /// Works on a snapshot so predicates may create or destroy forms; output is cleared and reused,
    /// or created when null; a null predicate selects every form, and a throwing predicate excludes
    /// that form.
    /// </summary>
    public static void Query(ref List<Form> output, Predicate<Form> predicate)
    {
      var formArray = new List<Form>(formList);
      int count     = formArray.Count;
      
      if (output == null)
      {
        output = new List<Form>(count);
      }
      else
      {
        output.Clear();
      }
      
      for (int i=0; i<count; ++i)
      {
        var form  = formArray[i];
        bool add  = true;
        
        if (predicate != null)
        {
          try
          {
            add &= predicate(form);
          }
          catch (Exception e)
          {
            Log.wtf(e);
            add = false; // copycat of monoBehaviour behaviour :D
          }
        }
        
        if (add)
        {
          output.Add(form);
        }
      }
    }
    
    /// <summary>
    /// Returns the first match in list order, so the highest layer wins; a null predicate gives
    /// null, and a throwing predicate is logged and the search continues.
    /// </summary>
    public static Form Query(Predicate<Form> predicate)
    {
      if (predicate == null)
      {
        return null;
      }
      
      var formArray = new List<Form>(formList);
      int count     = formArray.Count;
      Form result   = null;
      
      for (int i=0; i<count && result == null; ++i)
      {
        var form = formArray[i];
        try
        {
          if (predicate(form))
          {
            result  = form;
          }
        }
        catch (Exception e)
        {
          Log.wtf(e);
        }
      }
      return result;
    }
    
    [Obsolete]
    public static bool IsActive<FormType>(out FormType formInstance) where FormType : Form
    {
      formInstance = null;
      List<Form> list = null;
      Query(ref list, (Form form) =>
      {
        return form is FormType;
      });
      
      if (list.Count > 0)
      {
        formInstance = list[0] as FormType;
        return true;
      }
      
      return false;
    }
    
    /// <summary>
    /// False for a null predicate or no forms; a throwing predicate counts as false for that form
    /// and the search goes on.
    /// </summary>
    public static bool IsAny(Predicate<Form> predicate)
    {
      bool result = false;
      if (predicate != null)
      {
        var formArray = new List<Form>(formList);
        for (int i=0, count=formArray.Count; !result && i<count; ++i)
        {
          try
          {
            result  = predicate(formArray[i]);
          }
          catch (Exception e)
          {
            Log.wtf(e);
          }
        }
      }
      return result;
    }
    
    /// <summary>
    /// An empty list gives false, not true; a throwing predicate makes the result false and ends
    /// the loop.
    /// </summary>
    public static bool IsAll(Predicate<Form> predicate)
    {
      bool result = false;
      if (predicate != null)
      {
        var formArray = new List<Form>(formList);
        int count     = formArray.Count;
        if (count > 0)
        {
          result  = true;
          for (int i=0; result && i<count; ++i)
          {
            try
            {
              result &= predicate(formArray[i]);
            }
            catch (Exception e)
            {
              Log.wtf(e);
              result  = false;
            }
          }
        }
      }
      return result;
    }
    
    /// <summary>
    /// Iterates a snapshot, so the action may destroy forms; each exception is logged and the next
    /// form still runs.
    /// </summary>
    public static void ForEach(Action<Form> action)
    {
      if (action != null)
      {
        var formArray = new List<Form>(formList);
        for (int i=0, count=formArray.Count; i<count; ++i)
        {
          try
          {
            action(formArray[i]);
          }
          catch (Exception e)
          {
            Log.wtf(e);
          }
        }
      }
    }
    
    /// <summary>
    /// Scales the form about a pivot placed by halign and valign (0.5, 0.5 is the centre of
    /// LocalRect) along s(k) = -a·k² + b·k + c. x1 must lie strictly between 0 and 1, as x1 - x1²
    /// divides b.
    /// </summary>
    private void Fx_Kick(float y0, float x1, float y1, float y2, float halign, float valign, Action onComplete)
    {
      UpdateAnchorState();
      
      int delay     = FX_FRAME_DELAY;
      float c       = y0;
      // quadratic through (0, y0), (x1, y1) and (1, y2)
      var b         = (y1 - x1*x1*y2 + x1*x1*c - c)/(x1 - x1*x1);
      // For Fx_KickIn, y0 = 0.5, x1 = 0.8, y1 = 1.05, y2 = 1 give b = 0.23 / 0.16 = 1.4375 and a =
      // 0.9375: the scale grows from 0.5, overshoots to 1.05 at k = 0.8 and settles at 1.
      var a         = -y2 + b + c;
      var time      = 0.0f;
      var pivot     = Geom2d.Vector.Zero;
      pivot.x      += LocalRect.X + LocalRect.Width * halign;
      pivot.y      += LocalRect.Y + LocalRect.Height * valign;
      
      // The start scale y0 is applied at once, so the form does not appear at normal size during
      // the delay frames.
      ClearTransform();
      ApplyTransform(Animations.Matrix2D.PivotScale(pivot.x, pivot.y, y0, y0));
      var update = new Func<bool>(
        ()=>
        {
          if (delay > 0)
          {
            --delay;
          }
          else
          {
            // Each frame adds at most 0.1 s, so one long frame advances the 0.2 s effect by at
            // most half.
            time      += Mathf.Min(0.1f, Time.deltaTime);
            float k    = Mathf.Clamp01(time / FX_DURATION);
            ClearTransform();
            float t    = -a*k*k + b*k + c;
            ApplyTransform(Animations.Matrix2D.PivotScale(pivot.x, pivot.y, t, t));
          }
          return time < FX_DURATION;
        });
      ContinuousInvoke.Enqueue(update, onComplete);
    }

    protected void Fx_FadeIn(Action callback)
    {
      float delay   = FX_FRAME_DELAY;
      float time    = 0;
      // Alpha is set to 0 immediately and, after the delay, follows the FX_CONST_ALPHA curve up to
      // 1.
      var color     = CanvasColor();
      color.a       = 0;
      CanvasColor(color);
      var update = new Func<bool>(
        ()=>{
          if (delay > 0)
          {
            --delay;
          }
          else
          {
            time      += Mathf.Min(0.1f, Time.deltaTime);
            float k    = Mathf.Clamp01(time/FX_DURATION);
            float t    = k / (1 + (k-1)*FX_CONST_ALPHA);
            color.a    = t;
            CanvasColor(color);
          }
          return time < FX_DURATION;
        });
      ContinuousInvoke.Enqueue(update, callback);
    }
    
    protected void Fx_FadeOut(Action callback)
    {
      float delay   = FX_FRAME_DELAY;
      float time    = 0;
      // Alpha is reset to 1, then falls linearly to 0 after the delay.
      var color     = CanvasColor();
      color.a       = 1;
      CanvasColor(color);
      
      var update = new Func<bool>(
        ()=>
        {
          if (delay > 0)
          {
            --delay;
          }
          else
          {
            time      += Mathf.Min(0.1f, Time.deltaTime);
            float k    = Mathf.Clamp01(time/FX_DURATION);
            float t    = 1 - k;
            color.a    = t;
            CanvasColor(color);
          }
          return time < FX_DURATION;
        });
      ContinuousInvoke.Enqueue(update, callback);
    }
    
    protected void Fx_KickIn(Action callback)
    { // default: center-center
      Fx_KickIn(0.5f, 0.5f, callback);
    }
    
    protected void Fx_KickIn(float halign, float valign, Action callback)
    {
      // Fade and scale share delay and duration, so only the fade carries the callback.
      Fx_FadeIn(callback);
      Fx_Kick(0.5f, 0.8f, 1.05f, 1.0f, halign, valign, /*default callback*/null);
    }
    
    protected void Fx_KickOut(Action callback)
    {  // default
      Fx_KickOut(0.5f, 0.5f, callback);
    }
    
    protected void Fx_KickOut(float halign, float valign, Action callback)
    {
      Fx_FadeOut(callback);
      // Here y0 = 1, x1 = FX_DURATION = 0.2, y1 = 1.05, y2 = 0.5 give b = 0.07 / 0.16 = 0.4375 and
      // a = 0.9375: the form swells to 1.05 at k = 0.2, then shrinks to half size.
      Fx_Kick(1.0f, FX_DURATION, 1.05f, 0.5f, halign, valign, null);
    }
  }
}
