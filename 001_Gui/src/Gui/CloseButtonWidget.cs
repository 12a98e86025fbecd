/*
 * A button that closes the form it sits in and plays a default close sound when no sound was set.
 * TryCloseForm sends a MainForm to MainForm.RestoreLast. Any other form goes through CloseForm,
 * which destroys it only while it is still in the Constructed age.
 */
using System;

using Common;
using Logic;

namespace Gui
{
    [TypeName("close_button")]
    public sealed class CloseButtonWidget : ButtonWidget
    {
        public CloseButtonWidget()
        {
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // This runs after base construction, so a sound assigned earlier is kept; only a null
            // or empty sound gets the default.
            if (String.IsNullOrEmpty(sound))
            {
                sound = "click_close";
            }
        }

        public static void CloseForm(Form form)
        {
            if (form == null)
                return;
            if (form.GetAge() != Gui.Widget.Age.Constructed)
                return;
            form.Destroy();
        }



        public override void OnPress()
        {
            base.OnPress();
            Form form = this.FindAncestorByType<Form>();
            if (form != null)
            {
                TryCloseForm(form);
            }
        }

        public static void TryCloseForm(Form form)
        {
            if (form is MainForm)
                MainForm.RestoreLast();
            else
                CloseForm(form);
        }
    }
}
