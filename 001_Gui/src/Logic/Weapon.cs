/*
 * Weapon item owned by the user. Besides the Item fields it binds a hit count, a charge flag and a
 * charge id, and it keeps an Ability filled from its own protocol model and hint data.
 * getUpdateText composes the hint text that compares this weapon with a previous one.
 * buildHintRequestData adds the charge id to hint requests when the prototype allows that charge.
 */
using Battle;
using System;
using System.Collections.Generic;

namespace Logic
{
    //  Weapon item of user
    public class Weapon : Item
    {
        [PropertyBinder]
        public int hits;

        //  Ability to use in duels
        public Ability abil = new Ability();

        [PropertyBinder]
        public bool achrg;

        [PropertyBinder]
        public int chrgId;

        public Weapon()
            : base(GameEnum.eItems.ITEM_WEAPON)
        {
        }

        /// <summary>
        /// Handles the "abil" field itself by parsing an AbilityProtocolModel into the existing
        /// abil instance; all other fields, and an "abil" value of another type, go to the base
        /// parser.
        /// </summary>
        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "abil"
                && fieldValue != null
                && fieldValue is ProtocolModels.AbilityProtocolModel)
            {
                var model = fieldValue as ProtocolModels.AbilityProtocolModel;
                if (model != null)
                {
                    abil.parse(model, true);
                }
                return true;
            }
            return base._parseElement(fieldName, fieldValue);
        }

        public override void parseHints(object obj)
        {
            base.parseHints(obj);

            // The base must parse the hints first, since the ability's part is read from the
            // "abil" entry of hints.
            if (abil != null)
                abil.setAbilityHints((Dictionary<string, object>)hints.getHint("abil"));
        }

        public override string getUpdateText(int updateType, ItemProto proto, Item prevItem, uint color, bool extended)
        {
            // Without a prototype argument it is looked up by protoId. If that also fails, or
            // updateType is not 1, the result is an empty string.
            if (proto == null)
                proto = GameData.getItemProto(protoId);

            if (proto != null)
            {
                switch (updateType)
                {
                    case 1:
                        {
                            string hintText = string.Empty;

                            {
                                // The range comes from hints: each placeholder the text manager
                                // leaves unresolved is looked up by _OnContextParam. With a
                                // previous weapon the old range is shown first and the new one
                                // follows, colored and in parentheses, for example "10-15(12-18)".
                                string newMinMaxDamageText = Common.TextManager.Singleton.ParseAndFormat(
                                    "{damMin}<nbsp0>-<nbsp0>{damMax}",
                                    null,
                                    (string key, ref string value, ref bool result) =>
                                    {
                                        if (!result)
                                            _OnContextParam(hints, key, ref value, ref result);
                                    }
                                );
                                string damageText = newMinMaxDamageText;
                                if (prevItem is Weapon)
                                {
                                    string oldMinMaxDamageText = Common.TextManager.Singleton.ParseAndFormat(
                                        "{damMin}<nbsp0>-<nbsp0>{damMax}",
                                        null,
                                        (string key, ref string value, ref bool result) =>
                                        {
                                            if (!result)
                                                _OnContextParam(prevItem.hints, key, ref value, ref result);
                                        }
                                    );
                                    damageText = oldMinMaxDamageText + Gui.FormattedText.getColored("(<nbsp0>" + newMinMaxDamageText + "<nbsp0>)", color);
                                }

                                hintText = Common.TextManager.Singleton.GetText("LABEL_HINT_DAMAGE") + "<nbsp0>: " + damageText;
                            }

                            // The hits line appears only when hits is positive. When the previous
                            // item is a weapon it uses the same old(new) form, so replacing 2 hits
                            // with 3 reads "2(3)" inside the LABEL_WEAPON_HITS_COUNT text.
                            if (hits > 0)
                            {
                                string hitsText = hits.ToString();
                                string oldHitsText = null;
                                if (prevItem is Weapon)
                                    oldHitsText = (prevItem as Weapon).hits.ToString();

                                if (oldHitsText != null)
                                {
                                    hitsText = oldHitsText + Gui.FormattedText.getColored("(<nbsp0>" + hitsText + "<nbsp0>)", color);
                                }
                                hintText = hintText + "<br>" + Common.TextManager.Singleton.ParseAndFormat("LABEL_WEAPON_HITS_COUNT", hitsText);
                            }

                            {
                                // The ability adds its own lines only when it produces non-empty
                                // text.
                                string abilityInfo = this.abil != null ? this.abil.buildHintText(color) : string.Empty;
                                if (!string.IsNullOrEmpty(abilityInfo))
                                {
                                    hintText = hintText + "<br>" + abilityInfo;
                                }
                            }

                            if (extended)
                            {
                                // In extended mode the prototype's hint template is filled from
                                // the item's and prototype's hints. Any placeholder that cannot be
                                // resolved becomes an empty string instead of staying visible.
                                string extTextHint = Common.TextManager.Singleton.ParseAndFormat(proto.hint, (string name, ref string val, ref bool res) =>
                                {
                                    if (HintHelper.ParseHintContext(name, hints, proto.Hints, 0, ref val))
                                        res = true;
                                    else
                                    {
                                        val = string.Empty;
                                        res = true;
                                    }
                                });

                                extTextHint = Common.TextHelper.trim(extTextHint);

                                if (!string.IsNullOrEmpty(extTextHint))
                                {
                                    // Non-breaking spaces keep a percent sign attached to the
                                    // number before it and a plus sign attached to the number
                                    // after it.
                                    extTextHint = extTextHint.Replace("%", "<nbsp0>%");
                                    extTextHint = extTextHint.Replace("+", "+<nbsp0>");
                                    hintText = hintText + "<br>" + extTextHint;
                                }
                            }

                            return hintText;
                        }
                    default:
                        break;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Replaces result with whether HintHelper resolved the key from the given hints; the
        /// callers run this only while result is still false.
        /// </summary>
        static void _OnContextParam(HintData abilityHint, string key, ref string value, ref bool result)
        {
            result = HintHelper.ParseHintContext(key, abilityHint, null, false, 0, ref value);
        }

        public override ProtocolModels.HintItemRequestProtocolModel buildHintRequestData(int heroClassId, int heroLevel)
        {
            var hintRequest = base.buildHintRequestData(heroClassId, heroLevel);

            if (hintRequest != null)
            {
                var weaponProto = this.proto as WeaponProto;
                // The charge id is sent only when it is positive and listed in the weapon
                // prototype's charges. Otherwise the request goes out unchanged, and a null
                // request from the base is returned as is.
                if (chrgId > 0 && weaponProto != null &&
                    weaponProto.checkForCharge(chrgId))
                    hintRequest.chargeId = chrgId;
            }

            return hintRequest;
        }
    }
}
