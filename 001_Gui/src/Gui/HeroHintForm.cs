/*
 * Tooltip showing a hero's name, level, stats and rating in labelled rows. Init takes either a
 * HeroLook, resolved through the GameData hero cache, or a HeroData. When the cached hero is not
 * ready, it shows a loading line and requests the hero, and _OnHero then replaces the content.
 * _addParam builds the label/value rows and is also used by derived forms.
 */
using Common;
using Gui;
using Logic;
using UnityEngine;

namespace Gui
{
    public class HeroHintForm : CommonHintForm
    {
        /// <summary>
        /// Font size for every line, and the fixed width of each parameter row.
        /// </summary>
        protected const int _fontSize = 12;
        protected const int _paramsWidth = 500;

        public HeroHintForm()
            : base()
        {
            // Raises the width limit from the CommonHintForm default of 600 to 700.
            _widthLimit = 700;
        }

        public void Init(UnitRenderData data)
        {
            HeroLook hl = data as HeroLook;
            HeroData hero = data as HeroData;
            // A HeroLook with a positive id is looked up in GameData.heroes. It is drawn at once
            // only if the cached hero is inited and has non-empty actual stats. Any other input
            // that is not an inited HeroData adds nothing.
            if (hl != null && data.id > 0)
            {
                hero = GameData.heroes.Get(hl.id) as HeroData;
                if (hero != null && hero.isInited() && !hero.heroActual.isEmpty())
                {
                    _updateHero(hero);
                }
                else
                {
                    // The loading line is a placeholder. _updateHero clears it when the requested
                    // hero arrives through _OnHero.
                    addText(TextManager.Singleton.ParseAndFormat("LABEL_LOADING"), Graphics.HorzAlign.Center);
                    GameData.getHero(hl.id, _OnHero, true);
                }
            }
            else if (hero != null && hero.isInited())
            {
                _updateHero(hero);
            }
        }

        private bool _OnHero(Logic.Event evt)
        {
            HeroData hero = evt.owner as HeroData;
            if (hero != null)
            {
                _updateHero(hero);
            }
            return true;
        }

        private void _updateHero(HeroData hero)
        {
            // Returns if the form has already been destroyed, since _OnHero can run once the hero
            // request completes.
            if (GetAge() == Widget.Age.Destroyed)
                return;
            // Clears earlier lines, such as the loading text, before refilling, so repeated
            // updates do not stack duplicates.
            _ClearContent();
            if (hero == null)
                return;

            _fillHeroData(hero);

            InvalidateView();
        }

        /// <summary>
        /// Renders the name with the level in braces, then one row of label/value pairs from
        /// heroActual plus the hero's rate.
        /// </summary>
        protected virtual void _fillHeroData(HeroData hero)
        {
            string text = hero.name + " " + TextManager.Singleton.ParseAndFormat("LABEL_LVL_BRACES", hero.lvl);
            addText(text, Graphics.HorzAlign.Center, Color.black, _fontSize, true);

            HeroBase data = hero.heroActual;

            addSpace(10);
            AnchorWidget parRow = Spawn<AnchorWidget>();
            _addParam("LABEL_STR", data.str.ToString(), parRow);
            _addParam("LABEL_DEX", data.dex.ToString(), parRow);
            _addParam("LABEL_TAL", data.talent.ToString(), parRow);
            _addParam("LABEL_VIT", data.vit.ToString(), parRow);
            _addParam("LABEL_RATE", hero.rate.ToString(), parRow);
            addLine(parRow);
            parRow.Width = _paramsWidth;
        }

        /// <summary>
        /// Creates a row with the label pinned left and the value pinned right, across
        /// _paramsWidth. Both texts are measured at width 999, so they stay on one line. The row
        /// takes the value text's height.
        /// </summary>
        protected Widget _addParam(string labelId, string val, AnchorWidget owner)
        {
            TextWidget label = Spawn<TextWidget>();
            _setTextParams(label, TextManager.Singleton.ParseAndFormat(labelId) + ":", Graphics.HorzAlign.Auto, Color.black, _fontSize, false, 0);
            float width = 0;
            Geom2d.Size actSize = label.GetActualSize(999);
            label.Size = actSize;
            label.HorzAnchor = WidgetHorzAnchor.Left;

            width += actSize.Width;

            TextWidget textV = Spawn<TextWidget>();
            _setTextParams(textV, val.ToString(), Graphics.HorzAlign.Right, Color.black, _fontSize, false, 0);
            textV.HorzAnchor = WidgetHorzAnchor.Right;
            actSize = textV.GetActualSize(999);
            textV.Size = actSize;
            width += actSize.Width;

            AnchorWidget aw = Widget.Spawn<AnchorWidget>();
            aw.AutoSize = WidgetAutoSize.Width;
            label.AttachTo(aw);
            textV.AttachTo(aw);
            aw.Height = actSize.Height;
            aw.Width = _paramsWidth;

            // Without an owner, the row becomes its own line in the form. With an owner, it is
            // stacked under the owner's existing child rows.
            if (owner == null)
            {
                addLine(aw);
            }
            else
            {
                if (owner.ChildCount == 0)
                {
                    // An empty owner starts from height 0, so the first row sits at the top.
                    owner.Height = 0;
                }

                aw.AttachTo(owner);

                // Each row is placed at the owner's current height, which then grows by the row
                // height. For example, with 15-pixel rows, the first sits at y 0 and the owner is
                // 15 tall, and the second sits at y 15 and the owner is 30 tall.
                aw.Position = new Geom2d.Vector(0, owner.Height);
                owner.Height = owner.Height + aw.Height;
            }

            return aw;
        }
    }
}
