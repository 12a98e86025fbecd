/*
 * Handles the server's replies to group war subcommands. check builds a WarDeclareInfo and opens
 * the declare form. info and start parse war info into GameData, and start also writes the same
 * war id, start time and status onto each side's cached group. Immunity, cooldown reset, cooldown
 * pay and warcoin purchase replies update the hero's group or the notification data. Failures go
 * to the base handler first; if it declines, WAR_NOT_ENOUGH_ELO is shown by code and any other
 * error from the response.
 */
using Logic.ProtocolModels;

namespace Logic
{
   public class GroupWarHandler : AbstractHandler
   {
      public const string WAR_CHECK_START = "check";
      public const string WAR_INFO = "info";
      public const string WAR_START = "start";
      public const string WAR_IMMUNITY = "immunity";
      public const string WAR_RESET_COOLDOWN = "cooldown";
      public const string WAR_PAY_COOLDOWN = "coolpay";
      public const string WAR_BUY_WARCOINS = "buyCoins";

      public GroupWarHandler(Network.NetworkClient client) : base(client)
      {
         _registerHandler(WAR_CHECK_START, _handleCheckStart);
         _registerHandler(WAR_INFO, _handleInfo);
         _registerHandler(WAR_START, _handleStart);
         _registerHandler(WAR_IMMUNITY, _handleChangeImmunity);
         _registerHandler(WAR_RESET_COOLDOWN, _handleResetCooldown);
         _registerHandler(WAR_PAY_COOLDOWN, _handlePayCooldown);
          _registerHandler(WAR_BUY_WARCOINS, _handleBuyWarcoins);
      }

      void _handleCheckStart(NetworkEventResponse evt)
      {
         WarCheckStartResponseProtocolModel m = evt.GetModel<WarCheckStartResponseProtocolModel>();
         WarDeclareInfo info = new WarDeclareInfo();

         // The reply is parsed into a fresh WarDeclareInfo, which is handed straight to the
         // declare form.
         info.parse(m, false);
         Gui.WarDeclareForm.Show(info);
      }

      void _handleInfo(NetworkEventResponse evt)
      {
         WarInfoResponseProtocolModel m = evt.GetModel<WarInfoResponseProtocolModel>();
         GameData.parseWarInfoData(m, true);
      }

      void _handleStart(NetworkEventResponse evt)
      {
         WarInfoResponseProtocolModel m = evt.GetModel<WarInfoResponseProtocolModel>();

         if (m == null)
            return;

         // Both groups are looked up in the cache; a side that is not cached is skipped.
         WarInfoData _warInfo = GameData.parseWarInfoData(m, true);
         Group.GroupData _attackerGroup = GameData.getGroup(_warInfo.attackerInfo.id);
         Group.GroupData _defenderGroup = GameData.getGroup(_warInfo.defenderInfo.id);

         if (_attackerGroup != null)
         {
             // Each side that is not the hero's group is written to hero.wgr, and the defender is
             // written last. Example: hero in the attacker group gives wgr = defender id. Hero in
             // the defender group gives wgr = attacker id. Hero in neither group gives wgr =
             // defender id.
             if (_attackerGroup.id != GameData.heroGroup.id)
                 GameData.hero.wgr = _attackerGroup.id;
            _attackerGroup.wid = _warInfo.id;
            _attackerGroup.wtm = _warInfo.start;
            _attackerGroup.wst = 2;
            _attackerGroup.notify();
         }
         if (_defenderGroup != null)
         {
             if (_defenderGroup.id != GameData.heroGroup.id)
                 GameData.hero.wgr = _defenderGroup.id;
            _defenderGroup.wid = _warInfo.id;
            _defenderGroup.wtm = _warInfo.start;
            _defenderGroup.wst = 2;
            _defenderGroup.notify();
         }

         // обновим состояния бонус-кнопок
         Gui.Hud.HudForm.UpdateBonusButtons();
      }

      void _handleChangeImmunity(NetworkEventResponse evt)
      {
         PartialGroupWarImmunityProtocolModel m = evt.GetModel<PartialGroupWarImmunityProtocolModel>();

         if (m != null)
         {
            Group.GroupData _group = GameData.heroGroup;

            if (_group != null)
               _group.parse(m, true);
         }
      }

      void _handleResetCooldown(NetworkEventResponse evt)
      {
         WarCooldownResetResponseProtocolModel m = evt.GetModel<WarCooldownResetResponseProtocolModel>();

         if (m != null)
         {
            Group.GroupData _group = GameData.heroGroup;

            if (_group != null)
            {
               // A reset stores the group balance and sets both wtm and watm to cooldownTime. It
               // then fires the cooldown-widget event instead of calling notify.
               _group.wcld = m.groupBalance;
               _group.wtm = m.cooldownTime;
               _group.watm = m.cooldownTime;
               _group.dispatchEvent(new Event(GameEvent.GROUP_UPDATE_WAR_CLDWIDGET));
            }
         }
      }

      void _handlePayCooldown(NetworkEventResponse evt)
      {
         WarCooldownPayResponseProtocolModel m = evt.GetModel<WarCooldownPayResponseProtocolModel>();

         if (m != null)
         {
            Group.GroupData _group = GameData.heroGroup;

            if (_group != null)
            {
               // Paying updates only the balance and fires the pay-button event.
               _group.wcld = m.groupBalance;
               _group.dispatchEvent(new Event(GameEvent.GROUP_UPDATE_WAR_CLDPAYBTN));
            }
         }
      }

       void _handleBuyWarcoins(NetworkEventResponse evt)
       {
           WarBuyCoinsResponseProtocolModel m = evt.GetModel<WarBuyCoinsResponseProtocolModel>();

           if (m != null)
           {
               // The warcoin offer and its time are stored in notificationData, but hero listeners
               // are the ones notified.
               GameData.notificationData.warCoinsForSale = m.warCoinsForSale;
               GameData.notificationData.warCoinsForSaleTime = m.warCoinsForSaleTime;
               GameData.hero.notify();
           }
       }

       public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
       {
           if (!base.handleFail(cmd, subCmd, evt))
           {
               // SUCCESS is the fallback when no error code can be read. Only WAR_NOT_ENOUGH_ELO
               // is shown by its code; every other error is shown from the response. The method
               // returns true in every case.
               eErrors _code = getErrorCode(evt, eErrors.SUCCESS);

               if (_code == eErrors.WAR_NOT_ENOUGH_ELO)
               {
                   showError(_code);
               }
               else
                   showError(evt);
           }

           return true;
       }

   }
}
