/*
 * Hero profile panel. Binding a hero subscribes to its HERO_INFO event and sends a request for the
 * hero's description; each event refills rating, fame, wins, losses, registration date, loot and
 * lost. For the player's own hero, the description is an edit box limited to 512 characters and is
 * sent to the server when the box loses focus. For other heroes it is a read-only label truncated
 * to the label width. The subscription moves when another hero is set and is dropped on destroy.
 */
using System;
using UnityEngine;
using Common;
using Graphics;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
  [TypeName("info")]
  public class InfoWidget : AnchorWidget
  {
    private const int MAX_HERO_DESC_SIZE = 512;

    #region Widgets
    [BindWidget("rating_text")]
    private TextWidget _rateText;

    [BindWidget("no_user_info")]
    private TextWidget _noOtherInfoText;

    [BindWidget("glory_text")]
    private TextWidget _gloryText;

    [BindWidget("victory_text")]
    private TextWidget _victoryText;

    [BindWidget("register_text")]
    private TextWidget _registerText;

    [BindWidget("defeat_text")]
    private TextWidget _defeatText;

    [BindWidget("received_text")]
    private TextWidget _receivedText;

    [BindWidget("lost_text")]
    private TextWidget _lostText;

    [BindWidget("label_info")]
    private EditBoxWidget _playerInfoText;
    #endregion

    private Logic.HeroData _curHero;

    public InfoWidget() : base()
    {
      _wantTouches = true;
    }

    public void SetHero(Logic.HeroData hero)
    {
      // Setting the same hero again does nothing, so no duplicate listener or repeated request is
      // made. The old hero's listener is removed before switching; passing null only unsubscribes.
      if (_curHero == hero)
        return;

      if (_curHero != null)
        _curHero.removeEventListener(Logic.GameEvent.HERO_INFO, onHero);
      _curHero = hero;
      if (_curHero != null) 
      {
        _curHero.addEventListener(Logic.GameEvent.HERO_INFO, onHero);

        GetHeroDescriptionRequestProtocolModel descriptionRequest = new GetHeroDescriptionRequestProtocolModel();
        descriptionRequest.heroId = _curHero.id;

        // Nothing is displayed here; the fields are refreshed through onHero, which calls
        // UpdateInfo.
        GameCore.NetworkClient.SendQuery("get.hero_desc", descriptionRequest, true);
      }
    }

    private bool onHero(Logic.Event evt)
    {
      UpdateInfo();
      return false;
    }

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("InfoWidget");
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();

      _playerInfoText.EditWidget.LengthLimit = MAX_HERO_DESC_SIZE;
      _playerInfoText.EditWidget.changed += _OnEditTextChanged;
      _playerInfoText.lostFocus += _OnLostFocus;
    }

    protected override void _OnDestroy()
    {
      // Unsubscribes before base teardown so the hero can no longer call back into this widget.
      if (_curHero != null)
      {
        _curHero.removeEventListener(Logic.GameEvent.HERO_INFO, onHero);
        _curHero = null;
      }

      base._OnDestroy();
    }

    public void UpdateInfo()
    {
      if (_curHero != null)
      {
        _rateText.Text = Logic.GameRender.FormatAsMoney(_curHero.rate);
        _gloryText.Text = Logic.GameRender.FormatAsMoney(_curHero.fame);
        _victoryText.Text = Logic.GameRender.FormatAsMoney(_curHero.wins);
        // The defeat and registration labels are optional in the prototype and are skipped when
        // absent.
        if (_defeatText != null)
        {
          _defeatText.Text = Logic.GameRender.FormatAsMoney(_curHero.loss);
        }
        if (_registerText != null)
        {
          // creationTime is scaled by 1000 before conversion and shown as a short date in the
          // game's locale.
          DateTime date = LogicSession.UnixTimeToDateTime(_curHero.creationTime * (long)1000);
          _registerText.Text = date.ToString("d", GameCore.getLocaleCultureInfo());
        }
        _receivedText.Text = Logic.GameRender.FormatAsMoney(_curHero.loot);
        _lostText.Text = Logic.GameRender.FormatAsMoney(_curHero.lost);

        // The own hero is recognized by reference equality with InventoryWidget.selfHero.
        if (InventoryWidget.selfHero == _curHero)
        {
          _noOtherInfoText.Visible = false;
          _playerInfoText.Visible = true;
          // An empty description leaves the edit box's current text unchanged.
          if (!String.IsNullOrEmpty(_curHero.desc))
          {
            _playerInfoText.EditWidget.Text = _curHero.desc;
          }
        }
        else
        {
          _noOtherInfoText.Visible = true;
          _playerInfoText.Visible = false;

          if (!String.IsNullOrEmpty(_curHero.desc))
          {
            // Another hero's description is cut to fit the label width; when there is none, a
            // fixed text id is shown instead.
            _noOtherInfoText.Text = TextHelper.truncateTextToWidth(_curHero.desc, (int)_noOtherInfoText.Width, _noOtherInfoText); ;
          }
          else
          {
            _noOtherInfoText.TextId = "STUDIO_INFO_EDIT_INFO_EMPTY_OTHER";
          }
        }
      }
    }

    private void _OnEditTextChanged(EditWidget w)
    {
    }

    private void _OnLostFocus(EditBoxWidget w)
    {
      string text = w.EditWidget.Text;
      // The update is sent only when the text differs from the stored description and the hero is
      // the player's own. The local desc is updated after sending, so losing focus again with the
      // same text sends nothing.
      if (_curHero != null && text != _curHero.desc && InventoryWidget.selfHero == _curHero)
      {
        UpdateHeroChgDscRequestProtocolModel updateDesc = new UpdateHeroChgDscRequestProtocolModel();
        updateDesc.description = text;


        GameCore.NetworkClient.SendQuery("update.chg_dsc", updateDesc);
        _curHero.desc = text;
      }
    }

    void saveInfo()
    {

    }
  } // class InfoWidget
} // namespace Gui
