/*
 * Holds one ability's definition as parsed from data. The base parser fills the bound fields, and
 * parse then adds an optional hints block read from the same XML node. The numeric id becomes
 * localization tag keys. The usage value decides which kind of owner the ability belongs to.
 * reqClass and reqSex are bit masks that checkRequirements tests against a hero and that
 * reqClassNames turns into display text through TextManager and GameData.
 */
using System.Collections.Generic;

using Common;
using static Config;

namespace Logic
{
    /// <summary>
    /// Прототип способности
    /// </summary>
    public class AbilityProto : AbstractData
    {
        public const string NONE = "";
        public const string TALENT = "talent";
        public const string ATHLETICS = "athletics";
        public const string AGILITY = "agility";
        public const string STAMINA = "stamina";
        public const string KUNG_FU = "kung_fu";
        public const string FENCING = "fencing";
        public const string HERCULES = "hercules";
        public const string SNIPER = "sniper";
        public const string RAGE = "rage";
        public const string THICK_SKIN = "thick_skin";
        public const string ARMOR = "armor";
        public const string BLOCK = "block";
        public const string AVENGER = "avenger";
        public const string UNTOUCH = "untouch";
        public const string DOUBLEHIT = "doublehit";
        public const string FAST_KICK = "fast_kick";
        public const string DRAGON_FLY = "dragon_fly";
        public const string UPPERCUT = "uppercut";
        public const string ADD_TURN = "add_turn";
        public const string DISARM = "disarm";
        public const string SABOTAGE = "sabotage";
        public const string HEAL = "heal";
        public const string FULL_HEAL = "full_heal";
        public const string PETKILLER = "petKiller";
        public const string VAMP = "vamp";
        public const string HYPNOSIS = "hypnosis";
        public const string HUNTSMAN = "huntsman";
        public const string ROBOTICS = "robotics";
        public const string PET_POISON = "pet_poison";
        public const string FOOTBALL = "football";
        public const string HOUSEWIFE = "housewife";
        public const string RESTYLE = "restyle";
        public const string LIGHTNING = "lightning";
        public const string CURSE = "curse";
        public const string DIRT = "dirt";
        public const string STARFALL = "starfall";
        public const string HARDROCK = "hardrock";
        public const string HELL_RIDER = "hell_rider";
        public const string BOSS_CALL = "boss_call";
        public const string AIRSTRIKE = "airstrike";
        public const string RESURRECT = "resurrect";
        public const string FIRE_POWER = "firePower";
        public const string LIGHT_POWER = "light_power";
        public const string STUN_PUMPKIN = "pump";

        /// <summary>
        /// WPN_CURSE has the same string value as CURSE, so a plain string comparison cannot tell
        /// the two apart.
        /// </summary>
        public const string WPN_PET_PEE = "pee";
        public const string WPN_BURNING = "burning";
        public const string WPN_WEAKNESS = "weakness";
        public const string WPN_CURSE = "curse";
        public const string WPN_PARALYSIS = "paralysis";
        public const string WPN_POISON = "poison";
        public const string WPN_SLEEP = "sleep";
        public const string WPN_BLEEDING = "bleeding";
        public const string WPN_FREEZING = "freezing";
        public const string WPN_STUN = "stun";
        public const string WPN_STRADI = "stradi";
        public const string WPN_SURPRIZE = "surprise";
        public const string WPN_MANA_STEAL = "mana";
        public const string WPN_DARK_POWER = "dark_power";
        public const string WPN_DRAIN = "drain";

        public const string PET_HEALING = "healing";
        public const string PET_INSPIRE = "inspire";
        public const string PET_HELL_RAM = "hell_ram";
        public const string PET_JUMP = "jump";
        public const string PET_SCREAM = "scream";
        public const string PET_CHAINSAW = "chainsaw";
        public const string PET_ZOMBIE_BALST = "zblast";
        public const string PET_POISON_SPIT = "poisonspit";
        public const string PET_COCOON = "cocoon";
        public const string PET_CROP = "crop";
        public const string PET_BICKERING = "bickering";
        public const string PET_APE_FOOTS = "ape_foots";
        public const string PET_ULTRASOUND = "ultrasound";
        public const string PET_HYPNOWAVE = "hypnowave";
        public const string PET_DEATH_RAY = "death_ray";
        public const string PET_MEGASOUND = "megasound";
        public const string PET_DJ_REPAIR = "repair";
        public const string PET_SHOCK = "shock";
        public const string PET_JAW = "jaw";
        public const string PET_REGENERATION = "regen";
        public const string PET_INFECTION = "infestation";
        public const string PET_ACID_BOMB = "acid_bomb";
        public const string PET_VAMPIRIZM = "vampir";
        public const string PET_GRAVE = "grave";
        public const string PET_OIL_DIRTY = "oilDirty";
        public const string PET_OIL_ARMOR = "oilArmor";
        public const string PET_OIL_HEAL = "oilHeal";
        public const string PET_CAT_NANO = "robcNano";
        public const string PET_DRACULA_GHOST = "dukeGhost";
        public const string PET_DRACULA_HEAL = "dukeHeal";
        public const string PET_GIRL_INSPIRATION = "rgirl_inspiration";
        public const string PET_GIRL_RAY = "rgirl_ray";
        public const string PET_GIRL_DISARM = "rgirl_disarm";
        public const string PET_GIRL_SHIELD = "rgirl_armor";

        public const string NPC_BANKER_BETON = "beton";
        public const string NPC_BANKER_CLOUD = "cloud";
        public const string NPC_BANKER_MONEY_SMELL = "moneysmell";
        public const string NPC_ROBOT_MEGASOUND = "npcSndwave";
        public const string NPC_ROBOT_ELECTROSHOCK = "npcShock";
        public const string NPC_ROBOT_REPAIR = "npcRepair";
        public const string NPC_JACK_HELL_PUMP = "hellPump";
        public const string NPC_JACK_NIGHTMARE = "nighmare";
        public const string NPC_JACK_DEATH_BREATH = "deathBr";

        /// <summary>
        /// Values start at 1, so a default (zero) usage makes every is*Use check return false.
        /// </summary>
        public enum eUsage
        {
            USAGE_NATIVE        = 1,
            USAGE_ACQUIRABLE    = 2,
            USAGE_PETS          = 3,
            USAGE_WEAPONS       = 4
        }

        /// <summary>
        /// These are bit flags that checkRequirements ORs together; REQ_OK (0) means no check
        /// failed. In the shown code checkRequirements sets only REQ_CLASS, REQ_SEX or REQ_UNKNOWN,
        /// and reqLevel is not compared there.
        /// </summary>
        public const int    REQ_OK     = 0x00;
        public const int    REQ_LEVEL  = 0x01;
        public const int    REQ_CLASS  = 0x02;
        public const int    REQ_SEX    = 0x04;
        public const int    REQ_UNKNOWN= 0x08;

        [PropertyBinder] public int         id;
        [PropertyBinder] public string      shortName;
        /// <summary>
        /// reqClass is a mask where class number c is bit (1 &lt;&lt; c), and 0 allows any class;
        /// reqSex is tested the same way against 1 &lt;&lt; hero.sex.
        /// </summary>
        [PropertyBinder] public int         reqClass;
        [PropertyBinder] public int         reqLevel;
        [PropertyBinder] public int         reqSex;
        [PropertyBinder] public bool        passive;
        [PropertyBinder] public eUsage      usage;
        [PropertyBinder] public int         maxLevel;

        /// <summary>
        /// Set only by parse, and only when the XML node yields hints data; otherwise it keeps its
        /// previous value, which may be null.
        /// </summary>
        public          HintData            hints;



        public AbilityProto()
        {
        }

        /// <summary>
        /// Builds a localization key, not the text itself: id 42 gives "TBL_ABILITY_000042_NAME".
        /// An id of 0 or below gives an empty string, and ids above six digits simply print longer.
        /// </summary>
        public static string getAbilityTagName( int id )
        {
            return (id > 0) ? string.Format("TBL_ABILITY_{0:D6}_NAME", id) : string.Empty;
        }

        /// <summary>
        /// Returns the tag key from getAbilityTagName, which callers still have to pass to the text
        /// manager; desc, hint, buffName and buffHint below work the same way.
        /// </summary>
        public string name
        {
            get { return getAbilityTagName(id); }
        }

        public static string getAbilityTagDesc( int id )
        {
            return (id > 0) ? string.Format("TBL_ABILITY_{0:D6}_DESCRIPTION", id) : string.Empty;
        }

        public string desc
        {
            get { return getAbilityTagDesc(id); }
        }

        public static string getAbilityTagHint( int id )
        {
            return (id > 0) ? string.Format("TBL_ABILITY_{0:D6}_HINT", id) : string.Empty;
        }

        public string hint
        {
            get { return getAbilityTagHint(id); }
        }

        public static string getAbilityTagBuffName(int id)
        {
            return (id > 0) ? string.Format("TBL_ABILITY_{0:D6}_BUFF_NAME", id) : string.Empty;
        }

        public string buffName
        {
            get { return getAbilityTagBuffName(id); }
        }

        public static string getAbilityTagBuffHint(int id)
        {
            return (id > 0) ? string.Format("TBL_ABILITY_{0:D6}_BUFF_HINT", id) : string.Empty;
        }

        public string buffHint
        {
            get { return getAbilityTagBuffHint(id); }
        }

        public override int getId() { return id; }

        public bool isWeaponUse()
        {
            return (usage == eUsage.USAGE_WEAPONS);
        }

        public bool isPetUse()
        {
            return (usage == eUsage.USAGE_PETS);
        }

        public bool isNativeUse()
        {
            return (usage == eUsage.USAGE_NATIVE);
        }

        public bool isHeroUse()
        {
            return (usage == eUsage.USAGE_ACQUIRABLE);
        }

        /// <summary>
        /// Both native and acquirable abilities count as fighter abilities; pet and weapon
        /// abilities do not.
        /// </summary>
        public bool isFighterUse()
        {
            return (isHeroUse() || isNativeUse());
        }

        /// <summary>
        /// The base parse runs first so bound fields are set before hints are read, and its result
        /// is ignored because this method always returns true. Only an XmlNode input is scanned for
        /// hints; other input types get the base parse alone.
        /// </summary>
        public override bool parse( object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown )
        {
            base.parse(obj, notifyChanges, ignoreTargetInlines, warningUnknown);

            if (obj is System.Xml.XmlNode)
            {
                System.Xml.XmlNode ownerNode = (System.Xml.XmlNode)obj;
                Dictionary<string, object> hintsData = HintHelper.parseHints(ownerNode);
                if (hintsData != null)
                {
                    hints = new HintData();
                    hints.setData(hintsData);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a label key, not translated text.
        /// </summary>
        public string typeName()
        {
            return (passive) ? "HINT_LABEL_ABILITY_PASSIVE" : "HINT_LABEL_ABILITY_ACTIVE";
        }

        /// <summary>
        /// Compares reqSex as a plain value: exactly 1 gives the boy label and 2 the girl label.
        /// Every other value, including 0 and 3, falls through to LABEL_ANY.
        /// </summary>
        public string reqSexNames()
        {
            switch (reqSex)
            {
                case 1:
                    return TextManager.Singleton.ParseAndFormat("LABEL_BOY");

                case 2:
                    return TextManager.Singleton.ParseAndFormat("LABEL_GIRL");
            }

            return TextManager.Singleton.ParseAndFormat("LABEL_ANY");
        }

        /// <summary>
        /// Zero means no restriction and yields LABEL_ANY without looking at any class data.
        /// </summary>
        public string reqClassNames()
        {
            if (reqClass == 0)
                return TextManager.Singleton.ParseAndFormat("LABEL_ANY");

            // Collects the localized names of matching classes separated by ", ". If no scanned
            // class matches, the result is an empty string rather than LABEL_ANY.
            string str = string.Empty;

            // Only Rock through Club are scanned; bits outside that range never appear in the
            // text.
            for (HeroStyle c = HeroStyle.Rock; c <= HeroStyle.Club; c++)
            {
                // A class number with no GameData entry is skipped even when its bit is set.
                HeroClassData _hcd = GameData.getClass((int) c);
                if (_hcd != null)
                {
                    if ((reqClass & (1 << ((int) c))) != 0)
                    {
                        if (!string.IsNullOrEmpty(str))
                            str += ", ";

                        str += TextManager.Singleton.ParseAndFormat(_hcd.name);
                    }
                }
            }

            return str;
        }

        /// <summary>
        /// Returns a set of REQ_* flags. A null hero or a hero with class None returns REQ_UNKNOWN
        /// alone, before any other test runs.
        /// </summary>
        public int checkRequirements(HeroData hero)
        {
            if (hero == null || hero.classID == (int)HeroStyle.None)
                return REQ_UNKNOWN;

            int     iRet = REQ_OK;

            // Example: reqClass 0x06 allows classes 1 and 2; a hero of class 3 gives (1 << 3) & 6
            // == 0, so REQ_CLASS is set. If the sex test also fails, the result is 0x02 | 0x04 =
            // 0x06.
            if (reqClass > 0 && (((1 << hero.classID) & reqClass) == 0))
                iRet |= REQ_CLASS;

            if (reqSex > 0 && (((1 << hero.sex) & reqSex) == 0))
                iRet |= REQ_SEX;

            return iRet;
        }

        /// <summary>
        /// Prefixes the texture folder onto the name; the instance overload passes shortName, so
        /// the image file must be named after it.
        /// </summary>
        public static string getAbilityImageId(string imageName)
        {
            return "textures/abilities/" + imageName;
        }

        public string getAbilityImageId()
        {
            return getAbilityImageId(shortName);
        }
    }
}
