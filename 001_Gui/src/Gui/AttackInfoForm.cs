/*
 * Shows a dialog summarising offline activity: salary, tournament and victory income, plus money
 * lost to robbers. The amounts are animated into counters one after another, each counter's
 * completion callback starting the next. The data is static and set by StartSession. A
 * once-a-second hook then spawns the form once the main tutorial is done, no dialog is open and a
 * studio, HUD or city shop form exists. Touching the form jumps every counter to its final value.
 * Buttons open the notepad or start revenge against the best robber. On destroy the total is added
 * to hero money if the stored money still matches.
 */
using System;
using System.Collections.Generic;
using static GameCore;
using Logic;
using Common;

namespace Gui
{
public class AttackInfoForm : DialogForm, IProgressTextBuilder
{
    #region Construct

    public AttackInfoForm()
    {
        Layer = Layer.Dialog;
    }

    static int _waitSecs = 2;

    protected override void _ConstructHierarchy()
    {
        base._ConstructHierarchy();
        ApplyProto("AttackInfoForm");
    }

    /// <summary>
    /// Salary, tournaments, victories and robbed all feed the total label; the best label has its
    /// own handler. _initForm runs only when a session has supplied data.
    /// </summary>
    protected override void _OnConstructed()
    {
        _groupOfHeroesHelper = new GroupOfHeroesHelper(_groupPlace);

        base._OnConstructed();

        _lblAmountSalary.SetTextBulder(this);
        _lblAmountBest.SetTextBulder(this);
        _lblAmountTournaments.SetTextBulder(this);
        _lblAmountVictories.SetTextBulder(this);
        _lblAmountRobbed.SetTextBulder(this);

        _touchArea.touched += _ => _setForceValues();

        _lblAmountSalary.onValueChanged += _ChangeTotal;
        _lblAmountBest.onValueChanged += _ChangeBest;
        _lblAmountTournaments.onValueChanged += _ChangeTotal;
        _lblAmountVictories.onValueChanged += _ChangeTotal;
        _lblAmountRobbed.onValueChanged += _ChangeTotal;

        _btnNotepad.pressed += _OnNotepadPressed;
        _btnRevenge.pressed += _OnRevengePressed;
        _btnOk.pressed += _ => Destroy();

        if (_data != null)
            _initForm();
    }

    /// <summary>
    /// Starts the counter chain and sets which widgets show. Without robbers, only the OK button
    /// and the "no robbery" label are visible.
    /// </summary>
    void _initForm()
    {
        _startTextsChange();

        _ignoreRevengeShield = Config.GetValue(ConfigParam.IGNORE_SHIELD_IN_REVENGE, false);

        bool hasRobbers = _data.attackers.Count > 0;
        LoseAttackHeroInfo robber = _data.GetBestRobberInfo();

        bool canRevenge = false;
        bool showRevenge = hasRobbers && robber != null;
        if (showRevenge)
            showRevenge = GameData.heroGroup.CanRevenge(robber.hero.id);
        showRevenge &= !canRevenge || _ignoreRevengeShield;

        _robberyTotal.Visible = hasRobbers;
        _lblNoRobbery.Visible = !hasRobbers;
        _btnOk.Visible = !hasRobbers;
        _lblPunish.Visible = hasRobbers;
        _anchorBest.Visible = hasRobbers;
        _btnNotepad.Visible = hasRobbers;
        _btnRevenge.Visible = showRevenge;

        // The anchors are cast from -1, 0 or 1, so the notepad button shifts when revenge is
        // shown, and the total shifts when there are robbers.
        _btnNotepad.HorzAnchor = (WidgetHorzAnchor)(showRevenge ? -1 : 0);
        _anchorTotal.HorzAnchor = (WidgetHorzAnchor)(hasRobbers ? 1 : 0);
    }

    /// <summary>
    /// Shows the first showCount robbers in GetOrderedRobbers order. The rest become empty HeroLook
    /// placeholders, and everything is inserted at the front. With 3 attackers and showCount 1, the
    /// list is [empty, empty, r1]. _shownRobbers is set only when this finishes, so an early return
    /// leaves it at 0.
    /// </summary>
    void ShowRobbers(int showCount)
    {
        _shownRobbers = 0;
        if (GetAge() != Widget.Age.Constructed)
            return;

        if (_data.attackers.Count == 0)
            return;

        IEnumerable<LoseAttackHeroInfo> robbers = _data.GetOrderedRobbers();

        showCount = Math.Min(_data.attackers.Count, showCount);
        showCount = Math.Max(0, showCount);

        var hlist = new List<HeroLook>();
        int i = 0;
        foreach (LoseAttackHeroInfo info in robbers)
        {
            if (i >= showCount)
                break;
            hlist.Insert(0, info.hero);
            i++;
        }

        for (int j = showCount; j < _data.attackers.Count; ++j)
            hlist.Insert(0, new HeroLook());

        _groupOfHeroesHelper.SetMembers(_groupPlace.Size, hlist, 0.9f, false);

        _shownRobbers = showCount;
    }

    /// <summary>
    /// Sums the counters' current displayed values, so the total follows the animation; a negative
    /// result is drawn in _minus_color.
    /// </summary>
    void _ChangeTotal(ProgressChangeTextWidget w)
    {
        int total = _lblAmountSalary.Value + _lblAmountTournaments.Value +
            _lblAmountVictories.Value + _lblAmountRobbed.Value;
        _lblAmountTotal.Text = GameRender.FormatAsMoney(total);
        if (total < 0)
            _lblAmountTotal.TextColor = Common.Convert.ToColor(_minus_color);
        else
            _lblAmountTotal.TextColor = Common.Convert.ToColor(_plus_color);
    }

    void _ChangeBest(ProgressChangeTextWidget w)
    {
        int val = _lblAmountBest.Value;
        _lblAmountBest.Text = GameRender.FormatAsMoney(val);
        if (val < 0)
            _lblAmountBest.TextColor = Common.Convert.ToColor(_minus_color);
        else
            _lblAmountBest.TextColor = Common.Convert.ToColor(_plus_color);
    }

    /// <summary>
    /// Passes value == 0 as SetValue's third argument; with a null widget the callback never runs
    /// and the chain stops.
    /// </summary>
    void _CallbackHelper(ProgressChangeTextWidget w, float duration, int value, System.Action callback)
    {
        if (w != null)
            w.SetValue(value, duration, value == 0, callback);
    }

    /// <summary>
    /// Runs salary, then tournaments, then victories, and finally actionRobbers, each starting from
    /// the previous counter's completion callback.
    /// </summary>
    void _startTextsChange()
    {        
        System.Action actionRobbers = () =>
        {
            if (_forceStoped)
                return;

            if (_data == null || _data.attackers.Count == 0)
            {
                _CallbackHelper(_lblAmountRobbed, _robbersChangeTime, 0, _showEffect);
                _CallbackHelper(_lblAmountBest, _robbersChangeTime, 0, null);
                return;
            }

            IEnumerable<LoseAttackHeroInfo> robbers = _data.GetOrderedRobbers();

            // Indexes are inserted at the front and then read from the end, so robbers are handled
            // in GetOrderedRobbers order. For ordered r0, r1, r2 the list is [r2, r1, r0] and i =
            // 3 reads r0 first.
            var infoIndexes = new List<int>(_data.attackers.Count);
            foreach (LoseAttackHeroInfo info in robbers)
            {
                infoIndexes.Insert(0, _data.attackers.IndexOf(info));
            }

            int totalMoney = 0;
            int showRobbers = 0;
            int i = infoIndexes.Count;
            System.Action singleRobber = null;
            singleRobber = () =>
            {
                if (_forceStoped || i <= 0 || _data == null)
                    return;

                --i;

                // Each step adds one attacker's lostMoney to the running total, reveals one more
                // portrait and animates the robbed counter. That animation's completion callback
                // runs the next step.
                LoseAttackHeroInfo attacker = _data.attackers[infoIndexes[i]];
                totalMoney += attacker.lostMoney;

                ++showRobbers;
                ShowRobbers(showRobbers);

                _CallbackHelper(_lblAmountRobbed, _robbersChangeTime, totalMoney,
                    (i > 0) ? singleRobber : null);

                // After the last step, the best counter gets the lostMoney of the last attacker
                // handled, and its callback plays the reward effect.
                if (i == 0)
                    _CallbackHelper(_lblAmountBest, _robbersChangeTime, attacker.lostMoney, _showEffect);
            };
            singleRobber();
        };

        _CallbackHelper(_lblAmountSalary, _textChangeTime, (_data == null) ? 0 : _data.incs,
            () => _CallbackHelper(_lblAmountTournaments, _textChangeTime, (_data == null) ? 0 : _data.inct,
                () => _CallbackHelper(_lblAmountVictories, _textChangeTime, (_data == null) ? 0 : _data.incw,
                    actionRobbers)));
    }

    /// <summary>
    /// The effect plays at most once, whether the chain or a touch triggers it first.
    /// </summary>
    void _showEffect()
    {
        if (!_effectShowed)
        {
            if (_rewardEffectBest != null)
                _rewardEffectBest.StartFork();
            if (_rewardEffectTotal != null)
                _rewardEffectTotal.StartFork();
            _effectShowed = true;
        }
    }

    void _OnNotepadPressed(ButtonWidget w)
    {
        if (_data.attackers.Count > 0)
            HaltForm.Visualize(() => NotepadForm.Spawn(1));
        Destroy();
    }

    /// <summary>
    /// The revenge checks run again at press time. The shield time in ms is the expiry in seconds
    /// times 1000 minus server time in ms. A positive value asks for confirmation and shows the
    /// remaining time, in the short format at 60 s or less, unless shields are ignored for revenge.
    /// </summary>
    void _OnRevengePressed(ButtonWidget w)
    {
        LoseAttackHeroInfo robber = _data.GetBestRobberInfo();
        if (robber != null && robber.isBestRobbery && GameData.heroGroup.CanRevenge(robber.hero.id))
        {
            bool hasGuildShield = false;
            bool ignoreShield = false;
            long guildShieldTime = GameData.hero.shieldExpireTime * 1000L - GameCore.LogicSession.serverTimeL;

            ignoreShield = guildShieldTime > 0;
            
            if (_ignoreRevengeShield)
                _checkGroupRevenge(robber, false);
            else if (!hasGuildShield)
            {
                if (ignoreShield)
                {
                    bool short_ = guildShieldTime <= 60000;
                    MessageForm.Warning().
                        setMessageText("TEXTID_REVENGE_HERO_SHIELD", FormattedText.getBold(TextHelper.MakeTimeDiff(guildShieldTime, true, short_, true))).
                        setAction(ok =>
                                  {
                                      if (ok)
                                          _checkGroupRevenge(robber, true);
                                  }, "NOTES_ATTACK");
                }
                else
                    _checkGroupRevenge(robber, false);
            }
        }
    }

    /// <summary>
    /// Attacking a member of the hero's own group asks for confirmation first; a group id of 0
    /// counts as no group.
    /// </summary>
    void _checkGroupRevenge(LoseAttackHeroInfo robber, bool ignoreShield)
    {
        if (robber.hero.grId != 0 && robber.hero.grId == GameData.hero.grId)
        {
            MessageForm.Warning().
                setMessageText("STUDIO_LABEL_SAME_GROUP_ATTACK_WARNING", FormattedText.getBold(robber.hero.name)).
                setAction(ok =>
                          {
                              if (ok)
                                  _revenge(robber.hero.id, ignoreShield);
                          }, "STUDIO_HINT_ATTACK_HERO");
        }
        else
            _revenge(robber.hero.id, ignoreShield);
    }

    void _revenge(int opponentId, bool ignoreShield)
    {
        HaltForm.Visualize(() => RevengeForm.show(opponentId, ignoreShield, null, true));
        Destroy();
    }

    /// <summary>
    /// Setting _forceStoped keeps queued chain callbacks from going on after the counters are
    /// jumped to their final values.
    /// </summary>
    void _setForceValues()
    {
        _forceStoped = true;
        _lblAmountSalary.SetValue(_data.incs, _textChangeTime, true);
        _lblAmountTournaments.SetValue(_data.inct, _textChangeTime, true);
        _lblAmountVictories.SetValue(_data.incw, _textChangeTime, true);
        _lblAmountRobbed.SetValue(_data.GetTotalRobbed(), _textChangeTime, true);
        _lblAmountBest.SetValue(_data.GetBestRobbed(), _textChangeTime, true);
        if (_shownRobbers != _data.attackers.Count)
            ShowRobbers(_data.attackers.Count);
        _showEffect();
    }

    /// <summary>
    /// Applies the total only when current money plus total equals the money passed to
    /// StartSession. For example, 1000 + (-200) == 800 sets money to 800; otherwise money is left
    /// as it is. Clearing _data means a later form skips _initForm until a new session.
    /// </summary>
    protected override void _OnDestroying()
    {
        int total = _data.GetTotal();

        GameData.storedHeroData.addFlag(1, true);
        if (GameData.hero.money + total == _money)
            GameData.hero.money += total;
        GameData.hero.notify();

        _data = null;

        if (_groupOfHeroesHelper != null)
            _groupOfHeroesHelper.Dispose();

        base._OnDestroying();
    }

    public static void StartSession(OfflineActivitySummary data, int trueMoney)
    {
        _data = data;
        _money = trueMoney;
        GameCore.LogicSession.oneSecondPassed += _oneSecondPassed;
    }

    public static void StopSession()
    {
        GameCore.LogicSession.oneSecondPassed -= _oneSecondPassed;
    }

    static int _passedSecs = 0;
    /// <summary>
    /// The counter resets only after reaching _waitSecs, so the checks run every second tick. The
    /// session is stopped before Spawn, so one session spawns one form.
    /// </summary>
    static void _oneSecondPassed()
    {
        _passedSecs++;
        if (_passedSecs < _waitSecs)
            return;
        _passedSecs = 0;

        if (!TutorialForm.isMainTutorialFinished)
            return;

        if (Form.IsAny(form => form is DialogForm))
            return;

        System.Predicate<Form> goodForm = form => (form is StudioForm) || (form is Gui.Hud.HudForm) || (form is CityShopForm);

        if (Form.IsAny(goodForm))
        {
            StopSession();
            Spawn<AttackInfoForm>();
        }
    }

    #endregion //Construct

    #region IProgressTextBuilder

    public string GetTextForValue(ProgressChangeTextWidget w)
    {
        return GameRender.FormatAsMoney(w.Value);
    }

    #endregion //IProgressTextBuilder

    #region Fields

    /// <summary>
    /// RGB colours for negative and non-negative amounts.
    /// </summary>
    const int _minus_color = 0xFF0000;
    const int _plus_color = 0xFFF799;
        
    const float _textChangeTime = 0.3f;
    const float _robbersChangeTime = 0.1f;
    int _shownRobbers;
    bool _effectShowed;
    bool _forceStoped;

    [BindWidget("button_ok")] ButtonWidget _btnOk;
    [BindWidget("button_notepad")] ButtonWidget _btnNotepad;
    [BindWidget("button_revenge")] ButtonWidget _btnRevenge;

    [BindWidget("robbery")] Widget _robberyTotal;
    [BindWidget("label_no_robbery")] TextWidget _lblNoRobbery;
    [BindWidget("label_amount_robbery")] ProgressChangeTextWidget _lblAmountRobbed;
    [BindWidget("punish_label")] TextWidget _lblPunish;

    [BindWidget("label_amount_salary")] ProgressChangeTextWidget _lblAmountSalary;
    [BindWidget("label_amount_tournaments")] ProgressChangeTextWidget _lblAmountTournaments;
    [BindWidget("label_amount_victories")] ProgressChangeTextWidget _lblAmountVictories;

    [BindWidget("anchor_total")] AnchorWidget _anchorTotal;
    [BindWidget("label_amount_total")] ProgressChangeTextWidget _lblAmountTotal;
    [BindWidget("effect_total")] AchievementRewardEffectWidget _rewardEffectTotal;

    [BindWidget("anchor_best")] AnchorWidget _anchorBest;
    [BindWidget("label_amount_best")] ProgressChangeTextWidget _lblAmountBest;
    [BindWidget("effect_best")] AchievementRewardEffectWidget _rewardEffectBest;

    [BindWidget("group_place")] Widget _groupPlace;
    GroupOfHeroesHelper _groupOfHeroesHelper;

    [BindWidget("touch_consumer")] TouchAreaWidget _touchArea;

    static int _money;
    static OfflineActivitySummary _data;
    bool _ignoreRevengeShield;
    #endregion //Fields
}
}
