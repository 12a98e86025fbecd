/*
 * Runs a match-3 minigame inside a form. Spawn loads the hero look and then asks the server for
 * config ("m3.cfg") and a start ("m3.strt") whose seed builds a Match3Gameplay, or resumes from a
 * saved state. Touch input selects and swaps tokens on an 8x8 board, and the gameplay's match,
 * combo, sleep and finish events feed static counters (fury, coins, superscore, bonuses). The
 * setters of those counters refresh the widgets through the static instance. Special buttons spend
 * fury on bonuses timed to hero animation frames. When no moves remain, the history and final
 * field go to "m3.fnsh", the server's totals are applied and the shop opens; static state outlives
 * the form so a running game can be resumed.
 */
using System;
using System.Collections.Generic;
using Animations;
using Common;
using static GameCore;
using Geom2d;
using Gui.Hud;
using Logic;
using Logic.ProtocolModels;
using Match3;
using proto.protobuf.util;
using UnityEngine;
using Event = Logic.Event;

namespace Gui
{
  /// <summary>
  /// Acts as its own IProgressTextBuilder, so the four score labels get their text from
  /// GetTextForValue; both IFancyForm effects are null.
  /// </summary>
  public class MusBoxForm : MainForm, IFancyForm, IProgressTextBuilder
  {
    [BindWidget("anim_area")]
    private AnchorWidget _animPlace;
    [BindWidget("locking_fill")]
    private AnchorWidget _lockingFill;
    [BindWidget("label_coins")]
    private ProgressChangeTextWidget _lblCoins;
    [BindWidget("hero")]
    private HeroWidget _heroWidget;
    [BindWidget("right_anchor")]
    private AnchorWidget _rightAnchor;
    [BindWidget("left_anchor")]
    private AnchorWidget _leftAnchor;
    [BindWidget("box")]
    private AnchorWidget _boxAnchor;
    [BindWidget("button_rules")]
    private ButtonWidget _rulesButton;
    [BindWidget("button1")]
    private MusboxSpecialButtonWidget _button1;
    [BindWidget("button2")]
    private MusboxSpecialButtonWidget _button2;
    [BindWidget("button3")]
    private MusboxSpecialButtonWidget _button3;
    [BindWidget("left_progress")]
    private AnimationProgressbar _furyProgress;
    [BindWidget("fury_touch_area")]
        private TouchAreaWidget _furyTouchArea;

    [BindWidget("guitar")]
    private FlashGuitarWidget _guitar;
    [BindWidget("prize_touch_area")]
        private TouchAreaWidget _prizeTouchArea;
        [BindWidget("guitar_touch_area")]
        private TouchAreaWidget _guitarTouchArea;
    [BindWidget("label_guatar")]
    private ProgressChangeTextWidget _lblSuperScore;
    [BindWidget("fury_counter")]
    private Widget _furyCounter;
    [BindWidget("superprize_counter")]
    private Widget _superPrizeCounter;
    [BindWidget("label_fury")]
    private ProgressChangeTextWidget _lblFury;
    [BindWidget("x2")]
    private FlashX2Widget _lblX2;
    [BindWidget("coins_touch")]
        private TouchAreaWidget _coinsTouchArea;
    [BindWidget("minigameboard")]
    private MinigameBoardWidget _gameboardWidget;
    [BindWidget("bonus_panel")]
    private AnchorWidget _bonusPanel;
    [BindWidget("bonus_item_image")]
    private ImageWidget _bonusItemImage;
    [BindWidget("label_bonus_coins")]
    private ProgressChangeTextWidget _lblBonusCoins; 
    [BindWidget("label_bonus_superscore")]
    private ProgressChangeTextWidget _lblBonusSuperScore;

    [BindWidget("bouns_touch")]
        private TouchAreaWidget _bonusTouchArea;

    [BindWidget("final_bonus_coins_anim")]
    protected ValueAnimationWidget _finalBonusCoinsAnim;
    [BindWidget("final_bonus_superscore_anim")]
    protected ValueAnimationWidget _finalBonusSuperscoreAnim;

    public const int RESTART_PRICE_STARTS = 45;

    /// <summary>
    /// SPEC_BTN_TIME is divided by a bonus's cooldownAmount in _updateSpecials, so with a cooldown
    /// of 3 each button bar step lasts 0.2 seconds.
    /// </summary>
    private const float SPEC_BTN_TIME = 0.6f;
    private const float SUPERSCORE_TIME = 0.6f;
    private const float FURY_TIME = 0.4f;
    private const float FURY_TEXT_TIME = 0.6f;
    private const float SUPERSCORE_TEXT_TIME = 0.6f;
    private const float COINS_TEXT_TIME = 0.3f;

    /// <summary>
    /// Set once the server accepts a start and cleared by _clearSavedGameState; _OnDestroy saves
    /// the gameplay state while it is true and sends "m3.exch" while it is false.
    /// </summary>
    public static bool IsGameInProcess;

    /// <summary>
    /// Totals returned by the server on finish, applied to coins and superscore in
    /// _finishScoreAndShowShop.
    /// </summary>
    private int _finalSuperScore;
    private int _finalCoins;

    /// <summary>
    /// Set by the world-awake event so that onWorldSleep runs the end-of-move work only after the
    /// board has actually been in motion.
    /// </summary>
    private bool _worldAwake;

    private Match3Gameplay _gameplayLogic;
    /// <summary>
    /// Static so that a game left open survives destruction of the form; _tryStartGame rebuilds
    /// Match3Gameplay from it.
    /// </summary>
    private static MusBoxSavedState _savedState;
    /// <summary>
    /// Holds, per progress bar, the function currently queued in ContinuousInvoke, so a new
    /// animation on a bar replaces the one already running.
    /// </summary>
    private Dictionary<AnimationProgressbar, Func<bool>> _funcDict 
      = new Dictionary<AnimationProgressbar, Func<bool>>();
    /// <summary>
    /// Bonus type waiting for the hero's "act" frame (1 multi, 2 destroy, 3 kick); _playBonus
    /// resets it to 0.
    /// </summary>
    private int _makeBonus;
    /// <summary>
    /// Frame numbers _onFrameEvent waits for; -1 means no wait is pending.
    /// </summary>
    private int _actAnimFrame = -1;
    private int _finishAnimFrame = -1;
    /// <summary>
    /// Read by _OnDestroy, so DestroyForm sets both before calling Destroy.
    /// </summary>
    public bool bRestoreMap = true;
    public bool bRestoreLastState;
    
    /// <summary>
    /// Set after a successful finish so Store returns no restore action.
    /// </summary>
    private bool _disableHistory;

    /// <summary>
    /// True from _initGameConfig until onNoMoreMoves ends the game; special buttons can be enabled
    /// only while it is true.
    /// </summary>
    private static bool _gameInProgress;

    [BindWidget("musboxshop")]
    private Widget _shopWidget;
    [BindWidget("button_exit")]
    private ButtonWidget _exitButton;
    [BindWidget("slots")]
    private MusBoxShopList _shopList;
    [BindWidget("shop_coins_count")]
    private TextWidget _shopCoinsLabel;
    /// <summary>
    /// Set by ParseShopItems; until then _sendShop requests the shop list from the server instead
    /// of just showing it.
    /// </summary>
    private bool _shopInited;

    /// <summary>
    /// Games left as reported by the server; IsGamePossible treats -1 as unlimited.
    /// </summary>
    public static int PayCount;

    /// <summary>
    /// _showDestroy means the destroy bonus was paid but no color is picked yet,
    /// _bnsLessStoneActive means the next board tap picks it, and _freezeBonusScores stops the
    /// coins and currentSuperscore setters from recomputing bonuses once the finish is sent.
    /// </summary>
    private static bool _IsNoMoreMoves;
    private static bool _moveStart;
    private static bool _showDestroy;
    private static bool _bnsLessStoneActive;
    private static bool _freezeBonusScores;
    private static Logic.Item _superPrizeItem;

    /// <summary>
    /// Game counters are static and change through the properties at the bottom, which clamp values
    /// and update this form's widgets when an instance exists.
    /// </summary>
    private static int _fury;
    private static int _coins;
    private static int _superscore;
    private static int _bonusCoins;
    private static int _bonusSuperscore;
    private static int _currentSuperscore;
    private static bool _multiBonusActive;
    private static double _bonusSuperMult;
    private static double _bonusCoinsMult;
    private static Logic.Item _bonusItem;

    /// <summary>
    /// The one live form; Spawn refuses a second, the static setters use it to reach widgets, and
    /// _OnDestroying clears it.
    /// </summary>
    private static MusBoxForm instance = null;

    Action<Action> IFancyForm.CreateAppearEffect()
    {
      return null;
    }
    
    Action<Action> IFancyForm.CreateConcealEffect()
    {
      return null;
    }

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("MusBox/MusBoxForm");
    }

    /// <summary>
    /// The flags are stored before Destroy because _OnDestroy reads them; hero flag 512 is set here
    /// and removed by _sendHistory.
    /// </summary>
    public void DestroyForm(bool restoreMap, bool restoreLastState)
    {
      bRestoreMap = restoreMap;
      bRestoreLastState = restoreLastState;
      GameData.storedHeroData.addFlag(512, true);
      Destroy();
    }

    protected override void _OnConstructed()
    {
      // Effects stay off while the form builds itself and are switched back to the saved setting
      // at the end of this method.
      UnityRenderTargetPool.Instance.Clear();
      bool enabled = MainForm.enableFx;
      MainForm.enableFx = false;
      base._OnConstructed();

      _exitButton.pressed += w => DestroyForm(true, true);
      _rulesButton.pressed += w => Widget.Spawn<RulesFormBase>(RulesFormBase.RulesFormType.M3.ToString());

      _button1.pressed += _OnSpecialBtn;
      _button2.pressed += _OnSpecialBtn;
      _button3.pressed += _OnSpecialBtn;

      _button1.becameAvailable += _OnButtonAvailable;
      _button2.becameAvailable += _OnButtonAvailable;
      _button3.becameAvailable += _OnButtonAvailable;

      _lblFury.onValueChanged += _FuryValueChanged;

      _lblSuperScore.SetTextBulder(this);
      _lblBonusSuperScore.SetTextBulder(this);
      _lblCoins.SetTextBulder(this);
      _lblBonusCoins.SetTextBulder(this);

      _coinsTouchArea.tapped += w => HintHelper.ShowSimpleHintId(w.LastTouchPos, "MUSBOX_COINS_HINT");
      _furyTouchArea.tapped += w => HintHelper.ShowSimpleHintId(w.LastTouchPos, "MUSBOX_ANGRY_PROGRESS_HINT", fury);
      _guitarTouchArea.tapped += w => HintHelper.ShowSimpleHintId(w.LastTouchPos, "MUSBOX_SUPERSCORE_HINT");
      _prizeTouchArea.tapped += w => HintHelper.ShowSimpleHintId(w.LastTouchPos, "MUSBOX_SUPERPRIZE_HINT");

      // The hero view is the bounding box of the "anims" child grown by an indent of (0, 30, 0,
      // 10).
      var heroRect = _heroWidget.HeroObject.GetChildBBox("anims")
        .Inflate(new RectIndent(0, 30, 0, 10));

      _heroWidget.Align = HeroWidget.HeroAlign.CENTER;
      _heroWidget.ViewRect = heroRect;
      // The hero's LOD threshold comes from config with 0.9 as the default.
      _heroWidget.LodThreshold = Config.GetValue(ConfigParam.MUSBOX_FICTIC_RENDER_COEFF, 0.9f);
      _heroWidget.AllowFreeze = AnimationWidget.FreezePolicy.OnlyFreeze;

      Geom2d.Rect ltpBBox = _furyProgress.AnimObject.GetChildBBoxNoMasks("");
      _furyProgress.ViewRect = ltpBBox;
      _furyProgress.ResetAnimation();

      // Starts the looping glows on the fury bar: the hero glow and the three paths "glow_path1"
      // to "glow_path3".
      Animations.ISymbol smb = _furyProgress.AnimObject.FindChild(new SearchPath("glow_progress_hero"));
      if (smb != null)
      {
        smb.Play();
      }
      for (int i = 1; i < 4; i++)
      {
        smb = _furyProgress.AnimObject.FindChild(new SearchPath("glow_path" + i));
        if (smb != null)
        {
          smb.Play();
        }
      }
      UpdateView(true);
      
      // The side anchors fill the space beside the box: with a form width of 1000 and a box at x
      // 300 that is 400 wide, the left gets 300 and the right 300.
      _rightAnchor.Width = Width - (_boxAnchor.ScreenPos.x + _boxAnchor.Width);
      _leftAnchor.Width = _boxAnchor.ScreenPos.x;

      MainForm.enableFx = enabled;
      // The map is closed while the minigame is open; _OnDestroy and _OnDestroyed show it again.
      Map.MapForm.Close();
      Audio.SoundManager.StopAmbient(true);
      HumanPhotographer.Instance.Clear();
    }

    /// <summary>
    /// Plays each glow once when a special button becomes usable: on the button, on the fury path
    /// named after the last character of the button's animation name (a name ending in "2" picks
    /// "glow_path2"), and on the hero glow.
    /// </summary>
    void _OnButtonAvailable(MusboxSpecialButtonWidget w)
    {
      Animations.ISymbol smb = w.AnimationProgressBar.AnimObject.FindChild(new SearchPath("glow_special"));
      if (smb != null)
      {
         smb.Play(1);
      }

      char pathId = w.AnimationProgressBar.Animation[w.AnimationProgressBar.Animation.Length - 1];
      smb = _furyProgress.AnimObject.FindChild(new SearchPath("glow_path" + pathId));
      if (smb != null)
      {
        smb.Play(1);
      }
      smb = _furyProgress.AnimObject.FindChild(new SearchPath("glow_progress_hero"));
      if (smb != null)
      {
        smb.Play(1);
      }
    }

    /// <summary>
    /// Hides the fury counter while the fury value is zero.
    /// </summary>
    void _FuryValueChanged(ProgressChangeTextWidget w)
    {
      _furyCounter.Visible = w.Value != 0;
    }

    /// <summary>
    /// With force the bar jumps to newValue/max. Otherwise a per-frame lerp from the current
    /// progress to that target is queued, with the target snapped to 0 or 1 when it lies within
    /// 0.001 of them. Example: progress 0.25, value 6 of 8 gives 0.75, and after 0.2 of a 0.4
    /// second duration the bar shows 0.5.
    /// </summary>
    private void _incAnimationProgress(AnimationProgressbar widget, int newValue, int max, float duration, bool force)
    {
      if (force)
      {
        widget.SetProgress((float)newValue / max);
        return;
      }
      
      float time = 0;
      float startV = widget.GetProgress();
      float newV = (float)newValue / max;
      if (Mathf.Abs(1f - newV) < 0.001) //UI100filling bar
      {
        newV = 1f;
      }
      if (Mathf.Abs(0f - newV) < 0.001)
      {
        newV = 0f;
      }
      // The fury bar is known by its name; when it is full and stays full, nothing new is queued.
      if (!(widget.Name == "left_progress" && widget.GetProgress() >= 0.999f && newV >= 0.999f)) //Fury bar
      {
        // The closure keeps its own elapsed time and returns false once that time reaches
        // duration, when k has become 1 and the bar sits at the target.
        Func<bool> func = () =>
        {
          time += Time.smoothDeltaTime;
          float k = Mathf.Clamp01(time / duration);
          widget.SetProgress(startV + (newV - startV) * k, true);
          return time < duration;
        };
        _subscribeForAnimation(widget, func);
      }
    }

    /// <summary>
    /// Dequeues any function still queued for the same bar before adding the new one, so one bar
    /// never runs two animations; the stored value is the one Enqueue returns, which later goes to
    /// Dequeue.
    /// </summary>
    private void _subscribeForAnimation(AnimationProgressbar widget, Func<bool> func)
    {
      Func<bool> otherFunc = null;
      if (_funcDict.TryGetValue(widget, out otherFunc) && otherFunc != null)
      {
        ContinuousInvoke.Dequeue(otherFunc);
        _funcDict.Remove(widget);
      }
      _funcDict.Add(widget, ContinuousInvoke.Enqueue(func));
    }

    /// <summary>
    /// The button Tag is parsed case-insensitively into SpecialButtonsType, and that value minus
    /// one picks the bonus info, matching _getSpecialButton (MULTI 1 → index 0). Nothing happens
    /// without enough fury or with a cooldown that is not ready; otherwise the cooldown is emptied
    /// and the cost is taken through the fury setter, which refreshes the UI.
    /// </summary>
    private void _OnSpecialBtn(ButtonWidget w)
    {
      SpecialButtonsType buttonType = (SpecialButtonsType)Enum.Parse(typeof(SpecialButtonsType), w.Tag, true);
      MusBoxBonusInfo info = MusBoxConfig.bonusInfoVector[(int)buttonType - 1];

      if (info.furyCost > fury || !info.isReady())
        return;

      info.emptyCooldown();
      fury -= info.furyCost;

      switch (buttonType)
      {
        case SpecialButtonsType.MULTI:
          // When the board has no moves and no destroy is pending, the gameplay is woken; the
          // break then skips the sound, the multiplier and the history entry, while the fury and
          // cooldown changes above remain and _makeBonus is still set below.
          if (_IsNoMoreMoves && !_showDestroy)
          {
            _gameplayLogic.sleep = false;
            if (!_checkNoMoreMovesBonusesAvailable())
              break;
          }
          Audio.SoundManager.PlaySound("sounds/m3_bonus_multi_snd");
          multiBonusActive = true;
          // Records the multiplier activation in the gameplay history that _sendHistory later
          // sends.
          _gameplayLogic.pushToHistory(new int[] { 1 });
          _heroWidget.Action = GameEnum.eAnims_Name(GameEnum.eAnims.MUSBOX_BONUS_CAST);
          break;
        case SpecialButtonsType.DESTROY:
          // Only arms the destroy bonus here: the next board tap in HandleTouch picks the color,
          // and the hero cast starts in onDestroyColorActivated.
          _showDestroy = true;
          _bnsLessStoneActive = true;
          _deselectToken();
          _gameplayLogic.StartHighlightColor(_getSpecialButton(2));
          break;
        case SpecialButtonsType.KICK:
          _heroWidget.Action = GameEnum.eAnims_Name(GameEnum.eAnims.MUSBOX_BONUS_KICK);
          break;
      }

      _makeBonus = (int)buttonType;
      // MULTI and KICK wait for the hero's act and finish frames now; DESTROY subscribes after its
      // color is chosen.
      if (_makeBonus == 1 || _makeBonus == 3)
      {
        _subscribeToActAnim();
        _subscribeToFinishAnim();
      }
    }

    /// <summary>
    /// Uses the frame of the "finished" label, or the last frame when that label is missing; when
    /// Labels is null the frame stays -1 and an error is logged instead of subscribing.
    /// </summary>
    private void _subscribeToFinishAnim()
    {
      _finishAnimFrame = -1;
      LabelsList labels = _heroWidget.HeroObject.Labels;
      if (labels != null && !labels.TryToFind("finished", out _finishAnimFrame))
      {
        _finishAnimFrame = _heroWidget.HeroObject.TotalFrames - 1;
      }
      if (_finishAnimFrame >= 0)
      {
        _heroWidget.HeroObject.addEventListener(GameEvent.HERO_ON_FRAME, _onFrameEvent);
      }
      else
      {
        Log.e("Impossible!!");
      }
    }

    /// <summary>
    /// Same lookup as _subscribeToFinishAnim for the "act" label, falling back to the last frame.
    /// </summary>
    private void _subscribeToActAnim()
    {
      _actAnimFrame = -1;
      LabelsList labels = _heroWidget.HeroObject.Labels;
      if (labels != null && !labels.TryToFind("act", out _actAnimFrame))
      {
        _actAnimFrame = _heroWidget.HeroObject.TotalFrames - 1;
      }
      if (_actAnimFrame >= 0)
      {
        _heroWidget.HeroObject.addEventListener(GameEvent.HERO_ON_FRAME, _onFrameEvent);
      }
      else
      {
        Log.e("Impossible!!");
      }
    }

    /// <summary>
    /// The finish frame is checked first, so if both labels resolve to the same frame only the
    /// specials refresh runs on that event and the pending bonus waits.
    /// </summary>
    private bool _onFrameEvent(Event evt)
    {
      HeroOnFrameEvent e = evt as HeroOnFrameEvent;
      if (e.curFrame == _finishAnimFrame)
      {
        _finishAnimFrame = -1;
        _updateSpecials(false);
        return true;
      }
      if (e.curFrame == _actAnimFrame)
      {
        _actAnimFrame = -1;
        _playBonus();
        return true;
      }
      return false;
    }

    /// <summary>
    /// Only KICK does its work on the act frame, creating a bonus cup; MULTI and DESTROY have
    /// already taken effect, so for them this only clears _makeBonus.
    /// </summary>
    private void _playBonus()
    {
      if (_makeBonus > 0)
      {
        switch (_makeBonus)
        {
          case 1:
            break;
          case 2:
            break;
          case 3:
            _gameplayLogic.createBonusCup();
            Audio.SoundManager.PlaySound("sounds/m3_bonus_kick_snd");
            break;
        }
        _makeBonus = 0;
      }
    }

    private void _updateSuperscoreText(int value, bool force)
    {
      // Each superscore update also makes the superprize counter visible.
      _superPrizeCounter.Visible = true;
      if (_lblSuperScore != null)
      {
        _lblSuperScore.SetValue(value, SUPERSCORE_TEXT_TIME, force);
      }
    }

    private void _updateBonusSuperscoreText(int value, bool force)
    {
      if (_lblBonusSuperScore != null)
      {
        _lblBonusSuperScore.SetValue(value, SUPERSCORE_TEXT_TIME, force);
      }
    }

    private void _updateFuryText(int value, bool force)
    {
      if (_lblFury != null)
      {
        _lblFury.SetValue(value, SUPERSCORE_TEXT_TIME, force);
      }
    }

    private void _updateCoinsText(int value, bool force)
    {
      if (_lblCoins != null)
      {
        _lblCoins.SetValue(value, COINS_TEXT_TIME, force);
      }
    }

    private void _updateBonusCoinsText(int value, bool force)
    {
      if (_lblBonusCoins != null)
      {
        _lblBonusCoins.SetValue(value, COINS_TEXT_TIME, force);
      }
    }

    /// <summary>
    /// Advances the match-3 simulation on every fixed step while a game exists.
    /// </summary>
    public override void OnFixedUpdate(float delta)
    {
      base.OnFixedUpdate(delta);
      if (_gameplayLogic != null)
      {
        _gameplayLogic.service(delta);
      }
    }

    /// <summary>
    /// The gameplay state is saved before Clear so an unfinished game can resume, and listeners are
    /// removed so the cleared gameplay no longer calls this form. RestoreLast runs after base
    /// destruction with effects off.
    /// </summary>
    protected override void _OnDestroy()
    {
      _funcDict.Clear();
      if (_gameplayLogic != null)
      {
        if (MusBoxForm.IsGameInProcess)
        {
          _savedState = _gameplayLogic.CurrentSavedState;
        }
        removeGameEventListeners(_gameplayLogic);
        _gameplayLogic.Clear();
        _gameplayLogic = null;
      }
      // Sent when no game is running, for example after a finish has cleared IsGameInProcess or
      // when the start failed.
      if (!IsGameInProcess)
      {
        NetworkClient.SendQuery("m3.exch", null);
      }
      if (bRestoreMap)
      {
        Map.MapForm.Show();
      }
      base._OnDestroy();

      if (bRestoreLastState)
      {
        bool enabled = MainForm.enableFx;
        MainForm.enableFx = false;
        RestoreLast();
        MainForm.enableFx = enabled;
      }
    }

    protected override void _OnDestroying()
    {
      // Cleared before base destruction so the static setters stop updating this form's widgets
      // and Spawn can build a new one.
      instance = null;
      base._OnDestroying();
    }

    protected override void _OnDestroyed()
    {
      GameData.notificationData.clearNotification("musbox");
      Gui.Map.MapForm.Show();
      base._OnDestroyed();
      UnityRenderTargetPool.Instance.Clear();
      // Reset so the next _initControls looks the bonus item up again.
      _bonusItem = null;
    }

    /// <summary>
    /// Each of the three buttons is Normal only when its cooldown is ready, a game is running and
    /// there is enough fury: a full bar when furyNeedFull is set, otherwise its own cost. Example:
    /// furyNeedFull off, fury 5, cost 4 gives Normal. The hero plays the bonus-active animation
    /// while any button is usable, otherwise stand; each action is set only when it differs.
    /// </summary>
    private void _updateSpecials(bool force)
    {
      bool active = false;
      for (int i = 1; i < 4; i++)
      {
        MusboxSpecialButtonWidget widget = _getSpecialButton(i);
        if (widget != null)
        {
          MusBoxBonusInfo info = MusBoxConfig.bonusInfoVector[i - 1];
          if (info.isReady() && _gameInProgress)
          {
            if (MusBoxConfig.furyNeedFull && fury >= MusBoxConfig.furyAmount || 
              !MusBoxConfig.furyNeedFull && fury >= info.furyCost)
            {
              widget.SetState(ButtonWidget.State.Normal);
              active = true;
            }
            else
            {
              widget.SetState(ButtonWidget.State.Disabled);  
            }
          }
          else
          {
            widget.SetState(ButtonWidget.State.Disabled); 
          }
          _incAnimationProgress(widget.AnimationProgressBar, info.curCooldown, info.cooldownAmount, SPEC_BTN_TIME / (float)info.cooldownAmount, force);
        }
      }

      // Hero animation
      if (active)
      {
        if (_heroWidget != null &&
          _heroWidget.HeroObject.Action != GameEnum.eAnims_Name(GameEnum.eAnims.MUSBOX_BONUS_ACTIVE))
        {
          _heroWidget.Action = GameEnum.eAnims_Name(GameEnum.eAnims.MUSBOX_BONUS_ACTIVE);
        }
      }
      else
      {
        if (_heroWidget != null &&
          _heroWidget.HeroObject.Action != GameEnum.eAnims_Name(GameEnum.eAnims.STAND))
        {
          _heroWidget.Action = GameEnum.eAnims_Name(GameEnum.eAnims.STAND);
        }
      }
    }

    /// <summary>
    /// Maps 1, 2, 3 to MULTI, DESTROY and KICK buttons; any other value gives null.
    /// </summary>
    private MusboxSpecialButtonWidget _getSpecialButton(int index)
    {
      SpecialButtonsType buttonType = (SpecialButtonsType)index;
      switch (buttonType)
      {
        case SpecialButtonsType.MULTI:
          return _button1;
        case SpecialButtonsType.DESTROY:
          return _button2;
        case SpecialButtonsType.KICK:
          return _button3;
        default:
          return null;
      }
    }

    /// <summary>
    /// Unpacks the hero data into the shared customizer and copies its unit data to the hero
    /// widget; nothing happens without hero data.
    /// </summary>
    private void _initLook()
    {
      if(_heroData != null)
      {
        Units.UnitCustomizer customizer = GameRender.customizer;
        customizer.unpackUnit(_heroData);
        _heroWidget.unitData = customizer.unitData;
        _heroWidget.updateUnitData(true);
        _heroWidget.HeroObject.playEyesAnim();
      }
    }

    /// <summary>
    /// Runs at the end of each player move and advances every cooldown that is not yet ready by one
    /// before refreshing the buttons.
    /// </summary>
    private void _upSpecialCooldown()
    {
      for (int i = 1; i < 4; i++)
      {
        MusBoxBonusInfo info = MusBoxConfig.bonusInfoVector[i - 1];
        if (info != null && !info.isReady())
        {
          info.curCooldown++;
        }
      }
      _updateSpecials(false);
    }

    private bool _checkNoMoreMovesBonusesAvailable()
    {
      // Checks the infos at positions 2 and 1, the ones the button loops pair with buttons 3 and
      // 2; either being affordable and ready counts.
      MusBoxBonusInfo info = MusBoxConfig.bonusInfoVector[2];
      MusBoxBonusInfo infoMulti = MusBoxConfig.bonusInfoVector[1];
      return (info.furyCost <= fury && info.isReady() || infoMulti.furyCost <= fury && infoMulti.isReady());
    }

    /// <summary>
    /// A move ends when the board falls asleep. Only a move started by a hand match ends the
    /// multiplier and ticks cooldowns, so x2 covers every cascade of that one move.
    /// </summary>
    private void _setWorldSleep()
    {
      _worldAwake = false;
      if (_moveStart)
      {
        multiBonusActive = false;
        _moveStart = false;
        _upSpecialCooldown();
      }
    }

    private void _lockForm(bool val)
    {
      // While locked, the fill swallows touches and neither a key nor a tap can close the form.
      _lockingFill.ConsumeTouches = val;
      EscapeByKey = !val;
      EscapeByTap = !val;
    }

    /// <summary>
    /// Builds an 8x8 snapshot of the field indexed [i][j] as the gameplay stores it; invalid and
    /// GEAR cells become NONE minus one and other cells their type minus one. It is sent with the
    /// move history, the superscore earned in this game only and the coins.
    /// </summary>
    private void _sendHistory(List<int[]> list)
    {
      int size = 8;
      List<int[]> finishField = new List<int[]>();
      for (int i = 0; i < size; i++)
      {
        int[] row = new int[size];
        finishField.Add(row);
        for(int j = 0; j < size; j++)
        {
          Match3Cell cell = _gameplayLogic.field[i][j];
          if (!Match3Gameplay.IsValidCell(cell) || cell.Type == IMiniGameBoard.TokenType.GEAR)
          {
            finishField[i][j] = (int)IMiniGameBoard.TokenType.NONE - 1;
          }
          else
          {
            finishField[i][j] = (int)cell.Type - 1;
          }
        }
      }
      
      var m3FinishQuery = new Match3FinishRequestProtocolModel();
      m3FinishQuery.history = ObjectValue.convertMultiList(_gameplayLogic.gameHistory);
      m3FinishQuery.field = ObjectValue.convertMultiList(finishField);
      m3FinishQuery.score = currentSuperscore;
      m3FinishQuery.coins = coins;

      // Frozen before the request so that the server totals applied later through the coins setter
      // do not recompute the bonus values the server returns.
      _freezeBonusScores = true;
      NetworkClient.SendQuery("m3.fnsh", m3FinishQuery).addEventListener(_OnFinishRequest);
      GameData.storedHeroData.removeFlag(512);
    }

    private bool _OnFinishRequest(Event evt)
    {
      // The saved state and IsGameInProcess are cleared whether or not the finish succeeded.
      _clearSavedGameState();
      NetworkQueryEvent e = evt as NetworkQueryEvent;
      ClientMsg msg = evt.owner as ClientMsg;
      if (e.isSuccess)
      {
        // On success fury resets, the server's pay count, bonuses and totals replace local values,
        // and Store stops offering a restore.
        fury = 0;
        Match3FinishResponseProtocolModel model = msg.GetModel<Match3FinishResponseProtocolModel>();
        if (model != null)
        {
          PayCount = model.payCount;
          if (model.bonusSuperScore.HasValue)
          {
            bonusSuperscore = model.bonusSuperScore.Value;
          }
          if (model.bonusCoins.HasValue)
          {
            bonusCoins = model.bonusCoins.Value;
          }
          _finalCoins = model.coins;
          _finalSuperScore = model.score;
        }
        _disableHistory = true;
        _checkBonus();
      }
      else
      {
        // On failure the seed and every history row, space-separated, are logged before the form
        // closes.
        Log.e("##Random out of sync: " + _gameplayLogic.InitialRandomSeed);
        Log.e("##Game history: ");
        for (int i = 0; i < _gameplayLogic.gameHistory.Count; i++)
        {
          string rowStr = string.Empty;
          for (int j = 0; j < _gameplayLogic.gameHistory[i].Length; j++)
          {
            rowStr += _gameplayLogic.gameHistory[i][j] + " ";
          }
          Log.e(rowStr);
        }
        DestroyForm(true, true);
      }
      return true;
    }

    /// <summary>
    /// Match and combo values are summed per kind and only positive sums are shown; a null combo is
    /// replaced by a fresh MusBoxInfo.
    /// </summary>
    private void _showEffects(MusBoxInfo info, MusBoxInfo combo, int x, int y)
    {
      if (combo == null)
      {
        combo = new MusBoxInfo();
      }
      int sum = info.coins + combo.coins;
      if (sum > 0)
      {
        _showScoreEffect(IMiniGameBoard.ScoreTextType.COINS, sum, x, y);
      }
      sum = info.fury + combo.fury;
      if (sum > 0)
      {
        _showScoreEffect(IMiniGameBoard.ScoreTextType.FURY, sum, x, y);
      }
      sum = info.superscore + combo.superscore;
      if (sum > 0)
      {
        _showScoreEffect(IMiniGameBoard.ScoreTextType.SUPERSCORE, sum, x, y);
      }
    }

    private void _showSplash(string textId, bool isCombo)
    {
      string splashText = TextManager.Singleton.ParseAndFormat(textId);
      _gameboardWidget.GameBoard.ShowSplash(splashText, isCombo);
    }

    private void _showScoreEffect(IMiniGameBoard.ScoreTextType type, int sum, int x, int y)
    {
      // With the multiplier active, coin and superscore texts show double the sum, while fury text
      // is unchanged.
      if (multiBonusActive)
      {
        if (type == IMiniGameBoard.ScoreTextType.COINS || type == IMiniGameBoard.ScoreTextType.SUPERSCORE)
        {
          sum *= 2;
        }
      }
      _gameboardWidget.GameBoard.EmitText(x, y, type, sum);
    }

    /// <summary>
    /// Bonus animations play only when the server granted a bonus; both paths end in
    /// _finishScoreAndShowShop.
    /// </summary>
    private void _checkBonus()
    {
      if (bonusCoins > 0 || bonusSuperscore > 0)
      {
        _showBonusEffect();
      }
      else
      {
        _finishScoreAndShowShop();
      }
    }

    private void _showBonusEffect()
    {
      if (bonusCoins > 0)
      {
        _finalBonusCoinsAnim
          .AnimateChange(bonusCoins, 9);
      }
      if (bonusSuperscore > 0)
      {
        _finalBonusSuperscoreAnim
          .AnimateChange(bonusSuperscore, 9);
      }
      _finishScoreAndShowShop();
    }

    private void _finishScoreAndShowShop()
    {      
      // The prize form opens only when a superprize item was set and this form is still
      // constructed.
      if (_superPrizeItem != null && GetAge() == Age.Constructed)
      {
        MusBoxPrizeForm item = Widget.Spawn<MusBoxPrizeForm>();
        item.SetItem(_superPrizeItem);
      }
      // These setters refresh the labels, and with bonuses frozen the coins change leaves the
      // bonus value alone.
      coins = _finalCoins;
      superscore = _finalSuperScore;
      _sendShop();
      GameData.storedHeroData.addFlag(512, true);
    }

    private void _sendShop()
    {
      // NOTE: After _sendHistory, Server resets points when gets MUSBOX_POINTS_MAX.
      // So reset it on cl to avoid desync.
      if (superscore >= MusBoxConfig.superprizeAmount)
      {
        superscore = 0;
      }
      // The first request asks the server for the list; later calls only reopen the shop.
      if (!_shopInited)
      {
        NetworkClient.SendQuery("m3.shop", null, true);
      }
      else
      {
        _showShop();
      }
    }

    /// <summary>
    /// The multiplier doubles coins and superscore but never fury, and never the combo part.
    /// Example with x2 on: 3 coins, 2 fury, 5 superscore add 6, 2 and 10.
    /// </summary>
    private void _updateRealValues(MusBoxInfo musBoxInfo, bool isCombo)
    {
      if (musBoxInfo != null)
      {
        int multiplier = multiBonusActive && !isCombo ? 2 : 1;
        fury += musBoxInfo.fury;
        coins += musBoxInfo.coins * multiplier;
        superscore += musBoxInfo.superscore * multiplier;
        // superscore starts from the server's stored score, while currentSuperscore counts this
        // game only and drives the superscore bonus.
        currentSuperscore += musBoxInfo.superscore * multiplier;
      }
    }

    /// <summary>
    /// Linear search returning the first color entry whose type matches, or null.
    /// </summary>
    private MusBoxInfo _getColorInfo(string type)
    {
      MusBoxInfo info;
      foreach (MusBoxInfo item in MusBoxConfig.colorInfoVector)
      {
        info = item;
        if (info.type == type)
          return info;
      }
      return null;
    }

    /// <summary>
    /// A form that still holds a game unpauses it; otherwise config is requested first when
    /// missing, with 10 as the last query argument, or the start proceeds at once.
    /// </summary>
    private void _initGameConfig()
    {
      _gameInProgress = true;
      if (MusBoxForm.IsGameInProcess && _gameplayLogic != null)
      {
        _gameplayLogic.pauseGame(false);
      }
      else if (!MusBoxConfig.IsConfigInited)
      {
        NetworkClient.SendQuery("m3.cfg", null, true, 10d).addEventListener(_OnConfigRequest);
      }
      else
      {
        _tryStartGame();
      }
    }

    /// <summary>
    /// A new game resets state, refills the cooldowns and asks the server to start; a running game
    /// is rebuilt from the saved state. Either way the GUI is redrawn at once, so a new game shows
    /// zeros until the start reply.
    /// </summary>
    private void _tryStartGame()
    {

      if (!MusBoxForm.IsGameInProcess)
      {
        _resetState();
        _fullBonusCooldowns();
        _sendStartGame();
      }
      else if (_savedState != null)
      {

        _gameplayLogic = new Match3.Match3Gameplay(_savedState, _gameboardWidget.GameBoard);
        _confirureGame();
      }
      _restoreGUI();
    }

    private void _restoreGUI()
    {
      _updateCoinsText(MusBoxForm.coins, true);
      _updateBonusCoinsText(MusBoxForm.bonusCoins, true);
      _updateSuperscoreText(MusBoxForm.superscore, true);
      _updateBonusSuperscoreText(MusBoxForm.bonusSuperscore, true);
      _updateFuryText(MusBoxForm.fury, true);
      _updateSpecials(true);
      // A destroy color pick pending when the game was left is highlighted again.
      if (_bnsLessStoneActive)
      {
        _gameplayLogic.StartHighlightColor(_getSpecialButton(2));
      }
      _guitar.ShowX2 = multiBonusActive;
      _lblX2.IsActive = multiBonusActive;
      // Equality is enough here because the superscore setter clamps at superprizeAmount.
      _guitar.ActiveChest = MusBoxForm.superscore == MusBoxConfig.superprizeAmount;
      _incAnimationProgress(_guitar, superscore, MusBoxConfig.superprizeAmount, SUPERSCORE_TIME, true);
      _incAnimationProgress(_furyProgress, fury, MusBoxConfig.furyAmount, FURY_TIME, true);
    }

    /// <summary>
    /// Kept until the finish, when _finishScoreAndShowShop shows it; _resetState drops it.
    /// </summary>
    public static void setItemToShow(Logic.Item item)
    {
      _superPrizeItem = item;
    }

    private void _sendStartGame()
    {
      var m3ConfigQuery =  new Match3StartRequestProtocolModel();
      // The notification time is in seconds and server time in milliseconds: 1000 seconds gives
      // 1,000,000, so a server time of 999,000 marks the start as paid.
      if (GameData.notificationData.musboxGameTime * 1000L > GameCore.LogicSession.serverTimeL)
      {
        m3ConfigQuery.pay = true;
      }
      NetworkClient.SendQuery("m3.strt", m3ConfigQuery, true, 10d).addEventListener(_OnStartGameRequest);
    }

    /// <summary>
    /// The form closes unless the request succeeds and carries a config model.
    /// </summary>
    private bool _OnConfigRequest(Event evt)
    {
      NetworkQueryEvent e = evt as NetworkQueryEvent;
      ClientMsg msg = evt.owner as ClientMsg;
      bool closeForm = true;
      if (e.isSuccess)
      {
        Match3ConfigProtocolModel config = msg.GetModel<Match3ConfigProtocolModel>();
        if (config != null)
        {
          MusBoxConfig.ParseConfig(config);
          _tryStartGame();
          closeForm = false;
        }
      }
      if (closeForm)
      {
        DestroyForm(true, true);
      }
      return true;
    }

    private bool _OnStartGameRequest(Event evt)
    {
      NetworkQueryEvent e = evt as NetworkQueryEvent;
      ClientMsg msg = evt.owner as ClientMsg;
      if (e.isSuccess)
      {
        // Marked as running before the game is built, so a close from now on saves its state.
        MusBoxForm.IsGameInProcess = true;
        Match3StartResponseProtocolModel response = msg.GetModel<Match3StartResponseProtocolModel>();
        _startGame(response);
        PayCount = response.payCount;
      }
      else
      {
        DestroyForm(true, true);
      }
      return true;
    }

    /// <summary>
    /// The superscore carries over from the server, and percentages become fractions, 25 giving
    /// 0.25. The gameplay is built from the server seed, which _OnFinishRequest logs if the finish
    /// is rejected.
    /// </summary>
    private void _startGame(Match3StartResponseProtocolModel response)
    {
      if (response != null)
      {
        superscore = response.score;
        if (response.bonusSuperScorePercent.HasValue)
        {
          _bonusSuperMult = response.bonusSuperScorePercent.Value / (double)100;
        }
        if (response.bonusCoinsPercent.HasValue)
        {
          _bonusCoinsMult = response.bonusCoinsPercent.Value / (double)100;
        }
        _showSplash("MUSBOX_SPLASH_START", false);
        _gameplayLogic = new Match3.Match3Gameplay((uint)response.seed, _gameboardWidget.GameBoard);
        _confirureGame();
      }
    }

    private void _initControls()
    {
      // The panel shows only with a bonus multiplier. Its item is the hero's "a3leaves", otherwise
      // "aVirtuoso", and tapping it opens that item's hint.
      bool showBonus = _bonusSuperMult > 0 || _bonusCoinsMult > 0;
      _bonusPanel.Visible = showBonus;
      if (showBonus)
      {
        if (_bonusItem == null)
        {
          Item leaveItem = GameData.hero.findItemByShortName("a3leaves");
          if (leaveItem != null)
          {
            _bonusItem = Item.createItem(leaveItem.type);
            _bonusItem.parse(leaveItem, false);
          }
          else
          {
            Item tuningForkItem = GameData.hero.findItemByShortName("aVirtuoso");
            if (tuningForkItem != null)
            {
              _bonusItem = Item.createItem(tuningForkItem.type);
              _bonusItem.parse(tuningForkItem, false);
            }
          }
        }
      }
      else
      {
        _bonusItem = null;
      }
      if (_bonusItem != null)
      {
        ItemProto proto = _bonusItem.proto;
        if (proto != null)
        {
          _bonusItemImage.ImageId = proto.getItemImageId();
          _bonusTouchArea.tapped += w =>
          {
            ItemHintForm hint = ItemHintForm.Show(proto, _bonusItem);
            hint.SetHintedPos(w.LastTouchPos);
          };
        }
      }
    }

    /// <summary>
    /// Shared by new and resumed games: token color from the hero class, then the configs, the
    /// event listeners and the bonus panel.
    /// </summary>
    private void _confirureGame()
    {
      IMiniGameBoard.TokenType playerType = _getPlayerType(_heroData.classID);
      _gameplayLogic.setMainConfig(
        MusBoxConfig.smallCupChance, MusBoxConfig.bigCupChance, MusBoxConfig.turnsToBlock, 
        MusBoxConfig.bonusCupCount, MusBoxConfig.bonusCupBigCupChance, MusBoxConfig.hintTimer, playerType);

      _gameplayLogic.setMatchConfig(MusBoxConfig.matchInfoVector, MusBoxConfig.comboInfoVector);

      addGameEventListeners(_gameplayLogic);

      _initControls();
    }

    /// <summary>
    /// Each hero style maps to one token color; any other class gives NONE.
    /// </summary>
    private IMiniGameBoard.TokenType _getPlayerType(int cid)
    {
      IMiniGameBoard.TokenType type = IMiniGameBoard.TokenType.NONE;
      switch ((HeroStyle)cid)
      {
        case HeroStyle.Club:
          type = IMiniGameBoard.TokenType.VIOLET;
          break;
        case HeroStyle.Karaoke:
          type = IMiniGameBoard.TokenType.BLUE;
          break;
        case HeroStyle.Rock:
          type = IMiniGameBoard.TokenType.RED;
          break;
        case HeroStyle.Urban:
          type = IMiniGameBoard.TokenType.YELOW;
          break;
        default:
          type = IMiniGameBoard.TokenType.NONE;
          break;
      }
      return type;
    }

    /// <summary>
    /// Calls fullCooldown on all three bonuses before a new game.
    /// </summary>
    private void _fullBonusCooldowns()
    {
      for (int i = 1; i < 4; i++)
      {
        MusBoxBonusInfo info = MusBoxConfig.bonusInfoVector[i - 1];
        info.fullCooldown();
      }
    }

    /// <summary>
    /// The second argument is not used; coins and the exchange value are stored and the shop labels
    /// redrawn.
    /// </summary>
    public void UpdateScores(int c, int s, int exchange)
    {
      coins = c;
      CoinsExchange = exchange;
      UpdateShopInfo();
    }

    /// <summary>
    /// Only one form may exist; the look is loaded before config so the hero is drawn before any
    /// server reply.
    /// </summary>
    public static MusBoxForm Spawn()
    {
      if (instance != null)
      {
        throw new InvalidOperationException();
      }
      instance = Widget.Spawn<MusBoxForm>();
      instance._initLook();
      instance._initGameConfig();
      return instance;
    }

    public static MusBoxForm Get()
    {
      return instance;
    }

    /// <summary>
    /// Closing shows the map again without restoring the previous state.
    /// </summary>
    protected override void Close()
    {
      DestroyForm(true, false);
    }

    /// <summary>
    /// Restoring the form simply spawns it again, which resumes a running game through
    /// _initGameConfig.
    /// </summary>
    protected override History.RestoreAction Store()
    {
      if (_disableHistory)
      {
        return null;
      }
      return new History.RestoreAction(() =>
      {
        Spawn();
        return true;
      });
    }

    public static void ClearAll()
    {
      MusBoxConfig.Clear();
      _clearSavedGameState();
    }

    /// <summary>
    /// Also clears IsGameInProcess, so the next Spawn starts a new game.
    /// </summary>
    private static void _clearSavedGameState()
    {
      IsGameInProcess = false;
      if (_savedState != null)
      {
        _savedState.Clear();
        _savedState = null;
      }
    }

    /// <summary>
    /// Superscore reads as value over the prize amount, e.g. "37/100"; coins use a localized
    /// template with the value in white on a new line; bonus labels read "+N" with their icon; any
    /// other label shows the bare number.
    /// </summary>
    public string GetTextForValue(ProgressChangeTextWidget w)
    {
      if (w == _lblSuperScore)
      {
        return w.Value + "/" + MusBoxConfig.superprizeAmount;
      }
      else if (w == _lblCoins)
      {
        return TextManager.Singleton.ParseAndFormat("MUSBOX_COINS_LABEL",
          "<br>" + FormattedText.getColored(w.Value + " " +
          GameRender.GetCurrencyIcon(GameRender.CurrencyType.TOKEN,
          GameRender.IconSize.MEDIUM), 0xFFFFFFu));
      }
      else if (w == _lblBonusCoins)
      {
        return "+" + w.Value + " " +
          GameRender.GetCurrencyIcon(GameRender.CurrencyType.TOKEN,
          GameRender.IconSize.MEDIUM);
      }
      else if (w == _lblBonusSuperScore)
      {
        return "+" + w.Value + " " +
          GameRender.GetCurrencyIcon(GameRender.CurrencyType.BALL, GameRender.IconSize.MEDIUM);
      }
      else
      {
        return w.Value.ToString();
      }
    }
    
    /// <summary>
    /// Must list the same handlers as removeGameEventListeners so _OnDestroy detaches all of them.
    /// </summary>
    private void addGameEventListeners(Match3Gameplay currentGame)
    {
      currentGame.addEventListener(GameEvent.MATCH_GAME_NO_MORE_MOVES, onNoMoreMoves);
      currentGame.addEventListener(GameEvent.MATCH_GAME_GAME_FINISHED, onGameFinished);
      currentGame.addEventListener(GameEvent.MATCH_GAME_ON_HAND_MATCH, onHandMatch);
      currentGame.addEventListener(GameEvent.MATCH_GAME_ON_MATCH, onMatch);
      currentGame.addEventListener(GameEvent.MATCH_GAME_ON_COMBO, onCombo);
      currentGame.addEventListener(GameEvent.MATCH_GAME_ON_WAS_COMBO, onWasCombo);
      currentGame.addEventListener(GameEvent.MATCH_GAME_WORLD_AWAKE, onWorldAwake);
      currentGame.addEventListener(GameEvent.MATCH_GAME_WORLD_SLEEP, onWorldSleep);
      currentGame.addEventListener(GameEvent.MATCH_GAME_BLOCK_STARTED, onBlockStart);
      currentGame.addEventListener(GameEvent.MATCH_GAME_BLOCK_FINISHED, onBlockFinished);
      currentGame.addEventListener(GameEvent.MATCH_GAME_LESS_STONE_ACTIVE, onDestroyColorActivated);
    }

    private void removeGameEventListeners(Match3Gameplay currentGame)
    {
      currentGame.removeEventListener(GameEvent.MATCH_GAME_NO_MORE_MOVES, onNoMoreMoves);
      currentGame.removeEventListener(GameEvent.MATCH_GAME_GAME_FINISHED, onGameFinished);
      currentGame.removeEventListener(GameEvent.MATCH_GAME_ON_HAND_MATCH, onHandMatch);
      currentGame.removeEventListener(GameEvent.MATCH_GAME_ON_MATCH, onMatch);
      currentGame.removeEventListener(GameEvent.MATCH_GAME_ON_COMBO, onCombo);
      currentGame.removeEventListener(GameEvent.MATCH_GAME_ON_WAS_COMBO, onWasCombo);
      currentGame.removeEventListener(GameEvent.MATCH_GAME_WORLD_AWAKE, onWorldAwake);
      currentGame.removeEventListener(GameEvent.MATCH_GAME_WORLD_SLEEP, onWorldSleep);
      currentGame.removeEventListener(GameEvent.MATCH_GAME_BLOCK_STARTED, onBlockStart);
      currentGame.removeEventListener(GameEvent.MATCH_GAME_BLOCK_FINISHED, onBlockFinished);
      currentGame.removeEventListener(GameEvent.MATCH_GAME_LESS_STONE_ACTIVE, onDestroyColorActivated);
    }

    private bool onWorldAwake(Event evt)
    {
      _worldAwake = true;
      // The form is locked while tokens move and unlocked when the world sleeps.
      _lockForm(true);
      return false;
    }

    private bool onWorldSleep(Event evt)
    {
      _lockForm(false);
      if (_worldAwake)
      {
        _setWorldSleep();
      }
      return false;
    }

    private bool onNoMoreMoves(Event evt)
    {
      // While a destroy color is pending the no-moves state is ignored, since that bonus can still
      // change the board.
      if (_showDestroy)
      {
        return false;
      }
      _IsNoMoreMoves = true;
      // The game ends when neither checked bonus is usable or blockedLevel reaches 8.
      // _gameInProgress makes this run once: pause, splash, end of move, disabled buttons, then
      // board destruction after a delay of 1000.
      if (!_checkNoMoreMovesBonusesAvailable() || _gameplayLogic.blockedLevel >= 8)
      {
        if (_gameInProgress)
        {
          _gameplayLogic.pauseGame(true);
          _gameInProgress = false;
          _showSplash("MUSBOX_SPLASH_FINISH", false);
          _setWorldSleep();
          _updateSpecials(false);
          DelayedCall.SetTimeout(_destroyBoard, 1000);
        }
      }
      return false;
    }

    private void _destroyBoard()
    {
      // Skips the finish when the board was torn down during the delay.
      if (_gameboardWidget.GetAge() == Age.Constructed)
      {
        Audio.SoundManager.PlaySound("sounds/m3_finish_snd");
        _gameplayLogic.finishGame();
      }
    }

    private bool onGameFinished(Event e)
    {
      // Unlocks the form and ends the multiplier before the history goes to the server.
      _lockForm(false);
      multiBonusActive = false;
      MatchGameGameFinishedEvent evt = e as MatchGameGameFinishedEvent;
      if (evt != null)
      {
        _sendHistory(evt.History);
      }
      return false;
    }

    private bool onHandMatch(Event evt)
    {
      // Marks a move started by the player so the next world sleep counts it as a move.
      if (!_moveStart)
      {
        _moveStart = true;
      }
      onMatch(evt);
      return false;
    }
    private bool onMatch(Event e)
    {
      // Match values are credited first with the multiplier, then combo values without it, before
      // the effects are shown.
      MatchGameOnMatchEvent evt = e as MatchGameOnMatchEvent;
      if (evt != null)
      {
        _updateRealValues(evt.MatchInfo, false);
        if (evt.ComboInfo != null)
        {
          _updateRealValues(evt.ComboInfo, true);
        }
        _showEffects(evt.MatchInfo, evt.ComboInfo, evt.X, evt.Y);
      }
      return false;
    }

    private bool onCombo(Event evt)
    {
      return false;
    }

    /// <summary>
    /// Picks the combo text whose count is the largest not above the combo count. Example: entries
    /// 3, 5, 8 and a count of 6 give differences 3, 1, -2, so 5 wins; differences of 1000 or more
    /// never win.
    /// </summary>
    private bool onWasCombo(Event e)
    {
      MatchGameComboEvent evt = e as MatchGameComboEvent;
      if (evt != null)
      {
        int count = evt.Count;
        int min = 1000;
        string text = string.Empty;
        for (int i = 0; i < MusBoxConfig.comboInfoVector.Count; i++)
        {
          MusBoxInfo info = MusBoxConfig.comboInfoVector[i];
          if (!String.IsNullOrEmpty(info.comboText))
          {
            int difference = count - info.count;
            if (difference < min && difference >= 0)
            {
              text = info.comboText;
              min = difference;
            }
          }
        }
        if (!String.IsNullOrEmpty(text))
        {
          _showSplash(text, true);
        }
      }
      return false;
    }

    private bool onBlockStart(Event evt)
    {
      return false;
    }

    private bool onBlockFinished(Event evt)
    {
      return false;
    }

    private bool onDestroyColorActivated(Event e)
    {
      // Cleared first so no-more-moves handling resumes.
      _showDestroy = false;
      MatchGameLessStoneActiveEvent evt = e as MatchGameLessStoneActiveEvent;
      if (evt != null)
      {
        int count = evt.Count;
        string type = evt.Type;
        MusBoxInfo info = _getColorInfo(type);

        if (info != null)
        {
          List<Match3Cell> cells = evt.Cells;
          int multiplier = multiBonusActive ? 2 : 1;
          // Locals shadow the static properties, hence the qualified names. Example: 2 coins per
          // cell, 7 cells, x2 on gives +28 coins; fury is never doubled.
          int coins = info.coins * count;
          int fury = info.fury * count;
          int superscore = info.superscore * count;
          MusBoxForm.coins += coins * multiplier;
          MusBoxForm.fury += fury;
          MusBoxForm.superscore += superscore * multiplier;
          MusBoxForm.currentSuperscore += superscore * multiplier;

          foreach (Match3Cell cell in cells)
          {
            _showEffects(info, null, cell.X, cell.Y);
          }
        }
        // Only now does the destroy bonus start the hero cast and wait for its frames.
        _makeBonus = 2;
        _heroWidget.Action = GameEnum.eAnims_Name(GameEnum.eAnims.MUSBOX_BONUS_CAST);
        _subscribeToActAnim();
        _subscribeToFinishAnim();
      }
      return false;
    }

    public int CoinsExchange { get; set; }

    public void ParseShopItems(List<AbstractData> shopItems)
    {
      if (shopItems != null)
      {
        // Marks the shop loaded so later finishes reopen it without a request.
        _shopInited = true;
        _showShop();
        _shopList.ParseItems(shopItems, ShopList.SortTypes.SortOnPrice);
      }
    }

    private void _showShop()
    {
      // Unlocks the form so the shop can be used and closed.
      _lockForm(false);
      _shopWidget.Visible = true;
      UpdateShopInfo();
    }

    public void UpdateShopInfo()
    {
      if (_exitButton != null)
      {
        _exitButton.Text = TextManager.Singleton.ParseAndFormat("MUSBOX_EXCHANGE",
          TextHelper.number(CoinsExchange, 0) + " " +
          GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, GameRender.IconSize.BIG));
      }
      // The shop shows the coins in bold white at font size 2 followed by a large token icon.
      _shopCoinsLabel.Text = TextManager.Singleton.ParseAndFormat("MUSBOX_SHOP_COINS_COUNT",
       FormattedText.getBold(FormattedText.changeFontSize(FormattedText.getColored(TextHelper.number(MusBoxForm.coins, 0), 0xFFFFFFu), 2))) + " " +
       GameRender.GetCurrencyIcon(GameRender.CurrencyType.TOKEN, GameRender.IconSize.BIG);

      _shopList.UpdateSlotsState();
    }



    public static bool IsGamePossible
    {
      get
      {
        // -1 stands for unlimited games in this check.
        return PayCount > 0 || PayCount == -1;
      }
    }

    public static int fury
    {
      get { return _fury; }
      // Clamped only at the top: with a furyAmount of 10, 8 + 5 stores 10. Each set refreshes
      // buttons, bar and text.
      private set
      {
        _fury = value;
        if (_fury > MusBoxConfig.furyAmount)
        {
          _fury = MusBoxConfig.furyAmount;
        }
        if (instance != null)
        {
          instance._updateSpecials(false);
          instance._incAnimationProgress(instance._furyProgress, _fury, MusBoxConfig.furyAmount, FURY_TIME, false);
          instance._updateFuryText(_fury, false);
        }
      }
    }

    public static int coins
    {
      get { return _coins; }
      set
      {
        // Unchanged values are ignored. Unless frozen, the coin bonus is recomputed from the
        // multiplier and truncated: 45 × 0.1 gives 4.
        if (_coins != value)
        {
          _coins = value;
          if (!_freezeBonusScores)
          {
            bonusCoins = (int)(value * _bonusCoinsMult);
          }
          if (instance != null)
          {
            instance._updateCoinsText(_coins, false);
          }
        }
      }
    }

    public static int superscore
    {
      get { return _superscore; }
      private set
      {
        _superscore = value;
        // Capped at the prize amount, and reaching it opens the guitar chest.
        if (_superscore >= MusBoxConfig.superprizeAmount)
        {
          _superscore = MusBoxConfig.superprizeAmount;
          if (instance != null && !instance._guitar.ActiveChest)
          {
            instance._guitar.ActiveChest = true;
          }
        }
        if (instance != null)
        {
          instance._incAnimationProgress(instance._guitar, _superscore, MusBoxConfig.superprizeAmount, SUPERSCORE_TIME, false);
          instance._updateSuperscoreText(_superscore, false);
        }
      }
    }

    public static int bonusCoins
    {
      get { return _bonusCoins; }
      private set
      {
        // Only a changed value redraws its label.
        if (_bonusCoins != value)
        {
          _bonusCoins = value;
          if (instance != null)
          {
            instance._updateBonusCoinsText(_bonusCoins, false);
          }
        }
      }
    }

    public static int bonusSuperscore
    {
      get { return _bonusSuperscore; }
      private set
      {
        if (_bonusSuperscore != value)
        {
          _bonusSuperscore = value;
          if (instance != null)
          {
            instance._updateBonusSuperscoreText(_bonusSuperscore, false);
          }
        }
      }
    }

    public static int currentSuperscore
    {
      get { return _currentSuperscore; }
      private set
      {
       // Unless frozen, the superscore bonus follows this game's score: 40 × 0.25 gives 10,
       // truncated.
       _currentSuperscore = value;
       if (!_freezeBonusScores)
       {
         bonusSuperscore = (int)(value * _bonusSuperMult);
       }
      }
    }

    public static bool multiBonusActive
    {
      get { return _multiBonusActive; }
      private set
      {
        // Only a change toggles the x2 visuals.
        if (_multiBonusActive != value)
        {
          _multiBonusActive = value;
          if (instance != null)
          {
            instance._guitar.ShowX2 = _multiBonusActive;
            instance._lblX2.IsActive = _multiBonusActive;
          }
        }
      }
    }

    /// <summary>
    /// Backing fields are written directly, skipping the setters and their UI updates; _restoreGUI
    /// then forces the display.
    /// </summary>
    private void _resetState()
    {
      _IsNoMoreMoves = false;
      _bonusSuperscore = 0;
      _bonusCoins = 0;
      _bonusCoinsMult = 0;
      _bonusSuperMult = 0;
      _bonusItem = null;

      _fury = 0;
      _coins = 0;
      _superscore = 0;
      _currentSuperscore = 0;
      _superPrizeItem = null;
      _multiBonusActive = false;
      _showDestroy = false;
      _bnsLessStoneActive = false;
      _moveStart = false;
      _freezeBonusScores = false;
    }

    /// <summary>
    /// _referenceToken is the drag origin, _selectedToken the highlighted token, and _width and
    /// _height one cell's size, recomputed on every touch.
    /// </summary>
    private IToken _referenceToken;
    private IToken _selectedToken;
    private float _width;
    private float _height;
    private Vector _touchStartPos = Vector.Empty;
    public MusBoxForm()
    {
      _touchStartPos = Vector.Empty;
    }

    /// <summary>
    /// Swaps only valid, idle, non-gear, non-empty tokens that are orthogonal neighbours: a move of
    /// 1 in x and 1 in y fails.
    /// </summary>
    bool _trySwapTokens(IToken tokenA, IToken tokenB)
    {
      if (
       tokenB != null && tokenA != null &&
       tokenB.IsValid && tokenA.IsValid &&
       !tokenB.IsInAction && !tokenA.IsInAction &&

       tokenB.Type != IMiniGameBoard.TokenType.GEAR && tokenA.Type != IMiniGameBoard.TokenType.GEAR &&
       tokenB.Type != IMiniGameBoard.TokenType.NONE && tokenA.Type != IMiniGameBoard.TokenType.NONE &&
       (
       (Math.Abs(tokenA.X - tokenB.X) == 1 && Math.Abs(tokenA.Y - tokenB.Y) == 0) ||
        (Math.Abs(tokenA.X - tokenB.X) == 0 && Math.Abs(tokenA.Y - tokenB.Y) == 1))
      )
      {
        _gameplayLogic.TrySwap(tokenA.X, tokenA.Y, tokenB.X, tokenB.Y);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Cell indices come from division by cell size, with rows flipped: a cell height of 50 and a
    /// local y of 20 give row 7. Points outside the area or the 8x8 range give null.
    /// </summary>
    IToken _getTouchedToken(Vector touchPos)
    {
      if (!_animPlace.HitTest(LocalToScreen(touchPos)))
      {
        return null;
      }

      Vector rectPos = _animPlace.ScreenToLocal(LocalToScreen(touchPos));

      int selIndexX = (int)(rectPos.x / _width);
      // Game (0,0) have to be left bottom, not the top left
      int selIndexY = 7 - (int)(rectPos.y / _height);

      if (selIndexX >= 8 || selIndexY >= 8 || selIndexX < 0 || selIndexY < 0)
      {
        return null;
      }

      return _gameboardWidget.GameBoard.TokenAt(selIndexX, selIndexY);
    }

    /// <summary>
    /// Only touches with zero extent are handled. The drag threshold is a quarter cell: a 400-wide
    /// area gives 50-wide cells and a 12.5 threshold.
    /// </summary>
    public override void HandleTouch(global::Touch touch)
    {
      _width = _animPlace.Width / 8f;
      _height = _animPlace.Height / 8f;
      float offset = _width / 4; // Handle begin; move; end events - we need to know when user pressed tile and moved to another tile

      if (touch.extent == 0f)
      {
        if (touch.type == TouchType.Begin)
        {
          var token = _getTouchedToken(touch.position);
          if (token == null)
          {
            return; // outside board
          }
          else if (_bnsLessStoneActive)
          {
            if ((int)token.Type < 5) // not gem or invalid
            {
              // Any lower-typed token picks the color and ends the pick mode; other taps return
              // and keep the mode active.
              _gameplayLogic.StopHighlightColor();
              _gameplayLogic.destroyOneColorCells(token.X, token.Y);
              _bnsLessStoneActive = false;
            }
            return;
          }
          else if (_selectedToken != null)
          {
            // A second tap either swaps with the selected neighbour or, on the same token,
            // deselects it.
            if (_trySwapTokens(_selectedToken, token) || _selectedToken == token)
            {
              // Current selected token and touched tile is mach for swap
              // or user tapped twice on selected token - unselect it
              _deselectToken();
              return;
            }
          }
          _touchStartPos = touch.position;
          // Gears can be tapped but never become the drag origin.
          _referenceToken = token.Type == IMiniGameBoard.TokenType.GEAR ? null : token;
          _selectToken(_referenceToken);
        }

        if (touch.type == TouchType.Move && _referenceToken != null)
        {
          int newX = _referenceToken.X;
          int newY = _referenceToken.Y;

          // diff points from the finger back to the start, so a positive dX means a drag left (X −
          // 1) and a positive dY gives Y + 1, matching the flipped rows.
          Vector diff = _touchStartPos - touch.position;

          if (diff.Magnitude() >= offset)
          {
            diff = Vector.Normalize(diff);
            float dX = Vector.Scalar(diff, Vector.Abscissa);
            float dY = Vector.Scalar(diff, Vector.Ordinate);

            if (Mathf.Abs(dX) > Mathf.Abs(dY))
            {
              newX = dX > 0 ? newX - 1 : newX + 1;
            }
            else
            {
              newY = dY > 0 ? newY + 1 : newY - 1;
            }

            var token = _getTokenAt(newX, newY);
            // A neighbour off the board is null: the swap fails, but the selection and the drag
            // origin are still dropped, so one drag makes at most one attempt.
            if (token != _referenceToken)
            {
              _deselectToken();
              _trySwapTokens(_referenceToken, token);
              _resetRefToken();
            }
            
          }
        }
        if (touch.type == TouchType.End)
        {
          _resetRefToken();
        }
      }
    }

    /// <summary>
    /// Returns null outside the 8x8 board.
    /// </summary>
    IToken _getTokenAt(int i, int j)
    {
      if (i >= 0 && j >=0 && i < 8 && j < 8)
      {
        return _gameboardWidget.GameBoard.TokenAt(i, j);
      }
      return null;
    }

    void _selectToken(IToken token)
    {
      if (token != null)
      {
        _selectedToken = token;
        _selectedToken.SetSelect(true);
        Audio.SoundManager.PlaySound("sounds/m3_select_gem_snd");
      }
    }

    void _deselectToken()
    {
      if (_selectedToken != null)
      {
        _selectedToken.SetSelect(false);
        _selectedToken = null;
      }
    }

    void _resetRefToken()
    {
      if (_referenceToken != null)
      {
        // Lets the dragged token bounce back over the service's bounce time before the origin is
        // cleared.
        _referenceToken.ResetTemporalShift(MusBoxService.Instance.BOUNCE_BACK_TIME);
        _referenceToken = null;
      }
    }
  }
}
