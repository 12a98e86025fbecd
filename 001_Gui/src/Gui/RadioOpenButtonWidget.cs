/*
 * Button that opens a new RadioForm on each press and shows the radio status as an image frame.
 * The frame is set first from the playing station and then from Radio.Manager events until the
 * widget is destroyed.
 */
namespace Gui {

    [TypeName("radio_open")]
    public sealed class RadioOpenButtonWidget : AnchorWidget {
        [BindWidget("button_radio")]
        private ButtonWidget _btnRadio;
        [BindWidget("image_radio_status")]
        private ImageWidget _imgStatus;

        protected override void _ConstructHierarchy() {
            base._ConstructHierarchy();
            ApplyProto("Radio/RadioOpenButton");
        }

        protected override void _OnConstructed() {
            base._OnConstructed();
            _btnRadio.pressed += (ButtonWidget w) => Widget.Spawn<RadioForm>();
            // A playing station shows frame 0 and none shows frame 1, matching the Play and Stop
            // events below.
            var station = Radio.Manager.Played();
            if (station != null) {
                _imgStatus.ImageFrame = 0;
            }
            else {
                _imgStatus.ImageFrame = 1;
            }
            Radio.Manager.AddEventListener(_OnRadioStatusChanged);
        }

        protected override void _OnDestroy() {
            base._OnDestroy();
            // The listener is removed on destroy so events stop reaching the widget.
            Radio.Manager.RemoveEventListener(_OnRadioStatusChanged);
        }

        private void _OnRadioStatusChanged( Radio.Station station, Radio.StationChanged status ) {
            switch (status) {
            case Radio.StationChanged.Play:
                _imgStatus.ImageFrame = 0;//Playing.
                break;
            case Radio.StationChanged.Stop:
                _imgStatus.ImageFrame = 1;//Stopped.
                break;
            case Radio.StationChanged.Error:
            case Radio.StationChanged.NextAfterError:
                _imgStatus.ImageFrame = 2;//On error.
                break;
            // Track, BeforePlay and any other status show the playing frame.
            default:
                _imgStatus.ImageFrame = 0;
                break;
            }
        }
    }
}
