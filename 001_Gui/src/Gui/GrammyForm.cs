/*
 * Modal dialog that shows the hero's portrait and attribute stats and plays a grammy animation for
 * a use result. On construction it draws a portrait into the hero area when GameData.hero exists
 * and can be unpacked. It then fills the stats without highlighting changes. SetResultData picks
 * the first of four grammy entries with positive points, shows a wait form without a clock and
 * starts that entry's animation. When the animation finishes, the hero's base and actual data are
 * parsed from the result body and the hero notifies its listeners. Later hero updates coming
 * through the base form refresh the stats with changes shown.
 */
using System;
using UnityEngine;


using Logic;
using Common;

namespace Gui
{	
	public class GrammyForm : DialogForm
    {
        #region Widgets

        [BindWidget("hero_stats")]
        private HeroAttributesWidget _heroStats;

        [BindWidget("hero_area")]
        private Widget _heroWidgetArea;
        #endregion
        private UseResultData _resultData = null;

        public GrammyForm() 
			: base()
		{
            FormType = Form.Type.Modal;
            Layer = Layer.Dialog;
		}

		protected override void _ConstructHierarchy ()
		{
			base._ConstructHierarchy ();
            ApplyProto ("clubs/grammyform");
		}

		protected override void _OnConstructed ()
        {
            base._OnConstructed();
            
			if (GameData.hero != null && GameRender.customizer.unpackUnit(GameData.hero))
            {
                var unpackedUnitData = GameRender.customizer.unitData;

                Func<Animations.Human, Geom2d.Rect> callback = human => human.GetChildBBox("anims");
                var snapshot = Animations.HumanPhotographer.Instance.DrawPortrait("stand", callback, _heroWidgetArea.Size, unpackedUnitData);
                snapshot.AttachTo(_heroWidgetArea);
            }

            // Uses the base form's _heroData; the initial fill does not highlight changes.
            _updateState(_heroData, false);
        }

        public void SetResultData(UseResultData data)
        {
            _resultData = data;
            // data must not be null, because its grammy table is read directly.
            if (_resultData.grammy != null)
            {
                // Entries 1 to 4 are checked, not 0 to 3. For example, with grammy[1] = 0 and
                // grammy[2] = 5, only the animation for index 2 plays. When no entry is positive,
                // nothing happens and _onFinishAnim is never reached.
                for (int i=0; i < 4; ++i)
                {
                    int index = i + 1;

                    int grammyPts = _resultData.grammy[index];

                    if (grammyPts > 0)
                    {
                        WaitForm.show("Grammy");
                        WaitForm.EnableClock(false);
                        _heroStats.ShowGrammyAnim(index, _onFinishAnim);

                        break;
                    }
                }
            }
        }

        protected override void _updateHero(HeroData hero)
        {
            base._updateHero(hero);

            _updateState(hero, true);
        }

        /// <summary>
        /// Runs only as the end callback of the grammy animation. It applies the hero data carried
        /// in the result, when there is a body.
        /// </summary>
        private void _onFinishAnim()
        {
            if (_resultData != null && _resultData.body != null)
            {
                GameData.hero.heroBase.parse(_resultData.body.heroBase, false);
                GameData.hero.heroActual.parse(_resultData.body.heroActual, false);
                GameData.hero.notify();
            }
        }

        private void _updateState(HeroData hero, bool showChanges)
        {
            // Skipped when the stats widget is not bound or the hero is not initialised yet.
            if (_heroStats != null && hero.isInited())
            {
                // The average total points for the hero's level is passed to the stats widget
                // together with a flag saying whether the shown hero is GameData.hero.
                int average = GameData.getAverageTotalPoints(hero.lvl);
                _heroStats.SetValues(hero, average, hero == GameData.hero, showChanges, false);
            }
        }
	}
}
