/*
 * Holds one show condition read from data. Field "c" is parsed into a SpecialOfferShowConditions
 * member by name, ignoring case, and an unknown name makes Enum.Parse throw. The value "v" and any
 * other field are left to the base parser.
 */
using System;
using UnityEngine;

namespace Logic
{
    public class SpecialOfferConditionData : AbstractData
    {
        [PropertyBinder("c")]
        public SpecialOfferConditionChecker.SpecialOfferShowConditions condition = default(SpecialOfferConditionChecker.SpecialOfferShowConditions);

        [PropertyBinder("v")]
        public int value = 0;

        #region Abstract data
        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "c" && fieldValue != null)
            {
                condition = (SpecialOfferConditionChecker.SpecialOfferShowConditions)Enum.Parse(typeof(SpecialOfferConditionChecker.SpecialOfferShowConditions), fieldValue.ToString(), true);
                return true;
            }

            return base._parseElement(fieldName, fieldValue);
        }
        #endregion // Abstract data
    }
}
