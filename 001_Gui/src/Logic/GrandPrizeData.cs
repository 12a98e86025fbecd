/*
 * Holds a concert grand prize: reward amounts and team information bound from data, and a member
 * list that isWinner searches.
 */
using System.Collections.Generic;
using Logic.ProtocolModels;

namespace Logic
{
    public class GrandPrizeData : AbstractData
    {
        [PropertyBinder]
        public int money;

        [PropertyBinder]
        public int stars;

        [PropertyBinder]
        public int fame;

        [PropertyBinder]
        public int exp;

        [PropertyBinder]
        public int itm;

        [PropertyBinder]
        public string gn;

        [PropertyBinder]
        public int gsub;

        [PropertyBinder]
        public List<ConcertGrandPriTeamMemberProtocolModel> team;

        /// <summary>
        /// Scans the team for a member whose winnerId equals hid and returns true at the first
        /// match; a null team or no match gives false.
        /// </summary>
        public bool isWinner(int hid)
        {
            bool result;
            if (this.team != null)
            {
                using (List<ConcertGrandPriTeamMemberProtocolModel>.Enumerator enumerator = this.team.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        ConcertGrandPriTeamMemberProtocolModel current = enumerator.Current;
                        // Null entries are skipped rather than stopping the scan.
                        if (current != null && current.winnerId == hid)
                        {
                            result = true;
                            return result;
                        }
                    }
                }
            }
            result = false;
            return result;
        }
    }
}
