/*
 * A blocking modal that stays up for a short queued delay before running a callback. Visualize
 * spawns the form, shows or hides the clock, then queues its own destruction followed by the
 * callback.
 */
using UnityEngine;
using static GameCore;
using Common;
using System;

namespace Gui
{
    public sealed class HaltForm : Form
    {
        [BindWidget("clock")]
        ImageWidget clockImage;

        public HaltForm()
        {
        }

        protected override void _ConstructHierarchy()
        {
            Layer = Gui.Layer.Block;
            FormType = Form.Type.Modal;
            base._ConstructHierarchy();

            ApplyProto("HaltForm");
        }

        public static void Visualize(Action callback)
        {
            Visualize(true, callback);
        }

        public static void Visualize(bool showClock, Action callback)
        {
            // A null callback spawns no form at all.
            if (callback == null)
                return;
            HaltForm haltFormInstance = Widget.Spawn<HaltForm>();
            if (haltFormInstance != null)
            {
                WidgetUtil.SetVisibility(haltFormInstance.clockImage, showClock);
                // delay-- == 0 is false on the first check (1, then 0) and true on the second, so
                // the action waits one extra check.
                int delay = 1;
                // The combined delegate destroys the form first, then invokes the callback.
                ContinuousInvoke.Enqueue(() => delay-- == 0, new Action(haltFormInstance.Destroy) + callback);
            }
        }
    }
}
