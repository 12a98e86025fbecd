/*
 * Map icon for an available text quest that can be drawn shaded: Shade swaps the background image
 * and picks the envelope frame, 1 when shaded and 0 otherwise.
 */
namespace Gui.Map
{
    public sealed class AvailableTextQuestIcon : QuestIconWidget
    {
        [BindWidget("image_bg")]
        private ImageWidget _bgImage;
        [BindWidget("image_envelop")]
        private ImageWidget _envelopImage;

        private const string normalBg = "textures/mapForm/q_yellow";
        private const string shadeBg = "textures/mapForm/q_disable";
        private const uint NORMAL_FRAME = 0;
        private const uint SHADED_FRAME = 1;

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Map/AvailableTextQuestIcon");
        }

        public void Shade(bool shade)
        {
            uint frame = shade ? SHADED_FRAME : NORMAL_FRAME;
            if (_bgImage!=null)
            {
                // Both bound images are optional, and each is updated only if the prototype
                // supplied it.
                _bgImage.ImageId = shade ? shadeBg : normalBg;
            }
            if (_envelopImage!=null)
            {
                _envelopImage.ImageFrame = frame;
            }

        }

    }
}
