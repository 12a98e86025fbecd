/*
 * Tapping this area closes the nearest enclosing Form; if that Form is a MainForm,
 * MainForm.RestoreLast runs before the Form is destroyed.
 */
using Common;

namespace Gui
{
    [TypeName("CloseArea")]
    public sealed class CloseAreaWidget : TouchAreaWidget
    {
        public CloseAreaWidget()
        {
        }

        protected override void _HandleTap()
        {
            base._HandleTap();
            Form form = this.FindAncestorByType<Form>();
            if (form == null)
                return;
            if (form is MainForm)
                MainForm.RestoreLast();
            form.Destroy();
        }
    }
}
