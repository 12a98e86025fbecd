/*
 * Feeds dungeon responses into GameData. The list subcommand fills the dungeon list, while start,
 * restart, info and gen all share one handler that parses a hero dungeon model. A fight response
 * either requests the battle from the server and queues a dungeon refresh, or, when no battle was
 * created, asks the stored hero data to check for updates. Failures also run that update check
 * first.
 */
using Common;
using Gui;
using Logic.ProtocolModels;
using Network;

namespace Logic
{
  public class DungeonHandler : AbstractHandler
  {
    public DungeonHandler(NetworkClient client)
      : base(client)
    {
      _registerHandler(LIST, _onList);
      _registerHandler(START, _onInfo);
      _registerHandler(RESTART, _onInfo);
      _registerHandler(INFO, _onInfo);
      _registerHandler(FIGHT, _onFight);
      _registerHandler(GENERATE_NPC, _onInfo);
    }

    public const string LIST = "list";
    public const string START = "start";
    public const string RESTART = "restart";
    public const string INFO = "info";
    public const string FIGHT = "fight";
    public const string GENERATE_NPC = "gen";

    protected void _onList(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<DungeonListResponseProtocolModel>();
      if (null == protocol)
        return;
      GameData.parseDungeonList(protocol.list);
    }

    protected void _onInfo(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<HeroDungeonProtocolModel>();
      if (null != protocol)
        GameData.parseDungeon(protocol);
    }

    protected void _onFight(NetworkEventResponse evt)
    {
      var protocol = evt.GetModel<DungeonFightResponseProtocolModel>();
      if (null == protocol)
        return;
      // A battle counts only when battleData is present with a non-zero id. The dungeon carried in
      // the fight response is wrapped in a new response and queued through waitingCall for
      // _onInfo, then the battle is requested.
      if (null != protocol.battleData && protocol.battleData.battleId != 0)
      {
        GameData.waitingCall(() =>
        {
          _onInfo(new NetworkEventResponse(protocol.dungeon));
        });
        BattleHandler.getBattleFromServer(protocol.battleData.battleId, true);
      }
      else
      {
        GameData.storedHeroData.checkForUpdate();
      }
    }

    /// <summary>
    /// Returns true on every path, so a failure on this command is always reported as handled.
    /// NOT_ENOUGH_STARS opens the buy-stars prompt instead of the generic error, and both checks
    /// run only when the base handler did not take the failure.
    /// </summary>
    public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
    {
      GameData.storedHeroData.checkForUpdate();
      if (!base.handleFail(cmd, subCmd, evt))
      {
        eErrors error = getErrorCode(evt, eErrors.UNKNOWN);
        if (error == eErrors.NOT_ENOUGH_STARS)
        {
          Gui.MessageForm.BuyStars(Strings.GetErrorTag(error));
          return true;
        }
        showError(evt);
      }
      return true;
    }
  }
}
