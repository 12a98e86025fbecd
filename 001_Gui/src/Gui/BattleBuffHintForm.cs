/*
 * Tooltip for a buff shown in battle. Init draws the ability icon, the buff name and the remaining
 * turns. When the buff's target is a hero, it also draws the prototype's buff hint template, with
 * placeholders filled from per-buff hint data. If the battle controller has no hint data for the
 * buff yet, Init sends a "hint.buff" query and stores an empty entry. When that entry fires
 * HINT_CHANGE, the form clears itself and runs Init again with the same buff.
 */
using Battle;
using Common;
using Gui;
using Logic;
using Logic.ProtocolModels;
using UnityEngine;
using static GameCore;

namespace Gui
{
    public class BattleBuffHintForm: CommonHintForm
    {
        /// <summary>
        /// The buff being shown. It is kept so that _onHintChange can rebuild the form from it.
        /// </summary>
        private BattleSerializer.BuffSerializer _buff;

        public BattleBuffHintForm(): base()
        {
            // Widens the CommonHintForm default limit by 100, which gives 700.
            _widthLimit += 100;
        }

        public void Init(BattleSerializer.BuffSerializer buff)
        {
            _buff = buff;

            // A null buff or a zero abilityId leaves the form empty.
            if ((_buff != null) && (_buff.abilityId != 0))
            {
                AbilityProto proto = GameData.abilityProto(_buff.abilityId);

                BattleController bController = GameCore.LogicSession.battleController;
                int turns = bController.getBuffTurns(_buff.buffId);
                BattleUnit unit = bController.getUnit(_buff.target);

                if (proto != null)
                {
                    string text = GameRender.GetAbilityIcon(proto.shortName);
                    addText(text, Graphics.HorzAlign.Center, Color.black, 12, false);
                    text = TextManager.Singleton.GetText(proto.buffName);
                    addText(text, Graphics.HorzAlign.Center, Color.black, 14, true);

                    // A negative turn count from the controller hides the turns line.
                    if (turns >= 0)
                    {
                        text = "<br>" + TextManager.Singleton.ParseAndFormat("BATTLE_BUFF_TURNS", turns);
                        addText(text, Graphics.HorzAlign.Left, Color.black, 12, false);
                    }

                    // The buff hint text is only added when the target unit is serialized as a
                    // hero, because the request needs the hero id.
                    if ((unit != null) && (unit.getSerializer() as BattleSerializer.HeroSerializer) != null)
                    {
                        HintData buffHint = bController.getBuffHint(_buff.buffId);
                        int hid = (unit.getSerializer() as  BattleSerializer.HeroSerializer).Hid;
                        // On the first view of a buff, the server is asked for its hint values.
                        // setBuffHint stores a placeholder, so reopening the tooltip does not send
                        // the query again, and the listener rebuilds this form once the data
                        // changes.
                        if (buffHint == null)
                        {
                            HintBuffRequestProtocolModel model = new HintBuffRequestProtocolModel();
                            model.buffId = (int)_buff.buffId;
                            model.abilityId = _buff.abilityId;
                            model.level = (int)_buff.level;
                            model.heroId = hid;

                            NetworkClient.SendQuery("hint.buff", model);

                            buffHint = bController.setBuffHint(_buff.buffId, null);
                            buffHint.addEventListener(GameEvent.HINT_CHANGE, _onHintChange);
                        }
                        if (!string.IsNullOrEmpty(proto.buffHint))
                        {
                            // Placeholders in proto.buffHint are resolved from buffHint first,
                            // with proto.hints as the default set. While the query is pending,
                            // buffHint is the empty placeholder.
                            text = "<br=20>" + TextManager.Singleton.ParseAndFormat(proto.buffHint,
                            (string name, ref string val, ref bool res) => { _OnContextParam(name, ref val, ref res, buffHint, proto.hints); });
                            addText(text, Graphics.HorzAlign.Left, Color.black, 12, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole content rather than patching it, so the text reflects the newly
        /// received hint values.
        /// </summary>
        private bool _onHintChange(Logic.Event e)
        {
            _ClearContent();
            Init(_buff);
            return true;
        }

        private void _OnContextParam(string theName, ref string theValue, ref bool theResult, IHintData hintData, IHintData defaultData)
        {
            HintHelper.ParseHintContext(theName, hintData, defaultData, false, 0, ref theValue);
        }
    }
}
