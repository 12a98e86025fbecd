/*
 * Keeps GameData's collection state in step with collection replies. List and access replies
 * reparse the whole collection list, and collect and unlock replies reparse one collection. Buy,
 * extra-element and game-turn replies add one to a single element position. Buy and game-turn read
 * differentItemCollected before and after that update, so the collection-found notification
 * appears only on the reply that completes a collection. Failures are always reported as handled.
 */
using UnityEngine;
using System.Collections.Generic;

using Network;
using Common;
using Logic;
using LitJson;
using Logic.ProtocolModels;
using Gui;

namespace Logic
{    
    public class CollectionsHandler : AbstractHandler
    {
        static public CollectionsHandler instance = null;

        public const string SUB_LIST = "list";
        public const string SUB_COLLECT = "collect";
        public const string SUB_UNLOCK = "unlock";
        public const string SUB_BUY = "buy";
        public const string SUB_GAME_START = "gmst";
        public const string SUB_GAME_FINISH = "gmfn";
        public const string SUB_GAME_LOOK = "gmlk";
        public const string SUB_GAME_TURN = "gmtn";
        public const string SUB_ACCESS = "access";
        public const string SUB_XELEMENT = "xelem";

        public CollectionsHandler(NetworkClient networkClient) : base (networkClient)
        {
            _registerHandler(SUB_LIST, _handleList);
            _registerHandler(SUB_COLLECT, _handleCollect);
            _registerHandler(SUB_UNLOCK, _handleUnlock);
            _registerHandler(SUB_ACCESS, _handleAccess);
            _registerHandler(SUB_BUY, _handleBuy);
            
            _registerHandler(SUB_GAME_START, _handleGameStart);
            _registerHandler(SUB_GAME_FINISH, _handleGameFinish);
            _registerHandler(SUB_GAME_TURN, _handleGameTurn);
            _registerHandler(SUB_XELEMENT, _handleXElement);
        }

        /// <summary>
        /// Same handling as _handleList; a reply missing any of the nested levels is ignored.
        /// </summary>
        private void _handleAccess(NetworkEventResponse evt)
        {
            HeroCollectionsListResponseProtocolModel protoModel = evt.GetModel<HeroCollectionsListResponseProtocolModel>();
            if(protoModel==null ||  protoModel.list==null || protoModel.list.collections==null)
                return;
            
            GameData.parseCollectionsData(protoModel.list.collections);
        }

        private void _handleList(NetworkEventResponse evt)
        {
            HeroCollectionsListResponseProtocolModel protoModel = evt.GetModel<HeroCollectionsListResponseProtocolModel>();
            if(protoModel!=null && protoModel.list!=null && protoModel.list.collections!=null)
            {
                GameData.parseCollectionsData(protoModel.list.collections);
            }
        }

        private void _handleCollect(NetworkEventResponse evt)
        {
            HeroCollectionsCollectResponseProtocolModel protoModel = evt.GetModel<HeroCollectionsCollectResponseProtocolModel>();
            if(protoModel==null || protoModel.collection==null)
                return;

            // Only a collection already in GameData is updated; for an unknown id the whole reply,
            // including its collection list, is ignored.
            CollectionData collData = GameData.getCollectionData(protoModel.collection.id);
            if (collData != null)
            {
                collData.parse(protoModel.collection);
                // protoModel.list is null-checked here, as in the list handlers.
                if (protoModel.list != null && protoModel.list.collections != null)
                    GameData.parseCollectionsData(protoModel.list.collections);
            }
        }

        private void _handleUnlock(NetworkEventResponse evt)
        {
            HeroCollectionsUnlockResponseProtocolModel protoModel = evt.GetModel<HeroCollectionsUnlockResponseProtocolModel>();
            if(protoModel==null || protoModel.collection==null)
                return;

            CollectionData collData = GameData.getCollectionData(protoModel.collection.id);
            // Unlike collect, unlock creates and registers a CollectionData for an id not seen
            // before, then parses into it, so the new entry is filled in the same step.
            if (collData == null)
            {
                collData = new CollectionData();
                GameData.collectionsData.Add(collData);
            }
            collData.parse(protoModel.collection);
            CollectionPrototype collProto = collData.prototype;
            if (collProto != null)
            {
                // Prototype listeners are notified after parsing, so they see the unlocked state.
                collProto.notify();
            }
        }

        private void _handleBuy(NetworkEventResponse evt)
        {
            HeroCollectionsBuyResponseProtocolModel protoModel = evt.GetModel<HeroCollectionsBuyResponseProtocolModel>();
            if(protoModel==null || protoModel.element==null)
                return;

            // The element is found through its prototype, and nothing changes when either the
            // prototype or its CollectionData is missing.
            CollectionPrototype coll = GameData.getCollection(protoModel.element.collectionId);
            if (coll != null)
            {
                CollectionData collData = coll.collectionData();
                if (collData != null)
                {
                    int previousCollectionFound = collData.differentItemCollected;
                    collData.updateCount(protoModel.element.position, 1);
                    
                    int currentCollectionFound = collData.differentItemCollected;
                    // Both conditions are needed. With size 5, going from 4 to 5 distinct items
                    // shows the notification, while a duplicate bought when 5 were already found
                    // leaves the count at 5 and shows nothing.
                    if (currentCollectionFound == coll.size && currentCollectionFound > previousCollectionFound)
                    {
                        GameData.notificationData.showCollectionFound(collData);
                    }
                }
            }
        }

        /// <summary>
        /// Counts the element in its collection and removes the inventory item given by xElement.
        /// No completion check is made here.
        /// </summary>
        private void _handleXElement(NetworkEventResponse evt)
        {
            HeroCollectionsXelemResponseProtocolModel protoModel = evt.GetModel<HeroCollectionsXelemResponseProtocolModel>();
            if(protoModel==null || protoModel.element==null)
                return;

            CollectionData collData = GameData.getCollectionData(protoModel.element.collectionId);
            if (collData != null)
            {
                // The element count and the inventory removal are independent: an unknown
                // collection still lets the item be removed.
                collData.updateCount(protoModel.element.position, 1);
            }
            // A missing xElement becomes 0; INVENTORY_CHANGED is sent only when removeItem
            // returned an item.
            if (HeroInventory.removeItem(protoModel.xElement.GetValueOrDefault()) != null)
            {
                GameData.hero.notify(NotifyEventType.INVENTORY_CHANGED);
            }
        }

        
        
        private void _handleGameStart(NetworkEventResponse evt)
        {
        }
        
        private void _handleGameFinish(NetworkEventResponse evt)
        {
        }
        
        private void _handleGameTurn(NetworkEventResponse evt)
        {
            // The game-turn reply carries the found element, which goes through the same prototype
            // and CollectionData lookups as in the buy handler.
            HeroCollectionsGameTurnResponseProtocolModel protoModel = evt.GetModel<HeroCollectionsGameTurnResponseProtocolModel>();
            if(protoModel==null || protoModel.element==null)
                return;

            CollectionPrototype coll = GameData.getCollection(protoModel.element.collectionId);
            if(coll!=null)
            {
                CollectionData collData = coll.collectionData();
                if(collData!=null)
                {
                    int previousCollectionFound = collData.differentItemCollected;
                    collData.updateCount(protoModel.element.position, 1);
                    // Unlike the buy handler, a game turn also notifies the collection's own
                    // listeners after the count changes.
                    collData.notify();
                    
                    int currentCollectionFound = collData.differentItemCollected;
                    if (currentCollectionFound == coll.size && currentCollectionFound > previousCollectionFound)
                    {
                        GameData.notificationData.showCollectionFound(collData);
                    }
                }                
            }
        }
        
        public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
        {
            // showError runs only when the base class did not handle the failure, and true is
            // returned in every case.
            if(!base.handleFail(cmd,subCmd,evt))
            {
                showError(evt);
            }
            return true;
        }
    }
}
