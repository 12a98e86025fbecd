/*
 * Splash form that destroys itself once the "duration" attribute's seconds have passed after
 * construction. In the editor, releasing a touch closes it early.
 */
using Common;

namespace Gui
{
  public sealed class IntroForm : SplashForm
  {
    [BindAttribute ("duration")]
    private float duration = 5.0f;

    public IntroForm() : base()
    {
    }

    private void DelayedDestroy(float delay)
    {
      // A delay near zero destroys the form at once. Otherwise a repeating callback adds the
      // smoothed frame time on each call and returns true to keep running. It stops without
      // destroying if the form has left the Constructed age. With a duration of 5, it repeats
      // until 5 seconds have accumulated.
      if (delay < float.Epsilon)
      {
        Destroy();
      }
      else
      {
        float time = 0.0f;
        ContinuousInvoke.Enqueue(() =>
        {
          time += UnityEngine.Time.smoothDeltaTime;
          bool repeat = false;
          if (GetAge() == Age.Constructed)
          {
            if (time < delay)
            {
              repeat = true;
            }
            else
            {
              Destroy();
            }
          }
          return repeat;
        });
      }
    }

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("IntroForm");
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();
      DelayedDestroy(duration);
    }

    public override void HandleTouch(Touch touch)
    {
      base.HandleTouch(touch);
      if (Config.Platform.Editor && touch.type == TouchType.End)
      {
        Destroy();
      }
    }

  }// IntroForm class
}// namespace Gui
