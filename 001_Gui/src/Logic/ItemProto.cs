/*
 * Defines item prototype records and item instance classes for several item kinds, plus a factory
 * that picks the prototype subclass from a type name. ItemProto holds the shared fields, builds
 * localisation keys from the numeric id, checks a hero against level and class bitmasks, and
 * applies shop prices. Each prototype subclass limits isValidData to its own item type, and some
 * of them turn off the class check. The instance classes derive from Item; they turn protocol
 * models into nested objects while parsing and build colored before/after upgrade text by
 * comparing themselves with a previous instance. Hint dictionaries read during parsing are split
 * into sub-hints that later supply values to that text.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Common;
using Logic.ProtocolModels;
using Object = UnityEngine.Object;

namespace Logic
{
    public class ItemProto : AbstractData, IItemPrice
    {
        /// <summary>
        /// Matched as a prefix by isMilk, while ABSORBENT and EXP_BLOCKER must equal shortName
        /// exactly.
        /// </summary>
        public const string MILK = "milk";
        public const string ABSORBENT = "stima_abs";
        public const string EXP_BLOCKER = "exp_block";
        /// <summary>
        /// REQ_OK is the empty mask and the other values are single bits. checkRequirements ORs
        /// them together, so one result can report several failures at once, e.g. REQ_LEVEL |
        /// REQ_CLASS = 3.
        /// </summary>
        public const int REQ_OK         = 0;
        public const int REQ_LEVEL      = 1 << 0;
        public const int REQ_CLASS      = 1 << 1;
        public const int REQ_UNKNOWN    = 1 << 2;
        public const int REQ_HERO_LEVEL = 1 << 3;

        /// <summary>
        /// Requirement flags of checkRequirements as an enum.
        /// </summary>
        public enum ReqKind
        {
            /// <summary>
            /// Reuses the constant's value, so casting a checkRequirements result bit to ReqKind
            /// gives the matching member.
            /// </summary>
            REQ_LEVEL = ItemProto.REQ_LEVEL
        }

        [PropertyBinder] public int id;
        [PropertyBinder] public string shortName;
        [PropertyBinder] public GameEnum.eItems type;
        [PropertyBinder] public string resId;
        [PropertyBinder] public int cost;
        [PropertyBinder] public int stars;
        [PropertyBinder] public int reals;
        [PropertyBinder] public int ads1;
        [PropertyBinder] public int ads2;
        [PropertyBinder] public int ads3;
        [PropertyBinder] public int lifeTime;
        /// <summary>
        /// Gates the single-argument initCustomPrice: when false, shop prices are not copied into
        /// cost and the other price fields.
        /// </summary>
        [PropertyBinder] public bool customPrice;
        [PropertyBinder] public bool shop;
        [PropertyBinder] public bool upgradable;
        [PropertyBinder] public bool canStack;
        [PropertyBinder] public bool stackUpgradable;
        [PropertyBinder] public bool superPrize;
        [PropertyBinder] public int startSell;
        [PropertyBinder] public int endSell;
        [PropertyBinder] public int reqCls;
        [PropertyBinder] public int reqLvl;
        /// <summary>
        /// Set only by parse when the XML node yields hint data; it stays null for items without
        /// hints, so readers must check it.
        /// </summary>
        public HintData hints;
        public bool     promo;
        [PropertyBinder] public bool petAccessory;
        [PropertyBinder] public bool artifact;
        /// <summary>
        /// Filled by initCustomPrice only from a matching, non-empty alternative price; otherwise
        /// it keeps its earlier value.
        /// </summary>
        public CustomPrice altPrice;

        public ItemProto()
        {
        }

        /// <summary>
        /// The price fields are exposed through explicit interface members, so these getters are
        /// reachable only through an IItemPrice reference.
        /// </summary>
        int IItemPrice.Money()
        {
            return cost;
        }

        int IItemPrice.Stars()
        {
            return stars;
        }

        int IItemPrice.Reals()
        {
            return reals;
        }

        int IItemPrice.Ads1()
        {
            return ads1;
        }

        int IItemPrice.Ads2()
        {
            return ads2;
        }

        int IItemPrice.Ads3()
        {
            return ads3;
        }

        /// <summary>
        /// Maps the type name from the data source to the prototype subclass that parses it. The
        /// match is case-sensitive and exact, and any other name returns null, so callers must skip
        /// or report that entry.
        /// </summary>
        public static ItemProto createItemPrototype( string typeName)
        {
            switch(typeName)
            {
                case "Weapon":
                    return new WeaponProto();
                case "Card":
                    return new CardProto();
                case "StudioItem":
                    return new StudioItemProto();
                case "Stimulator":
                    return new StimProto();
                case "Pet":
                    return new PetProto();
                case "Present":
                    return new PresentProto();
                case "Amulet":
                    return new AmuletProto();
                case "ClubItem":
                    return new ClubItemProto();
                case "QuestItem":
                    return new QuestItemProto();
                case "Bag":
                    return new BagProto();
                case "PandoraBox":
                    return new PandoraBoxProto();
                case "ChargeItem":
                    return new ChargeItemProto();
                default:
                    return null;
            }
        }

        public  override int getId()
        {
            return id;
        }

        public HintData Hints
        {
            get
            {
                return hints;
            }
        }

        public static string getItemTagName(int id)
        {
            // Builds a localisation key with the id zero-padded to six digits, e.g. id 42 gives
            // "TBL_ITEM_000042_NAME". Ids of zero or below give an empty string instead of a key.
            return id > 0 ? string.Format("TBL_ITEM_{0:D6}_NAME", id) : string.Empty;
        }

        public static string getItemTagDesc(int id)
        {
            return id > 0 ? string.Format("TBL_ITEM_{0:D6}_DESCRIPTION", id) : string.Empty;
        }

        public static string getItemTagHint(int id)
        {
            return id > 0 ? string.Format("TBL_ITEM_{0:D6}_HINT", id) : string.Empty;
        }

        public static string getItemTagShortHint(int id)
        {
            return id > 0 ? string.Format("TBL_ITEM_{0:D6}_SHORT_HINT", id) : string.Empty;
        }

        /// <summary>
        /// name, desc, hint and shortHint return text-table keys rather than display text, so
        /// callers pass them through TextManager.
        /// </summary>
        public string name
        {
            get { return getItemTagName(id); }
        }

        public string desc
        {
            get { return getItemTagDesc(id); }
        }

        public string hint
        {
            get { return getItemTagHint(id); }
        }

        public string shortHint
        {
            get { return getItemTagShortHint(id); }
        }


        /// <summary>
        /// Tells the UI whether this prototype shows a class restriction; subclasses that skip the
        /// class check return false.
        /// </summary>
        public virtual bool isClassUseRestriction()
        {
            return true;
        }

        /// <summary>
        /// Returns localized text for "any class" when reqCls is 0. Otherwise it walks the
        /// HeroStyle values from Rock up to the numeric value 4 and tests bit (1 &lt;&lt; value) of
        /// reqCls for each one. Classes whose data is missing are skipped even when their bit is
        /// set, and the names that remain are joined with ", ".
        /// </summary>
        public string reqClassNames()
        {
            if (reqCls == 0)
                return TextManager.Singleton.ParseAndFormat("LABEL_ANY");

            string result = string.Empty;
            for (HeroStyle cls = HeroStyle.Rock; (int)cls <= 4; ++cls)
            {
                HeroClassData cdata = GameData.getClass((int)cls);
                if (cdata != null && (reqCls & (1 << (int) cls)) != 0)
                {
                    if (!string.IsNullOrEmpty(result))
                        result += ", ";
                    result += TextManager.Singleton.ParseAndFormat(cdata.name);
                }
            }

            return result;
        }

        /// <summary>
        /// Artifact takes priority over pet accessory, and only when neither flag is set does the
        /// label come from the item type enum's name.
        /// </summary>
        public virtual string typeName
        {
            get
            {
                if(artifact)
                    return TextManager.Singleton.GetText("LABEL_ITEM_ARTIFACT");
                else if(petAccessory)
                    return TextManager.Singleton.GetText("LABEL_PET_ACCESSORY");
                return TextManager.Singleton.GetText(GameEnum.eItems_Name(type));
            }
        }

        public virtual string typeNameShort
        {
            get { return GameEnum.eItems_Name(type); }
        }

        /// <summary>
        /// Runs the base parse first so that the bound fields are filled. Then, only for XML input,
        /// it replaces hints when HintHelper finds hint data. It returns true whatever the base
        /// parse returned.
        /// </summary>
        public override bool parse(object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown)
        {
            base.parse(obj, notifyChanges, ignoreTargetInlines, warningUnknown);

            if (obj is XmlNode)
            {
                Dictionary<string, object> hintsData = HintHelper.parseHints(obj as XmlNode);
                if (hintsData != null)
                {
                    hints = new HintData();
                    hints.setData(hintsData);
                }
            }

            return true;
        }

        public bool isAbsorbent()
        {
            return shortName == ABSORBENT;
        }

        public bool isMilk()
        {
            return shortName.StartsWith(MILK);
        }

        public bool isExpBlocker()
        {
            return shortName == EXP_BLOCKER;
        }

        /// <summary>
        /// A null hero, or a hero with classID 0, returns REQ_UNKNOWN alone and no other test runs.
        /// Otherwise the level, class and instance checks are ORed together. Example: reqLvl 10,
        /// hero level 8 and a class mismatch give REQ_LEVEL | REQ_CLASS = 3, and a given item can
        /// add its own bits such as REQ_HERO_LEVEL.
        /// </summary>
        public int checkRequirements(HeroData hero, Item item)
        {
            if (hero == null || hero.classID == 0)
                return REQ_UNKNOWN;

            int result = REQ_OK;
            // A reqLvl of 0 or below means there is no level requirement.
            if (reqLvl > 0 && hero.lvl < reqLvl)
                result |= REQ_LEVEL;

            if (!_checkClassRequirements(hero))
                result |= REQ_CLASS;

            if(item != null)
            {
                result |= item.checkRequirements(hero);
            }
            
            return result;
        }

        /// <summary>
        /// reqCls is a bitmask indexed by class id, and 0 means any class. Example: classID 2 gives
        /// bit 4, which matches reqCls 6 (bits 2 and 4) but not reqCls 2.
        /// </summary>
        protected virtual bool _checkClassRequirements(HeroData hero)
        {
            if (reqCls == 0)
                return true;

            int cls = 1 << hero.classID;
            return (cls & reqCls) != 0;
        }

        public void initCustomPrice(ShopData item)
        {
            initCustomPrice(item, true);
        }

        /// <summary>
        /// The condition reduces to "!checkCustom || customPrice". Prices are copied and change
        /// listeners are notified only when the ShopData id equals this prototype's id, so a null
        /// or mismatched entry changes nothing.
        /// </summary>
        public void initCustomPrice(ShopData item, bool checkCustom)
        {
            if (!checkCustom || (checkCustom && customPrice) )
            {
                if (item != null && item.id == id)
                {
                    cost = item.money;
                    stars = item.stars;
                    reals = item.reals;
                    ads1 = item.ads1;
                    ads2 = item.ads2;
                    ads3 = item.ads3;
                    notify();
                }
            }

            // This part runs even when the price copy above was skipped: a matching shop entry
            // with a non-empty alternative price always sets altPrice.
            if (item != null && item.id == id)
            {
                if (item.alternative != null && !item.alternative.isEmpty())
                {
                    altPrice = item.alternative;
                }
            }
        }

        /// <summary>
        /// Prefixes the texture folder, e.g. "sword" gives "textures/items/sword"; the result has
        /// no file extension.
        /// </summary>
        public static string getItemImageId(string imageName)
        {
            return "textures/items/" + imageName;
        }

        public string getItemImageId()
        {
            return getItemImageId(resId);
        }
    }

    //----------------------------------------------------------------
    

    public class PandoraBox : Item
    {
        // time creation
        [PropertyBinder] public int tc;
        // milliseconds maximal lifetime
        [PropertyBinder] public int mx;
        // count milliseconds until next time for recover
        [PropertyBinder] public int ntm;
        // recover time for uses
        [PropertyBinder] public int rtm;
        // count pandora boxes in content
        [PropertyBinder] public int ctnt;
        // pandora boxes roll price
        [PropertyBinder] public CustomPrice rollPrice;
        // positions of changeble pandora boxes
        [PropertyBinder] public int[] ctpos;
        // counter of rolling
        [PropertyBinder] public int rlnum;

        /// <summary>
        /// Passes the fixed item type to the Item base so each instance is tagged as a Pandora box.
        /// </summary>
        public PandoraBox():base(GameEnum.eItems.ITEM_PANDORA_BOX)
        {
        }
        
        /// <summary>
        /// Handles the "rl" field when it holds a CustomPriceProtocolModel by parsing it into a new
        /// CustomPrice, which replaces any earlier rollPrice. Every other field, or an "rl" value
        /// of another type, goes to the base parser.
        /// </summary>
        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "rl" && fieldValue != null && fieldValue is CustomPriceProtocolModel)
            {
                CustomPriceProtocolModel jmodel = fieldValue as CustomPriceProtocolModel;
                rollPrice = new CustomPrice();
                rollPrice.parse(jmodel, false);
                return true;
            }

            return base._parseElement(fieldName, fieldValue);
        }
    }

    //----------------------------------------------------------------
    
    public class PandoraBoxProto : ItemProto
    {
        [PropertyBinder] public int restoreTime;
        [PropertyBinder] public int maxCount;
        [PropertyBinder] public int maxRegenCount;
        [PropertyBinder] public bool rare;
        [PropertyBinder] public bool selectableContent;
        [PropertyBinder] public bool hasContent;

        public PandoraBoxProto()
        {
        }

        /// <summary>
        /// The data counts as valid only when the bound type says Pandora box, so a record parsed
        /// by this class with another type is rejected.
        /// </summary>
        public override bool isValidData()
        {
            return type == GameEnum.eItems.ITEM_PANDORA_BOX;
        }
    }
    
    //----------------------------------------------------------------
    

    public class Pet : Item
    {
        // pet crit. chance
        [PropertyBinder] public int crit;
        // pet strength upgraded level
        [PropertyBinder] public int strLvl;
        // pet dexterity upgraded level
        [PropertyBinder] public int dexLvl;
        // pet vitality upgraded level
        [PropertyBinder] public int vitLvl;
        // pet abilities upgraded levels
        [PropertyBinder] public int abl1, abl2, abl3;

        [PropertyBinder] public int str;
        [PropertyBinder] public int dex;
        [PropertyBinder] public int vit;
        [PropertyBinder] public int strb;
        [PropertyBinder] public int dexb;
        [PropertyBinder] public int vitb;
        [PropertyBinder] public int exp;
        [PropertyBinder] public int expNext;

        public List<PetEffect> effects;

        /// <summary>
        /// Created up front so that parseHints can call setData on them without null checks; before
        /// any hints are parsed they stay empty.
        /// </summary>
        public HintData weaponHint = new HintData();
        public HintData wpnAbilityHint = new HintData();
        public HintData ability1Hint = new HintData();
        public HintData ability2Hint = new HintData();
        public HintData ability3Hint = new HintData();

        public Pet():base(GameEnum.eItems.ITEM_PET)
        {
        }

        /// <summary>
        /// Rebuilds effects from the "effects" list of protocol models, parsing each entry into its
        /// own PetEffect in list order. Parsing again replaces the whole list instead of merging
        /// it.
        /// </summary>
        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "effects" && fieldValue != null && fieldValue is List<PetEffectProtocolModel>)
            {
                List<PetEffectProtocolModel> jeffects = fieldValue as List<PetEffectProtocolModel>;
                effects = new List<PetEffect>(jeffects.Count);
                foreach (var jeffect in jeffects)
                {
                    PetEffect peffect = new PetEffect();
                    peffect.parse(jeffect, false);
                    effects.Add(peffect);
                }
                return true;
            }

            return base._parseElement(fieldName, fieldValue);
        }

        /// <summary>
        /// Stack-upgradable pets count only strLvl. Other pets add up all six upgrade levels, e.g.
        /// 2+1+0+3+0+0 gives 6. Without a prototype the result is 0.
        /// </summary>
        public override int getUpgradedLevel()
        {
            ItemProto iproto = proto;
            if (iproto != null)
            {
                if (iproto.stackUpgradable)
                    return strLvl;
                return strLvl + dexLvl + vitLvl + abl1 + abl2 + abl3;
            }

            return 0;
        }

        /// <summary>
        /// Adds REQ_HERO_LEVEL on top of the base result when the hero's level is below this pet's
        /// lvl. A null hero gets no extra bit here.
        /// </summary>
        public override int checkRequirements(HeroData hero)
        {
            int result = base.checkRequirements(hero);
            if (hero != null && hero.lvl < lvl)
                result |= ItemProto.REQ_HERO_LEVEL;
            return result;
        }

        /// <summary>
        /// Must run after base.parseHints, which sets hints. If no hints exist, the sub-hints keep
        /// their earlier content. wpnAbilityHint is read from weaponHint, so the "wpn" line has to
        /// come before the last line.
        /// </summary>
        public override void parseHints(object obj)
        {
            base.parseHints(obj);

            if (hints == null)
                return;

            weaponHint.setData( (Dictionary<string, object>) hints.getHint("wpn"));
            ability1Hint.setData( (Dictionary<string, object>) hints.getHint("abl1"));
            ability2Hint.setData( (Dictionary<string, object>) hints.getHint("abl2"));
            ability3Hint.setData( (Dictionary<string, object>) hints.getHint("abl3"));
            wpnAbilityHint.setData( (Dictionary<string, object>) weaponHint.getHint("abil"));
        }

        /// <summary>
        /// Maps a pet upgrade type to its stored level; upgrade types that are not pet upgrades
        /// return 0.
        /// </summary>
        public int getUpgradeLevel(GameEnum.eUpgrades type)
        {
            int val = 0;
            switch(type)
            {
                case GameEnum.eUpgrades.UPGRADE_PET_STRENGTH:
                    val = strLvl;
                    break;
                case GameEnum.eUpgrades.UPGRADE_PET_DEXTERITY:
                    val = dexLvl;
                    break;
                case GameEnum.eUpgrades.UPGRADE_PET_VITALITY:
                    val = vitLvl;
                    break;
                case GameEnum.eUpgrades.UPGRADE_PET_ABILITY1:
                    val = abl1;
                    break;
                case GameEnum.eUpgrades.UPGRADE_PET_ABILITY2:
                    val = abl2;
                    break;
                case GameEnum.eUpgrades.UPGRADE_PET_ABILITY3:
                    val = abl3;
                    break;
            }

            return val;
        }

        /// <summary>
        /// Builds text only when the prototype is a PetProto, prevItem is a Pet and updateType is
        /// between 1 and 7. Types 5 to 7 describe abilities 1 to 3, and types 2 to 4 describe
        /// strength, dexterity and vitality. Type 1 and every other case return an empty string.
        /// </summary>
        public override string getUpdateText(int updateType, ItemProto proto, Item prevItem, uint color, bool extended)
        {
            proto = proto ?? GameData.getItemProto(protoId);

            PetProto ppoto = proto as PetProto;
            Pet oldPet = prevItem as Pet;
            if (ppoto != null && updateType >= 1 && updateType <= 7 && oldPet != null)
            {
                switch(updateType)
                {
                    case 5:
                    {
                        AbilityProto aproto = GameData.abilityProto(ppoto.ability1);
                        return _getUpgradeAbilityHint(aproto, ability1Hint, abl1, color);
                    }
                    case 6:
                    {
                        AbilityProto aproto = GameData.abilityProto(ppoto.ability2);
                        return _getUpgradeAbilityHint(aproto, ability2Hint, abl2, color);
                    }
                    case 7:
                    {
                        AbilityProto aproto = GameData.abilityProto(ppoto.ability3);
                        return _getUpgradeAbilityHint(aproto, ability3Hint, abl3, color);
                    }

                    case 2:
                    {
                        // The old pet's stat without its bonus is shown first, then the new value
                        // in color inside parentheses. Example: old str 50 with strb 10 and new
                        // str 45 shows 40 followed by a colored (45).
                        string val = (oldPet.str - oldPet.strb).ToString() + Gui.FormattedText.getColored( "(<nbsp0>" + str + "<nbsp0>)", color);
                        return TextManager.Singleton.GetText("LABEL_STR") + "<nbsp0>: " + val;
                    }
                    case 3:
                    {
                        string val = (oldPet.dex - oldPet.dexb).ToString() + Gui.FormattedText.getColored( "(<nbsp0>" + dex + "<nbsp0>)", color);
                        return TextManager.Singleton.GetText("LABEL_DEX") + "<nbsp0>: " + val;
                    }
                    case 4:
                    {
                        string val = (oldPet.vit - oldPet.vitb).ToString() + Gui.FormattedText.getColored( "(<nbsp0>" + vit + "<nbsp0>)", color);
                        return TextManager.Singleton.GetText("LABEL_VIT") + "<nbsp0>: " + val;
                    }

                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null, not an empty string, when the ability prototype is missing, so a caller of
        /// getUpdateText can get null for types 5 to 7. The text is the colored ability name plus
        /// the level label, then the ability hint with placeholders filled from abilityHint.
        /// </summary>
        private string _getUpgradeAbilityHint(AbilityProto ability, HintData abilityHint, int ablId, uint color)
        {
            if (ability == null)
                return null;

            string hint = Gui.FormattedText.getColored(TextManager.Singleton.GetText(ability.name), color);
            hint = hint + " " + TextManager.Singleton.ParseAndFormat("LABEL_LVL_BRACES", ablId);

            if (ability.hint != null)
            {
                string ablHint = TextManager.Singleton.ParseAndFormat(ability.hint, (string key, ref string value, ref bool result) =>
                {
                    // Only keys that earlier resolvers left unresolved are looked up in the pet's
                    // ability hint data.
                    if (!result)
                        _OnContextParam(abilityHint, key, ref value, ref result);
                });
                // Adds a non-breaking marker after "+" and before "%" so the sign and the number
                // stay on one line.
                ablHint = ablHint.Replace("+", "+<nbsp0>");
                ablHint = ablHint.Replace("%", "<nbsp0>%");
                hint = hint + "<nbsp0>:\n" + ablHint;
            }

            return hint;
       }

        private static void _OnContextParam(HintData abilityHint, string key, ref string value, ref bool result)
        {
            result = HintHelper.ParseHintContext(key, abilityHint, null, false, 0, ref value);
        }

        /// <summary>
        /// Always returns seven slots, with 0 as the default. Stack-upgradable pets report only
        /// strLvl, at index 1. For other pets each index is cast to eUpgrades and read through
        /// getUpgradeLevel, so the slot order follows the enum's numeric values.
        /// </summary>
        public override List<int> getUpgradeMask()
        {
            List<int> mask = new List<int>();

            for (int i = 0; i < 7; i++)
                mask.Add(0);

            if (this.proto.stackUpgradable)
            {
                mask[1] = strLvl;
            } else
            {
                for (int i = 0; i < 7; i++)
                    mask[i] = getUpgradeLevel( (GameEnum.eUpgrades)i );
            }

            return mask;
        }
    }
    
    //----------------------------------------------------------------


    public class PetEffect : AbstractData
    {
        public const int TYPE_ITEM = 1;
        public const int TYPE_COLLECTION = 2;

        [PropertyBinder] public int id;
        [PropertyBinder] public int type;
        [PropertyBinder] public int lvl;

        public PetEffect()
        {

        }

        /// <summary>
        /// Returns an empty string for unknown types, unknown ids or ids with no text entry; the
        /// level suffix is added only when a name was found.
        /// </summary>
        public string buildText()
        {
            string itemName = string.Empty;
            
            switch(type)
            {
                case TYPE_ITEM:
                {
                    ItemProto item = GameData.getItemProto(id);
                    if (item != null && TextManager.Singleton.IsText(item.name))
                        itemName += TextManager.Singleton.GetText(item.name);

                    // Item effects show lvl minus one, so lvl 1 gets no suffix and lvl 3 shows
                    // "+2".
                    if (!string.IsNullOrEmpty(itemName) && lvl > 1)
                        itemName += " " + "+" + (lvl - 1);
                }
                    break;
                case TYPE_COLLECTION:
                {
                    CollectionPrototype coll = GameData.getCollection(id);
                    if (coll != null && TextManager.Singleton.IsText(coll.name))
                        itemName += TextManager.Singleton.GetText(coll.name);

                    // Collection effects show lvl as it is, so any lvl above 0 gets a suffix, e.g.
                    // lvl 1 shows "+1".
                    if (!string.IsNullOrEmpty(itemName) && lvl > 0)
                        itemName += " " + "+" + lvl;
                }
                    break;
            }

            return itemName;
        }
    }

    //----------------------------------------------------------------


    public class PetProto : ItemProto
    {
        public enum ePetType
        {
            ANIMAL,
            MONSTER,
            ROBOT
        }

        [PropertyBinder] public ePetType petType;
        [PropertyBinder] public int str;
        [PropertyBinder] public int dex;
        [PropertyBinder] public int vit;
        [PropertyBinder] public int crit;
        [PropertyBinder] public int ability1;
        [PropertyBinder] public int ability2;
        [PropertyBinder] public int ability3;
        [PropertyBinder] public int weapon;
        [PropertyBinder] public int protecting;
        [PropertyBinder] public int anger;
        [PropertyBinder] public int mind;
        [PropertyBinder] public int size;
        [PropertyBinder] public int speed;

        public HintData wpnAbilityHint;

        public PetProto()
        {
        }

        public override bool isValidData()
        {
            return type == GameEnum.eItems.ITEM_PET;
        }

        /// <summary>
        /// After the base parse, reads the nested "abil" entry inside the "wpn" hint.
        /// wpnAbilityHint is created only when both levels exist; otherwise it keeps its previous
        /// value or null.
        /// </summary>
        public override bool parse(object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown)
        {
            base.parse(obj, notifyChanges, ignoreTargetInlines, warningUnknown);
            if (hints != null)
            {
                object val = hints.getHint("wpn");
                if (val != null)
                {
                    val = HintData.getHint(val, "abil");
                    if (val != null)
                    {
                        wpnAbilityHint = new HintData();
                        wpnAbilityHint.setData( (Dictionary<string, object>)val );
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Pets ignore reqCls, so checkRequirements never sets REQ_CLASS for them.
        /// </summary>
        protected override bool _checkClassRequirements(HeroData hero)
        {
            return true;
        }

        public bool isMonster()
        {
            return petType == ePetType.MONSTER;
        }

        public bool isAnimal()
        {
            return petType == ePetType.ANIMAL;
        }

        public bool isRobot()
        {
            return petType == ePetType.ROBOT;
        }

        public override bool isClassUseRestriction()
        {
            return false;
        }

        /// <summary>
        /// Combines the localized "PET_UP" text with the pet kind in parentheses, e.g. "&lt;PET_UP
        /// text&gt; (&lt;animal text&gt;)". The untranslated "none" is used if petType matches no
        /// case.
        /// </summary>
        public override string typeName
        { 
            get
            {
                string ptype = "none";
                switch(petType)
                {
                    case ePetType.ANIMAL:
                        ptype = TextManager.Singleton.GetText("LABEL_HINT_PET_ANIMAL");
                        break;
                    case ePetType.MONSTER:
                        ptype = TextManager.Singleton.GetText("LABEL_HINT_PET_MONSTER");
                        break;
                    case ePetType.ROBOT:
                        ptype = TextManager.Singleton.GetText("LABEL_HINT_PET_ROBOT");
                        break;
                }

                return string.Format("{0} ({1})", TextManager.Singleton.GetText("PET_UP"), ptype);
            }
        }
    }

    //----------------------------------------------------------------
    

    public class Present : Item
    {
        public Present() : base(GameEnum.eItems.ITEM_PRESENT)
        {
        }
    }

    //----------------------------------------------------------------
    

    public class PresentProto : ItemProto
    {
        [PropertyBinder] public int openTime;
        [PropertyBinder] public bool isSafe;
        [PropertyBinder] public int key;

        public PresentProto()
        {
        }

        /// <summary>
        /// Accepted only when the bound type is the present item type.
        /// </summary>
        public override bool isValidData()
        {
            return type == GameEnum.eItems.ITEM_PRESENT;
        }
    }

    //----------------------------------------------------------------


    public class QuestItem : Item
    {
        public QuestItem() : base(GameEnum.eItems.ITEM_QUEST)
        {
        }

        /// <summary>
        /// Quest items can never be used or equipped, whatever the hero or the item excluded from
        /// the check.
        /// </summary>
        public override bool canUse()
        {
            return false;
        }

        public override bool canDress(HeroData hero, Item exclude)
        {
            return false;
        }
    }

    //----------------------------------------------------------------


    public class QuestItemProto : ItemProto
    {
        public QuestItemProto()
        {
        }

        /// <summary>
        /// Accepted only when the bound type is the quest item type.
        /// </summary>
        public override bool isValidData()
        {
            return type == GameEnum.eItems.ITEM_QUEST;
        }
    }

    //----------------------------------------------------------------
    

    public class StimProto : ItemProto
    {
        [PropertyBinder] public bool legal;
        [PropertyBinder] public int duration;
        [PropertyBinder] public int toxicMin;
        [PropertyBinder] public int toxicMax;

        public StimProto()
        {
        }

        /// <summary>
        /// Accepted only when the bound type is the stimulator item type.
        /// </summary>
        public override bool isValidData()
        {
            return type == GameEnum.eItems.ITEM_STIMULATOR;
        }

        /// <summary>
        /// Stimulators ignore reqCls and report no class restriction, so only the level and
        /// instance checks apply.
        /// </summary>
        protected override bool _checkClassRequirements(HeroData hero)
        {
            return true;
        }

        public override bool isClassUseRestriction()
        {
            return false;
        }
    }

    //----------------------------------------------------------------
    

    public class StudioItem : Item
    {
        [PropertyBinder] public int str;
        [PropertyBinder] public int dex;
        [PropertyBinder] public int vit;
        [PropertyBinder] public int talent;
        [PropertyBinder] public int money;

        public StudioItem() : base(GameEnum.eItems.ITEM_STUDIO)
        {
        }

        /// <summary>
        /// Beyond the base rules, a swap is allowed only when both items resolve to studio
        /// prototypes of the same category, e.g. a poster can replace only another poster.
        /// </summary>
        public override bool canSwap(HeroData hero, Item item)
        {
            if (base.canSwap(hero, item))
            {
                StudioItemProto swapiproto = GameData.getItemProto(item.protoId) as StudioItemProto;
                StudioItemProto siproto = GameData.getItemProto(protoId) as StudioItemProto;
                return swapiproto != null && siproto != null && swapiproto.category == siproto.category;
            }

            return false;
        }

        /// <summary>
        /// Handles only updateType 1 with a StudioItem as the previous item; all other calls return
        /// an empty string. The lines for safe capacity, then strength, dexterity, talent and
        /// vitality are joined with "&lt;br&gt;", and a stat line appears only when this item's new
        /// value is non-zero. Each line shows the old value, then the new value in color in
        /// parentheses.
        /// </summary>
        public override string getUpdateText(int updateType, ItemProto proto, Item prevItem, uint color, bool extended)
        {
            proto = proto ?? GameData.getItemProto(protoId);

            StudioItem oldsi = prevItem as StudioItem;
            StudioItemProto siproto = proto as StudioItemProto;
            if (proto != null && updateType == 1 && oldsi != null)
            {
                string hint = string.Empty;
                // siproto can be null while proto is not, for a prototype of another class. In
                // that case the safe line is skipped and the stat lines are still built.
                if (siproto != null && siproto.isSafe())
                {
                    string moneyVal = GameRender.FormatAsMoney(oldsi.money, 9) + Gui.FormattedText.getColored( "(" + GameRender.FormatAsMoney(money, 9) + ")", color);
                    hint += TextManager.Singleton.ParseAndFormat("HINT_SAFE_CAPACITY_LAB", moneyVal + GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, GameRender.IconSize.MEDIUM));
                }

                if (str != 0)
                {
                    string val = char2str(oldsi.str) + Gui.FormattedText.getColored( "(" + char2str(str) + ")", color);
                    if (!string.IsNullOrEmpty(hint))
                        hint += "<br>";
                    hint += TextManager.Singleton.GetText("LABEL_STR") + ": " + val;
                }

                if (dex != 0)
                {
                    string val = char2str(oldsi.dex) + Gui.FormattedText.getColored( "(" + char2str(dex) + ")", color);
                    if (!string.IsNullOrEmpty(hint))
                        hint += "<br>";
                    hint += TextManager.Singleton.GetText("LABEL_DEX") + ": " + val;
                }

                if (talent != 0)
                {
                    string val = char2str(oldsi.talent) + Gui.FormattedText.getColored( "(" + char2str(talent) + ")", color);
                    if (!string.IsNullOrEmpty(hint))
                        hint += "<br>";
                    hint += TextManager.Singleton.GetText("LABEL_TAL") + ": " + val;
                }

                if (vit != 0)
                {
                    string val = char2str(oldsi.vit) + Gui.FormattedText.getColored( "(" + char2str(vit) + ")", color);
                    if (!string.IsNullOrEmpty(hint))
                        hint += "<br>";
                    hint += TextManager.Singleton.GetText("LABEL_VIT") +": "+ val;
                }

                // Resolves placeholders in the prototype's hint from this item's hints and the
                // prototype's hints. Any placeholder that cannot be resolved becomes an empty
                // string instead of staying as raw text. The result is trimmed and appended only
                // if text remains.
                string extHint = TextManager.Singleton.ParseAndFormat(proto.hint, (string name, ref string val, ref bool res) =>
                {
                    if(HintHelper.ParseHintContext(name, hints, proto.Hints, color, ref val))
                        res = true;
                    else
                    {
                        val = string.Empty;
                        res = true;
                    }
                });
                extHint = TextHelper.trim(extHint);
                if (!string.IsNullOrEmpty(extHint))
                {
                    extHint = extHint.Replace("%", "<nbsp0>%");
                    extHint = extHint.Replace("+", "+<nbsp0>");
                    hint += "<br>" + extHint;
                }

                return hint;
            }

            return string.Empty;
        }
    }

    //----------------------------------------------------------------

    public class StudioItemProto : ItemProto
    {
        /// <summary>
        /// The numeric values are fixed explicitly and INVALID is 0, which is the default for an
        /// unset category.
        /// </summary>
        public enum eCategory
        {
            INVALID         = 0,
            ACCOUSTIC       = 1,
            INSTRUMENTS     = 2,
            FURNITURE       = 3,
            POSTER          = 4,
            SAFES           = 5,
            LUXURY          = 6
        }

        [PropertyBinder] public int slotType;
        [PropertyBinder] public eCategory category;
        [PropertyBinder] public int str;
        [PropertyBinder] public int dex;
        [PropertyBinder] public int vit;
        [PropertyBinder] public int tal;

        public StudioItemProto()
        {
        }

        public override bool isValidData()
        {
            return type == GameEnum.eItems.ITEM_STUDIO;
        }

        public bool isAccoustic()
        {
            return category == eCategory.ACCOUSTIC;
        }

        public bool isLuxury()
        {
            return category == StudioItemProto.eCategory.LUXURY;
        }

        public bool isSafe()
        {
            return category == StudioItemProto.eCategory.SAFES;
        }

        /// <summary>
        /// Studio items ignore reqCls, and isClassUseRestriction below tells the UI so.
        /// </summary>
        protected override bool _checkClassRequirements(HeroData hero)
        {
            return true;
        }

        public override bool isClassUseRestriction()
        {
            return false;
        }

        /// <summary>
        /// Returns a localized label for each known category; INVALID, or any value without a case,
        /// falls through to an empty string.
        /// </summary>
        public override string typeName
        {
            get
            {
                string type = string.Empty;
                switch(category)
                {
                    case eCategory.ACCOUSTIC:
                        return TextManager.Singleton.GetText("STUDIO_ACCOUSTIC");
                    case eCategory.INSTRUMENTS:
                        return TextManager.Singleton.GetText("STUDIO_INSTRUMENT");
                    case eCategory.FURNITURE:
                        return TextManager.Singleton.GetText("STUDIO_FURNITURE");
                    case eCategory.POSTER:
                        return TextManager.Singleton.GetText("STUDIO_POSTER");
                    case eCategory.SAFES:
                        return TextManager.Singleton.GetText("STUDIO_SAFE");
                    case eCategory.LUXURY:
                        return TextManager.Singleton.GetText("STUDIO_LUXURY");
                }

                return type;
            }
        }
    }
    
}
