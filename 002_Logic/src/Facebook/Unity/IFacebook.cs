/*
 * Declares share dialog modes and a mobile callback interface that adds three completion
 * callbacks, each taking a string message, to the base handler.
 */
using System.Runtime.CompilerServices;
using Facebook.Unity;
using UnityEngine;
namespace Facebook.Unity
{
    public enum ShareDialogMode
    {
        /// <summary>
        /// AUTOMATIC is 0, so an uninitialized ShareDialogMode reads as AUTOMATIC.
        /// </summary>
        AUTOMATIC,
        NATIVE,
        WEB,
        FEED
    }
}
namespace Facebook.Unity.Mobile
{
    internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler
    {
        void OnAppInviteComplete(string message);
        void OnFetchDeferredAppLinkComplete(string message);
        void OnRefreshCurrentAccessTokenComplete(string message);
    }
}
