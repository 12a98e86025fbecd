/*
 * Radio dialog that lists the stations of one hero style per tab and drives playback through
 * Radio.Manager. On construction it wires the buttons and configures the RadioPlaylist. It takes
 * the playing station, or else the one still loading, as _currentStation, and opens that station's
 * tab, or the hero's class tab when there is none. It then listens to manager events until
 * destroyed. Play, next and previous lock the controls and leave it to the Play or Error event to
 * unlock them. _currentStation is shared: the event handlers update it, and the tab code uses it
 * to mark the selected row. Every event ends by invalidating the playlist so that rows redraw from
 * their data.
 */
using System;
using System.Collections.Generic;
using Logic;

namespace Gui {

    public sealed class RadioForm : DialogForm {
        [BindAttribute("stack_spacing")]
        private float _elementSpacing;
        [BindWidget("but_music")]
        private ButtonGroupWidget _styleSwitches;
        [BindWidget("rstack")]
        private RadioPlaylist _rstack;
        [BindWidget("rarea")]
        private ScrollAreaWidget _rarea;
        [BindWidget("rscrollbar")]
        private ScrollBarWidget _rscrollbar;
        [BindWidget("label_title")]
        private TextWidget _title;
        [BindWidget("label_song")]
        private TextWidget _song;
        [BindWidget("button_radio_play")]
        private PlayButton _playButton;
        [BindWidget("button_radio_next")]
        private ButtonWidget _nextButton;
        [BindWidget("button_radio_prev")]
        private ButtonWidget _prevButton;
        [BindWidget("image_icon_play")]
        private ImageWidget _play_icon;
        [BindWidget("clock_image")]
        private Animation.AnimableWidget _clockAnim;

        private Radio.Station _currentStation;
        /// <summary>
        /// Rebuilt on each tab switch and handed to the playlist, which reads and flags these same
        /// objects.
        /// </summary>
        private List<RadioItemData> _itemData = new List<RadioItemData>();

        protected override void _ConstructHierarchy() {
            base._ConstructHierarchy();
            ApplyProto("Radio/RadioForm");
        }

        protected override void _OnConstructed() {
            base._OnConstructed();
            foreach (var sw in _styleSwitches.SelectDescendantsByType <ButtonWidget>()) {
                if (!string.IsNullOrEmpty(sw.Tag)) {
                    sw.pressed += _OnStyleButtonPress;
                }
            }
            _playButton.played += _OnPlayBtn;
            _playButton.stopped += _OnStopBtn;
            _nextButton.pressed += _OnNextTrack;
            _prevButton.pressed += _OnPrevTrack;
            // Spacing, area and scrollbar are given to the playlist before _switchToTab fills it
            // below.
            _rstack.SetSpacing(_elementSpacing);
            _rstack.SetArea(_rarea);
            _rstack.SetScroll(_rscrollbar);
            var station = Radio.Manager.Played();
            if (station != null) {
                _currentStation = station;
                // false fills the labels without scrolling the list; _switchToTab then centres the
                // station, since its tab is the one opened.
                _setUpStationInfo(station, false);
                _switchToTab(station.style);
            }
            else {
                _currentStation = Radio.Manager.StationBeingLoaded();
                // With no station at all, the tab follows the hero's classID cast to HeroStyle.
                _switchToTab(_currentStation != null ? _currentStation.style : (Logic.HeroStyle)Logic.GameData.hero.classID);
            }
            Radio.Manager.AddEventListener(_OnStationChanged);
        }

        protected override void _OnDestroy() {
            Radio.Manager.RemoveEventListener(_OnStationChanged);
            base._OnDestroy();
        }

        private void _OnNextTrack( ButtonWidget w ) {
            if (_currentStation != null) {
                // Locked before the call, so a Play or Error event raised during it unlocks again
                // and isn't overwritten. A null result means nothing was started, so the lock is lifted.
                LockGui(true);
                var station = Radio.Manager.PlayNext(_currentStation);
                if (station == null) {
                    LockGui(false);
                }
            }
        }

        private void _OnPrevTrack( ButtonWidget w ) {
            if (_currentStation != null) {
                // Same locking as for the next track.
                LockGui(true);
                var station = Radio.Manager.PlayPrev(_currentStation);
                if (station == null) {
                    LockGui(false);
                }
            }
        }

        /// <summary>
        /// Public so a row's play button can lock the whole form. Besides the buttons, it sets
        /// every item's GuiLocked and invalidates the list, so each row's play button is redrawn
        /// locked or unlocked. The clock animation is skipped when not bound.
        /// </summary>
        public void LockGui(bool value) {
            if (_clockAnim != null) {
                _clockAnim.Visible = value;
                if (value) _clockAnim.StartAnimation();
                else _clockAnim.StopAnimation();
            }
            var stateToSet = value ? ButtonWidget.State.Disabled : ButtonWidget.State.Normal;
            _playButton.SetState(stateToSet, value);
            _prevButton.SetState(stateToSet, value);
            _nextButton.SetState(stateToSet, value);
            _rstack.LockGui(value);
            _rstack.InvalidateData();
        }

        private void _OnPlayBtn( PlayButton w ) {
            if (_currentStation != null) {
                LockGui(true);
                Radio.Manager.Play(_currentStation);
            }
        }

        private void _OnStopBtn( PlayButton w ) {
            Radio.Manager.Stop();
        }

        private void _OnStationChanged(Radio.Station station, Radio.StationChanged status) {
            switch (status) {
            case Radio.StationChanged.Play:
                LockGui(false);
                // true also selects the newly playing station and scrolls it into view; a Track
                // change only refreshes the labels.
                _setUpStationInfo(station,true);
                break;
            case Radio.StationChanged.Track:
                _setUpStationInfo(station, false);
                break;
            case Radio.StationChanged.Stop:
                _setUpStopPlayback();
                break;
            case Radio.StationChanged.Error:
                LockGui(false);
                _setUpErrorPlayback(station);
                break;
            case Radio.StationChanged.BeforePlay:
                _moveSelectors(station);
                break;
                case Radio.StationChanged.NextAfterError:
                // Another attempt follows an error, so the controls are locked again until a Play
                // or Error event.
                LockGui(true);
                break;
            }
            // Runs for every status, so rows pick up the flags set above.
            _rstack.InvalidateData();
        }

        /*
         * check if either current station is set and is NOT our new station; reset selected state to normal if so
         */
        private void _moveSelectors(Radio.Station station) {
            if (_currentStation != null && _currentStation != station) {
                _rstack.SetStateToStation(_currentStation, RadioPlaylist.StationState.Normal);
            }
            // Selecting also clears Selected on every other row; the station becomes current only
            // after the old one was reset.
            _rstack.SetStateToStation(station, RadioPlaylist.StationState.Selected);
            _rstack.EnsureStationIsVisible(station);
            _currentStation = station;
        }

        private void _setUpErrorPlayback(Radio.Station station) {
            _currentStation = station;
            Common.TextHelper.truncateTextToWidth(station.title, (int)_title.Width, _title);
            _play_icon.ImageFrame = 0;
            _song.TextColor = Common.Convert.ToColor(0xE10000);
            _song.Text = Common.TextManager.Singleton.ParseAndFormat("RADIO_FORM_CONNECTION_ISSUE");
            _playButton.SetState(ButtonWidget.State.Normal);
            // The play button goes back to Play so the user can retry, while the station stays
            // current.
            _playButton.SetPlayState(PlayButton.PlayState.Play);
            _nextButton.SetState(ButtonWidget.State.Normal);
            _prevButton.SetState(ButtonWidget.State.Normal);
            // Marks the row as errored, which also clears its Selected flag.
            _rstack.SetStateToStation(station, RadioPlaylist.StationState.Error);
            _rstack.EnsureStationIsVisible(_currentStation);
        }
    
        private void _setUpStopPlayback() {
            _song.Text = string.Empty;
            _play_icon.ImageFrame = 0;
            _playButton.SetPlayState(PlayButton.PlayState.Play);
            // After a stop, a current station keeps its title and usable controls; only with none
            // is the user asked to pick a channel and the controls disabled.
            if (_currentStation == null) {
                _title.Text = Common.TextManager.Singleton.ParseAndFormat("RADIO_FORM_CHOOSE_CHANNEL");
                _playButton.SetState(ButtonWidget.State.Disabled);
                _nextButton.SetState(ButtonWidget.State.Disabled);
                _prevButton.SetState(ButtonWidget.State.Disabled);
            }
        }

        private void _setUpStationInfo(Radio.Station station, bool showStation) {
            _currentStation = station;
            Common.TextHelper.truncateTextToWidth(station.title, (int)_title.Width, _title);
            _play_icon.ImageFrame = 1;
            _song.TextColor = Common.Convert.ToColor(0x256C02);
            Common.TextHelper.truncateTextToWidth(station.track, (int)_song.Width, _song);
            _playButton.SetState(ButtonWidget.State.Normal);
            _playButton.SetPlayState(PlayButton.PlayState.Stop);
            _nextButton.SetState(ButtonWidget.State.Normal);
            _prevButton.SetState(ButtonWidget.State.Normal);
            if (showStation) {
                _rstack.SetStateToStation(_currentStation, RadioPlaylist.StationState.Selected);
                _rstack.EnsureStationIsVisible(_currentStation);
            }
        }

        private void _OnStyleButtonPress( ButtonWidget w ) {
            // The button tag is parsed case-insensitively as a HeroStyle name; a tag that names no
            // style makes Enum.Parse throw.
            _switchToTab((HeroStyle)Enum.Parse(typeof(HeroStyle), w.Tag, true));
        }

        private void _switchToTab( HeroStyle style ) {
            // The tab is highlighted by the lowercase style name, so tab buttons are matched by
            // tags in that form.
            _styleSwitches.PressedButtonTag = style.ToString().ToLower();
            var newStationList = Radio.Manager.GetStations(style);
            _itemData.Clear();
            for (int i = 0; i < newStationList.Count; ++i) {
                var data = new RadioItemData(newStationList[i]);
                _itemData.Add(data);
                // Matched by style and index rather than by reference.
                if (_currentStation != null && newStationList[i].style == _currentStation.style && newStationList[i].index == _currentStation.index) {
                    data.Selected = true;
                }
            }
            _rstack.SetItems(_itemData);
            // The list starts at the top and is centred on the current station only when that
            // station belongs to this tab.
            _rstack.ShowFirst();
            if (_currentStation != null && _currentStation.style == style) {
                _rstack.ShowStation(_currentStation);
            }
            // The new item data starts with GuiLocked false, so a station still loading locks the
            // form, and with it the new rows, again.
            if (Radio.Manager.StationBeingLoaded() != null) {
                LockGui(true);
            }
        }

        public void SelectStation( Radio.Station newStation )
        {
            // Only flags the row; _currentStation is left for the BeforePlay or Play event to
            // update.
            if (newStation != null && newStation != _currentStation && _rstack != null)
            {
                _rstack.SetStateToStation(newStation, RadioPlaylist.StationState.Selected);
            }
        }
    }
}
