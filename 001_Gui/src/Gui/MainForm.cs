/*
 * Base for full-screen main forms that replace one another and can be brought back. Constructing a
 * main form makes it Current and hands the previous Current to a shared static History, or closes
 * it when that history is locked. Storing a form through IRestorable asks the subclass for a
 * restore action, chains any actions queued with AddRestoreAction, and closes the form. A tap
 * gesture (see HandleTouch) or the Escape key calls OnEscape, which by default restores the last
 * stored entry.
 */
using UnityEngine;
using Logic;
using Gui.TaskQuests;

namespace Gui
{
    public abstract class MainForm : HeroForm, IFancyForm, IRestorable
    {
        /// <summary>
        /// Shared by every MainForm subclass, so RestoreLast, RestoreFirst and ClearHistory all act
        /// on one history for the whole game.
        /// </summary>
        private static readonly History MainFormHistory = new History();

        /// <summary>
        /// Actions queued by AddRestoreAction; Store hands them to the restore delegate and resets
        /// this to null, so each batch is used by one store only.
        /// </summary>
        private System.Action ExternalRestoreAction;

        /// <summary>
        /// True from a zero-extent Begin touch until its End, as long as only Move or Hold touches
        /// arrive in between.
        /// </summary>
        private bool IsTapGesture;

        /// <summary>
        /// Returns null when the subclass Store returns null, and the queued external actions are
        /// then dropped; Close runs in both cases.
        /// </summary>
        History.RestoreAction IRestorable.Store()
        {
            History.RestoreAction action = null;
            var PrimaryAction = Store();
            var SecondaryAction = ExternalRestoreAction;
            ExternalRestoreAction = null;

            if (PrimaryAction != null)
            {
                action = delegate
                {
                    // External actions run only after the subclass action reports success, and the
                    // delegate returns that same result.
                    if (PrimaryAction())
                    {
                        if (SecondaryAction != null)
                        {
                            SecondaryAction();
                        }
                        return true;
                    }
                    return false;
                };
            }

            Close();

            return action;
        }
        #region IFancyForm
        System.Action<System.Action> IFancyForm.CreateAppearEffect()
        {
            return (callback) =>
            {
                Fx_FadeIn(callback);
            };
        }

        System.Action<System.Action> IFancyForm.CreateConcealEffect()
        {
            return (callback) =>
            {
                Fx_FadeOut(callback);
            };
        }
        #endregion

        #region MainForm
        /// <summary>
        /// Most recently constructed main form; cleared only when that same form is destroyed.
        /// </summary>
        public static MainForm Current
        {
            get;
            private set;
        }

        public bool EscapeByTap
        {
            get;
            set;
        }

        public bool EscapeByKey
        {
            get;
            set;
        }

        /// <summary>
        /// Repeated calls combine into one multicast delegate that runs every queued action.
        /// </summary>
        public void AddRestoreAction(System.Action A)
        {
            ExternalRestoreAction += A;
        }

        public static void RestoreLast()
        {
            MainFormHistory.Restore();
        }

        public static void RestoreFirst()
        {
            // Passes the history's whole depth, in contrast to RestoreLast's single step.
            MainFormHistory.Restore(MainFormHistory.Depth);
        }

        public static void ClearHistory()
        {
            MainFormHistory.Clear();
        }

        protected override void _Construct()
        {
            base._Construct();

            Layer = Layer.Main;

            AutoSize = WidgetAutoSize.Fill;
            WantTouches = true;
            ConsumeTouches = true;
            EscapeByTap = EscapeByKey = true;
        }

        protected MainForm() { }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // The outgoing form is either closed outright while the history is locked, so it
            // cannot be restored, or stored so that Escape can bring it back.
            if (Current != null)
            {
                if (MainFormHistory.IsLocked)
                {
                    Current.Close();
                }
                else
                {
                    MainFormHistory.Store(Current);
                }
            }
            Current = this;

            HideTaskQuestPanel();
        }

        protected override void _OnDestroying()
        {
            // The check keeps a newer form's Current reference intact when an older, already
            // replaced form is destroyed.
            if (Current == this)
            {
                Current = null;
            }
            base._OnDestroying();
        }

        protected override void _OnDestroyed()
        {
            base._OnDestroyed();
        }

        public override void HandleTouch(global::Touch touch)
        {
            base.HandleTouch(touch);

            // Example: a Begin with extent 0 sets the flag, a Move keeps it, and the End fires
            // OnEscape; a Begin with nonzero extent never sets it, and any other touch type before
            // End clears it.
            if (IsTapGesture)
            {
                if (touch.type == global::TouchType.End)
                {
                    if (EscapeByTap && GetAge() == Widget.Age.Constructed)
                    {
                        OnEscape();
                    }
                    IsTapGesture = false;

                }
                else
                {
                    IsTapGesture = (touch.type & (global::TouchType.Move | global::TouchType.Hold)) != 0;
                }
            }
            else if (touch.type == global::TouchType.Begin)
            {
                IsTapGesture = (touch.extent == 0);
            }
        }

        public override void HandleKey(UnityEngine.KeyCode Key)
        {
            base.HandleKey(Key);

            if (Key == UnityEngine.KeyCode.Escape && EscapeByKey && GetAge() == Widget.Age.Constructed)
            {
                OnEscape();
            }
        }

        protected virtual void OnEscape()
        {
            RestoreLast();
        }
        #endregion
        #region IRestorable
        protected virtual void Close()
        {
            Destroy();
        }

        /// <summary>
        /// Subclasses override this to supply the action History runs on restore; its bool result
        /// decides whether the external actions run too.
        /// </summary>
        protected virtual History.RestoreAction Store()
        {
            return null;
        }
        #endregion

        #region TaskQuests
        /// <summary>
        /// Runs on every main form construction, so each new main form starts with the task quest
        /// panel collapsed unless a subclass overrides this.
        /// </summary>
        protected virtual void HideTaskQuestPanel()
        {
            if (TaskQuestPanel.IsExpanded)
            {
                TaskQuestPanel.IsExpanded.Set(false);
            }
        }
        #endregion
    }
}
