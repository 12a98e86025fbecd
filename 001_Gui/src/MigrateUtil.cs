/*
 * Moves the current player to another social network as an asynchronous chain. Migrate creates an
 * instance holding the target api and callback; Start logs in to the target, and CheckHero asks
 * the server whether a player exists for that login. An existing player leads to the conflict
 * dialog, and a missing one to the confirm dialog, whose Merge choice asks the server to create
 * the social-network player. Each branch ends in HandleSuccess or HandleFailure, which pass the
 * outcome to the optional callback. The instance is kept alive only by the closures registered
 * along the way.
 */
using System;
using Logic;
using Gui;

public sealed class MigrateUtil
{
    private SocialApi targetSnApi;
    private Action<bool> callback;

    private MigrateUtil()
    {
    }

    private void HandleFailure(string message)
    {
        // A non-empty message is appended after " - "; a null or empty one leaves only the base
        // log text.
        if (!string.IsNullOrEmpty(message))
            message = " - " + message;
        Log.e("Migration failed" + message);
        if (callback != null)
            callback(false);
    }

    private void HandleSuccess()
    {
        Log.i("Migraion completed");
        if (callback != null)
            callback(true);
    }

    private void ReplacePlayer(SocialUserData userData)
    {
        var request = new Logic.ProtocolModels.CreateSocialNetworkPlayerRequestProtocolModel
        {
            agreement = true,
            createParams = "op=reg|prize",
            code = userData.GetLoginName(),
            platformType = Common.Platform.ShortName()
        };
        // Registers a social-network player under the target login with agreement set; any
        // non-success reply fails with no detail.
        ClientMsg apReply = GameCore.NetworkClient.SendQuery("sys.rpcply", request, true);
        apReply.addEventListener(delegate(Event baseEvent)
        {
            NetworkQueryEvent networkQueryEvent = baseEvent as NetworkQueryEvent;

            if (networkQueryEvent.isSuccess)
            {
                HandleSuccess();
            }
            else
            {
                HandleFailure(null);
            }

            return true;
        });
    }

    private void ReplaceAccount(SocialUserData userData)
    {
        MigrateConfirmForm dlg = MigrateConfirmForm.ShowRegister(targetSnApi, userData);
        dlg.dialogRegisterResultAction += delegate(MigrateConfirmForm.Result dialogResult) {
            // Merge creates the player on the server, New finishes as success without any request,
            // and every other result fails.
            if (dialogResult == MigrateConfirmForm.Result.Merge)
            {
                ReplacePlayer(userData);
            }
            else if (dialogResult == MigrateConfirmForm.Result.New)
            {
                HandleSuccess();
            }
            else
            {
                HandleFailure(null);
            }
        };
    }

    private void SelectAccount(SocialUserData userData, string name, int level)
    {
        MigrateConflictForm dlg = MigrateConflictForm.ShowConflict(targetSnApi, userData, name, level, GameData.hero.name, GameData.hero.lvl);
        dlg.dialogChooseAccountResultAction += delegate(MigrateConflictForm.Result dialogResult) {
            // Only the Other choice counts as success; every other result fails.
            if (dialogResult == MigrateConflictForm.Result.Other)
            {
                HandleSuccess();
            }
            else
            {
                HandleFailure(null);
            }
        };
    }

    private void CheckHero(SocialUserData userData)
    {
        var request = new Logic.ProtocolModels.GetPlayerExistRequestProtocolModel {
            login = userData.GetLoginName()
        };
        ClientMsg apReply = GameCore.NetworkClient.SendQuery("get.plex", request, true);
        apReply.addEventListener(delegate(Event baseEvent)
        {
            Logic.ProtocolModels.GetPlayerExistResponseProtocolModel response = apReply.GetModel<Logic.ProtocolModels.GetPlayerExistResponseProtocolModel>();
            // A missing response model fails the migration, and a missing level is read as 0.
            if (response != null)
            {
                string name = response.name;
                int level = response.level ?? 0;

                if (response.exist)
                {
                    SelectAccount(userData, name, level);
                }
                else
                {
                    ReplaceAccount(userData);
                }
            }
            else
            {
                HandleFailure("Hero info request failed");
            }
            return true;
        });
    }

    private void SnApiLogin()
    {
        targetSnApi.Login((bool success, SocialUserData userData, string error) =>
        {
            if (success)
            {
                // The user data is read from targetSnApi after login rather than taken from the
                // callback argument.
                CheckHero(targetSnApi.GetOwnerUserData());
            }
            else
            {
                if (!string.IsNullOrEmpty(error))
                    error = " - " + error;
                HandleFailure(error);
            }
        });
    }

    private void Start()
    {
        Log.i("Migraion started");
        SnApiLogin();
    }

    public static void Migrate(SocialApi target, Action<bool> callback)
    {
        // The object initializer sets both fields before Start, since every later step reads them.
        new MigrateUtil() {
            targetSnApi = target,
            callback = callback
        }.Start();
    }
}
