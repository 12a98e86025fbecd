/*
 * Animated label that shows a signed change in a value: green with a plus sign when positive, red
 * otherwise. It is visible only between the start and the end of its animation.
 */
using Common;
using Gui.Animation;
using UnityEngine;

namespace Gui
{
   [TypeName("changed_anim")]
   public class ChangedAnimWidget : AnimableWidget
   {
      [BindWidget("anim_value")]
      private TextWidget _animValueText;

      public ChangedAnimWidget()
      {
      }

      protected override void _ConstructHierarchy()
      {
         base._ConstructHierarchy();
         ApplyProto("ChangedAnimWidget");
      }

      public void PlayAnimation(int value)
      {
         // Zero takes the else branch, so it shows as 0 in red.
         if (value > 0)
         {
            _animValueText.TextColor = Color.green;
            _animValueText.Text = "+"+value;
         }
         else
         {
            _animValueText.TextColor = Color.red;
            _animValueText.Text = value.ToString();
         }
         StartAnimation();
      }

      public override void OnAnimationStarted()
      {
         Visible = true;
      }

      public override void OnAnimationCompleted()
      {
         Visible = false;
      }
   }
}
