/*
 * A modal shop dialog where the player spends money to raise one of four hero stats. On
 * construction it hooks the tagged plus buttons in the attribute widget and subscribes to the
 * money-type points data. Each change to that data, and each data refresh, reruns _fullUpdate.
 * _fullUpdate writes the price, sets each stat's button to plus, locked or disabled, and refreshes
 * the bars. A plus press checks money against the cost and sends a "points.apply" query; the
 * redraw then waits for the points data to change. On destroy the form unsubscribes and clears the
 * "training" notification.
 */
using System;
using UnityEngine;
using Common;
using static GameCore;
using Logic;
using Gui.Animation;
using Logic.ProtocolModels;

namespace Gui
{
    public class GymForm : DialogForm
    {
        public static readonly string STATISTICS_SHOP_NAME = "Gym";

        [BindWidget("label_price")]
        TextWidget _lblPrice;

        [BindWidget("hero_attribs")]
        HeroAttributesWidget _heroStats;

        PointsData _pointsData;

        public GymForm()
        {
            FormType = Form.Type.Modal;
            Layer = Gui.Layer.Dialog;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("GymForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            if (_heroStats.PlusButtons != null)
            {
                foreach (ButtonWidget btn in _heroStats.PlusButtons.SelectDescendantsByType<ButtonWidget>())
                {
                    // Only buttons with a non-empty Tag get the handler, because
                    // _OnPlusButtonPress parses that tag as a stat name.
                    if (!String.IsNullOrEmpty(btn.Tag))
                        btn.pressed += _OnPlusButtonPress;
                }
            }

            _pointsData = GameData.getPointsData(PointsData.PointsType.TYPE_MONEY);
            // Without money points data no listener is added, and _fullUpdate keeps the stats
            // hidden.
            if (_pointsData != null)
                AddDataToListen(_pointsData, _OnPointsChanged, false);
        }

        protected override void _OnDestroyed()
        {
            base._OnDestroyed();
            RemoveDataToListen(_pointsData);
            _pointsData = null;

            GameData.notificationData.clearNotification("training");
        }

        bool _OnPointsChanged(Logic.Event evt)
        {
            PointsData pointsData = evt.owner as PointsData;

            // The cached data is replaced with the event's owner. An owner that is not PointsData
            // becomes null and hides the stats on the next update.
            _pointsData = pointsData;

            _fullUpdate();
            return false;
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();
            _fullUpdate();
        }

        void _fullUpdate()
        {
            HeroData hero = GetHeroData();
            // Without a hero or points data there is nothing to price, so the whole stats block is
            // hidden.
            if (hero == null || _pointsData == null)
            {
                _heroStats.Visible = false;
                return;
            }
            else
            {
                _heroStats.Visible = true;
            }

            // Price
            if (_lblPrice != null)
            {
                _lblPrice.Format(
                    GameRender.FormatAsMoney(_pointsData.cost, 9) + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, GameRender.IconSize.MEDIUM)
                );
            }

            int averageTotal = GameData.getAverageTotalPoints(hero.lvl);

            // Walks the enum range Strength..Vitality inclusive, so it relies on those members
            // having consecutive values.
            for (PointsData.PointStatsType i = PointsData.PointStatsType.Strength; i <= PointsData.PointStatsType.Vitality; i++)
            {
                var value = _pointsData.getPointsStat(i);
                // Each button is first reset to a visible normal plus, then possibly overridden.
                // Example: with max 50, a value of 50 hides the button. With a value of 30, money
                // 100 and cost 200, the button is shown disabled.
                _heroStats.SetBtnPlus(i);

                if (value >= _pointsData.max)
                {
                    _heroStats.SetBtnLock(i);
                }
                else if (value < _pointsData.max && hero.money < _pointsData.cost)
                {
                    _heroStats.SetDisableBtn(i);
                }
            }

            // showChanges is true so bars animate differences from their previous values;
            // isOwnHero compares against the player's own hero.
            _heroStats.SetValues(hero, averageTotal, hero == GameData.hero, true, false);
        }

        void _Open()
        {
            // Fires a statistics event named "vShopOpen:" plus the shop name.
            Statistics.GlobalLogEvent.fireEvent("vShopOpen:" + STATISTICS_SHOP_NAME);
        }

        void _OnPlusButtonPress(ButtonWidget button)
        {
            HeroData hero = GetHeroData();
            if (hero == null || _pointsData == null)
            {
                return;
            }
            // Checks money on the client before building a request.
            if (hero.money < _pointsData.cost)
            {
                MessageForm.ErrorByCode(eErrors.CHAR_POINTS_NOT_ENOUGH_MONEY);
                return;
            }
            // Parsing ignores case, and a tag that names no PointStatsType member makes Enum.Parse
            // throw.
            PointsData.PointStatsType statsType = (PointsData.PointStatsType)(int)Enum.Parse(typeof(PointsData.PointStatsType), button.Tag, true);

            CharPointApplyRequestProtocolModel model = new CharPointApplyRequestProtocolModel()
            {
                charType = (int)statsType,
                type = 1
            };
            NetworkClient.SendQuery("points.apply", model, true, 10d);
        }
    }
}
