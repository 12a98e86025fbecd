/*
 * Grid of color entries, six columns by two rows, that renders a portrait snapshot for each entry
 * before handing the list to the grid. It destroys the previous snapshots when the list is
 * replaced or the widget is destroyed.
 */
using System.Collections.Generic;


namespace Gui
{
    [Gui.TypeName("color_grid")]
    public class ColorScrollableGridWidget : ScrollableGridWidget<ColorItemWidget, EquipItemData>
    {
        List<GeometrySnapshot> _snapshots = null;

        public ColorScrollableGridWidget()
        {
            _cols = 6;
            _rows = 2;
        }

        protected override void _OnDestroy()
        {
            _clearSnapshots();

            base._OnDestroy();
        }

        private void _clearSnapshots()
        {
            if (_snapshots != null)
            {
                foreach (GeometrySnapshot snapshot in _snapshots)
                    snapshot.Destroy();

                _snapshots = null;
            }
        }

        /// <summary>
        /// Old snapshots are destroyed first; a null or empty list leaves no snapshots.
        /// </summary>
        public void SetEquips(List<EquipItemData> equips)
        {
            _clearSnapshots();

            _snapshots = EquipItemData.initSnapshots(equips);

            SetItems(equips);
        }
    }
}
