/*
 * Holds the result of one concert, filled by the base parse from a protocol object. Plain fields
 * come through PropertyBinder, while _parseElement takes the fts, nmns, em and gp fields and
 * builds nested data objects from them. After the base _parseData finishes, the bound top rows are
 * put in order by position. The concert id given to the constructor is passed to each
 * BattleInfoData built from fts. isInited and isGroup read the parsed state: whether grand prize
 * team data arrived, and whether the entry has more than one team member.
 */
using System;
using System.Collections.Generic;
using Logic.Group;
using Logic.ProtocolModels;

namespace Logic
{
    public class ConcertResultData : AbstractData
    {
        public List<BattleInfoData> fts;
        public GrandPrizeData gp;
        public List<ConcertNominationData> nmns;

        [PropertyBinder]
        public string name;

        [PropertyBinder]
        public int hid;

        [PropertyBinder]
        public string gn;

        [PropertyBinder]
        public int grId;

        [PropertyBinder]
        public int gsub;

        [PropertyBinder]
        public int l;

        [PropertyBinder]
        public int pl;

        [PropertyBinder]
        public int f;

        [PropertyBinder]
        public int fs;

        [PropertyBinder]
        public List<ConcertTopRowProtocolModel> top;

        [PropertyBinder]
        public int[] team;
        /// <summary>
        /// Filled from the protocol field named em in _parseElement.
        /// </summary>
        public GroupEmblemData emblem;
        /// <summary>
        /// Set only by the constructor and handed to every BattleInfoData parsed from fts.
        /// </summary>
        public int concertId;

        public ConcertResultData(int concertId)
        {
            this.concertId = concertId;
        }

        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            // Each handled field returns true without calling the base _parseElement; null values
            // and other names fall through to the base.
            if (fieldName == "fts" && fieldValue != null)
            {
                List<BattleHeaderConcertEnemyProtocolModel> enemies = fieldValue as List<BattleHeaderConcertEnemyProtocolModel>;
                // A fresh list replaces any earlier one, so parsing again does not append to old
                // entries.
                this.fts = new List<BattleInfoData>();
                using (List<BattleHeaderConcertEnemyProtocolModel>.Enumerator enumerator =
                       enemies.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        BattleHeaderConcertEnemyProtocolModel current = enumerator.Current;
                        BattleInfoData battleInfoData = new BattleInfoData(this.concertId);
                        battleInfoData.parse(current, false, false, false);
                        this.fts.Add(battleInfoData);
                    }
                }
                // Orders battles by ascending id, so ids 5, 2, 9 become 2, 5, 9.
                this.fts.Sort((BattleInfoData d1, BattleInfoData d2) =>
                {
                    if (d1.id < d2.id)
                    {
                        return -1;
                    }
                    return 1;
                });
                return true;
            }
            if (fieldName == "nmns" && fieldValue != null)
            {
                List<ConcertNominationDataProtocolModel> nominations = fieldValue as List<ConcertNominationDataProtocolModel>;
                this.nmns = new List<ConcertNominationData>();
                using (List<ConcertNominationDataProtocolModel>.Enumerator enumerator2 =
                       nominations.GetEnumerator())
                {
                    while (enumerator2.MoveNext())
                    {
                        ConcertNominationDataProtocolModel current2 = enumerator2.Current;
                        ConcertNominationData concertNominationData = new ConcertNominationData();
                        concertNominationData.parse(current2, false, false, false);
                        this.nmns.Add(concertNominationData);
                    }
                }
                return true;
            }
            if (fieldName == "em" && fieldValue != null)
            {
                this.emblem = new GroupEmblemData();
                this.emblem.parse(fieldValue, false, false, false);
                return true;
            }
            if (fieldName == "gp" && fieldValue != null)
            {
                this.gp = new GrandPrizeData();
                this.gp.parse(fieldValue, false, false, false);
                return true;
            }
            return base._parseElement(fieldName, fieldValue);
        }

        protected override bool _parseData(object obj, bool ignoreTargetInlines, bool warningUnknown)
        {
            // Sorting runs after the base parse so that the top list bound by PropertyBinder is
            // already in place; rows are ranked by position, lowest first.
            bool result = base._parseData(obj, ignoreTargetInlines, warningUnknown);
            if (this.top != null)
            {
                this.top.Sort((ConcertTopRowProtocolModel a, ConcertTopRowProtocolModel b) => a.position.CompareTo(b.position));
            }
            return result;
        }

        public bool isInited()
        {
            // True only when a grand prize was parsed and its team list has at least one member.
            return this.gp != null && this.gp.team != null && this.gp.team.Count > 0;
        }

        public bool isGroup()
        {
            // A null array or a single member counts as solo; two or more entries make it a group.
            return this.team != null && this.team.Length > 1;
        }
    }
}
