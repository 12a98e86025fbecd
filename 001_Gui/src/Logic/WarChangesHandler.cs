/*
 * Applies partial group war changes to local data by switching on the response tag. Each case gets
 * its typed model through ChangedHandler.tryGetProto and stops when that returns null, then
 * updates the war info, groups, war members or hero and calls notify on what changed. The hero and
 * group arguments are the hero and its group, though some cases read GameData.heroGroup or
 * GameData.hero instead. Dialogs are not opened directly but passed as delegates to
 * GameData.waitingCall. War status moves from Preparing on gw_start, to Active on gw_active, to
 * Finished on gw_finish, where results, history and cooldown are written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logic.ProtocolModels;
using Logic.Group;
using Network;
using GameUtils;
using Common;

namespace Logic
{
    /// <summary>
    /// Holds no state of its own: everything it changes lives in GameData, the passed hero and
    /// group, and the war info objects they hold.
    /// </summary>
    public class WarChangesHandler
    {
        /// <summary>
        /// A null response is ignored. Nothing follows the switch, so returning on a null model and
        /// breaking have the same effect; an unknown tag is only logged.
        /// </summary>
        internal void handle(PartialResponseProtocolModel response, NetworkEventResponse evt, HeroData hero, GroupData group)
        {
            if (response == null)
                return;

            WarInfoData warInfo = null;
            GroupWarMemberData groupWarMember = null;
            switch (response.tag)
            {
                case "gw_start":
                case "gw_addmember":
                    {
                        // Start and added member share one model; both set both groups to
                        // Preparing with the war's id and start time.
                        PartialGroupWarAttackProtocolModel proto = ChangedHandler.tryGetProto<PartialGroupWarAttackProtocolModel>(response, evt);
                        if (proto == null)
                            return;

                        warInfo = GameData.parseWarInfoData(proto.war, true);
                        if (warInfo == null)
                        {
                            Log.e("Empty war info");
                            break;
                        }

                        // Either group may be missing locally and is then skipped. hero.wgr takes
                        // the id of whichever found group is not the hero's: if group 5 attacks
                        // group 9 and the hero is in 5, the attacker branch skips the assignment
                        // and wgr becomes 9.
                        GroupData groupAttacker = GameData.getGroup(warInfo.attackerInfo.id),
                            groupDefender = GameData.getGroup(warInfo.defenderInfo.id);
                        if (groupAttacker != null)
                        {
                            if (groupAttacker.id != group.id)
                                hero.wgr = groupAttacker.id;

                            groupAttacker.wid = warInfo.id;
                            // While the war is preparing, wtm holds its start time; gw_active
                            // later replaces it with the end time.
                            groupAttacker.wtm = warInfo.start;
                            groupAttacker.wst = (byte)WarInfoData.EStatus.Preparing;
                            groupAttacker.notify();
                        }

                        if (groupDefender != null)
                        {
                            if (groupDefender.id != group.id)
                                hero.wgr = groupDefender.id;

                            groupDefender.wid = warInfo.id;
                            groupDefender.wtm = warInfo.start;
                            groupDefender.wst = (byte)WarInfoData.EStatus.Preparing;
                            groupDefender.notify();
                        }

                        // Bonus buttons on the HUD are refreshed after both groups change, even
                        // when neither group was found.
                        Gui.Hud.HudForm.UpdateBonusButtons();
                        break;
                    }
                case "gw_active":
                    {
                        PartialGroupWarStartedProtocolModel proto = ChangedHandler.tryGetProto<PartialGroupWarStartedProtocolModel>(response, evt);
                        if (proto == null)
                            return;

                        // This case reads the hero's own group from GameData.heroGroup rather than
                        // the group argument.
                        warInfo = GameData.heroGroup.warInfo;
                        // Only a war that is still Preparing is switched, so a repeated gw_active
                        // sends no second notification and leaves the state alone.
                        if (warInfo != null && warInfo.status == (int)WarInfoData.EStatus.Preparing)
                        {
                            GameData.notificationData.sendNotification("war");

                            warInfo.st = (byte)WarInfoData.EStatus.Active;
                            warInfo.notify();
                            // The group mirrors the new status, and its timer moves from the start
                            // time to the war's end.
                            GameData.heroGroup.wst = warInfo.status;
                            GameData.heroGroup.wtm = warInfo.end;
                            GameData.heroGroup.notify();
                        }
                        break;
                    }
                case "gw_fight":
                    {
                        PartialGroupWarBattleProtocolModel proto = ChangedHandler.tryGetProto<PartialGroupWarBattleProtocolModel>(response, evt);
                        if (proto == null)
                            return;

                        // Hero listeners are notified before the war info lookup, so they refresh
                        // even when the war is missing.
                        hero.notify();

                        warInfo = group.warInfo;
                        if (warInfo == null)
                        {
                            Log.e("Empty war info");
                            break;
                        }

                        // Coin totals for both sides come straight from the battle model and
                        // replace the local values.
                        warInfo.attackerInfo.coins = proto.attackerCoins;
                        warInfo.attackerInfo.notify();

                        warInfo.defenderInfo.coins = proto.defenderCoins;
                        warInfo.defenderInfo.notify();

                        GroupWarMemberData defender = null,
                            attacker = null;

                        // Opponent
                        GroupWarMemberData myMember = null;
                        // Each side is looked up by the model's id and parsed in place; myMember
                        // is set when the parsed side is the hero, which the loot check below
                        // needs.
                        if (proto.defender != null)
                        {
                            defender = warInfo.getMemeber(proto.defender.id);
                            if (defender != null)
                            {
                                defender.parse(proto.defender);

                                if (defender.id == hero.id) myMember = defender;
                            }
                        }

                        if (proto.attacker != null)
                        {
                            attacker = warInfo.getMemeber(proto.attacker.id);
                            if (attacker != null)
                            {
                                attacker.parse(proto.attacker);

                                if (attacker.id == hero.id) myMember = attacker;
                            }
                        }

                        // Both sides are parsed before either is notified, and the war form is
                        // only updated when it is open; either argument may be null.
                        if (defender != null)
                            defender.notify();

                        if (attacker != null)
                            attacker.notify();

                        Gui.WarForm window = Gui.WarForm.Get();
                        if (window != null)
                            window.updateFight(attacker, defender);

                        warInfo.notify();

                        bool isMyFight = false;
                        // This reads the attacker's id, so it never matches when the attacker is
                        // not found in the war.
                        foreach (GroupWarMemberData member in warInfo.yourMembers)
                            if (attacker != null && member.id == attacker.id)
                            {
                                isMyFight = true;
                                break;
                            }

                        // The form is queued only when the attacker is one of your members,
                        // proto.win is set, the hero took part, and the hero's loot reaches the
                        // group's member count: with 8 members, loot 8 shows it and loot 7 does
                        // not.
                        if (isMyFight && proto.win && myMember != null && myMember.loot >= group.members.Count)
                        {
                            GameData.waitingCall((Action)delegate
                            {
                                // The message shows the hero's name and loot, followed by the
                                // WARPOINT currency icon.
                                string name = myMember.name;
                                string count = myMember.loot.ToString() + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.WARPOINT, true);
                                Gui.RingstoneLimitForm.Spawn(name, count);
                            });
                        }

                        // Enemy member revenge
                        if (proto.revengre != null)
                        {
                            // Every listed member gets the same revengreTime, or 0 when it is
                            // missing; ids not in this war are skipped.
                            foreach (int id in proto.revengre)
                            {
                                groupWarMember = warInfo.getMemeber(id);
                                if (groupWarMember != null)
                                {
                                    groupWarMember.rvtm = proto.revengreTime.GetValueOrDefault();
                                    groupWarMember.notify();
                                }
                            }
                        }
                        break;
                    }
                case "gw_updt":
                    {
                        // Timeout updates refresh the two members and the war form as gw_fight
                        // does, without coins, win handling or revenge.
                        PartialGroupWarBattleUpdTimeoutsProtocolModel proto = ChangedHandler.tryGetProto<PartialGroupWarBattleUpdTimeoutsProtocolModel>(response, evt);
                        if (proto == null)
                            return;

                        warInfo = group.warInfo;
                        if (warInfo == null)
                        {
                            Log.e("Empty war info");
                            break;
                        }

                        GroupWarMemberData defender = null,
                            attacker = null;
                        if (proto.defender != null)
                        {
                            defender = warInfo.getMemeber(proto.defender.id);
                            if (defender != null)
                            {
                                defender.parse(proto.defender);
                            }
                        }

                        if (proto.attacker != null)
                        {
                            attacker = warInfo.getMemeber(proto.attacker.id);
                            if (attacker != null)
                            {
                                attacker.parse(proto.attacker);
                            }
                        }

                        if (defender != null)
                            defender.notify();

                        if (attacker != null)
                            attacker.notify();

                        Gui.WarForm window = Gui.WarForm.Get();
                        if (window != null)
                            window.updateFight(attacker, defender);

                        warInfo.notify();
                        break;
                    }
                case "gw_finish":
                    {
                        PartialGroupWarFinishedProtocolModel protocol = ChangedHandler.tryGetProto<PartialGroupWarFinishedProtocolModel>(response, evt);
                        if (protocol == null)
                            return;

                        // Clear war group id
                        hero.wgr = 0;

                        // war coins
                        if (protocol.warCoins > 0)
                            hero.wcoins += protocol.warCoins;

                        // money
                        if (protocol.money > 0)
                            hero.money += protocol.money;

                        // By this point wgr is cleared, and war coins and money were added only
                        // when positive. Hero listeners are told before the war info lookup, so
                        // these rewards apply even when the war is missing.
                        hero.notify();

                        warInfo = group.warInfo;
                        if (warInfo == null)
                        {
                            Log.e("Empty war info");
                            break;
                        }

                        // The war is marked Finished before the groups are parsed and the result
                        // is set.
                        warInfo.st = (byte)WarInfoData.EStatus.Finished;

                        GroupWarInfoData groupData = warInfo.yourGroup;
                        GroupWarInfoData enemyGroupData = warInfo.otherGroup;

                        bool isYourAttack = groupData.id == warInfo.attackerInfo.id;
                        // The member is found by GameData.hero.id, not by the hero argument, and
                        // its money is set to the model's value even when the hero total above was
                        // not raised.
                        groupWarMember = warInfo.getMemeber(GameData.hero.id);
                        if (groupWarMember != null)
                        {
                            groupWarMember.money = protocol.money;
                            groupWarMember.gbonus = protocol.groupBonusCoins;
                            groupWarMember.hbonus = protocol.heroBonusCoins;
                        }

                        bool win = protocol.win;
                        if (protocol.ourGroup != null)
                            groupData.parse(protocol.ourGroup, true);

                        if (protocol.opponentGroup != null)
                            enemyGroupData.parse(protocol.opponentGroup, true);

                        // win is read from the attacker's side. Compared against whether your
                        // group attacked, an attack with win true or a defence with win false both
                        // give Win, and the other two cases give Loose.
                        warInfo.rs = (win == isYourAttack) ? (int)WarInfoData.EResult.Win : (int)WarInfoData.EResult.Loose;

                        warInfo.notify();

                        // One short record is built and inserted at index 0 of both groups'
                        // histories, so the newest war is listed first and both lists hold the
                        // same object.
                        ShortWarInfoData shortData = warInfo.createShortWarInfo();

                        if (group != null && group.warHistory != null)
                            group.warHistory.Insert(0, shortData);

                        // The enemy history is only touched when that group is loaded and has a
                        // history list.
                        GroupData enemyGroup = GameData.getGroup(enemyGroupData.id);
                        if (enemyGroup != null && enemyGroup.warHistory != null)
                            enemyGroup.warHistory.Insert(0, shortData);

                        if (group != null)
                        {
                            group.wtm = protocol.cooldownTime;
                            group.wst = protocol.status;
                            // After the war, wtm holds the cooldown time and wid is set to -1.
                            group.wid = -1;
                            group.notify();
                        }

                        // A null winTime passes this test and sets wwtm to 0; only an explicit 0
                        // leaves wwtm as it was.
                        if (protocol.winTime != 0 || !protocol.winTime.HasValue)
                            hero.wwtm = protocol.winTime.GetValueOrDefault();

                        // The sale offer is stored only when both amount and time are positive;
                        // otherwise earlier values stay.
                        if (protocol.warCoinsForSale > 0 && protocol.warCoinsForSaleTime > 0)
                        {
                            GameData.notificationData.warCoinsForSaleTime = protocol.warCoinsForSaleTime;
                            GameData.notificationData.warCoinsForSale = protocol.warCoinsForSale;
                        }

                        // Removes the war notification that gw_active sent.
                        GameData.notificationData.clearNotification("war");

                        // The finish form receives this warInfo and model through a delegate
                        // passed to GameData.waitingCall.
                        GameData.waitingCall((Action)delegate
                        {
                            Gui.WarFinishForm.Show(warInfo, protocol);
                        });
                        break;
                    }
                case "gw_buy":
                    {
                        PartialGroupWarBuyProtocolModel proto = ChangedHandler.tryGetProto<PartialGroupWarBuyProtocolModel>(response, evt);
                        if (proto == null)
                            return;

                        // Without a group or its war info, the purchase is ignored.
                        if (group == null || group.warInfo == null)
                            return;

                        GroupWarBuyData buyData = new GroupWarBuyData();
                        buyData.parse(proto);

                        // An unknown member id drops the update; otherwise the member's four
                        // timers are copied from the parsed purchase.
                        GroupWarMemberData member = group.warInfo.getMemeber(buyData.id);
                        if (member == null) return;

                        member.abtm = buyData.abtm;
                        member.dbtm = buyData.dbtm;
                        member.atm = buyData.atm;
                        member.dtm = buyData.dtm;
                        member.notify();

                        if (buyData.buyerId != 0)
                        {
                            GroupWarMemberData buyerMember = group.warInfo.getMemeber(buyData.buyerId);
                            // The thank-you message appears only when someone else bought for the
                            // hero: the buyer exists, differs from the member, and the member is
                            // the hero.
                            if (buyerMember != null && buyerMember.id != member.id && member.id == hero.id)
                            {
                                // The remaining time is the member's dbtm minus the server time,
                                // passed through Utils.truncateTime and formatted as a time
                                // difference; it is computed now, not when the queued message
                                // runs.
                                string time = TextHelper.MakeTimeDiff(Utils.truncateTime(member.dbtm - GameCore.LogicSession.serverTimeL));
                                GameData.waitingCall((Action)delegate
                                {
                                    Gui.MessageForm.Success(null, "WAR_SUPPORT_EVENT_TITLE", null, "WAR_SUPPORT_THANKS", null, false)
                                        .setMessageText("WAR_SUPPORT_EVENT_TEXT",
                                            Gui.FormattedText.getBold(buyerMember.name),
                                            time);

                                    Audio.SoundManager.PlayRandomSound(Audio.SoundManager.RndSoundType.ChestOpen);
                                });
                            }
                        }
                        break;
                    }
                case "gw_cooldown":
                    {
                        PartialGroupWarCooldownResetProtocolModel proto = ChangedHandler.tryGetProto<PartialGroupWarCooldownResetProtocolModel>(response, evt);
                        if (proto == null)
                            return;

                        if (group != null)
                        {
                            // Resetting the cooldown writes the new group balance and sets both
                            // wtm and watm to the model's cooldown time.
                            group.wcld = proto.groupBalance;
                            group.wtm = proto.cooldownTime;
                            group.watm = proto.cooldownTime;
                            group.notify();
                        }
                        break;
                    }
                case "gw_immunity":
                    {
                        PartialGroupWarImmunityProtocolModel proto = ChangedHandler.tryGetProto<PartialGroupWarImmunityProtocolModel>(response, evt);
                        if (proto == null)
                            return;

                        if (group != null)
                        {
                            // The immunity model is handed whole to the group's parse.
                            group.parse(proto, true);
                        }
                        break;
                    }
                case "gw_pay":
                    {
                        PartialGroupWarCooldownPayProtocolModel proto = ChangedHandler.tryGetProto<PartialGroupWarCooldownPayProtocolModel>(response, evt);
                        if (proto == null)
                            return;

                        if (group != null)
                        {
                            // Paying for the cooldown only changes the group balance.
                            group.wcld = proto.groupBalance;
                            group.notify();
                        }
                        break;
                    }
                case "gw_updon":
                    {
                        PartialGroupWarUpdOnlineProtocolModel proto = ChangedHandler.tryGetProto<PartialGroupWarUpdOnlineProtocolModel>(response, evt);
                        if (proto == null)
                            return;

                        if (group != null)
                        {
                            // Online status is set for one member, found by heroId in the group's
                            // war; a missing group, war or member changes nothing.
                            warInfo = group.warInfo;
                            if (warInfo != null)
                            {
                                groupWarMember = warInfo.getMemeber(proto.heroId);
                                if (groupWarMember != null)
                                {
                                    groupWarMember.online = proto.onlineStatus;
                                    groupWarMember.notify();
                                }
                            }
                        }
                        break;
                    }
                default:
                    // Unknown tags are logged and change nothing.
                    Log.e("Unknown partial change command type: {0}", response.tag);
                    break;
            }
        }
    }
}
