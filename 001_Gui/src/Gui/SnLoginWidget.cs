/*
 * A login button for one social API, which must be set with SetTargetApi before it does anything,
 * since a null API makes presses and refreshes do nothing. A press registers the player when
 * GameCore allows it. If the API is already logged in, the press either reports the selection or
 * offers a confirmed logout. Otherwise it starts a login that, on success, reports the account to
 * the server, fires the selection event and adds the API as a child. The status image uses frame 0
 * when logged in and frame 1 otherwise.
 */
using System.Collections.Generic;
using Common;
using Logic;
using UnityEngine;
using System;
using Logic.ProtocolModels;

namespace Gui
{
public sealed class SnLoginWidget : Widget
{

    private const string PROTOTYPE = "SnLoginWidget";
    
    [BindWidget("status")]
    private ImageWidget statusImage;

    [BindWidget("logo")]
    private ImageWidget logoImage;

    [BindWidget("connect")]
    private ButtonWidget connectButton;
    
    

    private SocialApi socialApi;

    public SnLoginWidget()
    {
    }

    public event Action<SocialApi> snSelectCallback;

    private void _HandleConnectButtonPress(ButtonWidget pressedButton)
    {
        if (socialApi == null) {
            return;
        }

        // Registration takes precedence over both the login and logout paths.
        if (GameCore.CanRegister())
        {
            GameCore.Register(null);
        }
        else if (socialApi.isLogin)
        {
            // With a selection subscriber, the press just reports the logged-in API. Without one,
            // it asks before logging out.
            if(snSelectCallback != null)
            {
                snSelectCallback(socialApi);
            }
            else
            {
                Action<bool> logoutCallback = delegate(bool proceed) {
                    if (proceed) {
                        socialApi.Logout();
                        Invalidate();
                        SocialApi.RemoveChildSocialApi(socialApi.GetType().Name);
                    }
                };

                Platform.ShowQuestionDialog("LOGOUT_SOCIAL_CAPTION", "LOGOUT_SOCIAL_MESSAGE", "LABEL_YES", "LABEL_NO", logoutCallback);
            }
        }
        else
        {
            SocialApi.Social_OnLoginCallback loginCallback = delegate(bool isSuccess, SocialUserData userData, string errorMesssage)
            {
                // The widget is invalidated whether or not login succeeded, so the status image
                // always refreshes.
                Invalidate();
                if(isSuccess)
                {
                    _sendSnConnect(userData);
                    if (snSelectCallback != null)
                    {
                        snSelectCallback(socialApi);
                    }
                    SocialApi.AddChildSocialApi(socialApi.GetType().Name);
                }
            };
            socialApi.Login(loginCallback);
        }
    }

    /// <summary>
    /// The request is sent only if the config allows this network's suffix. The network id is the
    /// suffix joined to the user id, so suffix "fb" and user id "123" give "fb123".
    /// </summary>
    private void _sendSnConnect(SocialUserData userData)
    {
        string snSuffix = socialApi.GetSuffix();
        if (GameData.invitesData.configData.IsAllowedSn(snSuffix))
        {
            ActiveSnDataProtocolModel request = new ActiveSnDataProtocolModel();
            request.data = new List<ActiveSnDataEntryProtocolModel>();
            ActiveSnDataEntryProtocolModel model = new ActiveSnDataEntryProtocolModel();

            model.snIndex = GameData.invitesData.configData.GetSnId(snSuffix);

            model.snName = userData.userName;
            model.snId = snSuffix + userData.userId;

            request.data.Add(model);

            GameCore.NetworkClient.SendQuery("get.sn_as", request);
        }
    }

    protected override void _ConstructHierarchy()
    {
        base._ConstructHierarchy();
        ApplyProto(PROTOTYPE);
    }

    protected override void _OnConstructed()
    {
        base._OnConstructed();
        ButtonUtil.SetPressHandler(connectButton, _HandleConnectButtonPress);
    }

    public override void OnUpdateData()
    {
        base.OnUpdateData();

        if (socialApi != null)
        {
            if (logoImage != null)
            {
                logoImage.ImageFrame = SocialNetworkLogo.GetFrameIndex(socialApi);
            }
            
            if (connectButton != null)
            {
                connectButton.Text = socialApi.GetLocalizedName();
            }
        }
    }

    public override void OnUpdateState()
    {
        if ((socialApi != null) && (statusImage != null))
        {
            statusImage.ImageFrame = (uint)(socialApi.isLogin ? 0 : 1);
        }
    }

    /// <summary>
    /// The selection event is dropped on destroy so no callers remain subscribed.
    /// </summary>
    protected override void _OnDestroyed()
    {
        snSelectCallback = null;
        base._OnDestroyed();
    }

    public void SetTargetApi(SocialApi socialApi)
    {
        this.socialApi = socialApi;
        Invalidate();
    }
}
}
