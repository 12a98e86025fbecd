/*
 * Scrolling stack of equipment entries with stackOffset set to 60, declared as two variants: one
 * for type entries and one for color entries. Like the color grid, SetEquips destroys the previous
 * snapshots, renders new ones and passes the list on, and destruction frees the current set.
 */
using System.Collections.Generic;


namespace Gui
{
    public class EquipScrollableStackBase<T> : ScrollableStackWidget<T, EquipItemData> where T : ScrollableItemWidget, new()
    {
        protected List<GeometrySnapshot> _snapshots = null;

        public EquipScrollableStackBase()
        {
            stackOffset = 60;
        }

        protected override void _OnDestroy()
        {
            _clearSnapshots();

            base._OnDestroy();
        }

        protected void _clearSnapshots()
        {
            if (_snapshots != null)
            {
                foreach (GeometrySnapshot snapshot in _snapshots)
                    snapshot.Destroy();

                _snapshots = null;
            }
        }

        /// <summary>
        /// A null list clears the snapshots and passes null on to SetItems.
        /// </summary>
        public void SetEquips(List<EquipItemData> equips)
        {
            _clearSnapshots();

            _snapshots = EquipItemData.initSnapshots(equips);

            SetItems(equips);
        }
    }

    [Gui.TypeName("equip_stack")]
    public class EquipScrollableStackWidget : EquipScrollableStackBase<EquipItemWidget>
    {
    }

    [Gui.TypeName("color_stack")]
    public class ColorScrollableStackWidget : EquipScrollableStackBase<ColorItemWidget>
    {
    }
}
