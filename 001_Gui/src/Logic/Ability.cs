/*
 * Holds one hero ability as filled in by the protocol parser: plain fields are bound through
 * PropertyBinder, and _parseElement handles hints and attached items. The ability's own level is
 * lvl minus the levels that its items add. Hint data is created lazily and feeds buildHintText,
 * which produces colored rich text from the ability prototype. Static and instance copy helpers
 * duplicate level data but not hints.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic.ProtocolModels;
using Common;
using proto.protobuf.util;

namespace Logic
{
    public class Ability : AbstractData
    {
        [PropertyBinder]
        public int protoId;
        [PropertyBinder]
        public int lvl;

        [PropertyBinder] 
        public int mn;
        [PropertyBinder] 
        public int amn;
        [PropertyBinder] 
        public int mnb;

        /// <summary>
        /// Each item adds its adl to lvl; the list is null when nothing has been parsed or copied.
        /// </summary>
        public List<AbilityItem> abilityItems;
        /// <summary>
        /// Zero or negative makes hero fall back to GameData.hero.
        /// </summary>
        public int heroId;
        protected HintData _hintData = null;
        public bool isMaster = false;
        
        public Ability nextAbility = null;

        // конструкторы
        public Ability() : base() { }
        public Ability(int heroId)
        {
            this.heroId = heroId;
        }

        /// <summary>
        /// lvl already includes item bonuses: lvl 5 with items of adl 1 and 2 gives 2.
        /// </summary>
        public int getLevel()
        {
            return lvl - calcAdditionalLevel();
        }

        // имя способности
        public string name
        {
            get { return AbilityProto.getAbilityTagName(protoId); }
        }

        public HintData HintData
        {
            get { return _hintData; }
        }

        public HeroData hero
        {
            get
            {
                // The cast with as yields null when the stored entry is not HeroData.
                if (heroId > 0)
                    return GameData.heroes.Get(heroId) as HeroData;

                return GameData.hero;
            }
        }

        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "hint" && fieldValue != null)
            {
                _parseHints(fieldValue);
                return true;
            }
            else if (fieldName == "aditm" && fieldValue is List<HeroAbilityItemProtocolModel>)
            {
                List<HeroAbilityItemProtocolModel> aditms = fieldValue as List<HeroAbilityItemProtocolModel>;
                abilityItems = new List<AbilityItem>(aditms.Count);
                foreach (HeroAbilityItemProtocolModel m in aditms)
                {
                    AbilityItem ai = new AbilityItem();
                    ai.parse(m);
                    abilityItems.Add(ai);
                }

                return true;
            }
            // Returning true marks the field as handled; other fields go to the base parser.
            return base._parseElement(fieldName, fieldValue);
        }

        protected virtual void _parseHints(object obj)
        {
            Dictionary<String, object> dict = GetHints(obj);
            // When no hint dictionary is found, existing hint data stays untouched.
            if (dict == null)
                return;

            var ahints = HintHelper.parseHints(dict);
            setAbilityHints(ahints);
        }

        public void resetHints()
        {
            _hintData = null;
            nextAbility = null;
        }

        public void setAbilityHints(Dictionary<string, object> abilHints)
        {
            // The same HintData instance is reused on later calls; only resetHints or clear drop
            // it.
            if (_hintData == null)
                _hintData = new HintData();
            _hintData.setData(abilHints);
        }

        public void setAbilityHints(Dictionary<string, ObjectValue> protoHints)
        {
            setAbilityHints(ObjectValue.convertHintData(protoHints));
        }

        public bool hasAdditional()
        {
            return calcAdditionalLevel() > 0;
        }

        public int calcAdditionalLevel()
        {
            int al = 0;

            if (abilityItems != null)
                foreach (AbilityItem item in abilityItems)
                    al += item.adl;

            return al;
        }

        /// <summary>
        /// Level, item and counter values are reset, but protoId, heroId and isMaster are kept.
        /// </summary>
        public void clear()
        {
            lvl = 0;
            abilityItems = null;
            mn = 0;
            amn = 0;
            mnb = 0;
            resetHints();
        }
        
        public void copy(Ability ability)
        {
            lvl = ability.lvl;
            if (ability.abilityItems != null)
            {
                // The list is new, but it holds the same AbilityItem objects as the source. Hints,
                // protoId and heroId are not copied.
                abilityItems = new List<AbilityItem>(ability.abilityItems.Count);
                foreach (AbilityItem item in ability.abilityItems)
                    abilityItems.Add(item);
            }
            else
            {
                abilityItems = null;
            }
            mn = ability.mn;
            amn = ability.amn;
            mnb = ability.mnb;
        }
        
        /// <summary>
        /// Returns a new Ability with no hint data. When a source is given, its heroId and protoId
        /// replace the arguments, so the arguments matter only for a null source.
        /// </summary>
        public static Ability copy(Ability ability, int protoId, int heroId)
        {
            Ability nextAbility = new Ability();
            nextAbility.heroId = heroId;
            nextAbility.protoId = protoId;

            if (ability != null)
            {
                nextAbility.heroId = ability.heroId;
                nextAbility.protoId = ability.protoId;
                nextAbility.copy(ability);
            }

            return nextAbility;
        }

        /// <summary>
        /// Returns an empty string when protoId is not positive or no prototype is found; otherwise
        /// the colored name is followed by the parsed hint.
        /// </summary>
        public string buildHintText(uint color)
        {
            string hint = string.Empty;

            if (protoId > 0)
            {
                AbilityProto abilProto = GameData.abilityProto(protoId);

                if (abilProto != null)
                    hint = Gui.FormattedText.getColored(TextManager.Singleton.ParseAndFormat(abilProto.name), color);

                if (abilProto != null && !string.IsNullOrEmpty(abilProto.hint))
                {
                    string aname = TextManager.Singleton.ParseAndFormat(abilProto.hint, (string name, ref string val, ref bool res) =>
                    {
                        // Resolves each context parameter in the hint text from the prototype,
                        // this ability, the global hero and the hint data.
                        Gui.AbilTextsHelper.OnContextParam(name, ref val, ref res, abilProto, this, GameData.hero,
                            HintData, abilProto.hints, color);
                    });

                    // фикс переносов строк после знака процента
                    aname = aname.Replace("%", "<nbsp0>%");
                    // Binds a plus sign to the text after it.
                    aname = aname.Replace("+", "+<nbsp0>");

                    hint = hint + "<nbsp0>: " + aname;
                }
            }

            return hint;
        }
    }

    public class AbilityItem : AbstractData
    {
        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public int t;

        [PropertyBinder]
        public int adl;


        // конструкторы
        public AbilityItem() : base() { }

        // имя
        public string name
        {
            get
            {
                // t selects the lookup: 2 uses item prototypes, 6 cars and 5 collections. Any
                // other value, or a non-positive id, gives an empty name.
                if (id > 0 && t > 0)
                {
                    switch(t)
                    {
                        case 2:
                        {
                            ItemProto proto = GameData.getItemProto(id);
                            return proto != null 
                                ? proto.name
                                : string.Empty;
                        }
                        
                        case 6:
                        {
                            CarProto proto = GameData.getCar(id);
                            return proto != null 
                                ? proto.name
                                : string.Empty;                        
                        }
                        
                        case 5:
                        {
                            CollectionPrototype proto = GameData.getCollection(id);
                            return proto != null 
                                ? proto.name
                                : string.Empty;                              
                        }
                    }
                }
                
                return string.Empty;
            }
        }
    }
}
