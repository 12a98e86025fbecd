/*
 * Handles the enter command: success reports a successful login to the game core. Failures pass
 * through a per-subcommand fail handler that remaps and filters codes, and through the handleFail
 * override, which gives service errors their own message.
 */
using Common;

using Gui;

using Logic.ProtocolModels;

using Network;

using UnityEngine;

namespace Logic
{
  public class EnterHandler : AbstractHandler
  {
    public const string ENTER = "enter";

    public EnterHandler(NetworkClient client)
      : base(client)
    {
      _registerHandler(ENTER, handleEnter);
      _registerFailHandler(ENTER, handleEnterFail);
    }

    private void handleEnter(NetworkEventResponse evt)
    {
      Log.i("Command «enter.enter» processed.");
      
      GameCore.onLoginGame(LoginResult.Success);
    }

    public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
    {
      if (base.handleFail(cmd, subCmd, evt))
      {
        return true;
      }

      // SUCCESS is the fallback code passed when no code can be read. Both service errors share
      // one message and return false, like the generic path.
      eErrors errCode = getErrorCode(evt, eErrors.SUCCESS);
      if (errCode == eErrors.SERVICE_INSTANCE_ERROR || errCode == eErrors.SERVICE_TEMPORARY_UNAVAILABLE)
      {
        MessageForm.Error("ERR_SERVICE_INSTANCE_ERROR");
        return false;
      }
      showError(errCode);
      return false;
    }

    private void handleEnterFail(NetworkEventResponse evt, string msg, eErrors code)
    {
      // An undefined code with exactly this message is treated as an invalid login. That code, a
      // banned hero and a missing hero show nothing here, and any other code goes to showError.
      if (code == eErrors.UNDEFINED && msg == "Invalid credentials.")
      {
        code = eErrors.LOGIN_INVALID_LOGIN_OR_PASSWORD;
      }

      if (code == eErrors.LOGIN_INVALID_LOGIN_OR_PASSWORD)
      {
      }
      else if (code == eErrors.LOGIN_HERO_WAS_BANNED || code == eErrors.LOGIN_HERO_NOT_EXISTS)
      {
      }
      else
      {
        showError(code);
      }
    }
  }
}
