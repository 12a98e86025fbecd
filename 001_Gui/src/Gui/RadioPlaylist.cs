/*
 * Scrollable list of station rows that RadioForm and the rows use to find, show and flag stations.
 * Stations are matched by index and style, not by reference. The methods only change item data or
 * scroll; rows redraw when the form invalidates the data.
 */
namespace Gui {
    [TypeName("radio_scroll_stack")]
    public sealed class RadioPlaylist : ScrollableStackWidget<RadioItemWidget, RadioItemData> {
        public enum StationState { Normal,Selected,Error }

        public void SetSpacing( float spacing ) {
            stackSpacing = spacing;
        }

        public void ShowStation( Radio.Station station ) {
            //search for station in current UI list, show it.
            if (station != null) {
                for (int i = 0; i < _items.Count; ++i) {
                    if (_items[i].Station.index == station.index && _items[i].Station.style == station.style) {
                        // Centres the first match without checking visibility;
                        // EnsureStationIsVisible scrolls only when needed.
                        ShowItem(_items[i], StackWidget.StackAlign.Center);
                        break;
                    }
                }
            }
        }

        public void EnsureStationIsVisible( Radio.Station station ) {
            if (station != null) {
                for (int i = 0; i < _items.Count; ++i) {
                    if (_items[i].Station.index == station.index && _items[i].Station.style == station.style) {
                        // Scrolls only when the row fails the 0.5 partial-visibility check.
                        if (!isPartiallyVisible(_items[i],0.5f)) {
                            ShowItem(_items[i], StackWidget.StackAlign.Center, true);
                        }
                        break;
                    }
                }
            }
        }

        public void SetStateToStation( Radio.Station station, StationState state ) {
            if (station != null) {
                bool breakFlag = false;
                for (int i = 0; i < _items.Count; ++i) {
                    var data = _items[i];
                    if (data.Station.index == station.index && data.Station.style == station.style) {
                        // Normal and Error stop at the match. Selected keeps going and clears
                        // Selected on every other row. For example, rows A, B and C with B
                        // selected, asked to select C, end with only C selected and C's Error
                        // cleared.
                        switch (state) {
                        case StationState.Normal:
                            data.Selected = false;
                            breakFlag = true;
                            break;
                        case StationState.Selected:
                            data.Error = !(data.Selected = true);
                            break;
                        case StationState.Error:
                            // Error and Selected exclude each other: setting one clears the other.
                            data.Selected = !(data.Error = true);
                            breakFlag = true;
                            break;
                        }
                        if (breakFlag) break;
                    } else if (state == StationState.Selected) {
                        data.Selected = false;
                    }
                }
            }
        }

        public void LockGui(bool value) {
            for (int i = 0; i < _items.Count; ++i) {
                // Only the flags change; the caller invalidates the data to redraw.
                _items[i].GuiLocked = value;
            }
        }
    }
}
