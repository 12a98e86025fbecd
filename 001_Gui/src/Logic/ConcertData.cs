/*
 * Holds one concert entry as sent by the server: its stage in st (NEW to ERROR), a predefined
 * status string in pst, level limits, place and prototype ids, and the hero's result in res.
 * Derived properties resolve the Tournament prototype, the name tag and the place resource.
 * Helpers tell whether it is a group concert or already full.
 */
namespace Logic
{
    using static GameCore;
    using Common;
    using GameUtils;
    using Logic.ProtocolModels;

    public class ConcertData : AbstractData
    {

        public const int NEW = 0;
        public const int REGISTRATION_OPEN = 1;
        public const int SHOW = 2;
        public const int FINISHED = 3;
        public const int CANCELED = 4;
        public const int ERROR = 5;

        public const string AVAILABLE = "av";
        public const string DISABLE = "dis";
        public const string REGISTERED = "reg";

        [PropertyBinder]
        public int id;

        // place
        [PropertyBinder]
        public int pl;

        [PropertyBinder]
        public int protoId;


        // group fight start
        [PropertyBinder]
        public long stm;

        // registration time
        [PropertyBinder]
        public long mtm;

        [PropertyBinder]
        public int tc;

        [PropertyBinder]
        public int st;

        [PropertyBinder]
        public int l;

        [PropertyBinder]
        public int L;

        [PropertyBinder]
        public int rm;


        [PropertyBinder]
        public int prm;

        [PropertyBinder]
        public int prs;

        [PropertyBinder]
        public int pri;

        [PropertyBinder]
        public int pril;

        [PropertyBinder]
        public bool prp;


        [PropertyBinder]
        public string pst; // predefined status

         // hero status
        [PropertyBinder]
        public ConcertResultData res = new ConcertResultData(0);

        private bool resultInited;


        public ConcertData()
        {
        }

        protected override bool _parseData(object obj, bool ignoreTargetInlines, bool warningUnknown)
        {
            // The local res shadows the result field, so the field is reached through this.res.
            bool res = base._parseData(obj, ignoreTargetInlines, warningUnknown);

            // The result is tied to this concert's id after every parse.
            this.res.concertId = this.id;
            // Once a place arrives the flag stays set; nothing here clears it.
            if (this.res.pl > 0)
                this.resultInited = true;

            return res;
        }

        public Tournament proto
        {
            get
            {
                return GameData.getTournament(this.protoId);
            }
        }

        public string name
        {
            get
            {
                return Tournament.getTournamentTagName(this.protoId);
            }
        }

        public string zeppelin
        {
            get
            {
                ConcertPlace place = GameData.getConcertPlace(this.pl);
                // Falls back to zeppelin1 when the place is unknown or has no resId.
                return place != null && !string.IsNullOrEmpty(place.resId) ? place.resId : "zeppelin1";
            }
        } // zeppelin

        public bool isResultInited()
        {
            return this.resultInited;
        }

        public bool isGroup()
        {
            Tournament proto = this.proto;
            // A missing prototype counts as not a group concert.
            return proto != null && proto.group;
        }

        public bool noAvail()
        {
            Tournament proto = this.proto;
            // True only for an available, still-open concert whose tc has reached the prototype
            // max. With max 8, tc 8 in REGISTRATION_OPEN gives true. A missing prototype gives
            // false.
            return proto != null && this.pst == AVAILABLE && (this.st == NEW || this.st == REGISTRATION_OPEN) && this.tc == proto.max;
        }


    }
}
