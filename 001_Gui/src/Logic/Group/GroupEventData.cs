/*
 * Group activity event that, after the base parse, builds a typed payload from the protocol
 * model's data according to type. The win, loss, battle id and message helpers then inspect the
 * payload's mail as a Fight or a Concert.
 */
using System.Collections.Generic;
using Logic.ProtocolModels;

namespace Logic.Group
{
    public class GroupEventData : AbstractData, IMailBuilder
    {
        /// <summary>
        /// Type codes handled in _parseData; any other type value leaves data as the base parse
        /// left it.
        /// </summary>
        public const int TYPE_FIGHT = 1;
        public const int TYPE_CONCERT = 2;
        public const int TYPE_OTHER = 4;

        public const int TIME_TODAY = 1;
        public const int TIME_YESTERDAY = 2;
        public const int TIME_DAY_BEFORE_YESTERDAY = 4;

        [PropertyBinder]
        public long tm;

        [PropertyBinder]
        public byte type;

        [PropertyBinder]
        public MailSubData data;

        public GroupEventData()
        {
        }

        /// <summary>
        /// The base parse runs first so that type is bound before the switch. Only a
        /// GroupEventProtocolModel with non-null data gets a typed payload, parsed without notify.
        /// </summary>
        protected override bool _parseData(object obj, bool ignoreTargetInlines, bool warningUnknown)
        {
            bool lResult = base._parseData(obj, ignoreTargetInlines, warningUnknown);
            if (obj != null && obj is GroupEventProtocolModel)
            {
                GroupEventProtocolModel lEvent = obj as GroupEventProtocolModel;
                if (lEvent.data != null)
                {
                    switch (type)
                    {
                        case TYPE_FIGHT:
                            data = new GroupEventFight();
                            data.parse(lEvent.data, false);
                            break;
                        case TYPE_CONCERT:
                            data = new GroupEventConcert();
                            data.parse(lEvent.data, false);
                            break;
                        case TYPE_OTHER:
                            data = new GroupEventOther();
                            data.parse(lEvent.data, false);
                            break;
                    }
                }
            }
            return lResult;
        }

        public List<ItemProtocolModel> getItems()
        {
            return data == null ? null : data.getItems();
        }

        public bool hasImages()
        {
            return false;
        }

        /// <summary>
        /// Returns 0 when there is no payload or its mail is not a Fight.
        /// </summary>
        public int getBattleId()
        {
            if (data != null)
            {
                if (data.mail is Fight)
                {
                    return (data.mail as Fight).bid;
                }
            }
            return 0;
        }

        public bool isWin()
        {
            if (data != null)
            {
                if (data.mail is Fight)
                {
                    return (data.mail as Fight).wr;
                }
                else if (data.mail is Concert)
                {
                    return (data.mail as Concert).rate == 1;
                }
            }
            return false;
        }

        /// <summary>
        /// A Fight is always either a win or a loss. A Concert with rate 1 is a win and one with
        /// rate above 1 is a loss, so rate 0 or below counts as neither.
        /// </summary>
        public bool isLose()
        {
            if (data != null)
            {
                if (data.mail is Fight)
                {
                    return !(data.mail as Fight).wr;
                }
                else if (data.mail is Concert)
                {
                    return (data.mail as Concert).rate > 1;
                }
            }
            return false;
        }

        public string buildMsg()
        {
            return data != null ? data.buildMsg() : "Unknown message";
        }
    }
}
