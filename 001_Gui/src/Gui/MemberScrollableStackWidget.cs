/*
 * Holds the member rows for the group members tab and orders them by the sort type and direction
 * chosen there. After items are set or sorted, each row's place is rewritten as its 1-based
 * position, so place follows the current order rather than a fixed rank. Online statuses are
 * matched to rows by member id, and both sorting and status changes end with InvalidateData.
 */
using System;
using System.Collections.Generic;
using Logic;
using Logic.Group;

namespace Gui
{
    [TypeName("member_stack")]
    public class MemberScrollableStackWidget : ScrollableStackWidget<MemberItemWidget, MemberItemData>
    {
        /// <summary>
        /// Example: after a sort, the first item gets place 1 and the third gets place 3.
        /// </summary>
        private void _SetPlace()
        {
            for (var i = 0; i < _items.Count; i++)
            {
                _items[i].place = i+1;
            }
        }

        public void SetMembers(List<MemberItemData> items)
        {
            SetItems(items);
            _SetPlace();
        }

        public void SortMembers(int sortType, int sortOrder)
        {
            bool isAsc = sortOrder == GroupTabMembersWdget.SORT_DIRECTION_ASC;

            // Name and rank compare lower-cased strings. A sort type with no case here returns 0
            // for every pair.
            _items.Sort(delegate (MemberItemData item1, MemberItemData item2) {
                switch (sortType)
                {
                    case GroupTabMembersWdget.SORT_NAME:
                    {
                        var first = item1.data.n.ToLower();
                        var second = item2.data.n.ToLower();
                        return isAsc ? first.CompareTo(second) : second.CompareTo(first);
                    }

                    case GroupTabMembersWdget.SORT_RANK:
                    {
                        var first = item1.rankName().ToLower();
                        var second = item2.rankName().ToLower();

                        return isAsc ? first.CompareTo(second) : second.CompareTo(first);
                    }

                    // Title and rating swap the operands used by the other cases: with DESC, rates
                    // 9, 5, 7 come out 5, 7, 9, and with ASC 9, 7, 5. SORT_ORDER shares the rate
                    // comparison.
                    case GroupTabMembersWdget.SORT_TITLE:
                        return isAsc ? (item2.data.tid.CompareTo(item1.data.tid)) : (item1.data.tid.CompareTo(item2.data.tid));

                    case GroupTabMembersWdget.SORT_LEVEL:
                        return isAsc ? item1.data.l.CompareTo(item2.data.l) : item2.data.l.CompareTo(item1.data.l);
                    
                    case GroupTabMembersWdget.SORT_RATING:
                    case GroupTabMembersWdget.SORT_ORDER:
                        return isAsc ? item2.data.rate.CompareTo(item1.data.rate) : item1.data.rate.CompareTo(item2.data.rate);

                    case GroupTabMembersWdget.SORT_STATUS:
                        return isAsc ? item1.offlineTime().CompareTo(item2.offlineTime()) : item2.offlineTime().CompareTo(item1.offlineTime());

                    case GroupTabMembersWdget.SORT_VIP:
                    {
                        // Two VIPs or two non-VIPs compare equal; otherwise DESC puts VIP members
                        // first and ASC puts them last.
                        if ((item1.data.vip && item2.data.vip) || (!item1.data.vip && !item2.data.vip))
                            return 0;

                        if (item1.data.vip)
                        {
                            return isAsc ? 1 : -1;
                        }
                        else
                        {
                            return isAsc ? -1 : 1;
                        }
                    }

                    case GroupTabMembersWdget.SORT_INFLUENCE:
                        return isAsc ? item1.data.inf.CompareTo(item2.data.inf) : item2.data.inf.CompareTo(item1.data.inf);
                }

                return 0;
            });

            InvalidateData();
            _SetPlace();
        }

        /// <summary>
        /// Does nothing before any items are set. Rows whose member id has no entry keep their
        /// status, and rows without data are skipped.
        /// </summary>
        public void UpdateStatuses(Dictionary<int, OnlineStatus> statuses)
        {
            if (_items == null)
            {
                return;
            }

            foreach (var item in _items)
            {
                if (item.data != null)
                {
                    OnlineStatus status = null;

                    if (statuses.TryGetValue(item.data.id, out status))
                    {
                        item.updateStatus(status);
                    }
                }
            }

            InvalidateData();
        }
    }
}
