/*
 * Loads tutorial and notification descriptions from a data XML file into static lists, and decides
 * which tutorial can start for a given form, action and hero. Tutorials in one XML group are
 * linked through nextPart, and the snaps of one tutorial through nextSnap, so canStart and
 * canStartConversion walk a chain and return its first match. Notification events are mapped to
 * TutorialCondition values and stored as bits in a static mask, gated by each NotificationDesc's
 * period, and tutorial conditions read that mask. Conversion names are resolved to ids through a
 * dictionary filled by the loader from getProtoDataLoader; parsing a conversion name before that
 * dictionary is filled yields -1.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System;
using Gui;

using TaskQuestStatus = Logic.TaskQuestData.Status;
using Logic;

namespace Logic
{
    public class Tutorial : EventDispatcher
    {
        public Tutorial()
        {
        }

        public enum TutorialButtonType
        {
            None = -1,
            Letter = 0,
            FreeTicket = 1,
            Roulette = 2,
            Genetics =  3,
            Vip = 4,
            // -- Notifications
            Defend = 6,
            Lose = 7,
            Pandora = 8,
            LevelUp = 9,
            Gift = 10,
            MusBox = 12,
            Club = 13,
            GroupWar = 14,
            GroupMessage = 15,
            Group = 16,
            DaylyXp = 17,
            Plus = 18,
            Flag = 19,
        }

        /// <summary>
        /// Values listed in checkTutorialCondition's notification group are also used as bit
        /// positions in the 32-bit heroNotificationsFlags mask, so they must stay within 0..31; the
        /// highest value here is 30.
        /// </summary>
        public enum TutorialCondition
        {
            None = -1,
            FreeAccount = 0,
            FreeTicket = 1,
            Ticket = 2,
            Letter = 3,
            Genetics = 4,
            Vip = 5,
        
            // -- Notifications
            Defend = 7,
            Lose = 8,
            LevelUp = 9,
            Gift = 10,
            FreeTicketNotification = 11,
            Club = 12,
            GroupWar = 13,
            GroupMessage = 14,
            Plus = 15,
            Flag = 16,
            War = 17,
            MusBox = 18,
            FreeLicense = 19,
            FreeStamina = 20,
            Roulette = 21,
            GeneticsCollect = 22,
            GeneticsFull = 23,
            ClubExpiring = 24,
            GeneticsEnabled = 25,
            AmuletCooldown = 26,
            Pandora = 27,
            ClubPremium = 28, 
            GroupJoin = 29 ,
            DaylyXp = 30,
        }

        public enum NotyfyPeriod
        {
            Permanently = 0,
            OncePerHour = 1,
            OncePerDay = 2,
            OncePerSession = 3,
        }

        public class NotificationDesc : AbstractData
        {
            [PropertyBinder] public Tutorial.TutorialCondition condition = Tutorial.TutorialCondition.None;
            [PropertyBinder] public Tutorial.NotyfyPeriod period;
            /// <summary>
            /// Holds -1 until AddDesc assigns the 1-based load position.
            /// </summary>
            public int Priority = -1;

            /// <summary>
            /// Static and shared; LoadTutorialDescription does not clear it. If a condition appears
            /// twice, GetPriority and CanNotify use the first entry added, while SetNotifyTime
            /// stamps every matching entry.
            /// </summary>
            public static List<Logic.Tutorial.NotificationDesc> notificatios = new List<NotificationDesc>();

            /// <summary>
            /// Returns -1 when no description exists for the condition.
            /// </summary>
            internal static int GetPriority(TutorialCondition cond)
            {
                foreach(NotificationDesc nd in notificatios)
                {
                    if (nd.condition == cond)
                        return nd.Priority;
                }

                return -1;
            }

            /// <summary>
            /// A stored time of 0 is read by _CanNotify as "not notified yet", so zeroing the
            /// OncePerSession entries lets each of them fire again after every load.
            /// </summary>
            internal static void ClearSessionTimeout()
            {
                foreach(var nd in notificatios)
                {
                    if (nd.period == NotyfyPeriod.OncePerSession)
                        GameSettings.SetNotificationTime(nd.condition, 0);
                }
            }

            /// <summary>
            /// Conditions without a description, None included, are never allowed, so their flag
            /// bit is never raised.
            /// </summary>
            internal static bool CanNotify(TutorialCondition cond)
            {
                foreach(NotificationDesc nd in notificatios)
                {
                    if (nd.condition == cond)
                        return nd._CanNotify();
                }

                return false;
            }

            /// <summary>
            /// Unlike the lookups above, this does not stop at the first match.
            /// </summary>
            internal static void SetNotifyTime(TutorialCondition cond)
            {
                foreach(NotificationDesc nd in notificatios)
                {
                    if (nd.condition == cond)
                        nd._SetNotifyTime();
                }
            }

            internal static void AddDesc(XmlNode item)
            {
                var nd = new NotificationDesc();
                nd.parse(item);
                notificatios.Add(nd);
                // Priority is the list count after adding, so the first notify node gets 1 and the
                // second gets 2.
                nd.Priority = notificatios.Count;
            }

            protected void _SetNotifyTime()
            {
		// Permanently entries need no stored time because _CanNotify allows them without reading
		// it.
		if(period!=NotyfyPeriod.Permanently){
		        // The value is divided by 1000 and rounded to the nearest integer by adding 0.5;
		        // _CanNotify multiplies it by 1000 again to rebuild the DateTime.
		        double time = LogicSession.DateTimeToUnixTime(System.DateTime.Now) / 1000.0;
		        GameSettings.SetNotificationTime(condition, (int)(time + 0.5));
		}
            }

            protected bool _CanNotify()
            {
                if (period == NotyfyPeriod.Permanently)
                    return true;

                // A stored value of 0 means the condition has not fired since it was last reset.
                int time = GameSettings.GetNotificationTime(condition);
                if (period == NotyfyPeriod.OncePerSession)
                    return time == 0;

                DateTime timeDat = LogicSession.UnixTimeToDateTime(time * 1000L);
                DateTime now = DateTime.Now;
                if (period == NotyfyPeriod.OncePerHour)
                {
                    // TotalHours is truncated, so a whole hour must pass: 59 minutes after the
                    // stored time gives 0 and is refused, while 61 minutes gives 1 and is allowed.
                    int diffHour = (int)(now - timeDat).TotalHours;
                    return time == 0 || diffHour > 0;
                }
                // Any change of calendar day allows the notification again, even a few minutes
                // after midnight.
                if (period == NotyfyPeriod.OncePerDay)
                    return time == 0 || timeDat.DayOfYear != now.DayOfYear;
                
                // Any period value not handled above is allowed.
                return true;
            }
        }

        public enum SnapType
        {
            None = -1,
            StartMessage = 0,
            Message = 1,
            GroupMessage = 2,
            Arrow = 3,
            Arrows = 4,
        }

        public enum ArrowDirection
        {
            ArrowLeft = 0,
            ArrowRight = 1,
            ArrowTop = 2,
            ArrowBottom = 3,
            ArrowLeftTop = 4,
            ArrowLeftBottom = 5,
            ArrowRightTop = 6,
            ArrowRightBottom = 7,
        }

        public enum TouchableWidgetType
        {
            ByName = 0,
            ByTypeName = 1,
            AreaByTypeName = 2,
        }

        public enum WidgetType
        {
            Button = 0,
            Buttons = 1,
            ButtonsWaitAction = 2,
            Present = 3,
            Pandora = 4,
            Ticket = 5,
            LevelUp = 6,
            Letter = 7,
            BeginDragItem = 8,
            EndDragItem,
            EndDragEmptySlot,
            Fight,
            Quest,
            QuestFight,
            TaskQuest,
            Ability,
            AllowForm,
            TutorialComplete,
            ShopSlot,
            BattleFinish,
            TrainingProgram,
            VisibleButton,
            UseShopSlot,
            TouchAreas,
            TouchAreasWithoutAction,
            BattlePause,
            BattleStartAbility,
            BattleAbility,
        }

        public enum ActionType
        {
            Touch = 0,
            FormClose = 1,
            FormOpen = 2,
            Conversion = 3,
            AbilityApplied = 4,
            BattleFinished = 5,
        };

        public enum VisibilityType
        {
            ShowAtStart = 0,
            ShowAfterWrongTouch = 1,
            ShowAfterTouchableWidgetsHide = 2,
        }

        public enum TutorialFlag
        {
            None = -1,
            Ability = 1,
            NeedEnergy = 2,
            NeedFights,
            ExitLab,
            SelectUpgradeType = ExitLab,
        }

        /// <summary>
        /// One step of a tutorial. Scalar fields are bound from XML through PropertyBinder,
        /// repeated child elements are collected in _parseNode, and the next step is linked through
        /// nextSnap.
        /// </summary>
        public class SnapData: AbstractData
        {
            [PropertyBinder] public bool smallArrow;
            [PropertyBinder] public bool arrowClamp;

            [PropertyBinder] public string name = string.Empty;
            [PropertyBinder] public string formTypeName = string.Empty;
            
            public List<WidgetInfo> widgets = new List<WidgetInfo>(); 

            [PropertyBinder] public SnapType snapType = SnapType.Message;
            [PropertyBinder] public ArrowDirection arrowDirection = ArrowDirection.ArrowTop;
            [PropertyBinder] public WidgetType widgetType;
            [PropertyBinder] public TouchableWidgetType touchableWidgetType;
            public List<string> touchableWidgets = new List<string>();
            [PropertyBinder] public bool allowAll;
            [PropertyBinder] public Tutorial.TutorialButtonType buttonType = TutorialButtonType.None;
            [PropertyBinder] public ActionType actionType;
            [PropertyBinder] public VisibilityType visibilityType;
            [PropertyBinder] public bool showMessageBox = true;
            [PropertyBinder] public bool showMessageBoxAlways;
            [PropertyBinder] public bool showSelect = true;
            [PropertyBinder] public bool showFill = true;
            [PropertyBinder] public bool hideFillAfter = true;
            [PropertyBinder] public bool hideFillAtStart;
            [PropertyBinder] public bool finishIfHided;
            [PropertyBinder] public bool finishIfEmpty;
            [PropertyBinder] public int tooltipOffset;
            [PropertyBinder] public int x;
            [PropertyBinder] public int y;
            [PropertyBinder] public WidgetHorzAnchor horzAnchor = WidgetHorzAnchor.None;
            [PropertyBinder] public WidgetVertAnchor vertAnchor = WidgetVertAnchor.None;
            [PropertyBinder] public string skipIfFormOpened = string.Empty;
            [PropertyBinder] public string skipIfFormClosed = string.Empty;
            [PropertyBinder] public string skipIfWidgetVisible = string.Empty;
            
            /// <summary>
            /// Write-only property: the conversion name is turned into an id while parsing, and an
            /// unknown name stores -1.
            /// </summary>
            [PropertyBinder] public string stopConversion {
                set { stopConversionId = _getConversionIdByName(value); }
            }

            [PropertyBinder] public string setConversion {
                set { setConversionId = _getConversionIdByName(value); }
            }

            public int stopConversionId;
            public int setConversionId;

            [PropertyBinder] public Tutorial.TutorialFlag stopFlag = Tutorial.TutorialFlag.None;
            [PropertyBinder] public Tutorial.TutorialFlag setFlag = Tutorial.TutorialFlag.None;

            /// <summary>
            /// Linked by _readTutorialDescription to the following snap of the same tutorial; null
            /// on the last snap.
            /// </summary>
            public SnapData nextSnap;

            public class WidgetInfo : AbstractData
            {
                [PropertyBinder] public string name = string.Empty;
                [PropertyBinder] public ArrowDirection arrowDirection = ArrowDirection.ArrowTop;
                [PropertyBinder] public Geom2d.RectIndent offset = Geom2d.RectIndent.Empty;
            }

            /// <summary>
            /// Compares the simple type name only, without the namespace.
            /// </summary>
            public bool isCurrentForm(Form form)
            {
                return form.GetType().Name == formTypeName;
            }

            public List<string> nextFormTypeNames = new List<string>();
            public bool isNextForm(Form form)
            {
                // An empty list never matches.
                return nextFormTypeNames.Count > 0 && nextFormTypeNames.Contains(form.GetType().Name);
            }

            public List<string> ignoreFormTypeNames = new List<string>();
            public bool isIgnoreForm(Form form)
            {
                return ignoreFormTypeNames.Count > 0 && ignoreFormTypeNames.Contains(form.GetType().Name);
            }

            //--
            protected override bool _parseNode(XmlNode node)
            {
                if (node.Name == "widget")
                {
                    WidgetInfo widgetInfo = new WidgetInfo();
                    widgetInfo.parse(node);
                    widgets.Add(widgetInfo);
                    return true;
                }
                else if (node.Name == "touchableWidgetName")
                {
                    if (!string.IsNullOrEmpty(node.InnerText))
                        touchableWidgets.Add(node.InnerText);
                    return true;
                }
                else if (node.Name == "nextFormTypeName")
                {
                    if (!string.IsNullOrEmpty(node.InnerText))
                        nextFormTypeNames.Add(node.InnerText);
                    return true;
                }
                else if (node.Name == "ignoreFormTypeName")
                {
                    if (!string.IsNullOrEmpty(node.InnerText))
                        ignoreFormTypeNames.Add(node.InnerText);
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// A tutorial is its own first snap, plus the conditions that decide when it starts.
        /// nextPart links it to the next tutorial of the same XML group.
        /// </summary>
        public class TutorialDescription: SnapData
        {
            [PropertyBinder] public string quest = string.Empty;
            [PropertyBinder] public TaskQuestStatus questStatus = TaskQuestStatus.IN_PROGRESS;
            [PropertyBinder] public TutorialCondition additionalCondition = TutorialCondition.None;
            [PropertyBinder] public ActionType startAction = ActionType.FormOpen;
            
            public int conversion = -1;
            public int needConversion = -1;
            public TutorialDescription nextPart;

            /// <summary>
            /// One bit per TutorialCondition, shared by all tutorials and changed only by the
            /// notification handlers and clearAllNotificationFlags.
            /// </summary>
            public static int heroNotificationsFlags { get; private set; }

            //--
            protected override bool _parseElement(string fieldName, object fieldValue)
            {
                if (fieldName == "conversion")
                    conversion = _getConversionIdByName((string) fieldValue);
                else if (fieldName == "needConversion")
                    needConversion = _getConversionIdByName((string) fieldValue);
                else
                    return base._parseElement(fieldName, fieldValue);
                return true;
            }

            //--
            public static void subscribeOnNotifications()
            {
                GameData.notificationData.addEventListener(GameEvent.ADD_NOTIFICATION, _onNewNotification);
                GameData.notificationData.addEventListener(GameEvent.DELETE_NOTIFICATION, _onClearNotification);
            }

            public static void unsubscribeOnNotifications()
            {
                GameData.notificationData.removeEventListener(GameEvent.ADD_NOTIFICATION, _onNewNotification);
                GameData.notificationData.removeEventListener(GameEvent.DELETE_NOTIFICATION, _onClearNotification);
            }

            /// <summary>
            /// The flag is raised only when the condition's period allows it. The time is then
            /// stamped, so OncePerHour and OncePerDay entries ignore repeats until their period
            /// passes.
            /// </summary>
            private static bool _onNewNotification(Event evt)
            {
                var notifyEvt = evt as NotificationEvent;
                if (notifyEvt != null)
                {
                    Tutorial.TutorialCondition cond = _convertNotificationDataToTutorialCondition(notifyEvt.notificationType);
                    if (NotificationDesc.CanNotify(cond))
                    {
                        _setNotifiicationFlag(cond);
                        NotificationDesc.SetNotifyTime(cond);
                    }
                }
                return false;
            }

            /// <summary>
            /// Clearing ignores the period and does not stamp any time.
            /// </summary>
            private static bool _onClearNotification(Event evt)
            {
                var notifyEvt = evt as NotificationEvent;
                if (notifyEvt != null)
                {
                    Tutorial.TutorialCondition cond = _convertNotificationDataToTutorialCondition(notifyEvt.notificationType);
                    _clearNotifiicationFlag(cond);
                }
                return false;
            }

            /// <summary>
            /// Unrecognized notification types map to None, which the flag setters ignore.
            /// </summary>
            private static Tutorial.TutorialCondition _convertNotificationDataToTutorialCondition(string evtType)
            {
                switch (evtType)
                {
                    case "mail":        return Tutorial.TutorialCondition.Letter;
                    case "cell":        return Tutorial.TutorialCondition.Genetics;
                    case "cellFull":    return Tutorial.TutorialCondition.GeneticsFull;
                    case "cellCollect": return Tutorial.TutorialCondition.GeneticsCollect;
                    case "time":        return Tutorial.TutorialCondition.Vip;
                    case "attacked_win":    return Tutorial.TutorialCondition.Defend;
                    case "attacked_lose":   return Tutorial.TutorialCondition.Lose;
                    case "lvlup":           return Tutorial.TutorialCondition.LevelUp;
                    case "gift":            return Tutorial.TutorialCondition.Gift;
                    case "pandora":         return Tutorial.TutorialCondition.Pandora;
                    case "group_clubs":     return Tutorial.TutorialCondition.Club;
                    case "time_club":             return Tutorial.TutorialCondition.ClubExpiring;
                    case "group_clubs_premium":   return Tutorial.TutorialCondition.ClubPremium;
                    case "group_war":       return Tutorial.TutorialCondition.GroupWar;
                    case "group_message":   return Tutorial.TutorialCondition.GroupMessage;
                    case "training":        return Tutorial.TutorialCondition.Plus;
                    case "group_flag":      return Tutorial.TutorialCondition.Flag;
                    case "ticket":          return Tutorial.TutorialCondition.FreeTicketNotification;
                    case "musbox":          return Tutorial.TutorialCondition.MusBox;
                    case "war":             return Tutorial.TutorialCondition.War;
                    case "roulette":        return Tutorial.TutorialCondition.Roulette;
                    case "daylyxp":         return Tutorial.TutorialCondition.DaylyXp;
                    default:
                        return Tutorial.TutorialCondition.None;
                }
            }

            //--
            public TutorialDescription canStart(Form form, ActionType startAction, HeroData heroData)
            {
                if (this.startAction == startAction && isCurrentForm(form))
                {
                    if (!heroData.checkConversionFlag(conversion))
                    {
                        if ((needConversion < 0 || heroData.checkConversionFlag(needConversion)) &&
                            (stopFlag == TutorialFlag.None || !heroData.isTutorialFinished((int)stopFlag)) &&
                            checkTutorialCondition(heroData) &&
                            checkQuest())
                        {
                            return this;
                        }
                    }
                }
                if (nextPart != null)
                    return nextPart.canStart(form, startAction, heroData);

                return null;
            }

            public bool checkTutorialCondition(HeroData heroData)
            {
                switch (additionalCondition)
                {
                    case TutorialCondition.FreeAccount:
                        return ClubItemProto.getFreeAccountFromHero(heroData) != null;

                    case TutorialCondition.FreeTicket:
                        return GameData.hasFreeTicket;

                    case TutorialCondition.FreeLicense:
                        foreach (Item item in heroData.items)
                        {
                            if (item != null)
                            {
                                ClubItemProto proto = item.proto as ClubItemProto;
                                if (proto != null && proto.isFights())
                                    return true;
                            }
                        }
                        return false;

                    case TutorialCondition.FreeStamina:
                        foreach (Item item in heroData.items)
                        {
                            if (item != null)
                            {
                                ClubItemProto proto = item.proto as ClubItemProto;
                                if (proto != null && proto.isEnergy())
                                    return true;
                            }
                        }
                        return false;

                    case TutorialCondition.Ticket:
                        return heroData.cts > 0;

                    case TutorialCondition.GeneticsEnabled:
                        // Only exactly level 6 passes.
                        return heroData.lvl == 6; //костыль, в будущем будет разное число.

                    case TutorialCondition.AmuletCooldown:
                        // Below level 5 the loop is skipped and the case returns false. From level
                        // 5 on, it passes only while the hero holds an expiring item with one of
                        // the two short names.
                        if(heroData.lvl >= 5) //more hardcode, still can be used for other stuff
                            foreach (Item item in heroData.items)
                            {
                                if (item != null && item.canExpire())
                                {
                                    if (item.proto.shortName == "aThunder_noob" || item.proto.shortName == "aMedic_noob")
                                    {
                                        return true;
                                    }
                                }
                            }
                            return false;

                    case TutorialCondition.GroupJoin:
                            // A grtm value of zero passes.
                            return heroData.grtm == 0; // never joined a club

                    case TutorialCondition.Letter:
                    case TutorialCondition.Genetics:
                    case TutorialCondition.Vip:
                    case TutorialCondition.Defend:
                    case TutorialCondition.Lose:
                    case TutorialCondition.LevelUp:
                    case TutorialCondition.Gift:
                    case TutorialCondition.FreeTicketNotification:
                    case TutorialCondition.Club:
                    case TutorialCondition.GroupWar:
                    case TutorialCondition.GroupMessage:
                    case TutorialCondition.Plus:
                    case TutorialCondition.Flag:
                    case TutorialCondition.War:
                    case TutorialCondition.MusBox:
                    case TutorialCondition.Roulette:
                    case TutorialCondition.GeneticsCollect:
                    case TutorialCondition.GeneticsFull:
                    case TutorialCondition.ClubExpiring:
                    case Tutorial.TutorialCondition.Pandora:
                    case TutorialCondition.ClubPremium:
                    case Tutorial.TutorialCondition.DaylyXp:
                        // These conditions pass only while their bit is set in
                        // heroNotificationsFlags.
                        return checkNotifiicationFlag(additionalCondition);
                }

                return true;
            }

            //--
            private static void _setNotifiicationFlag(TutorialCondition condition)
            {
                if (condition != Tutorial.TutorialCondition.None)
                {
                    // Letter (3) sets 1 << 3 = 8 and DaylyXp (30) sets 1 << 30. TutorialForm is
                    // then refreshed so it sees the new flag.
                    heroNotificationsFlags |= 1 << ((int)condition & 0x1f);
                    TutorialForm.Update();
                }
            }

            private static void _clearNotifiicationFlag(TutorialCondition condition)
            {
                // Clearing does not refresh TutorialForm.
                if (condition != Tutorial.TutorialCondition.None)
                    heroNotificationsFlags &= ~(1 << ((int)condition & 0x1f));
            }

            public static void clearAllNotificationFlags()
            {
                heroNotificationsFlags = 0;
            }

            public static bool checkNotifiicationFlag(TutorialCondition condition)
            {
                // None is always treated as satisfied.
                if (condition != Tutorial.TutorialCondition.None)
                    return (heroNotificationsFlags & 1 << (int)condition) != 0;
                return true;
            }

            //--
            public bool checkQuest()
            {
                // An empty quest name passes. Otherwise the first quest whose name matches decides
                // by its status, and a missing list or quest fails.
                if (string.IsNullOrEmpty(quest))
                    return true;

                if (GameData.taskQuestList != null)
                {
                    foreach (TaskQuestData item in GameData.taskQuestList.value)
                    {
                        if (item != null && item.checkName(quest)) {
                            return item.status == questStatus;
                        }
                    }
                }
                return false;
            }

            public TutorialDescription canStartConversion(int[] cnv)
            {
                // Only tutorials started by a conversion are considered; the bit at this part's
                // conversion id must be set in cnv.
                if (startAction == ActionType.Conversion && GameUtils.Utils.isBitOn(cnv, conversion))
                    return this;
                if (nextPart != null)
                    return nextPart.canStartConversion(cnv);
                return null;
            }
        }


        /// <summary>
        /// Keyed by conversion id and filled through the loader from getProtoDataLoader.
        /// </summary>
        private static Dictionary<int, ConversionData> _conversions = new Dictionary<int, ConversionData>();
        /// <summary>
        /// Holds the first tutorial of each group; the rest of each group is reached through
        /// nextPart.
        /// </summary>
        public static List<TutorialDescription> tutorialDescriptions = null;

        public static bool LoadTutorialDescription(string theName)
        {
            // The list is recreated before loading, so after a failed load it is empty rather than
            // keeping old entries.
            tutorialDescriptions = new List<TutorialDescription>();

            XmlNode root = ResourceLoader.loadDataXml(theName);
            if (root == null) {
                return false;
            }

            // Top-level children named "group" or "notifyDescGroup" are read; any other child is
            // ignored.
            foreach (XmlNode child in root.ChildNodes) {
                _readTutorialDescription(child);
            }
            return true;
        }

        public static bool isTutorialFinished(HeroData hero, string name)
        {
            if (hero != null)
            {
                // A null hero or an unknown name is reported as finished.
                int id = _getConversionIdByName(name);
                if (id >= 0)
                    return hero.isTutorialFinished(id);
            }
            return true;
        }


        private static int _getConversionIdByName(string name)
        {
            // Linear scan by name that returns the first match, or -1 when none matches or the
            // dictionary is empty.
            foreach(KeyValuePair<int, ConversionData> conversion in _conversions)
            {
                if (conversion.Value.name == name)
                    return conversion.Value.id;
            }
            return -1;
        }

        public static int getConversionIdByName(string name)
        {
            return _getConversionIdByName(name);
        }

        /// <summary>
        /// Returns String.Empty for an unknown id.
        /// </summary>
        public static string getConversionNameById(int id)
        {
            ConversionData convDesc = null;
            if (_conversions.TryGetValue(id, out convDesc))
                return convDesc.name;
            return String.Empty;
        }

        public static void trySendNewConvertionsStatistics(int[] newConversions)
        {
            // Every known conversion whose id bit is set in newConversions sends its own
            // statistics event.
            foreach(var conversion in _conversions){
                if(GameUtils.Utils.isBitOn(newConversions, conversion.Key)){
                    var key = conversion.Value.name;
                    sendNewConvertionsStatistics(key);
                }
            }
        }

        public static void sendNewConvertionsStatistics(string conversionName)
        {
            global::Log.i("New conversion: {0}", conversionName);
            // Events are named "conversion:" plus the conversion name.
            Statistics.GlobalLogEvent.fireEvent("conversion:" + conversionName);
        }

        //--
        private static bool _readTutorialDescription(XmlNode xmlNode)
        {
            if (xmlNode.Name == "notifyDescGroup")
                return _readNotificationDescription(xmlNode);
            else if (xmlNode.Name !="group")
                return false;
            
            // Only the first tutorial of a group goes into tutorialDescriptions; each later one
            // becomes nextPart of the tutorial before it.
            TutorialDescription prevTutorial = null;
            foreach (XmlNode xmlTutorial in xmlNode.ChildNodes)
            {
                if (xmlTutorial.Name != "tutorial")
                    continue;

                var tutorial = new TutorialDescription();
                tutorial.parse(xmlTutorial);

                // The first snap node is parsed into the tutorial object itself, after the
                // tutorial node. Every later snap node gets a new SnapData linked through
                // nextSnap. Three snap children therefore give the tutorial plus two SnapData
                // objects.
                SnapData prevSnap = tutorial;
                SnapData srcSnap = null;
                foreach (XmlNode xmlSnap in xmlTutorial.ChildNodes)
                {
                    if (xmlSnap.Name != "snap")
                        continue;

                    // srcSnap is null only on the first snap, which reuses the tutorial object.
                    if (srcSnap == null)
                        srcSnap = prevSnap;
                    else
                    {
                        srcSnap = new SnapData();
                        prevSnap.nextSnap = srcSnap;
                    }
                    srcSnap.parse(xmlSnap);
                    prevSnap = srcSnap;
                }

                if (prevTutorial == null)
                    tutorialDescriptions.Add(tutorial);
                else
                    prevTutorial.nextPart = tutorial;

                prevTutorial = tutorial;
            }
            return true;
        }

        private static bool _readNotificationDescription(XmlNode xmlNode)
        {
            if (xmlNode.Name !="notifyDescGroup")
                return false;

            foreach (XmlNode xmlItem in xmlNode.ChildNodes)
            {
                if (xmlItem.Name != "notify")
                    continue;

                NotificationDesc.AddDesc(xmlItem);
            }

            // Runs after adding, so the OncePerSession entries of this group start cleared.
            NotificationDesc.ClearSessionTimeout();
            return true;
        }

        private static void _clearNotifySession()
        {

        }

        //--
        public static ProtoDataLoader getProtoDataLoader()
        {
            // Targets the _conversions dictionary with ConversionData records under the
            // "conversion" key.
            return new ProtoDataLoader("conversion", typeof(ConversionData), _conversions);
        }

        /// <summary>
        /// Tries the player name, then style, then reward substitution; the first handler that
        /// succeeds sets theResult to true. If none succeeds, theResult is left untouched.
        /// </summary>
        public static void OnContextParam(HeroData heroData, int conversion, string snapName, string theName, ref string theValue, ref bool theResult)
        {
            if (_replaceName(heroData, theName, ref theValue))
                theResult = true;
            else if (_replaceStyle(heroData, snapName, theName, ref theValue))
                theResult = true;
            else if (_replaceReward(conversion, theName, ref theValue))
                theResult = true;
        }

        private static bool _replaceName(HeroData heroData, string theName, ref string theValue)
        {
            // The "player" parameter becomes the hero's name.
            if ("player" == theName)
            {
                theValue = heroData.name;
                return true;
            }
            return false;
        }

        private static bool _replaceReward(int conversion, string theName, ref string theValue)
        {
            // Returns true for any known conversion, even when exp is 0, in which case theValue is
            // left unchanged.
            if ("reward" == theName && _conversions.ContainsKey(conversion))
            {
                int exp = _conversions[conversion].exp;
                if(exp != 0)
                    theValue = Common.TextManager.Singleton.ParseAndFormat("TUTORIAL_REWARD", exp);
                return true;
            }
            return false;
        }

        private static bool _replaceStyle(HeroData heroData, string snapName, string theName, ref string theValue)
        {
            // Parameters have the form "style|number"; the part before the first '|' selects the
            // form.
            string[] coloredParts = theName.Split(new char[]{'|'});
            if (coloredParts == null || coloredParts.Length == 0)
                return false;

            string firstPart = coloredParts[0];
            // Matching is case-insensitive, so "style", "Style" and "Styles" are all handled here.
            if (!firstPart.StartsWith("style", StringComparison.InvariantCultureIgnoreCase))
                return false;

            // An uppercase first letter selects the male form and "styles" selects the plural.
            // "Styles|3" gives male, plural, number 3; a missing or unparseable number stays 0.
            bool isMale = firstPart[0] == 'S';
            bool isPlural = string.Compare(firstPart, "styles", true) == 0;
            int number = 0;
            if (coloredParts.Length >= 2)
                Int32.TryParse(coloredParts[1], out number);
            
            // Snap "START", class 2 and locale en_US together get a fixed localized text instead
            // of a generated style name.
            if(!string.IsNullOrEmpty(snapName) && string.Compare(snapName, "START", true) == 0 &&
               heroData.classID == 2 && GameCore.getLocaleFull() == "en_US") // для любого героя, ТОЛЬКО ДЛЯ МЕЛОМАНА
            {
                theValue = (Common.TextManager.Singleton.GetText("TUTORIAL_MELOMAN_EN"));
                return true;
            }

            // Every other style parameter is built from the hero class and the parsed gender,
            // plural and number.
            theValue = Common.TextHelper.makeStyleName(heroData.classID, isMale, isPlural, number);
        
            return true;
        }
        
    }
}
