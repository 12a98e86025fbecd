/*
 * Plays a comic animation once, with ambient sound muted. When it ends, it calls the callback
 * given to Show and destroys itself. Show spawns the form and stores the callback. _OnConstructed
 * fits the view to the animation's "boundingBox" child, hooks the skip button, mutes ambient sound
 * and starts the animation. Both paths, the animation ending and a skip press, go through
 * CompleteComic. It assembles its steps with ActionStack and runs them. The appear and conceal
 * effects are the base fade-in and fade-out.
 */
using System;
using UnityEngine;
using Animations;
using Common;
using Logic;

namespace Gui
{
  public sealed class ComicForm : SplashForm, IFancyForm
  {
    [BindWidget("comicAnim")]
    private AnimationWidget comicAnim;

    [BindWidget("skipButton")]
    private ButtonWidget skipButton;

    private Action callback;

    /// <summary>
    /// Holds the ambient mute flag as it was before the comic started, so _OnDestroy can put it
    /// back.
    /// </summary>
    private bool initialMusicVolume;

    Action<Action> IFancyForm.CreateAppearEffect()
    {
      return callback =>
      {
        Fx_FadeIn(callback);
      };
    }

    Action<Action> IFancyForm.CreateConcealEffect()
    {
      return callback =>
      {
        Fx_FadeOut(callback);
      };
    }

    private void CompleteComic(bool fadeOut)
    {
      Action action = ActionStack.empty;

      // Emit callback
      ActionStack.Push(ref action, Destroy);
      ActionStack.Push(ref action, callback);

      // Fade out effect
      if (fadeOut)
      {
        // The fade lasts about one second. Each frame lowers fadeTime by the frame time and uses
        // the clamped value as an RGB multiplier. For example, at 0.25 s elapsed the level is
        // 0.75; at one second the image is black and the function returns false, which ends the
        // continuous invoke.
        var fadeTime = 1.0f;
        var fadeModifier = new ColorModifier(ColorTransform.VoidTransform);
        comicAnim.AnimObject.FindChild(SearchPath.Root).CurColorModifier = fadeModifier;

        Func<bool> easeFunc = delegate
        {
            fadeTime -= Time.deltaTime;
            var fadeLevel = Mathf.Clamp01(fadeTime);
            fadeModifier.Color = new ColorTransform(new Color(fadeLevel, fadeLevel, fadeLevel, 1f), new Color(0f, 0f, 0f, 0f));
            return fadeTime > 0f;
        };

        ActionStack.Push(ref action, (Action next) => ContinuousInvoke.Enqueue(easeFunc, next));
      }
      else
      {
        // Without a fade, the animation widget is destroyed directly instead of being faded.
        ActionStack.Push(ref action, comicAnim.Destroy);
      }

      // Stop animation
      ActionStack.Push(ref action, comicAnim.Stop);

      // Run actions
      action();
    }

    /// <summary>
    /// The button is destroyed first so a second press cannot start CompleteComic again. A skip
    /// always takes the fading path.
    /// </summary>
    private void HandleSkipButtonPress(ButtonWidget button)
    {
      button.Destroy();
      CompleteComic(true);
    }

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("ComicForm");
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();

      comicAnim.ViewRect = comicAnim.AnimObject.GetChildBBox("boundingBox");
      skipButton.pressed += HandleSkipButtonPress;

      // Start comic
      Tutorial.sendNewConvertionsStatistics("start_and_watch");
      initialMusicVolume = Audio.SoundManager.MuteAmbient;
      Audio.SoundManager.MuteAmbient = true;
      // A natural end of the animation completes without a fade.
      comicAnim.ResetAnimation(() => CompleteComic(false));
    }

    protected override void _OnDestroy()
    {
      base._OnDestroy();
      // Restores the flag captured at construction rather than forcing ambient sound on.
      Audio.SoundManager.MuteAmbient = initialMusicVolume;
    }

    public static void Show(Action callback)
    {
      // Construct form
      Spawn<ComicForm>(comicForm =>
      {
        comicForm.callback = callback;
      });
    }
  }
}
