/*
 * Handles server change notifications for the hero. Each one either updates client game data
 * directly, asks the relevant handler to apply data it already carries, or sends a follow-up
 * query. The constructor registers two event handlers and publishes the instance through a static
 * field. Hero events are split into partial responses, each tagged with a string.
 * handlePartialNotificationChanges dispatches each partial on that tag. Partials that carry an
 * offline notification id are acknowledged back to the server after handling.
 */
using System;
using System.Collections.Generic;
using Common;
using Logic.ProtocolModels;
using Gui;
using Audio;
using static GameCore;

namespace Logic
{
    /// <summary>
    /// Registers handlers for the "hero" and "mail" events and turns every tagged partial into
    /// game-data updates, UI popups or further queries through the shared network client.
    /// </summary>
    public class ChangedHandler : AbstractHandler
    {
        /// <summary>
        /// Used in three roles: the registered event name, the tag of the hero-changes partial, and
        /// a change-flag name in the dispatch table.
        /// </summary>
        public const string HERO_CHANGED = "hero";
        public const string MAIL = "mail";

        /// <summary>
        /// Обработчик изменений ситуации на карте. Осады, подходы и тд.
        /// </summary>
        private WarChangesHandler _warChanges;
        /// <summary>
        /// The outer key is the prefix of a query and also the name used to look up a client
        /// handler. The inner map goes from a change-flag name to a method name. Example: if the
        /// "abil" flag is set but the hero partial has no data for it, the query "get.abils" is
        /// sent.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _changedTypes;
        /// <summary>
        /// Static access point, assigned in the constructor, so it refers to the most recently
        /// constructed handler.
        /// </summary>
        public static ChangedHandler instance = null;
        public ChangedHandler(Network.NetworkClient client) : base(client)
        {
            _warChanges = new WarChangesHandler();
            _changedTypes = new Dictionary<string, Dictionary<string, string>>()
            {
                //        Имя в запросе        Очереди параметров, сложенные в одну
                //    get.* - если классы       от Data-класса:       // имя в ответе или метод
                {"get",   new Dictionary<string, string>{
          //          имя из HeroData    имя из ответа или метод
                    {HERO_CHANGED,          HERO_CHANGED},
                    {"header",              "header"},
                    {"body",                "body"},
                    {"abil",                "abils"},
                    {"buff",                "buffs"},
                }},                             // Имя класса - имя метода

                {"inv",   new Dictionary<string, string>{
                    {"inv",   "list"}
                }},
                {"aquest", new Dictionary<string, string> {
                    {"taskQuests", "list"}
                }},
                {"car", new Dictionary<string, string> {
                    {"cars", "list"}
                    }}
            };
            // Published before the handlers are registered, so static callers can already reach
            // this instance.
            ChangedHandler.instance = this;
            _registerHandler(HERO_CHANGED, new handlerDelegate(handleHeroChanged));
            _registerHandler(MAIL, new handlerDelegate(handleMail));
        }

        /// <summary>
        /// Reads the same event twice: first as one partial response, handled through the tag
        /// switch, then as special-offer events, which are merged into the offer flags.
        /// </summary>
        private void handleHeroChanged(NetworkEventResponse evt)
        {
            var resp = evt.GetModel<PartialResponseProtocolModel>(false);
            handlePartialNotificationChanges(resp, evt);

            var protocol = evt.GetModel<SpecialOfferEventsProtocolModel>(false);
            handleSpecialOfferEvents(protocol);
        }

        private void handleSpecialOfferEvents(SpecialOfferEventsProtocolModel specialOfferProtocol)
        {
            // A missing model or a missing event list means nothing to do.
            if (specialOfferProtocol == null || specialOfferProtocol.events == null) return;

            foreach (var evt in specialOfferProtocol.events)
            {
                for (int i = 0; i < evt.soIds.Count; i++)
                {
                    // Each offer id in an event gets that event's mask. Example: soIds [5, 7] with
                    // mask 2 results in AddFlag(5, 2) and then AddFlag(7, 2).
                    GameData.specialOfferEventsData.AddFlag(evt.soIds[i], (int)evt.eventMask);
                }
            }
        }
        
        private void handleMail(NetworkEventResponse evt)
        {
            var protocol = evt.GetModel<NotifyResponseProtocolModel>();
            // Only bit 0 of the flags matters here. Example: flags 3 sends "mail.imc", flags 2
            // sends nothing.
            if (protocol != null && (protocol.flags & 1) != 0)
            {
                NetworkClient.SendQuery("mail.imc");
            }
        }

        /// <summary>
        /// Проверка, что в ответе пришел партиал с типом "hero" и переданным changableFlag
        /// </summary>
        public static bool checkHeroChangeFlags(NetworkEventResponse evt, string flagName)
        {
            // Returns false when the event is null, has no hero response list, or contains no
            // "hero" partial of the hero-changes type.
            var flags = _getHeroChangeFlags(evt);
            return flags != null && flags.hasHeroDataChanges(flagName);
        }

        /// <summary>
        /// Scans the response list in order and uses only the first entry that is tagged "hero" and
        /// is actually a hero-changes model. Any later hero partials in the same event are ignored.
        /// </summary>
        private static ChangedData _getHeroChangeFlags(NetworkEventResponse evt)
        {
            if (evt == null) return null;
            var protocol = evt.GetModel<HeroResponseProtocolModel>(false);
            if (protocol != null && protocol.response != null)
            {
                foreach (var resp in protocol.response)
                {
                    if (resp.tag == HERO_CHANGED && resp is PartialHeroChangesProtocolModel)
                    {
                        return new ChangedData(((PartialHeroChangesProtocolModel)resp).changeFlags);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Entry point for an event carrying a list of partials. It optionally logs them, then
        /// handles each one through the overload below.
        /// </summary>
        public void handlePartialNotificationChanges(NetworkEventResponse evt)
        {
            if (evt == null) return;
            var protocol = evt.GetModel<HeroResponseProtocolModel>(false);
            if (protocol == null || protocol.response == null) return;

            
            // Logging runs only while the log is active. The session-token partial is logged by
            // type name only, so its contents never reach the log.
            if (Log.IsActive)
            {
                foreach (var resp in protocol.response)
                {
                    if (resp != null)
                    {
                        Log.d("[RECEIVED PARTIAL]: " + resp.GetType().Name);
                        if (!(resp is PartialSessionTokenProtocolModel))
                        {
                            Log.d("[RECEIVED data]: " + resp.ToJsonString());
                        }
                    }
                }
            }

            // Partials are handled in list order. Null entries are passed on and return at once in
            // the overload.
            foreach (var resp in protocol.response)
            {
                handlePartialNotificationChanges(resp, evt);
            }
        }

        /// <summary>
        /// Dispatches one partial by its tag. evt is the surrounding event; tryGetProto uses it to
        /// re-read a typed model when the partial is not already of the expected type.
        /// </summary>
        public void handlePartialNotificationChanges(PartialResponseProtocolModel response, NetworkEventResponse evt = null)
        {
            if (response == null) return;
            // A partial with no tag is logged and dropped, and no offline acknowledgement is sent
            // for it.
            if (string.IsNullOrEmpty(response.tag))
            {
                Log.e("Error while handle partial response");
                return;
            }
            
            //синонимы, актуальны в пределах метода
            var h = GameData.hero;
            var hgr = GameData.heroGroup;
            // Every tag starting with "gw_" goes to the war-changes handler. It returns before the
            // switch and before the offline acknowledgement.
            if(response.tag.StartsWith("gw_"))
            {
                _warChanges.handle(response, evt, GameData.hero, GameData.heroGroup);
                return;
            }
          

            switch (response.tag) 
            {
                case HERO_CHANGED:
                    // Tries the partial itself first, then the model re-read from the event, then
                    // a type conversion of the generic partial.
                    var hero =  tryGetProto<PartialHeroChangesProtocolModel>(response, evt);
                    if(hero == null)
                    {
                        try
                        {
                            hero = AbstractData.ChangeType<PartialHeroChangesProtocolModel>(response);
                            if (hero == null)
                            {
                                Log.e("Impossible!!! Partial hero changes is NULL!!!");
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.wtf("CONVERSION failed", ex);
                        }
                    }
                    
                    // The change flags decide which of the following blocks run. The dispatch
                    // table is walked first, then pets, rewards, conversion, timers and hints.
                    var flags = new ChangedData(hero.changeFlags);
                    foreach (var model in _changedTypes)
                    {
                        var modelName = model.Key;
                        foreach (var kvp in model.Value)
                        {
                            var result = kvp.Key;
                            // Table entries whose flag is not set are skipped, so an empty flag
                            // set sends no queries.
                            if (!flags.hasHeroDataChanges(result)) continue;

                            var methodName = kvp.Value;
                            // The binder reads the member of the hero partial that is named by the
                            // flag key. For example, the key "inv" reads its inventory data.
                            var changeSource = new PropertyBinder(hero);

                            //получаем от класса справа (содержащем все изменения) данные 
                            object heroGood = changeSource.getPropertyValue(result, true);
                            //если по текущей модели изменений не было - отправляем запрос
                            if (heroGood == null)
                            {
                                // The data was flagged as changed but not included, so the change
                                // is fetched with a "model.method" query, such as "inv.list" or
                                // "car.list".
                                _client.SendQuery(modelName + "." + methodName);
                                continue;
                            }

                            // If no handler is registered under the model name, the included data
                            // is not applied anywhere.
                            var handler = _client.getHandler(modelName);
                            if (handler != null)
                            {
                                // The embedded data is wrapped as a new event so the target
                                // handler can treat it like a normal server response to that
                                // method.
                                handler.handle(modelName, methodName, new NetworkEventResponse(heroGood, true));
                            }
                        }
                    }

                    // Only pets that the hero already owns are updated. Ids that findItem does not
                    // resolve to a Pet are skipped.
                    if (flags.pets && hero.pets != null)
                    {
                        foreach (var protoPet in hero.pets)
                        {
                            var pet = h.findItem(protoPet.id) as Pet;
                            if (pet != null)
                                pet.parse(protoPet, true);
                        }
                    }

                    // Every reward item is parsed first. The inventory is then refreshed and an
                    // INVENTORY notification sent once, after the loop, not once per item.
                    if (flags.reward && hero.rewardItems != null)
                    {
                        foreach (var prot in hero.rewardItems)
                        {
                            GameData.parseItem(h.id, prot, false);
                        }

                        HeroInventory.updateSelfInventory();
                        h.notify((int)AbstractData.NotifyFlags.INVENTORY);
                    }
					
                    // Applies the hero data carried in the conversion block to the current hero
                    // through a binder over that block.
                    if (flags.conv)
                    {
                        var conversionBinder = new PropertyBinder(hero.heroConversion);
                        GameData.initHeroData(conversionBinder, hero.heroConversion, GameData.hero.id, false, true);
                    }

                    //грех не использовать уже полученный ответ
                    //сбрасываем таймеры и инициализируем их героем
                    if (flags.hero || flags.header)
                    {
                        GameData.notificationData.resetTimers();
                        if (hero.restoreHints != null)
                        {
                            GameData.notificationData.parse(hero.restoreHints, true);
                        }
                        else
                        {
                            _client.SendQuery("get.grh");
                        }
                    }
                    //получаем подсказки по параметрам героя
                    if (flags.hero || flags.body)
                    {
                        if (hero.characterHints != null)
                        {
                            GameData.initHeroParamsHints(hero.characterHints);
                        }
                        else
                        {
                            _client.SendQuery("get.hints");
                        }
                    }
                    break;
                case "fight":
                    var partialFight = tryGetProto<PartialFightProtocolModel>(response, evt);
                    // Picks the push type from the defence result: a defender win gives
                    // "attacked_win", anything else gives "attacked_lose".
                    var pushType = partialFight.isDefenderWinner ? "attacked_win" : "attacked_lose";
                    GameData.notificationData.sendNotification(pushType);
                    break;
                case "pay":
                    var partialPay = tryGetProto<PartialPayProtocolModel>(response, evt);
                    // Only a positive amount replaces the hero's reals. Zero or a negative value
                    // leaves the current value and sends no notification.
                    if (partialPay != null && partialPay.reals > 0)
                    {
                        h.reals = partialPay.reals;
                        h.notify();
                    }
                    break;
                case "concertChg":
                    var concChg = tryGetProto<PartialConcertChangeProtocolModel>(response, evt);
                    if (concChg == null)
                    {
                        Log.e("Katastrofa!!!!!");
                        return;
                    }
                    // With a concert present, a concert request is sent using its id. When the id
                    // is 0, the request is sent with 0 instead.
                    if (concChg.concert != null) //новый или удаляем
                    {
                        var concertId = 0;
                        if (concChg.concert.concertId != 0) //надо обновить
                        {
                            concertId = concChg.concert.concertId;
                        }
                        {
                            ConcertHandler.sendRequest(concertId);
                        }
                    }
                    break;
                case "groupChg":
                    var grpChg = tryGetProto<PartialGroupChangeProtocolModel>(response, evt);
					// A group id of 0 is ignored. A removal removes the hero from the group and
					// shows a warning. Otherwise the group is added, its member list is parsed if
					// present, and a success message is shown. Both messages use the name from the
					// group object taken on entry.
					if(grpChg.groupId != 0)
					{
						if(grpChg.remove == true)
						{
							GroupHandler.removeHeroFromGroup(grpChg.groupId);
							MessageForm.Warning().setMessageText("GROUP_REMOVED_OK",
								new object[]{"<b>"+ hgr.name + "</b>"
							});
						}
						else
						{
							GroupHandler.addHeroToGroup(grpChg.group);
							if(grpChg.group.groupMembersInfo != null)
								hgr.parseMembers(grpChg.group.groupMembersInfo, false, false);
							MessageForm.Success().setMessageText("MAIL_GROUP_REQUEST_ACCEPTED", 
								new object[]{"<b>" + hgr.name + "</b>"
							});
						}
					}
                    break;
                case "groupRevoke":
                    var grpRvk = tryGetProto<PartialGroupRevokeProtocolModel>(response, evt);
                    if (grpRvk.groupId != 0 && !string.IsNullOrEmpty(grpRvk.name))
                    {
                    }
                    break;
                // Recognised so that it is not logged as unknown. It still reaches the offline
                // acknowledgement below.
                case "sell":
                    break;
                case "m3":
                    var m3 = tryGetProto<PartialM3ProtocolModel>(response, evt);
                    var ssn = m3.data;
                    // The match-3 cooldown is always stored. Scores are pushed to the music-box
                    // window only when that window currently exists.
                    GameData.notificationData.musboxGameTime = ssn.match3CoolDown;
                    var win = MusBoxForm.Get();
                    if (win != null)
                    {
                        win.UpdateScores(ssn.match3Coins, ssn.match3Scores, ssn.exchange);
                    }

                    break;
                case "groupExt":
                    var grpExt = tryGetProto<PartialGroupExtendProtocolModel>(response, evt);
                    // Applies only while the hero is in a group (id > 0) and the new size is
                    // non-zero. Missing stars or reals are stored as 0.
                    if (hgr.id > 0 && grpExt.newSize != 0)
                    {
                        hgr.szm = grpExt.newSize;
                        hgr.stars = grpExt.stars ?? 0;
                        hgr.reals = grpExt.reals ?? 0;
                        hgr.notify();
                    }
                    break;
                case "grFlag":
                    var grpFlg = tryGetProto<PartialGroupRegionProtocolModel>(response, evt);
                    // A missing region id or change time is stored as 0, which overwrites any
                    // previous value.
                    hgr.mapid = grpFlg.attackRegionId ?? 0;
                    hgr.mapls = grpFlg.nextStateChangeTime ?? 0;
                    hgr.notify();
                    // если флаг прилетел лидеру, выключим уведомление
                    if (hgr.isLeader())
                    {
                        GameData.notificationData.clearNotification("group_flag");
                    }
                    break;
                case "cole": //изменение королевской коллекции
                    var cole = tryGetProto<PartialCollectionElementProtocolModel>(response, evt);
                    // The collection element is parsed into a fresh data object before it is
                    // announced, so nothing already held is modified in place.
                    var ncol = new CollectionElementData();
                    ncol.parse(cole);
                    GameData.notifyCollectionElement(ncol);
                    break;
                case "lastlgnrwd":
                    var partialdaily = tryGetProto<PartialLastLoginRewardProtocolModel>(response, evt);
                    if (partialdaily != null)
                    {
                        // The daily-reward session starts only when the partial could be read as
                        // the last-login reward model.
                        var data = new DailyRewardData(partialdaily);
                        DailyRewardForm.StartSession(data);
                    }                    
                break;
                case "stoken":
                    var sToken = tryGetProto<PartialSessionTokenProtocolModel>(response, evt);
                    if (sToken != null)
                    {
                        // The token is handed to the publishing utility and not kept here.
                        Social.PublishUtil.AddToken(sToken);
                    }
                    break;
                case "atq":
                    var atq = tryGetProto<PartialTaskQuestProtocolModel>(response, evt);
                    // A quest id of 0 is ignored, as is an id with no matching task quest. The
                    // parse is deferred through waitingCall, not run immediately.
                    if (atq.quest.questId != 0)
                    {
                        var taskQuestData = GameData.getTaskQuest(atq.quest.questId);
                        if (taskQuestData != null)
                            GameData.waitingCall(() => taskQuestData.parse(atq, true));
                    }
                    break;
                case "grmsg":
                    var protocol = tryGetProto<PartialGroupNewMessageProtocolModel>(response, evt);
                    // The group's last-message time is updated when it is non-zero and the hero
                    // has a group. A notification is raised only if the hero last saw messages
                    // earlier. Example: gmsgtm 100 and a new time of 120 raise "group_message",
                    // while gmsgtm 150 does not.
                    if (protocol.groupLastMessageTime != 0 && GameData.heroGroup != null)
                    {
                        GameData.heroGroup.msgtm = protocol.groupLastMessageTime;

                        if (GameData.hero.gmsgtm < protocol.groupLastMessageTime)
                        {
                            GameData.notificationData.sendNotification("group_message");
                        }

                        GameData.heroGroup.notify();
                    }
                    break;
                case "dvip":
                    var donateVip = tryGetProto<PartialDonateVipProtocolModel>(response, evt);
                    // Acts only when the donor id is non-zero and the donor name is not empty. It
                    // records the gift, opens the donate form and plays the chest sound.
                    if (donateVip.donatorId != 0 && !string.IsNullOrEmpty(donateVip.donatorName))
                    {
                        GameData.addGiftForVIP(donateVip);
                        Widget.Spawn<DonateVipForm>().setData(donateVip);
                        SoundManager.PlayRandomSound(SoundManager.RndSoundType.ChestOpen);
                    }
                    break;
                case "gfvip":
                    var giftForVip = tryGetProto<PartialGiftForVipProtocolModel>(response, evt);
                    if (giftForVip != null)
                    {
                        // Stays empty when the item name does not resolve to a present prototype,
                        // so the "item" placeholder is filled with an empty string.
                        string itemStr = string.Empty;
                        var present = GameData.getItemProtoByName(giftForVip.item) as PresentProto;
                        if (present != null)
                        {
                            itemStr = GameRender.GetItemIcon(present, GameRender.IconSize.MEDIUM);
                        }
                        // The callback fills only the "name" and "item" placeholders and sets
                        // result to true for them. For any other key it sets result to false.
                        string giftStr = Common.TextManager.Singleton.ParseAndFormat("MAIL_GIFT_FOR_VIP_DELIVERED_EVENT_RECIEVER", delegate(string key, ref string value, ref bool result){
                            result = false;
                            switch(key)
                            {
                                case "name":
                                    value = FormattedText.getBold(giftForVip.donorName);
                                    result = true;
                                    break;
                                case "item":
                                    value = itemStr;
                                    result = true;
                                    break;
                                default:
                                    break;
                            }
                        });
                        // The text is formatted now, but the message box and sound are deferred
                        // through waitingCall.
                        GameData.waitingCall(delegate () {
                            MessageForm.Warning(null,"STUDIO_OPEN_PRESENT_TITLE").setMessagePlainText(giftStr);
                            SoundManager.PlayRandomSound(SoundManager.RndSoundType.ChestOpen);
                        });
                    }
                    break;
                case "prz":
                    var prize = tryGetProto<PartialScriptPrizeProtocolModel>(response, evt);
                    // The prize partial is turned into reward data and passed to the shared reward
                    // handling right away.
                    var prizeData = new RewardData();
                    prizeData.parse(prize);
                    
                    GameData.handleReward(prizeData);
                    break;
                case "prmevt":
                    var promoReward = tryGetProto<PartialPromoEventRewardProtocolModel>(response, evt);
                    var promo = new PromoEventRewardMail();
                    promo.parse(promoReward);
                    
                    // The popup is deferred, but the trophy below is added immediately.
                    GameData.waitingCall(delegate () {
                        PresentForm.showPromoEventReward(promo);
                    });
                    //завернено в условие, что бы не добавлялся трофей на оффлайн нотификациях
                    if (promo.trophy != null && response != null && !isOfflineNotification(response))
                    {
                        if (GameData.hero.trophies == null)
                        {
                            GameData.hero.trophies = new List<Trophy>();
                        }
                        GameData.hero.trophies.Add(promo.trophy);
                        GameData.hero.notify();
                    }                                                    
                    break;
                case "cfr":
                    var partialResource = tryGetProto<PartialCarFactoryResourceProtocolModel>(response, evt);

                    // If the factory id is unknown, the resource update is dropped.
                    var carFactory = GameData.findFactory(partialResource.factoryId);
                    if (carFactory != null)
                    {
                        carFactory.setResource(partialResource.resourceId, partialResource.count);
                        carFactory.notify();
                    }
                    break;
                case "atomic":
                    // No data is read from the partial. It only triggers a fresh "atom.info"
                    // query.
                    _client.SendQuery("atom.info");
                break;

                case "dungeon":
                    // Stays -1 when no dungeon model can be read, and -1 is then sent in the
                    // "dng.info" request.
                    var dungeonId = -1;
                    var cheatDungeonResponse = tryGetProto<CheatDungeonResponseProtocolModel>(response, evt);
                    if (cheatDungeonResponse != null)
                    {
                        dungeonId = cheatDungeonResponse.dungeonId;
                    }

                    var dungeonReqProtocol = new DungeonRequestProtocolModel
                    {
                        dungeonId = dungeonId
                    };

                    _client.SendQuery("dng.info", dungeonReqProtocol);
                break;

                case "prlot":
                    var prlot = tryGetProto<PartialPromoLotteryProtocolModel>(response, evt);
                    // A reward present in the partial is shown at once, before the lottery state
                    // is updated.
                    if (prlot.reward != null)
                    {
                        var rewardData = new RewardData();
                        rewardData.parse(prlot.reward);
                        PresentForm.show(rewardData);
                    }

                    // The item is cleared explicitly, so the lottery holds no item when no next
                    // item is sent, whatever parse does with a null.
                    if (prlot.nextItem == null)
                    {
                        GameData.promoLottery.item = null;
                    }
                    GameData.promoLottery.parse(prlot, true);
                break;

                case "evsc":
                    var evsc = tryGetProto<PartialEventScoresProtocolModel>(response, evt);
                    // The parse of event progress is deferred through waitingCall.
                    GameData.waitingCall(delegate () {
                        GameData.parseRatingEventProgres(evsc);
                    });
                break;
                
                case "evprrw":
                    var protocol13 = tryGetProto<PartialEventProgressRewardProtocolModel>(response, evt);
                    // The popup uses the current promo event's label, or "default" when there is
                    // no promo event. The score is passed as text. Nothing is shown without a
                    // reward.
                    if (protocol13.reward != null)
                    {
                        var reward = new RewardData();
                        reward.parse(protocol13.reward);
                        var promoEvent = GameData.ratingEventProgress.PromoEvent;
                        var nameEvent = promoEvent != null ? promoEvent.label : "default";
                        
                        GameData.waitingCall(delegate() {
                            PresentForm.showForEventPersonal(reward, nameEvent,
                                new Dictionary<string, string> {{"score", protocol13.score.ToString()}});
                        });
                    }
                    break;

                case "evrtbn":
                    var evrtbn = tryGetProto<PartialEventRatingBonusProtocolModel>(response, evt);
                    // The buff is parsed only to check its protoId. A PVP_DATA notification goes
                    // out only if the id is positive and PVP data is already initialized.
                    var buff = new Buff();
                    buff.parse(evrtbn);
                    if (buff.protoId > 0 && GameData.pvp.isInited())
                    {
                        GameData.pvp.notify((int)AbstractData.NotifyFlags.PVP_DATA);
                    }
                    break;

                case "evc":
                    var evc = tryGetProto<PartialEventCurrencyProtocolModel>(response, evt);
                    // The currency parse is deferred through waitingCall.
                    GameData.waitingCall(() => GameData.eventCurrency.parse(evc, true));
                break;

                case "pvp":
                    var protocol2 = tryGetProto<PartialPvpProtocolModel>(response, evt);
                    // PVP data is parsed immediately, while the notification to listeners is
                    // deferred.
                    GameData.parsePvp(protocol2.data);
                    GameData.waitingCall(delegate () {
                        GameData.pvp.notify();
                    });
                    if (protocol2.data.finishTime > 0)
                    {
                        if (protocol2.data.spawnProgressDelta > 0)
                        {
                            GameData.waitingCall(delegate() {
                            });
                        }
                    }
                break;

                case "pvpskrw":
                    var streak = tryGetProto<PartialPvpStreakRewardProtocolModel>(response, evt);
                    // Both the progress notification and the streak parse are deferred through
                    // waitingCall. A reward popup uses the streak wave as its score.
                    GameData.waitingCall(() => GameData.pvp.notify((int)AbstractData.NotifyFlags.PVP_STREAK_PROGRESS));
                    GameData.waitingCall(() => GameData.parsePvp(streak, true));
                    if (streak.reward != null)
                    {
                        var reward = new RewardData();
                        reward.parse(streak.reward);
                        GameData.waitingCall(delegate () {
                            PresentForm.showForEventPersonal(reward, "event_pvp_streak", new Dictionary<string, string> { { "score", streak.wave.ToString() } });
                        });
                    }
                    break;
                case "evttlgr":
                    var evttlgr = tryGetProto<PartialEventTitleGroupProtocolModel>(response, evt);
                    // Only the title-group id is stored. No notification is sent for it.
                    GameData.promoEventTitleGroup.id = evttlgr.titleGroupId;
                    break;
                case "evpromote":
                    var evpromote = tryGetProto<PartialEventTitlePromotionProtocolModel>(response, evt);
                    
                    // For offline notifications the title state is left unchanged. Live ones clear
                    // protection when the title was protected, set the new level on both the group
                    // and the hero, mark the group busy, and notify both.
                    if (!isOfflineNotification(evpromote))
                    {
                        if (evpromote.wasProtected)
                        {
                            GameData.promoEventTitleGroup.protection = false;
                        }
                        GameData.promoEventTitleGroup.ttl = evpromote.newTitleLevel;
                        GameData.promoEventTitleGroup.busy = true;
                        GameData.hero.titleLevel = evpromote.newTitleLevel;
                        GameData.hero.notify();
                        GameData.promoEventTitleGroup.notify();
                    }
                    GameData.waitingCall(delegate () {
                    });
                    break;
                case "evttl":
                    var evttl = tryGetProto<PartialEventTitlesProtocolModel>(response, evt);
                    // The current title level is copied to the title group and the hero, and each
                    // is notified.
                    if (evttl != null)
                    {
                        GameData.promoEventTitleGroup.ttl = evttl.curTitleLevel;
                        GameData.promoEventTitleGroup.notify();
                        GameData.hero.titleLevel = evttl.curTitleLevel;
                        GameData.hero.notify();
                        if (evttl.titles != null)
                        {
                            for (int i = 0; i < evttl.titles.Count; i++)
                            {
                                EventTitleProtocolModel title = evttl.titles[i];
                                if (title != null)
                                {
                                    GameData.waitingCall(delegate () {
                                    });
                                }
                            }
                        }
                    }
                    break;
                case "evst":
                    var evst = tryGetProto<PartialRatingEventStatsProtocolModel>(response, evt);
                    if (evst != null)
                    {
                        // The event stats are parsed into the hero later, through waitingCall.
                        GameData.waitingCall(delegate () {
                            GameData.hero.parseEventStat(evst.stats);
                        });
                    }
                    break;
                case "rate":
                    var rate = tryGetProto<PartialHeroRateProtocolModel>(response, evt);
                    // Only a positive rate replaces the hero's rate and notifies listeners.
                    if (rate != null && rate.rate > 0)
                    {
                        GameData.hero.rate = rate.rate;
                        GameData.hero.notify();
                    }
                    break;
				
                case "achv":
                    var achv = tryGetProto<PartialAchievementProtocolModel>(response, evt);
                    if (achv != null)
                    {
                        // The achievement inside the partial is passed on. Nothing is done when no
                        // model could be read.
                        GameData.updateAchievement(achv.achievement);
                    }
                    break;
                case "gruirt":
                    var gruirt = tryGetProto<PartialGroupUpdateInviteRevengeTimeoutProtocolModel>(response, evt);
                    if (gruirt != null)
                    {
                        // The whole partial is passed on, not just a field of it.
                        GameData.updateRevengeTimeouts(gruirt);
                    }
                    break;
                case "hshet":
                    var hshet = tryGetProto<PartialHeroShieldExpireTimeProtocolModel>(response, evt);
                    if (hshet != null)
                    {
                        // The expiry time is stored without notifying the hero's listeners.
                        GameData.hero.shieldExpireTime = hshet.shieldExpireTime;
                    }
                    break;
                case "chrg":
                    var chrg = tryGetProto<PartialChargeItemProtocolModel>(response, evt);
                    var item = h.findItem(chrg.itemId);
                    if (item != null)
                    {
                        // The count is narrowed to a short. Example: 70000 becomes 4464 after
                        // wrapping.
                        item.count = (short)chrg.count;
                        // A count of zero or less removes the item from the inventory and may also
                        // unlink the charge from the weapon named in the partial.
                        if (chrg.count <= 0)
                        {
                            HeroInventory.removeItem(chrg.itemId);
                            var weapon = h.findItem(chrg.weaponId) as Weapon;
                            if (weapon != null && !weapon.achrg)
                            {
                                weapon.chrgId = 0;
                                weapon.achrg = false;
                                weapon.notify();                                 
                            }                                            
                        }
                        else
                        {
                            item.count = (short)chrg.count;
                        }   
                        
                        // Listeners get an INVENTORY notification whenever the item exists,
                        // whether it was updated or removed.
                        h.notify((int)AbstractData.NotifyFlags.INVENTORY);
                    }
                    break;
                default:
                    // Unknown tags are only logged. They still fall through to the offline
                    // acknowledgement.
                    Log.e("Unknown partial change command type: {0}", response.tag);
                    break;
            }
            // Runs after every tag that reaches the end of the switch, including unknown ones. It
            // tells the server that the stored notification was handled, using its id.
            if (isOfflineNotification(response))
            {
                _client.SendQuery("update.popnt", new HeroPopOfflineNotificationRequestProtocolModel{notificationId = response.notificationId ?? 0});
            }
        }

        /// <summary>
        /// Returns true only when notificationId holds a value other than zero. A null partial or a
        /// null id counts as a live notification.
        /// </summary>
        private bool isOfflineNotification(PartialResponseProtocolModel data)
        {
            return data != null && data.notificationId != null && (data.notificationId != 0 || data.notificationId == null);
        }

        /// <summary>
        /// Returns the partial itself when it is already of type T. Otherwise it reads T from the
        /// event. It returns null when both fail or when evt is null.
        /// </summary>
        public static T tryGetProto<T>(PartialResponseProtocolModel response, NetworkEventResponse evt) where T : class, new()
        {
            T protocol = response as T;
            if (protocol == null && evt != null)
            {
                protocol = evt.GetModel<T>();
            }
            return protocol;
        }
    }
}
