/*
 * Evaluates a single special-offer show condition against the current player. The constructor
 * builds a table of six integer comparisons. UpdateInfoTable then reads level, money, stars, reals
 * and remaining VIP time once from the info provider and binds each value as the left operand of a
 * comparison, storing the resulting one-argument predicates in _funcs keyed by condition.
 * CheckCondition looks the condition up there and passes the configured value as the right
 * operand, refreshing only the VIP entries on each call. Conditions not in the table are answered
 * from per-offer flags in GameData.specialOfferEventsData, so before UpdateInfoTable runs every
 * non-event condition returns false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Logic
{
    public class SpecialOfferConditionChecker
    {
        // interface to get info about current player
        public interface ISpecialOfferInfoProvider
        {
            int GetLevel();     
            int GetMoney();     
            int GetStars();     
            int GetReals();     
            /// <summary>
            /// Read again before each VIP-time check, not only when UpdateInfoTable runs, so VIP
            /// comparisons use the current value between table refreshes.
            /// </summary>
            int GetRemainingVipTime();     
            /// <summary>
            /// Called on every HeroPayer and HeroNotPayer check rather than captured when the table
            /// is built.
            /// </summary>
            bool IsPayingPlayer();              
        }

        /// <summary>
        /// Conditions are parsed from data by name, case-insensitively, in
        /// SpecialOfferConditionData, so renaming a member changes the text the data must contain.
        /// The RemainVip members must stay adjacent and in this order, because _isVipCondition
        /// tests them as a numeric range.
        /// </summary>
        public enum SpecialOfferShowConditions
        {
            LevelMore,
            LevelMoreOrEqual,
            LevelEqual,
            LevelLessOrEqual,
            LevelLess,
            LevelNotEqual,

            MoneyMore,
            MoneyMoreOrEqual,
            MoneyEqal,
            MoneyLessOrEqual,
            MoneyLess,
            MoneyNotEqual,

            StarsMore,
            StarsMoreOrEqual,
            StarsEqual,
            StarsLessOrEqual,
            StarsLess,
            StarsNotEqual,

            RealsMore,
            RealsMoreOrEqual,
            RealsEqual,
            RealsLessOrEqual,
            RealsLess,
            RealsNotEqual,

            RemainVipMore,
            RemainVipMoreOrEqual,
            RemainVipEqual,
            RemainVipLessOrEqual,
            RemainVipLess,
            RemainVipNotEqual,

            HeroPayer,
            HeroNotPayer,

            /// <summary>
            /// The Event members never get entries in _funcs. CheckCondition sends them to
            /// _checkByEvents, and they ignore the condition value.
            /// </summary>
            EventLevelUp,
            EventNotLevelUp,
            EventBuyLot,
            EventNotBuyLot,
            EventExternal,
            EventNotExternal,
        }

        private enum ComparisonType
        {
            GREATER,
            GREATER_OR_EQ,
            EQUAL,
            LESS,
            LESS_OR_EQUAL,
            NOT_EQUAL
        }

        /// <summary>
        /// Built once in the constructor and shared by every predicate that UpdateInfoTable and
        /// _updateVipTimeSection create.
        /// </summary>
        Dictionary<ComparisonType, Func<int, int, bool>> _comparisonTable;

        ISpecialOfferInfoProvider _infoProvider = null;

        /// <summary>
        /// Maps each condition to a predicate that takes the configured value. It is empty until
        /// UpdateInfoTable runs. Clear sets it to null, after which the null-provider checks keep
        /// it from being touched.
        /// </summary>
        Dictionary<SpecialOfferShowConditions, Func<int, bool>> _funcs = new Dictionary<SpecialOfferShowConditions, Func<int, bool>>();
        
        public SpecialOfferConditionChecker(ISpecialOfferInfoProvider info)
        {
            _comparisonTable = new Dictionary<ComparisonType, Func<int, int, bool>>();
            _comparisonTable.Add(ComparisonType.GREATER, (l, r) => { return l > r; });
            _comparisonTable.Add(ComparisonType.GREATER_OR_EQ, (l, r) => { return l >= r; });
            _comparisonTable.Add(ComparisonType.EQUAL, (l, r) => { return l == r; });
            _comparisonTable.Add(ComparisonType.LESS, (l, r) => { return l < r; });
            _comparisonTable.Add(ComparisonType.LESS_OR_EQUAL, (l, r) => { return l <= r; });
            _comparisonTable.Add(ComparisonType.NOT_EQUAL, (l, r) => { return l != r; });

            _infoProvider = info;
        }

        /// <summary>
        /// A condition found in _funcs compares the player's stored value, on the left, with
        /// condData.value. With a stored level of 12, LevelMore with value 10 evaluates 12 &gt; 10
        /// and returns true, while LevelLess with value 10 returns false. A null provider,
        /// including after Clear, makes every condition false.
        /// </summary>
        public bool CheckCondition(SpecialOfferConditionData condData, int specialOfferId)
        {
            if (_infoProvider == null)
            {
                return false;
            }

            if (_funcs.ContainsKey(condData.condition))
            {
                // VIP time is rebuilt from the provider before each VIP check, so the comparison
                // uses the current remaining time rather than the value captured at the last
                // UpdateInfoTable.
                if (_isVipCondition(condData.condition))
                {
                    _updateVipTimeSection();
                }

                return _funcs[condData.condition].Invoke(condData.value);
            }
            else
            {
                // Anything not in the table falls through to here. That includes every non-event
                // condition before UpdateInfoTable has run.
                return _checkByEvents(condData.condition, specialOfferId);
            }
        }

        /// <summary>
        /// Event flags are stored per offer id, so the same condition can be true for one offer and
        /// false for another. The Not variants are plain negations, so they return true when the
        /// offer has no flags recorded. A null events store, or a non-event condition reaching the
        /// default branch, yields false.
        /// </summary>
        private bool _checkByEvents(SpecialOfferShowConditions cond, int specialOfferId)
        {
            if (GameData.specialOfferEventsData != null)
            {
                switch (cond)
                {
                    case SpecialOfferShowConditions.EventBuyLot:
                        return GameData.specialOfferEventsData.CheckFlag(specialOfferId, SpecialOfferEventsData.SpecialOfferEventFlags.BuyLot);
                    case SpecialOfferShowConditions.EventNotBuyLot:
                        return !GameData.specialOfferEventsData.CheckFlag(specialOfferId, SpecialOfferEventsData.SpecialOfferEventFlags.BuyLot);
                    case SpecialOfferShowConditions.EventLevelUp:
                        return GameData.specialOfferEventsData.CheckFlag(specialOfferId, SpecialOfferEventsData.SpecialOfferEventFlags.LevelUp);
                    case SpecialOfferShowConditions.EventNotLevelUp:
                        return !GameData.specialOfferEventsData.CheckFlag(specialOfferId, SpecialOfferEventsData.SpecialOfferEventFlags.LevelUp);
                    case SpecialOfferShowConditions.EventExternal:
                        return GameData.specialOfferEventsData.CheckFlag(specialOfferId, SpecialOfferEventsData.SpecialOfferEventFlags.External);
                    case SpecialOfferShowConditions.EventNotExternal:
                        return !GameData.specialOfferEventsData.CheckFlag(specialOfferId, SpecialOfferEventsData.SpecialOfferEventFlags.External);
                    default:
                        return false;
                }
            }

            return false;
        }

        /// <summary>
        /// This is a range check on the enum's underlying values. It holds only while RemainVipMore
        /// through RemainVipNotEqual stay adjacent in the declaration.
        /// </summary>
        private bool _isVipCondition(SpecialOfferShowConditions specialOfferShowConditions)
        {
            return specialOfferShowConditions >= SpecialOfferShowConditions.RemainVipMore &&
                   specialOfferShowConditions <= SpecialOfferShowConditions.RemainVipNotEqual;
        }

        /// <summary>
        /// There is no way to set the provider again. After Clear the instance answers false for
        /// every condition, and UpdateInfoTable does nothing.
        /// </summary>
        public void Clear()
        {
            _infoProvider = null;

            if (_funcs != null)
            {
                _funcs.Clear();
                _funcs = null;
            }
        }

        /// <summary>
        /// Fixes arg1 as the first argument. The returned closure keeps that value, so later
        /// changes in the provider are not seen until the predicate is rebuilt.
        /// </summary>
        private Func<T2, TResult> ApplyPartial<T1, T2, TResult>(Func<T1, T2, TResult> function, T1 arg1)
        {
            return b => function(arg1, b);
        }        

        /// <summary>
        /// Rebuilds every non-event predicate from fresh provider reads, so the level, money, stars
        /// and reals comparisons reflect the values at this call until it runs again. Assigning
        /// through the indexer replaces existing entries, so repeated calls are allowed. The payer
        /// entries differ: they ignore the configured value and ask the provider each time they are
        /// invoked.
        /// </summary>
        public void UpdateInfoTable()
        {
            if (_infoProvider == null)
            {
                return;
            }

            // Level compare
            _funcs[SpecialOfferShowConditions.LevelMore] = this.ApplyPartial(_comparisonTable[ComparisonType.GREATER], _infoProvider.GetLevel());
            _funcs[SpecialOfferShowConditions.LevelMoreOrEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.GREATER_OR_EQ], _infoProvider.GetLevel());
            _funcs[SpecialOfferShowConditions.LevelEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.EQUAL], _infoProvider.GetLevel());
            _funcs[SpecialOfferShowConditions.LevelLessOrEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.LESS_OR_EQUAL], _infoProvider.GetLevel());
            _funcs[SpecialOfferShowConditions.LevelLess] = this.ApplyPartial(_comparisonTable[ComparisonType.LESS], _infoProvider.GetLevel());
            _funcs[SpecialOfferShowConditions.LevelNotEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.NOT_EQUAL], _infoProvider.GetLevel());

            // Money compare
            _funcs[SpecialOfferShowConditions.MoneyMore] = this.ApplyPartial(_comparisonTable[ComparisonType.GREATER], _infoProvider.GetMoney());
            _funcs[SpecialOfferShowConditions.MoneyMoreOrEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.GREATER_OR_EQ], _infoProvider.GetMoney());
            _funcs[SpecialOfferShowConditions.MoneyEqal] = this.ApplyPartial(_comparisonTable[ComparisonType.EQUAL], _infoProvider.GetMoney());
            _funcs[SpecialOfferShowConditions.MoneyLessOrEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.LESS_OR_EQUAL], _infoProvider.GetMoney());
            _funcs[SpecialOfferShowConditions.MoneyLess] = this.ApplyPartial(_comparisonTable[ComparisonType.LESS], _infoProvider.GetMoney());
            _funcs[SpecialOfferShowConditions.MoneyNotEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.NOT_EQUAL], _infoProvider.GetMoney());

            // Stars compare
            _funcs[SpecialOfferShowConditions.StarsMore] = this.ApplyPartial(_comparisonTable[ComparisonType.GREATER], _infoProvider.GetStars());
            _funcs[SpecialOfferShowConditions.StarsMoreOrEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.GREATER_OR_EQ], _infoProvider.GetStars());
            _funcs[SpecialOfferShowConditions.StarsEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.EQUAL], _infoProvider.GetStars());
            _funcs[SpecialOfferShowConditions.StarsLessOrEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.LESS_OR_EQUAL], _infoProvider.GetStars());
            _funcs[SpecialOfferShowConditions.StarsLess] = this.ApplyPartial(_comparisonTable[ComparisonType.LESS], _infoProvider.GetStars());
            _funcs[SpecialOfferShowConditions.StarsNotEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.NOT_EQUAL], _infoProvider.GetStars());

            // Reals compare
            _funcs[SpecialOfferShowConditions.RealsMore] = this.ApplyPartial(_comparisonTable[ComparisonType.GREATER], _infoProvider.GetReals());
            _funcs[SpecialOfferShowConditions.RealsMoreOrEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.GREATER_OR_EQ], _infoProvider.GetReals());
            _funcs[SpecialOfferShowConditions.RealsEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.EQUAL], _infoProvider.GetReals());
            _funcs[SpecialOfferShowConditions.RealsLessOrEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.LESS_OR_EQUAL], _infoProvider.GetReals());
            _funcs[SpecialOfferShowConditions.RealsLess] = this.ApplyPartial(_comparisonTable[ComparisonType.LESS], _infoProvider.GetReals());
            _funcs[SpecialOfferShowConditions.RealsNotEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.NOT_EQUAL], _infoProvider.GetReals());

            // Vip time
            _updateVipTimeSection();

            // hero is payer
            _funcs[SpecialOfferShowConditions.HeroPayer] = dummy => _infoProvider.IsPayingPlayer();
            _funcs[SpecialOfferShowConditions.HeroNotPayer] = dummy => !_infoProvider.IsPayingPlayer();
        }

        /// <summary>
        /// Called from UpdateInfoTable and before each VIP condition check. It reads the provider
        /// directly, so it relies on those callers' null-provider checks having passed first.
        /// </summary>
        private void _updateVipTimeSection()
        {
            _funcs[SpecialOfferShowConditions.RemainVipMore] = this.ApplyPartial(_comparisonTable[ComparisonType.GREATER], _infoProvider.GetRemainingVipTime());
            _funcs[SpecialOfferShowConditions.RemainVipMoreOrEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.GREATER_OR_EQ], _infoProvider.GetRemainingVipTime());
            _funcs[SpecialOfferShowConditions.RemainVipEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.EQUAL], _infoProvider.GetRemainingVipTime());
            _funcs[SpecialOfferShowConditions.RemainVipLessOrEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.LESS_OR_EQUAL], _infoProvider.GetRemainingVipTime());
            _funcs[SpecialOfferShowConditions.RemainVipLess] = this.ApplyPartial(_comparisonTable[ComparisonType.LESS], _infoProvider.GetRemainingVipTime());
            _funcs[SpecialOfferShowConditions.RemainVipNotEqual] = this.ApplyPartial(_comparisonTable[ComparisonType.NOT_EQUAL], _infoProvider.GetRemainingVipTime());
        }
    }
}
