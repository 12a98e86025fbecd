/*
 * Row data for one station in RadioPlaylist, holding the lock, error and selection flags that
 * RadioItemWidget draws.
 */
namespace Gui {
    public class RadioItemData : ScrollableItemData {
        public RadioItemData( Radio.Station station ) {
            Station = station;
        }
        public Radio.Station Station { get; private set; }
        public bool GuiLocked = false;
        public bool Error { get; set; }
        public bool Selected { get; set; }
    }
}
