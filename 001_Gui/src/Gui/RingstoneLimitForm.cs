/*
 * Modal, dialog-layer form built from the "RingstoneLimitForm" proto, whose label is formatted
 * with a player string and a ringstone string.
 */
using System;
using Font = Graphics.Font;
using Image = Graphics.Image;

namespace Gui
{
    public sealed class RingstoneLimitForm : DialogForm
    {
        [BindWidget("label_limit")]
        private TextWidget _limitLabel;

        public RingstoneLimitForm()
        {
            _formType = Form.Type.Modal;
            _layer = Gui.Layer.Dialog;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            this.ApplyProto("RingstoneLimitForm");
        }

        public static void Spawn(string player, string ringstones)
        {
            RingstoneLimitForm form = Widget.Spawn<RingstoneLimitForm>();
            // Formatting is skipped when the spawn returned null or the proto bound no
            // "label_limit" widget.
            if (form != null && form._limitLabel != null)
            {   form._limitLabel.Format(player, ringstones);
            }
        }
    }
}
