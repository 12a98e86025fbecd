
/*
 * Notepad button that shows a badge with the number of important mails. The count is refreshed on
 * data updates and whenever the network dispatcher reports one of three mail command updates, and
 * these registrations are removed on destruction.
 */
using Logic;

namespace Gui.Hud
{
	[TypeName("NotepadButton")]
    public sealed class NotepadButtonWidget : ButtonWidget
    {
        [BindWidget("mail_count")]
        Widget _mailCountWidget;
        
        [BindWidget("mail_count_label")]
        TextWidget _mailCountLabel;

        public NotepadButtonWidget() :
            base()
        { 
        }

        void _UpdateMailCount()
        {
            if (this._mailCountWidget == null)
            {
                return;
            }
            // The badge shows only for a count above zero, and the label is set only while the
            // badge is visible.
            this._mailCountWidget.Visible = GameData.importantMailCount > 0;
            if (!this._mailCountWidget.Visible)
            {
                return;
            }
            if (this._mailCountLabel == null)
            {
                return;
            }
            this._mailCountLabel.Text = GameData.importantMailCount.ToString();
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Hud/NotepadButtonWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // Each of these mail command updates runs the same refresh; all are registered with
            // this widget as owner, so the single unregister call in _OnDestroyed removes them
            // together.
            NetworkEventDispatcher.instance.registerCommandUpdateHandler("mail.imc", this, this._UpdateMailCount);
            NetworkEventDispatcher.instance.registerCommandUpdateHandler("mail.iml", this, this._UpdateMailCount);
            NetworkEventDispatcher.instance.registerCommandUpdateHandler("mail.imp", this, this._UpdateMailCount);
        }

        protected override void _OnDestroyed()
        {
            base._OnDestroyed();
            NetworkEventDispatcher.instance.unregisterSubcommandUpdates(this);
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();
            _UpdateMailCount();
        }

        public override void OnUpdateState()
        {
            base.OnUpdateState();
        }
    }
}
