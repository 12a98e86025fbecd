/*
 * Adapter for group, economy, event and other mails that are neither duels nor quests. parse binds
 * the subtype t and hands the same raw object to the builder chosen in createMail; that builder
 * becomes mail and supplies the text and items. Only NPC battle mails report a fight:
 * getFightResult and getFightId read them, and every other subtype gets the default answers.
 */
using Logic.Mail;

namespace Logic
{
    //  Adapter to different types of mails
    public class MailOtherData : MailSubData
    {
        //  Group - join request
        public const int SUB_GROUP_JOIN_REQUEST = 1;
        //  New member in the group
        public const int SUB_GROUP_NEW_MEMBER = 2;
        //  Member remove from the group
        public const int SUB_GROUP_MEMBER_REMOVED = 3;
        //  Group created
        public const int SUB_GROUP_CREATED = 4;
        //  Member rank change
        public const int SUB_GROUP_RANK_CHANGE = 5;
        //  Member is new leader
        public const int SUB_GROUP_NEW_LEADER = 6;
        //  Level up for User
        public const int SUB_LEVEL_UP = 7;
        //  Work finished
        public const int SUB_WORK_FINISHED = 8;
        //  Work cacneled
        public const int SUB_WORK_CANCELED = 9;
        //  Rewards for inreasing reputation
        public const int SUB_REWARDED_FOR_REGION = 10; //  Deprecated
        //  Group deleted
        public const int SUB_GROUP_DELETED = 12;
        //  Hero message
        public const int SUB_HERO_MESSAGE = 13;
        //  Concert mail
        public const int SUB_CONCERT = 14;
        //  Trade message
        public const int SUB_TRADE = 15;
        //  Donations message
        public const int SUB_PAYMENT = 16;
        //  Concert has been canceled
        public const int SUB_CONCERT_CANCEL = 17;
        //  Group is lost the citty
        public const int SUB_REGION_LOST = 18;
        //  Real money has been taken from user balance
        public const int SUB_REAL_BALANCE = 21;
        //  Nice group has been captured the area
        public const int SUB_REGION_GROUP_TOP = 22;
        //  Points level up
        public const int SUB_NEW_POINTS_LEVEL = 23;
        //  NPC battle
        public const int SUB_NPC_BATTLE = 24;
        //  Start of war
        public const int SUB_WAR_START = 25;
        //  End of war
        public const int SUB_WAR_FINISH = 26;
        //  Vip donitied
        public const int SUB_VIP_DONATED = 27;
        //  Reward for first rank in fame steatment
        public const int SUB_PROMO_RATING_REWARD = 28;
        //  Gift has been delivered
        public const int SUB_GIFT_DELIVERED = 29;
        //  Snowball fight mail
        public const int SUB_SNOWBALL = 30;
        /// <summary>
        /// Subtypes 31 through 45 are identified only by their builder in createMail. 44 and 45
        /// have no case there, so such mails end up with MSG_UNKNOWN text.
        /// </summary>
        public const int SUB_EVENT_TITLE_PROMOTED = 31;
        public const int SUB_EVENT_FRIEND_INVITE_CONFIRMED = 32;
        public const int SUB_EVENT_GIFT_FOR_VIP = 33;
        public const int SUB_EVENT_ITEM_LOST = 34;
        public const int SUB_EVENT_ADMIN_MESSAGE = 35;
        public const int SUB_EVENT_ITEM_WILL_LOST = 36;
        public const int SUB_GROUP_TITLE_CHANGE = 37;
        public const int SUB_GROUP_WILL_NEW_LEADER = 38;
        public const int SUB_EVENT_SUBSCRIPTION_EXPIRING = 39;
        public const int SUB_EVENT_SUBSCRIPTION_EXPIRED = 40;
        public const int SUB_EVENT_TOTE_GIVE_JACKPOT = 41;
        public const int SUB_EVENT_TOTE_GIVE_REWARD = 42;
        public const int SUB_EVENT_TOTE_PARTICIPANT = 43;
        public const int SUB_EVENT_TOTE_START = 44;
        public const int SUB_EVENT_TOTE_BATTLE = 45;

        /// <summary>
        /// An NPC battle's win flag maps to FIGHT_WIN or FIGHT_LOSE; any other mail gets the base
        /// answer, NO_FIGHT.
        /// </summary>
        public override int getFightResult()
        {
            if (mail is MailNPCBattle)
            {
                return ((mail as MailNPCBattle).win) ? FIGHT_WIN : FIGHT_LOSE;
            }
            return base.getFightResult();
        }

        /// <summary>
        /// Only NPC battles carry a battle id; everything else returns 0, the same value the base
        /// would give.
        /// </summary>
        public override int getFightId()
        {
            if (mail is MailNPCBattle)
            {
                return ((mail as MailNPCBattle).bid);
            }
            return 0;
        }

        /// <summary>
        /// Maps each known subtype to a fresh builder and lets it parse the same raw object the
        /// adapter was parsed from. Values without a case, such as 11, 19, 20, 44 or 45, go to the
        /// base, which returns null.
        /// </summary>
        protected override IMailBuilder createMail(int subType, object data)
        {
            AbstractData builder = null;
            switch (subType)
            {
                case SUB_GROUP_JOIN_REQUEST: builder = new GroupJoinRequest(); break;
                case SUB_GROUP_NEW_MEMBER: builder = new GroupNewMember(); break;
                case SUB_GROUP_MEMBER_REMOVED: builder = new GroupMemberRemoved(); break;
                case SUB_GROUP_CREATED: builder = new GroupCreated(); break;
                case SUB_GROUP_RANK_CHANGE: builder = new GroupRankChanged(); break;
                case SUB_GROUP_NEW_LEADER: builder = new GroupLeaderChanged(); break;
                case SUB_LEVEL_UP: builder = new LevelUp(); break;
                case SUB_WORK_FINISHED: builder = new WorkFinished(); break;
                case SUB_WORK_CANCELED: builder = new WorkCanceled(); break;
                // Subtype 10 still gets a builder even though its constant is marked deprecated,
                // so older mails of that kind keep their text.
                case SUB_REWARDED_FOR_REGION: builder = new RegionReward(); break;
                case SUB_GROUP_DELETED: builder = new GroupDeleted(); break;
                case SUB_HERO_MESSAGE: builder = new HeroMessage(); break;
                case SUB_CONCERT: builder = new Concert(); break;
                case SUB_TRADE: builder = new MarketTrade(); break;
                case SUB_PAYMENT: builder = new PaymentData(); break;
                case SUB_CONCERT_CANCEL: builder = new ConcertCancel(); break;
                case SUB_REGION_LOST: builder = new MapLostRegion(); break;
                // Subtype 21 reuses the payment builder with the "MAIL_OTHER_REAL_BALANCE" text
                // key, while subtype 16 uses its default constructor.
                case SUB_REAL_BALANCE: builder = new PaymentData("MAIL_OTHER_REAL_BALANCE"); break;
                case SUB_REGION_GROUP_TOP: builder = new MapRegionTop(); break;
                case SUB_NEW_POINTS_LEVEL: builder = new AvgPointsNewLevel(); break;
                // This is the only builder that getFightResult and getFightId recognize.
                case SUB_NPC_BATTLE: builder = new MailNPCBattle(); break;
                case SUB_WAR_START: builder = new WarStartMail(); break;
                case SUB_WAR_FINISH: builder = new WarFinishMail(); break;
                case SUB_VIP_DONATED: builder = new VipDonatedMail(); break;
                case SUB_PROMO_RATING_REWARD: builder = new PromoEventRewardMail(true); break;
                case SUB_GIFT_DELIVERED: builder = new GiftDeliveredMail(); break;
                case SUB_SNOWBALL: builder = new SnowballMail(); break;
                case SUB_EVENT_TITLE_PROMOTED: builder = new EventTitlePromoted(); break;
                case SUB_EVENT_FRIEND_INVITE_CONFIRMED: builder = new FriendInviteAccepted(); break;
                case SUB_EVENT_GIFT_FOR_VIP: builder = new GiftForVipMail(); break;
                case SUB_EVENT_ITEM_LOST: builder = new ItemLostMail(); break;
                case SUB_EVENT_ADMIN_MESSAGE: builder = new AdminMessage(); break;
                case SUB_EVENT_ITEM_WILL_LOST: builder = new ItemWillLostMail(); break;
                case SUB_GROUP_TITLE_CHANGE: builder = new GroupTitleChanged(); break;
                case SUB_GROUP_WILL_NEW_LEADER: builder = new GroupLeaderWillChanged(); break;
                case SUB_EVENT_SUBSCRIPTION_EXPIRING: builder = new SubscriptionExpiringMail(); break;
                case SUB_EVENT_SUBSCRIPTION_EXPIRED: builder = new SubscriptionExpiredMail(); break;
                case SUB_EVENT_TOTE_GIVE_JACKPOT: builder = new GiveJackpotMail(); break;
                case SUB_EVENT_TOTE_GIVE_REWARD: builder = new ToteRewardMail(); break;
                case SUB_EVENT_TOTE_PARTICIPANT: builder = new ElectedForFightMail(); break;
            }
            if (builder == null)
                return base.createMail(subType, data);
            builder.parse(data, false);
            // The cast yields null for a builder that does not implement IMailBuilder, and
            // buildMsg treats that like no mail.
            return builder as IMailBuilder;
        }

        public override bool parse(object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown)
        {
            bool res = base.parse(obj, notifyChanges, ignoreTargetInlines, warningUnknown);
            // base.parse has to run first so that t is bound before it selects the builder.
            mail = createMail(t, obj);
            return res;
        }

    }
}
