/*
 * Routes server replies for the "mobpay" and "ban" subcommands to handlers registered with the
 * AbstractHandler base in the constructor. A successful ban reply makes the game core reconnect,
 * and a failed one shows the error code. Mobile payment replies and failures go to the static
 * callbacks that the waiting caller has assigned. A payment failure with no assigned callback
 * falls back to the generic error display.
 */
using System;
using UnityEngine;
using Network;
using Logic.ProtocolModels;

namespace Logic
{
    public class SystemHandler: AbstractHandler
    {
        public const string MOBPAY = "mobpay";
        public const string BAN = "ban";

        /// <summary>
        /// Static, so the value is shared by every SystemHandler instance. If it is null, or the
        /// reply has no model, a successful payment reply is dropped without any feedback.
        /// </summary>
        public static Action<SysMobileReceiptResultProtocolModel> onMobpayResponse;
        public static Action<eErrors> onMobpayFail;

        public SystemHandler(Network.NetworkClient client)
            : base(client)
        {
            _registerHandler(MOBPAY, _handleMobpay);
            _registerFailHandler(MOBPAY, _handleMobpayFail);

            _registerHandler(BAN, _handleBan);
            _registerFailHandler(BAN, _handleBanFail);
        }

        private void _handleBan( NetworkEventResponse evt )
        {
            GameCore.Instance.Reconnect();
        }

        private void _handleBanFail( NetworkEventResponse evt, string msg, eErrors code )
        {
            showError(code);
        }

        private void _handleMobpay(NetworkEventResponse evt)
        {
            if (onMobpayResponse != null)
            {
                // The reply model is the payment response type, but the callback receives only its
                // result field, which has the receipt-result type.
                SysMobilePaymentResponseProtocolModel model = evt.GetModel<SysMobilePaymentResponseProtocolModel>();
                if (model != null)
                {
                    onMobpayResponse(model.result);
                }
            }
        }

        private void _handleMobpayFail(NetworkEventResponse evt, string msg, eErrors code)
        {
            // When a listener is assigned, it alone deals with the error and no dialog is shown
            // here.
            if(onMobpayFail != null)
            {
                onMobpayFail(code);
            }
            else
            {
                showError(code);
            }
        }
    }
}
