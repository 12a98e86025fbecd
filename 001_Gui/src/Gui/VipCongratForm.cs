/*
 * A dialog that shows a congratulation text and plays a chest-opening sound when built. Show
 * spawns it and then sets the text; the close and OK buttons both destroy it.
 */
using Gui;
using Logic;
using Logic.ProtocolModels;
using Common;

namespace Gui
{
    public sealed class VipCongratForm : DialogForm
    {
        [BindWidget("button_close")]
        private ButtonWidget _btnClose = null;

        [BindWidget("label_text")]
        private TextWidget _lblText = null;

        [BindWidget("button_ok")]
        private ButtonWidget _btnOk = null;
        
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("VipCongratForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            
            _btnClose.pressed += _onOk;
            _btnOk.pressed += _onOk;
            Audio.SoundManager.PlayRandomChestOpenSound();
        }
        
        private void initShow(string text)
        {
            // Runs after spawning, so the label holds its prototype text during construction.
            _lblText.Text = text;
        }

        private void _onOk(ButtonWidget obj)
        {
            Destroy();
        }

        public static void Show(string text)
        {
            VipCongratForm form = Widget.Spawn<VipCongratForm>();
            form.initShow(text);
        }
    }
}
