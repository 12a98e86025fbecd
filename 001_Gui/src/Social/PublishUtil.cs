/*
 * Keeps session tokens in a static dictionary keyed by token type, and sends two server queries
 * whose success handlers write results into static fields of Gui.SharingRewardForm. AddToken
 * stores a token under its type, replacing any earlier one of that type, and GetToken looks it up.
 * Each query registers a handler on the returned message that copies data only when the event
 * reports success and the message carries network data. The handlers return true in every case.
 */
using Logic;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Social
{
    public static class PublishUtil
    {
        private static readonly Dictionary<string, PartialSessionTokenProtocolModel> tokens =
            new Dictionary<string, PartialSessionTokenProtocolModel>();

        public static void AddToken(PartialSessionTokenProtocolModel token)
        {
            if (token == null)
            {
                Log.e("Failed to add token: Token is null");
                return;
            }

            var type = token.tokenType;
            // Overwrites any token already stored for this type; a null tokenType throws, because
            // Dictionary does not accept null keys.
            tokens[type] = token;
        }

        public static PartialSessionTokenProtocolModel GetToken(string tokenType)
        {
            PartialSessionTokenProtocolModel token = null;
            // Returns null and logs when nothing is stored for the type; a null tokenType throws
            // on lookup.
            if (!tokens.TryGetValue(tokenType, out token) || token == null)
                Log.e("Failed to get '{0}' token", tokenType);

            return token;
        }

        public static void RequestReward(string tokenId, string messageId, SocialUserData userData)
        {
            // Sends nothing for a null or empty tokenId; userData must be non-null because its
            // snIDName is read for the platform id.
            if (string.IsNullOrEmpty(tokenId)) return;
            GetShareRewardRequestProtocolModel model = new GetShareRewardRequestProtocolModel
            {
                tokenId = tokenId,
                messageId = messageId,
                platformId = userData.snIDName
            };
            Logic.ClientMsg clientMsg = GameCore.NetworkClient.SendQuery("get.share_reward", model);
            clientMsg.addEventListener(
                new EventDispatcher.dispatchHandlerDelegate(
                    (evt) =>
                    {
                        NetworkQueryEvent networkQueryEvent = evt as NetworkQueryEvent;
                        if (networkQueryEvent != null)
                        {
                            Logic.ClientMsg msg = networkQueryEvent.owner as Logic.ClientMsg;
                            if (msg != null && networkQueryEvent.isSuccess)
                            {
                                if (msg != null && msg.hasNetworkData)
                                {
                                    SharedMessageRewardProtocolModel model_tmp =
                                        msg.GetModel<SharedMessageRewardProtocolModel>();
                                    // Only lastTimeBestReward is updated here, and only when the
                                    // reply carries a share time; failed or empty replies change
                                    // nothing.
                                    if (model_tmp != null && model_tmp.lastShareTime.HasValue)
                                    {
                                        Gui.SharingRewardForm.lastTimeBestReward = model_tmp.lastShareTime.Value;
                                    }
                                }
                            }
                        }
                        return true;
                    }
                    )
                );



        }

        public static void getLastTimeBestReward()
        {
            // Sends the query with no payload; on success the reply's time, money and stars
            // replace all three static values together.
            Logic.ClientMsg clientMsg = GameCore.NetworkClient.SendQuery("get.last_tbr", null);
            clientMsg.addEventListener(
                new EventDispatcher.dispatchHandlerDelegate(
                    (evt) =>
                    {
                        NetworkQueryEvent networkQueryEvent = evt as NetworkQueryEvent;
                        if (networkQueryEvent != null)
                        {
                            Logic.ClientMsg msg = networkQueryEvent.owner as Logic.ClientMsg;
                            if (msg != null && networkQueryEvent.isSuccess)
                            {
                                if (msg != null && msg.hasNetworkData)
                                {
                                    LastTimeBestRewardResponseProtocolModel model_tmp =
                                        msg.GetModel<LastTimeBestRewardResponseProtocolModel>();
                                    if (model_tmp != null)
                                    {
                                        Gui.SharingRewardForm.lastTimeBestReward = model_tmp.lastTime;
                                        Gui.SharingRewardForm.BestRewardMoney = model_tmp.rewardMoney;
                                        Gui.SharingRewardForm.BestRewardStars = model_tmp.rewardStars;
                                    }
                                }
                            }
                        }

                        return true;
                    }
                    )
                );
        }
    }
}
