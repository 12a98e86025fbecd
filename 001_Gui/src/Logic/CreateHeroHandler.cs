/*
 * Routes server responses about creating heroes and players. The constructor stores the handler in
 * the static instance. It then registers success handlers for the quota and randomize subcommands,
 * and one shared failure handler for four creation subcommands. Randomize responses go unchanged
 * to the hero creation form. A quota response is only checked and logged.
 */
using Common;

using Gui;

using Logic.ProtocolModels;

using Network;

using UnityEngine;



namespace Logic
{
  public class CreateHeroHandler : AbstractHandler
  {
    public const string SUBCOMMAND_PLAYER = "player";
    public const string SUBCOMMAND_PLAYER_VKONTAKTE = "playvk";
    public const string SUBCOMMAND_PLAYER_ODNOKLASSNIKI = "playod";
    public const string SUBCOMMAND_PLAYER_FACEBOOK = "playfb";
    public const string SUBCOMMAND_PLAYER_DESTINY_ID = "playdd";
    public const string SUBCOMMAND_PLAYER_UNITY = "playun";
    public const string SUBCOMMAND_PLAYER_GAME_CENTER = "playgc";
    public const string SUBCOMMAND_PLAYER_GOOGLE_PLAY = "playgp";
    public const string SUBCOMMAND_HERO = "hero";
    public const string SUBCOMMAND_RAND = "rnd";
    public const string SUBCOMMAND_CHECK_HERO_NAME = "chkhn";
    public const string SUBCOMMAND_CHECK_PLAYER_LOGIN = "chkpn";
    public const string SUB_GET_REGISTRATION_QUOTA = "gtrgqt";

    /// <summary>
    /// Set by the constructor, so a later construction replaces the reference to an earlier
    /// handler.
    /// </summary>
    public static CreateHeroHandler instance = null;

    public CreateHeroHandler(NetworkClient client) : base(client)
    {
      instance = this;
      _registerHandler(SUB_GET_REGISTRATION_QUOTA, _handleCheckQuota);
      _registerHandler(SUBCOMMAND_RAND, _HandleRnd);

      _registerFailHandler(SUBCOMMAND_PLAYER_UNITY, _CreatePlayerFailHandlerFail);
      _registerFailHandler(SUBCOMMAND_PLAYER_GAME_CENTER, _CreatePlayerFailHandlerFail);
      _registerFailHandler(SUBCOMMAND_PLAYER_GOOGLE_PLAY, _CreatePlayerFailHandlerFail);
      _registerFailHandler(SUBCOMMAND_HERO, _CreatePlayerFailHandlerFail);
    }

    /// <summary>
    /// Shared by all four failure registrations. CREATE_HERO_ERROR is shown with an extra message
    /// tag and flag, and every other code falls back to the plain error-by-code message.
    /// </summary>
    void _CreatePlayerFailHandlerFail(NetworkEventResponse evt, string msg, eErrors code)
    {
      if (code == eErrors.CREATE_HERO_ERROR)
      {
        MessageForm.ErrorByCode(code, "REGISTER_SUCCESS_FAIL", true);
      }
      else
      {
        MessageForm.ErrorByCode(code);
      }
    }

    void _handleCheckQuota(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<GetRegistrationQuotaResponseProtocolModel>();
      // A missing model and a false quota are treated alike. Both only write an error log, and
      // nothing else reacts to the refusal here.
      if (protocol == null
          || !protocol.quota)
      {
        Log.e("Registration quota was not granted.");
      }
    }

    private void _handleEnterFail(NetworkEventResponse evt, string msg, eErrors code)
    {
      Log.e("Failed to enter: " + msg + " " + code);
    }

    private void _HandleRnd(NetworkEventResponse evt)
    {
      CreateHeroForm.HandleRandomizeHeroResponse(evt);
    }
  }
}
