/*
 * Prototype data for weapons: attack type, weight, size, animation, bonus and flags are bound from
 * the game data. A comma-separated charges field is parsed by hand into a list of charge prototype
 * ids. The predicate helpers classify attack type and weight, and typeName combines them into the
 * localized type label. canCharge and checkForCharge answer questions about the charge list.
 */
using Battle;
using System;
using System.Collections.Generic;

namespace Logic
{
    public class WeaponProto : ItemProto
    {
        //  Bonus type
        public enum eBonusType
        {
            /// <summary>
            /// Values count up from BONUS_NONE = 0, so the order of members fixes their numbers.
            /// </summary>
            BONUS_NONE = 0,
            BONUS_HERO,
            BONUS_MALE,
            BONUS_FEMALE,
            BONUS_RAP,
            BONUS_ROCK,
            BONUS_METAL,
            BONUS_GLAMOUR,
            BONUS_PET,
            BONUS_ANIMAL,
            BONUS_ROBOT,
            BONUS_MONSTER,
        };

        //  Weapon weight
        public enum eWeight
        {
            /// <summary>
            /// Light, medium and heavy are 0, 1 and 2, in this order.
            /// </summary>
            WEIGHT_LIGHT = 0,
            WEIGHT_MEDIUM,
            WEIGHT_HEAVY
        };

        //  Ability's id
        [PropertyBinder]
        public int abilityId;

        //  Size of weapon
        [PropertyBinder]
        public int size;

        //  Attack type of the weapon
        [PropertyBinder]
        public BattleWeapon.eWeaponAttackType attackType;

        //  Animation for attack
        [PropertyBinder]
        public int hitAnim;

        //  Hits to equip
        [PropertyBinder]
        public int hitCount;

        //  Weight of the weapon
        [PropertyBinder]
        public eWeight weight;

        //  Type of the bonus
        [PropertyBinder]
        public eBonusType bonusType;

        //  Bonus size
        [PropertyBinder]
        public int bonusSize;

        //  Mass weapon
        [PropertyBinder]
        public bool mass;

        //  Shocker electrical weapon
        [PropertyBinder]
        public bool shocker;

        /// <summary>
        /// Stays null until at least one valid charge id is parsed, so canCharge treats null and
        /// empty alike.
        /// </summary>
        public List<int> chargeList = null;

        public WeaponProto()
            : base()
        {
        }

        public override bool isValidData()
        {
            // Only records of the weapon item type are valid for this prototype.
            return type == GameEnum.eItems.ITEM_WEAPON;
        }

        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            // For a "charges" value of "3,x,0,7" the list gains 3 and 7: parts that are not
            // integers or are zero are skipped, and duplicates are kept. A repeated charges field
            // appends to the existing list. Any other field returns false.
            if (fieldName == "charges" && fieldValue != null && fieldValue is string)
            {
                var chargeString = fieldValue as String;
                if (!String.IsNullOrEmpty(chargeString))
                {
                    var itemsParts = chargeString.Split(new char[] { ',' });
                    if (itemsParts != null && itemsParts.Length > 0)
                    {
                        foreach (var item in itemsParts)
                        {
                            int chargeId = 0;
                            if (int.TryParse(item, out chargeId) && chargeId != 0)
                            {
                                if (chargeList == null)
                                    chargeList = new List<int>();
                                chargeList.Add(chargeId);
                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }

        //!Return current weapon attack animation
        public GameEnum.eAnims getWeaponAnim()
        {
            var hitAnimProto = GameData.getHitAnim(hitAnim);
            // Animation ids with no hit animation entry fall back to the fist animation.
            return hitAnimProto != null ? hitAnimProto.animID() : GameEnum.eAnims.FIST;
        }

        //!Return true if weapon attack type is ranged type
        public bool isRanged()
        {
            return attackType == BattleWeapon.eWeaponAttackType.RANGED;
        }

        //!Return true if weapon attack type is melle type
        public bool isMeele()
        {
            return attackType == BattleWeapon.eWeaponAttackType.MEELE;
        }

        //!Return true if weapon attack type is middle type
        public bool isMiddle()
        {
            return attackType == BattleWeapon.eWeaponAttackType.MIDDLE;
        }

        //!Return true if the weapon is light
        public bool isLight()
        {
            return weight == eWeight.WEIGHT_LIGHT;
        }

        //!Return true if the weapon ir medium
        public bool isMedium()
        {
            return weight == eWeight.WEIGHT_MEDIUM;
        }

        //!Return true if the weapon is heavy
        public bool isHeavy()
        {
            return weight == eWeight.WEIGHT_HEAVY;
        }

        public bool canCharge()
        {
            return (chargeList != null && chargeList.Count > 0);
        }

        /// <summary>
        /// Linear scan of the charge list for an exact id; returns false when the list is null.
        /// </summary>
        public bool checkForCharge(int protoId)
        {
            if (chargeList != null)
            {
                foreach (var item in chargeList)
                {
                    if (item == protoId)
                        return true;
                }
            }

            return false;
        }

        public override string typeName
        {
            get
            {
                // Light and heavy weapons get a weight label in front and medium ones get none,
                // because medium weight shows through the _UP key. A mass weapon adds its label on
                // a new line: a heavy ranged mass weapon reads the heavy label, the
                // LABEL_HINT_RANGED_UP text, then the mass label after "<br>".
                string weaponTypeStr = _getTypeStr();

                if (isLight())
                    weaponTypeStr = Common.TextManager.Singleton.GetText("LABEL_HINT_LIGHT") + " " + weaponTypeStr;
                else if (isHeavy())
                    weaponTypeStr = Common.TextManager.Singleton.GetText("LABEL_HINT_HEAVY") + " " + weaponTypeStr;

                if (mass)
                    weaponTypeStr = weaponTypeStr + "<br>" + Common.TextManager.Singleton.GetText("LABEL_HINT_MASS");

                return weaponTypeStr;
            }
        }

        private string _getTypeStr()
        {
            string res = string.Empty;

            // Any attack type that is neither melee nor ranged is labeled as middle.
            if (isMeele())
                res = "LABEL_HINT_MEELLE";
            else if (isRanged())
                res = "LABEL_HINT_RANGED";
            else //  (isMiddle())
                res = "LABEL_HINT_MIDDLE";

            // Medium and mass weapons both switch to the key with the "_UP" suffix, for example
            // LABEL_HINT_MEELLE_UP.
            if (isMedium() || mass)
                res += "_UP";

            return Common.TextManager.Singleton.ParseAndFormat(res);
        }
    }
}
