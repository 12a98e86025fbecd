/*
 * One station row of the radio list, built from the "Radio/RadioItemWidget" prototype. Init draws
 * the row from its RadioItemData and from the station Radio.Manager reports as played. The play
 * button locks and selects through the enclosing RadioForm before asking the manager to play, and
 * stop stops the manager.
 */
namespace Gui {
    public class RadioItemWidget : ScrollableItemWidget {
        [BindWidget("button_play")]
        private PlayButton _playBtn;
        [BindWidget("label_title")]
        private TextWidget _title;
        [BindWidget("label_song")]
        private TextWidget _song;
        [BindWidget("highlight")]
        private ImageWidget _back;
        [BindWidget("icon_play")]
        private ImageWidget _icon_play;

        protected override void _ConstructHierarchy() {
            base._ConstructHierarchy();
            ApplyProto("Radio/RadioItemWidget");
        }

        protected override void _OnConstructed() {
            base._OnConstructed();
            _playBtn.played += _OnPlayBtn;
            _playBtn.stopped += _OnStopBtn;
        }

        private void _lockGui(bool value) {
            _playBtn.SetState(value ? ButtonWidget.State.Disabled : ButtonWidget.State.Normal, value);
        }

        private void _OnStopBtn( PlayButton w ) {
            Radio.Manager.Stop();
        }

        private void _OnPlayBtn( PlayButton w ) {
            var item = _data as RadioItemData;
            if (item != null) {
                //to avoid calling RadioPlaylist, look up.
                var form = this.FindAncestorByType<RadioForm>();
                if (form != null) {
                    form.LockGui(true);
                }
                // An already selected row is not selected again; otherwise selecting clears
                // Selected on the other rows.
                if (!item.Selected) {
                    form.SelectStation(item.Station);
                }
                Radio.Manager.Play(item.Station);
            }
        }

        public override void Init(ScrollableItemData data, bool fullShow) {
            base.Init(data, fullShow);
            var item = data as RadioItemData;
            // The lock state comes from the flag that RadioPlaylist.LockGui set on the data.
            _lockGui(item.GuiLocked);
            // Every visual is reset first, so only the branches below decide what this row shows.
            _playBtn.SetPlayState(PlayButton.PlayState.Play);
            var stationPlayed = Radio.Manager.Played();
            if (_song != null) _song.Text = string.Empty;
            _back.ImageFrame = 0;
            if (_icon_play != null) _icon_play.ImageFrame = 0; 
            if (item != null) {
                // The played station is matched by index and style; a match clears its Error flag,
                // so a station that plays again loses the error look.
                if (stationPlayed != null && stationPlayed.index == item.Station.index && stationPlayed.style == item.Station.style) {
                    item.Error = false;
                    _back.ImageFrame = 1;
                    if (_icon_play != null) _icon_play.ImageFrame = 1;
                    _playBtn.SetPlayState(PlayButton.PlayState.Stop);
                    if (_song != null) {
                        _song.Text = stationPlayed.track;
                        _song.TextColor = Common.Convert.ToColor(0x256C02);
                    }
                } else if (item.Error) {
                    _back.ImageFrame = 3;
                    if (_song != null) {
                        _song.TextColor = Common.Convert.ToColor(0xE10000);
                        _song.Text = Common.TextManager.Singleton.ParseAndFormat("RADIO_FORM_CONNECTION_ISSUE");
                    }
                }
                Common.TextHelper.truncateTextToWidth(item.Station.title, (int)_title.Width, _title);
                // Runs last, so with nothing playing a selected row shows frame 2 over frame 0 or
                // 3.
                if (stationPlayed == null && item.Selected) _back.ImageFrame = 2;
            }
        }

        /// <summary>
        /// Selecting a row does nothing; playback starts from its button only.
        /// </summary>
        public override void OnSelect() {
        }
    }
}
