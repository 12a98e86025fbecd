/*
 * Lists emblem patterns or colours as snapshots in a scrollable stack and owns every snapshot it
 * draws. SetEmblems draws every pattern for one emblem side, and SetColors draws every colour of
 * one pattern. Both wrap the snapshots as items keyed by that side's id, then select and centre
 * the item whose id equals selectId. Each refill destroys the previous list of the same kind, and
 * teardown releases both lists before the base class is destroyed.
 */
using Animations;
using System.Collections.Generic;

namespace Gui
{
    [TypeName("emblem_stack")]
    public class EmblemScrollableStackWidget : ScrollableStackWidget<EmblemItemWidget, EmblemItemData>
    {
        /// <summary>
        /// Snapshots drawn for the pattern list. This widget owns them and destroys them on each
        /// refill and on teardown.
        /// </summary>
        List<ClanEmblemSnapshot> _patternSnapshots;
        /// <summary>
        /// Snapshots for the colour list. They are drawn for one pattern at a time and replaced
        /// whenever SetColors runs again.
        /// </summary>
        List<ClanEmblemSnapshot> _colorSnapshots;

        public EmblemScrollableStackWidget()
        {
            stackOffset = 40;
        }

        /// <summary>
        /// Both snapshot lists are released before the base teardown. The clear helpers skip lists
        /// that were never filled.
        /// </summary>
        protected override void _OnDestroy()
        {
            _clearColorSnapshots();
            _clearPatternSnapshots();
            base._OnDestroy();
        }

        /// <summary>
        /// Destroys each snapshot and then drops the list, so a second call does nothing.
        /// </summary>
        void _clearPatternSnapshots()
        {
            if (_patternSnapshots != null)
            {
                foreach (ClanEmblemSnapshot snapshot in _patternSnapshots)
                {
                    snapshot.Destroy();
                }
                _patternSnapshots = null;
            }
        }

        void _clearColorSnapshots()
        {
            if (_colorSnapshots != null)
            {
                foreach (ClanEmblemSnapshot snapshot in _colorSnapshots)
                {
                    snapshot.Destroy();
                }
                _colorSnapshots = null;
            }
        }

        public void SetEmblems(bool front, int selectId)
        {
            _clearPatternSnapshots();

            // Draws every pattern for the given side and the hero's class. The old list was
            // destroyed just above, so no replaced snapshot stays alive.
            _patternSnapshots = ClanEmblemPhotographer.Instance.DrawImagesOfAllPatterns(EmblemItemWidget.snaphotSize, front, (Logic.HeroStyle)Logic.GameData.hero.classID);
            List<EmblemItemData> items = new List<EmblemItemData>();
            EmblemItemData itemSelected = null;

            foreach (ClanEmblemSnapshot snapshot in _patternSnapshots)
            {
                // Items are keyed by the id of the active side, so selectId is compared on that
                // same side. If no id matches, itemSelected stays null and null is passed on. If
                // several ids match, the last one wins.
                int id = front ? snapshot.FrontId : snapshot.BackId;
                EmblemItemData item = new EmblemItemData(snapshot, id);
                items.Add(item);

                if (id == selectId)
                {
                    itemSelected = item;
                }
            }

            SetItems(items);
            SelectItem(itemSelected);
            ShowItem(itemSelected, StackWidget.StackAlign.Center);
        }

        public void SetColors(bool front, int patternId, int selectId)
        {
            _clearColorSnapshots();

            // Same flow as SetEmblems, except it draws all colours of one pattern and keys items
            // by the side's colour value.
            _colorSnapshots = ClanEmblemPhotographer.Instance.DrawImagesOfAllColors(EmblemItemWidget.snaphotSize, front, (Logic.HeroStyle)Logic.GameData.hero.classID, patternId);
            List<EmblemItemData> items = new List<EmblemItemData>();
            EmblemItemData itemSelected = null;

            foreach (ClanEmblemSnapshot snapshot in _colorSnapshots)
            {
                int id = front ? snapshot.FrontColor : snapshot.BackColor;
                EmblemItemData item = new EmblemItemData(snapshot, id);
                items.Add(item);

                if (id == selectId)
                {
                    itemSelected = item;
                }             
            }

            SetItems(items);
            SelectItem(itemSelected);
            ShowItem(itemSelected, StackWidget.StackAlign.Center);
        }
    }
}
