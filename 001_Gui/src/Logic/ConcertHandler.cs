/*
 * Handles replies to the concert command group and sends concert queries. The constructor stores
 * itself in the static instance, and the static senders reach the network client through it, so a
 * ConcertHandler must be constructed before they are used. List and update replies feed GameData's
 * concert list. Add and remove replies update one concert and, for group concerts, chain a teams
 * request whose reply goes to initConcertTeams. sendRequest chooses between the full list and an
 * incremental update based on GameData's stored update time. Failures refresh stored hero data
 * first and turn currency shortages into purchase prompts.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Network;
using Common;
using Logic;
using Logic.ProtocolModels;
using Gui;

namespace Logic
{
    public class ConcertHandler : AbstractHandler
    {
        static public ConcertHandler instance = null;

        public const string CONCERT_LIST = "list";
        public const string CONCERT_UPDATE = "upd";
        public const string CONCERT_ADD_HERO = "add";
        public const string CONCERT_REMOVE_HERO = "deq";
        public const string CONCERT_RESULTS = "res";
        public const string CONCERT_TEAMS = "teams";
        public const string CONCERT_BUY_TICKET = "ticket";

        public ConcertHandler(NetworkClient client) : base(client)
        {
            instance = this;
            _registerHandler(CONCERT_LIST, _handleConcertList);
            _registerHandler(CONCERT_UPDATE, _handleConcertUpdate);
            _registerHandler(CONCERT_ADD_HERO, _handleAddHero);
            _registerHandler(CONCERT_REMOVE_HERO, _handleRemoveHero);
            _registerHandler(CONCERT_RESULTS, _handleConcertResults);
            _registerHandler(CONCERT_TEAMS, _handleTeams);
            _registerHandler(CONCERT_BUY_TICKET, _handleTicket);
            
            // Registered as the fail handler for the add sub-command; it turns the already-won
            // error into a message that includes the last win time.
            _registerFailHandler(CONCERT_ADD_HERO, _handleAddHeroFail);
        }

        private void _handleConcertList(NetworkEventResponse evt)
        {
            ConcertListResponseProtocolModel protoModel = evt.GetModel<ConcertListResponseProtocolModel>();
            if(protoModel!=null)
            {
                GameData.initConcertList(protoModel.concerts, protoModel.serverTime, protoModel.lastConcertWinTime, protoModel.ticketPrice);
            }
        }

        private void _handleConcertUpdate(NetworkEventResponse evt)
        {
            ConcertUpdateResponseProtocolModel protoModel = evt.GetModel<ConcertUpdateResponseProtocolModel>();
            if(protoModel!=null)
            {
                // A reply carrying currentConcert updates only that concert; otherwise it carries
                // the ticket price and, when present, the concert list.
                if (protoModel.currentConcert != null)
                {
                    GameData.updateConcert(protoModel.currentConcert, protoModel.lastConcertWinTime.GetValueOrDefault());
                }
                else
                {
                    GameData.ticketPrice = protoModel.ticketPrice;
                    if (protoModel.concerts != null)
                    {
                        GameData.updateConcertList(protoModel.concerts, protoModel.serverTime.GetValueOrDefault(), protoModel.lastConcertWinTime.GetValueOrDefault());
                    }
                }
            }
        }
		
		private void _handleTicket(NetworkEventResponse evt)
		{
			ConcertBuyTicketResponseProtocolModel protoModel = evt.GetModel<ConcertBuyTicketResponseProtocolModel>();
			if(protoModel!=null)
			{
				GameData.ticketPrice = protoModel.price;

			    // A ticket purchase uses up the free ticket flag, refreshing the inventory view
			    // only when the flag was set, as the club ticket purchase does.
			    if (GameData.hasFreeTicket)
			    {
			        GameData.hasFreeTicket = false;
                    HeroInventory.updateSelfInventory();
                    GameData.hero.notify(NotifyEventType.INVENTORY_CHANGED);
			    }
			}
		}

        private void _handleAddHero(NetworkEventResponse evt)
        {
            ConcertEnqueueResponseProtocolModel protoModel = evt.GetModel<ConcertEnqueueResponseProtocolModel>();

            if(protoModel.concert!=null)
            {
                // The win time passed is 0; when the updated concert is a group one, its teams are
                // requested again.
                ConcertData concert = GameData.updateConcert(protoModel.concert, 0);

                if (concert != null && concert.isGroup())
                {
                    sendTeamsRequest(concert.id);
                }
            }
        }

        private void _handleRemoveHero(NetworkEventResponse evt)
        {
            ConcertDequeueResponseProtocolModel protoModel = evt.GetModel<ConcertDequeueResponseProtocolModel>();

            if(protoModel.concert!=null)
            {
                ConcertData concert = GameData.updateConcert(protoModel.concert, 0);

                if (concert != null && concert.isGroup())
                {
                    sendTeamsRequest(concert.id);
                }
            }
        }

        public static void sendTeamsRequest(int concertId)
        {
            // A concertId of 0 sends nothing.
            if (concertId != 0)
            {
                ConcertTeamsRequestProtocolModel request = new ConcertTeamsRequestProtocolModel();
                request.concertId = concertId;
                instance._client.SendQuery("concert.teams", request, true, 15);
            }
        }

        public static void sendRequestList()
        {
            instance._client.SendQuery("concert.list", null, true, 15);
        }
        public static void sendRequest(int concertId, bool force = false)
        {
            long updateTime = GameData.getConcertUpdateTime();
            int lastId = GameData.getLastConcertId();
            
            // With a stored update time of 0 or less, the full list is requested instead of an
            // update, whatever the arguments.
            if (updateTime <= 0)
            {
                ConcertHandler.sendRequestList();
                return;
            }

            ConcertUpdateRequestProtocolModel request = new ConcertUpdateRequestProtocolModel();
            // A normal update sends the last concert id, the update time and the level stored by
            // the previous call, then stores the hero's current level. With 10 stored and level
            // 12, the request carries 10 and 12 is kept for the next call. A forced update omits
            // these fields and leaves the stored level unchanged.
            if (!force)
            {
                request.lastConcertId = lastId;
                request.lastTimeUpdate = updateTime;                
                request.lastLevel = GameData.lastConcertUpdateLevel;
                GameData.lastConcertUpdateLevel = GameData.hero.lvl;
            }

            // A non-zero concertId is added to either kind of update.
            if (concertId != 0)
            {
                request.concertId = concertId;
            }
            instance._client.SendQuery("concert.upd", request, true, 15);
        }

        protected void _handleAddHeroFail(NetworkEventResponse evt, string msg, eErrors code)
        {
            if (code == eErrors.CONCERT_ALLREADY_WIN)
            {
                ConcertEnqueueFailResponseProtocolModel protoModel = evt.GetModel<ConcertEnqueueFailResponseProtocolModel>();
                if (protoModel != null)
                {
                    // lastConcertWinTime is multiplied by 1000L before conversion, so 3600 becomes
                    // 3,600,000. The result is formatted with "hh:mm" and placed into the error
                    // text for this code.
                    DateTime date = LogicSession.UnixTimeToDateTime(protoModel.lastConcertWinTime.Value * 1000L);
                    string stringDate = TextHelper.formatDate(date, "hh:mm");
                    string message = Strings.GetErrorText(code, stringDate);
                    MessageForm.Warning().setMessagePlainText(message);
                }
            }
            else
            {
                // Any other add-hero error shows the standard message for its code.
                MessageForm.ErrorByCode(code);
            }
        }

        public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
        {
            // Stored hero data is checked for updates on every failure, before the base class sees
            // it.
            GameData.storedHeroData.checkForUpdate();
            if(!base.handleFail(cmd,subCmd,evt))
            {
                eErrors error = getErrorCode(evt, eErrors.UNKNOWN);
				
				string textTag = Strings.GetErrorTag(error);
				
                // Currency shortages open purchase prompts instead of the generic error; true is
                // returned on every path.
                if (error == eErrors.NOT_ENOUGH_STARS)
                {
                    MessageForm.BuyStars(textTag);
                    return true;
                }
				else if (error == eErrors.NOT_ENOUGH_REALS)
                {
                    MessageForm.BuyReals(textTag);
                    return true;
                }

                showError(evt,true);
            }
            return true;
        }

        private void _handleTeams(NetworkEventResponse evt)
        {
            ConcertTeamsResponseProtocolModel protoModel = evt.GetModel<ConcertTeamsResponseProtocolModel>();
            if (protoModel != null)
            {
                GameData.initConcertTeams(protoModel.teams);
            }
        }
        
        private void _handleConcertResults(NetworkEventResponse evt)
        {
            ConcertResultResponseProtocolModel protoModel = evt.GetModel<ConcertResultResponseProtocolModel>();
            GameData.initConcertResults(protoModel);
        }
    }
}
