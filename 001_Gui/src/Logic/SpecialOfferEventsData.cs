/*
 * Records, per special offer id, which events have happened as a bit set; the condition checker
 * reads these bits for its Event conditions. AddFlag merges bits into what is stored, SetFlags
 * replaces it, and ClearAll forgets every offer.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Logic
{
    public class SpecialOfferEventsData
    {
        [Flags]
        public enum SpecialOfferEventFlags
        {
            None = 0,
            LevelUp = 1 << 0,
            BuyLot = 1 << 1,
            External = 1 << 2
        }

        Dictionary<int/*special offer id*/, SpecialOfferEventFlags> _flagsForSpecialOffer = new Dictionary<int, SpecialOfferEventFlags>();

        /// <summary>
        /// The int overloads cast without validation, so bits outside the named flags are stored
        /// and compared as given.
        /// </summary>
        public void AddFlag(int specialOfferId, int flag)
        {
            AddFlag(specialOfferId, (SpecialOfferEventFlags)flag);
        }

        public void AddFlag(int specialOfferId, SpecialOfferEventFlags flag)
        {
            if (!_flagsForSpecialOffer.ContainsKey(specialOfferId))
            {
                _flagsForSpecialOffer[specialOfferId] = flag;
            }
            else
            {
                _flagsForSpecialOffer[specialOfferId] |= flag;
            }
        }

        public void SetFlags(int specialOfferId, int flags)
        {
            SetFlags(specialOfferId, (SpecialOfferEventFlags)flags);
        }

        public void SetFlags(int specialOfferId, SpecialOfferEventFlags flags)
        {
            _flagsForSpecialOffer[specialOfferId] = flags;
        }

        public bool CheckFlag(int specialOfferId, int flag)
        {
            return CheckFlag(specialOfferId, (SpecialOfferEventFlags)flag);
        }

        public bool CheckFlag(int specialOfferId, SpecialOfferEventFlags flag)
        {
            if (_flagsForSpecialOffer.ContainsKey(specialOfferId))
            {
                // Every requested bit must be set. Stored LevelUp|BuyLot passes a BuyLot check,
                // but stored BuyLot fails a check for LevelUp|BuyLot. Checking None is true for
                // any recorded id, while an unknown id is false for every flag.
                return (_flagsForSpecialOffer[specialOfferId] & flag) == flag;
            }

            return false;
        }

        public void ClearAll()
        {
            _flagsForSpecialOffer.Clear();
        }
    }
}
