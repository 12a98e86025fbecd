/*
 * A button whose animation and text label follow the button state. On construction the animation
 * view is fitted to the animation's bounds, and the root symbol starts playing. SetState picks the
 * symbol label for each state. It shifts the text down by the press offset while pressed and
 * undoes the whole offset for the normal and disabled states. SwitchAnim sets whether the normal
 * state plays the idle animation. _isAnimPlaying records whether that animation is already
 * running, so returning to normal does not restart it.
 */
using UnityEngine;

namespace Gui
{
  [TypeName("gym_button")]
  public class GymButtonWidget : ButtonWidget
  {
    [BindWidget("anim_gym")]
    AnimationWidget _animationWidget = null;

    [BindWidget("text_gym")]
    TextWidget _text = null;

    #region Constructors
    public GymButtonWidget()
      : base()
    {
    }
    #endregion

    protected override void _OnConstructed()
    {
      base._OnConstructed();

      if (_animationWidget != null)
      {
        // The view rect is set from the animation's child bounding box before the reset, so the
        // visible area covers the animation.
        _animationWidget.ViewRect = _animationWidget.AnimObject.GetChildBBox(string.Empty);
        _animationWidget.ResetAnimation(null);
        _animationWidget.AnimObject.FindChild(Animations.SearchPath.Root).Play(0);
      }
    }

    protected override void _ConstructHierarchy()
    {
      ApplyProto("Studio/GymButtonWidget");
      base._ConstructHierarchy();
    }

    public override void SetState(ButtonWidget.State  newState)
    {
      // A repeated state returns early, so the text offset is never applied twice for the same
      // state.
      if (_buttonState == newState)
        return;

      if (_animationWidget.AnimObject != null)
      {
        var symbol = _animationWidget.AnimObject.FindChild(Animations.SearchPath.Root);

        switch (newState)
        {
          case ButtonWidget.State.Normal:
            _setNormalState();
            // Adding the negative of the accumulated offset puts the text back at its base
            // position. For example, a press offset of (0,4) gives a current offset of (0,4), and
            // returning to normal adds (0,-4).
            _OffsetText(-_currentOffset);
            break;

          case ButtonWidget.State.Pressed:
            symbol.CurLabel = "pressed";
            _OffsetText(_pressOffset);
            symbol.Play();
            // The pressed label replaces the idle loop, so the flag is cleared and the next return
            // to normal restarts the loop.
            _isAnimPlaying = false;
            break;

          case ButtonWidget.State.Disabled:
            symbol.CurLabel = "disabled";
            _OffsetText(-_currentOffset);
            symbol.Play();
            _isAnimPlaying = false;
            break;

          default:
            break;
        }
      }

      _buttonState = newState;
    }

    private void _OffsetText(Geom2d.Vector offset)
    {
      _text.Position += offset;
      // The running total is what the normal and disabled branches subtract to undo every earlier
      // shift.
      _currentOffset += offset;
      InvalidateView();
    }

    private void _setNormalState()
    {
      if (_animationWidget.AnimObject != null)
      {
        // With the animation switched off, the object is reset and played without the flag, and it
        // is marked as not playing.
        if (!_animShouldPlay)
        {
          _animationWidget.AnimObject.ResetAndPlay();
          _isAnimPlaying = false;
        }
        else if (!_isAnimPlaying)
        {
          // The loop restarts only when it is not already running, which avoids restarting it on
          // every return to normal.
          _animationWidget.AnimObject.ResetAndPlay(true);
          var symbol = _animationWidget.AnimObject.FindChild(Animations.SearchPath.Root);

          if (symbol != null)
          {
            symbol.Play();
          }
          _isAnimPlaying = true;
        }
      }
    }

    public void SwitchAnim(bool enable)
    {
      _animShouldPlay = enable;
      // The switch takes effect at once only in the normal state; in other states it waits until
      // SetState next enters Normal.
      if (_buttonState == ButtonWidget.State.Normal)
        _setNormalState();
    }

    private bool _animShouldPlay = false;
    private bool _isAnimPlaying = false;
  }
}
