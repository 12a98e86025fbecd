/*
 * Shared constants for the battle stream: the format version, item and unit type codes, command
 * and ability codes, and hit types, plus helpers that turn versions and codes into display text.
 * Commands and abilities share one numeric space, 1 to 28 for commands and 31 to 100 for
 * abilities. Because the two ranges do not overlap, commandToString and SerializeUtil.createCmd
 * can handle both in one switch. Serializers compare a stream's minor version against the
 * MinorVersion constants to decide which fields are present.
 */
using UnityEngine;

namespace BattleSerializer
{
    public class SerializeHelper {
#region BattleSerializerVersion
        /// <summary>
        /// Major version values are one lower than their names: MajorVersion_002 has the value 1.
        /// </summary>
        public const byte MajorVersion_001 = 0;
        public const byte MajorVersion_002 = 1;

        /// <summary>
        /// Minor versions rise by one per format change. Readers gate features with minorVersion
        /// &gt;= constant, so a new constant must be larger than every earlier one, and existing
        /// values must stay fixed for already written streams.
        /// </summary>
        public const byte MinorVersion_001 = 1;
        public const byte MinorVersion_002_BLOCK_DAMAGE = 2;
        public const byte MinorVersion_003_MULTI_HIT = 3;
        public const byte MinorVersion_004_BuffsDec = 4;
        public const byte MinorVersion_005_BuffLevel = 5;
        public const byte MinorVersion_006_BuffCaster = 6;
        public const byte MinorVersion_007_HitsList = 7;
        public const byte MinorVersion_008_ItemHints = 8;
        public const byte MinorVersion_009_WeaponEffect = 9;
        public const byte MinorVersion_010_BattleInfluence = 10;
        public const byte MinorVersion_011_shortEquip = 11;
        public const byte MinorVersion_012_intHp = 12;
        public const byte MinorVersion_013_ArenaId = 13;
        public const byte MinorVersion_014_AdScores = 14;
        public const byte MinorVersion_015_FixStats = 15;
        public const byte MinorVersion_016_RegionId = 16;
        public const byte MinorVersion_017_WeaponEffectId = 17;
        public const byte MinorVersion_018_NPCEquip = 18;
        public const byte MinorVersion_019_WarCoins = 19;
        public const byte MinorVersion_020_Localization = 20;
        public const byte MinorVersion_021_BattleBuffs = 21;
        public const byte MinorVersion_022_BattleReward = 22;
        public const byte MinorVersion_023_ExtendedPet = 23;
        public const byte MinorVersion_024_RewardWarCoins = 24;
        public const byte MinorVersion_025_NPCNameId = 25;
        public const byte MinorVersion_026_PetEffectsExt = 26;
        public const byte MinorVersion_027_HitOverflow = 27;
        public const byte MinorVersion_028_MaxHP = 28;
        public const byte MinorVersion_029_MassHitOverflow = 29;
        public const byte MinorVersion_030_EventCurrency = 30;
        public const byte MinorVersion_031_HeroBase2int = 31;
        public const byte MinorVersion_032_RemoveBuffExt = 32;
        public const byte MinorVersion_033_ItemEffects = 33;
        public const byte MinorVersion_034_ChangesExt = 34;
        public const byte MinorVersion_035_ArmoredDamageSupport = 35;
        public const byte MinorVersion_036_ChargedWeapon = 36;
        public const byte MinorVersion_037_NPCEquipSeed = 37;

        /// <summary>
        /// CurrentVersion formats the current pair as "Ver 1.37".
        /// </summary>
        public const byte CURRENT_MAJOR_VERSION = MajorVersion_002;

        public const byte CURRENT_MINOR_VERSION = MinorVersion_037_NPCEquipSeed;
#endregion //BattleSerializerVersion	

#region ITEMS
        /// <summary>
        /// Type byte that SerializeUtil.writeItem writes before each item body; ITEM_NONE stands
        /// for a null item.
        /// </summary>
        public const byte ITEM_NONE = 0;
        public const byte ITEM_WEAPON = 1;
        public const byte ITEM_PET = 2;
        public const byte ITEM_AMULET = 3;
#endregion

#region UNITS
        /// <summary>
        /// Type byte that SerializeUtil.writeUnit writes before each unit body; TYPE_NONE stands
        /// for a null unit.
        /// </summary>
        public const byte TYPE_NONE = 0;
        public const byte TYPE_HERO = 1;
        public const byte TYPE_PET = 2;
        public const byte TYPE_NPC = 3;
#endregion

#region COMMAND_TYPE
        /// <summary>
        /// Command codes, written as one byte ahead of each command. No constant uses 11, yet
        /// SerializeUtil.createCmd still maps 11, like any unlisted code from 1 to CMD_MAX, to a
        /// plain CommandSerializer.
        /// </summary>
        public const int CMD_NONE = 0;
        public const int CMD_IDLE = 1;
        public const int CMD_WIN = 2;
        public const int CMD_HIT = 3;
        public const int CMD_THROW = 4;
        public const int CMD_HIT_SECOND = 5;
        public const int CMD_MOVE_BACK = 6;
        public const int CMD_TRASH_WEAPON = 7;
        public const int CMD_TAKE_WEAPON = 8;
        public const int CMD_SUMMON_PET = 9;
        public const int CMD_DEAD = 10;
        public const int CMD_HIT_BACK = 12;
        public const int CMD_ABILITY = 13;
        public const int CMD_ANIMATION = 14;
        public const int CMD_HIT_BACK_MARKER = 15;
        public const int CMD_CHANGES = 16;
        public const int CMD_MANA_RESTORE_COM = 17;
        public const int CMD_ENTER_ARENA = 18;
        public const int CMD_LEAVE_ARENA = 19;
        public const int CMD_ALL_CHANGES = 20;
        public const int CMD_BUFF_ADDED = 21;
        public const int CMD_BUFF_REMOVED = 22;
        public const int CMD_BUFF_APPLIED = 23;
        public const int CMD_DEFROST = 24;
        public const int CMD_ADD_TURN = 25;
        public const int CMD_BUFF_EXTEND = 26;
        public const int CMD_ITEM_EFFECTS = 27;
        public const int CMD_TURN = 28;

        /// <summary>
        /// Upper bound of the command range that SerializeUtil.createCmd checks; it equals the last
        /// code, CMD_TURN, and has to be raised when a command is added above it.
        /// </summary>
        public const int CMD_MAX = 28;
#endregion

#region ABILITIES_TYPE
	    /// <summary>
	    /// ABIL_FIST and ABIL_FAST_KICK share 31, so either name reaches the same case in
	    /// commandToString and createCmd. Codes 29 and 30 fall in neither range and get no factory.
	    /// </summary>
	    public const int ABIL_FIST 			= 31;
    	public const int ABIL_FAST_KICK 	= 31;
        public const int ABIL_DRAGON_FLY    = 32;
        public const int ABIL_UPPERCUT      = 33;
        public const int ABIL_ADD_TURN      = 34;
        public const int ABIL_DISARM        = 35;
        public const int ABIL_SABOTAGE      = 36;
        public const int ABIL_HEAL          = 37;
        public const int ABIL_REANIMATION   = 38;
        public const int ABIL_PETKILLER     = 39;
        public const int ABIL_VAMPIRISM     = 40;
        public const int ABIL_HYPNOSIS      = 41;
        public const int ABIL_HUNTSMAN      = 42;
        public const int ABIL_ROBOTICS      = 43;
        public const int ABIL_PET_POISON    = 44;
        public const int ABIL_RESTLER       = 45;
        public const int ABIL_HOUSEWIFE     = 46;
        public const int ABIL_DEATH_STAR    = 47;
        public const int ABIL_DESPERADO     = 48;
        public const int ABIL_RESTYLE       = 49;
        public const int ABIL_LIGHTNING     = 50;
        public const int ABIL_CURSE         = 51;
        public const int ABIL_DIRT          = 52;
        public const int ABIL_STARFALL      = 53;
        public const int ABIL_HARDROCK      = 54;
        public const int ABIL_HELL_RIDER    = 55;
        public const int ABIL_BOSS_CALL     = 56;
        public const int ABIL_AIRSTRIKE     = 57;
        public const int ABIL_RESURRECT     = 58;
        public const int ABIL_ALIEN_JAWS    = 59;

        /// <summary>
        /// ABIL_UNIVERSAL and ABIL_MAX share 100, the top of the ability range. Codes 60 to 99 have
        /// no names but still map to an AbilitySerializer in createCmd.
        /// </summary>
        public const int ABIL_UNIVERSAL     = 100;


        public const int ABIL_MAX           = 100;

#endregion //ABILITIES_TYPE

#region HIT TYPE
        /// <summary>
        /// Hit result codes; the sequence skips 4, so DODGE is 5.
        /// </summary>
        public const int HIT_TYPE_NONE     = 0;
        public const int HIT_TYPE_HIT      = 1;
        public const int HIT_TYPE_CRIT     = 2;
        public const int HIT_TYPE_MISS     = 3;
        public const int HIT_TYPE_DODGE    = 5;
#endregion

        public SerializeHelper()
        {
            
        }

        /// <summary>
        /// Built from the compile-time constants only, not from the version of any loaded stream.
        /// </summary>
        public static string CurrentVersion()
        {
            return string.Format("Ver {0}.{1}", CURRENT_MAJOR_VERSION, CURRENT_MINOR_VERSION);
        }

        /// <summary>
        /// Codes 0 to 2 get names; any other code returns "Unknown".
        /// </summary>
        public static string unitTypeToString(int type)
        {
            switch(type)
            {
            case TYPE_NONE:
                return "None";
            case TYPE_HERO:
                return "Hero";
            case TYPE_PET:
                return "Pet";
            default:
                return "Unknown";
            }
        }

        /// <summary>
        /// Labels both command and ability codes because their ranges never overlap. Ability labels
        /// begin with "a", and an unknown code keeps its number, so 29 gives "Unknown #29".
        /// </summary>
        public static string commandToString(int cmd)
        {
            switch(cmd)
            {
            case CMD_NONE:
                return "None";
            case CMD_IDLE:
                return "Idle";
            case CMD_WIN:
                return "Win";
            case CMD_HIT:
                return "Hit";
            case CMD_THROW:
                return "Throw";
            case CMD_HIT_SECOND:
                return "SecondHit";
            case CMD_MOVE_BACK:
                return "MoveBack";
            case CMD_TRASH_WEAPON:
                return "TrashWpn";
            case CMD_TAKE_WEAPON:
                return "TakeWpn";
            case CMD_SUMMON_PET:
                return "SummonPet";
            case CMD_DEAD:
                return "Dead";
            case CMD_HIT_BACK:
                return "HitBack";
            case CMD_ABILITY:
                return "Ability";
            case CMD_ANIMATION:
                return "Animation";
            case CMD_HIT_BACK_MARKER:
                return "mHitBack";
            case CMD_CHANGES:
                return "Changes";
            case CMD_MANA_RESTORE_COM:
                return "ManaRest";
            case CMD_ENTER_ARENA:
                return "EnterArena";
            case CMD_LEAVE_ARENA:
                return "LeaveArena";
            case CMD_ALL_CHANGES:
                return "AllChanges";
            case CMD_BUFF_ADDED:
                return "BuffAdded";
            case CMD_BUFF_REMOVED:
                return "BuffRemoved";
            case CMD_BUFF_APPLIED:
                return "BuffApplied";
            case CMD_DEFROST:
                return "Defrost";
            case CMD_ADD_TURN:
                return "AddTurn";
            case CMD_BUFF_EXTEND:
                return "BuffExtend";
            case CMD_ITEM_EFFECTS:
                return "ItemEffects";
            case CMD_TURN:
                return "Turn";
                
            
            //Abilities
            case 	ABIL_FAST_KICK:
                // Also the label for ABIL_FIST, which has the same value.
                return "aFastKick";
            case 	ABIL_DRAGON_FLY :    
                return "aDragonFly";
            case 	ABIL_UPPERCUT:    
                return "aUppercut";
            case 	ABIL_ADD_TURN :    
                return "aAddTurn";
            case 	ABIL_DISARM    :    
                return "aDisarm";
            case 	ABIL_SABOTAGE     :    
                return "aSabotage";
            case 	ABIL_HEAL         :    
                return "aHeal";
            case 	ABIL_REANIMATION  :    
                return "aReanim";
            case 	ABIL_PETKILLER    :    
                return "aPetKiller";
            case 	ABIL_VAMPIRISM    :    
                return "aVampirism";
            case 	ABIL_HYPNOSIS    :    
                return "aHypnosis";
            case 	ABIL_HUNTSMAN       :  
                return "aHuntsman";
            case 	ABIL_ROBOTICS       :    
                return "aRobotics";
            case 	ABIL_PET_POISON     :    
                return "aPetPoison";
            case 	ABIL_RESTLER        :    
                return "aRestler";
            case    ABIL_HOUSEWIFE      :
                return "aHouseWife";
            case    ABIL_DEATH_STAR     :
                return "aDeathStar";
            case    ABIL_DESPERADO      :
                return "aDesperado";
            case    ABIL_RESTYLE        :
                return "aRestyle";
            case    ABIL_LIGHTNING      :
                return "aLightning";
            case    ABIL_CURSE          :
                return "aCurse";
            case    ABIL_DIRT           :
                return "aDirt";
            case    ABIL_STARFALL       :
                return "aStarFall";
            case    ABIL_HARDROCK       :
                return "aHardRock";
            case    ABIL_HELL_RIDER     :
                return "aHellRider";
            case    ABIL_BOSS_CALL      :
                return "aBossCall";
            case    ABIL_AIRSTRIKE      :
                return "aAirStrike";
            case    ABIL_RESURRECT     :
                return "aResurrect";
            case    ABIL_ALIEN_JAWS     :
                return "aAlienJaws";

            // 100 lies outside the named run that ends at ABIL_ALIEN_JAWS (59).
            case    ABIL_UNIVERSAL      :
                return "aUniversal";
            default:
                return "Unknown #"+cmd;
            }
        }

    }
}
