/*
 * Defines the client's game enumerations and two lookup tables that give text for some of them.
 * _eItemsNames maps item types to label keys by numeric value, and _eAnimsNames maps each eAnims
 * value to the animation clip name at the same index. eAnim_findAnim turns a clip name into an
 * enum value by scanning the table, and eAnims_Name goes the other way by indexing it. Both name
 * methods check bounds and return an empty string outside the range.
 */
namespace Logic
{
    public static class GameEnum
    {
        /// <summary>
        /// Indexed by eItems value; only values 0 to 7 have entries, and ITEM_NONE maps to an empty
        /// string.
        /// </summary>
        private static string[] _eItemsNames = new string[]
        {
            string.Empty,                      // 0
            "LABEL_WEAPON",                  // 1
            "LABEL_CARD_ITEM",              // 2
            "LABEL_STUDIO_ITEM",        // 3
            "LABEL_STIMULATOR",           // 4
            "LABEL_PRESENT",                // 5
            "LABEL_PET",                      // 6
            "LABEL_AMULET",                  // 7
        };

        /// <summary>
        /// Position must equal the eAnims value: entry i is the clip for (eAnims)i, and the 122
        /// entries line up with eAnims.MAX. Adding an animation means appending its name here and
        /// its value before MAX in eAnims.
        /// </summary>
        private static string[] _eAnimsNames = new string[]
        {
            "base",                                            // 0
            "idle",                                            // 1
            "attack1",                                      // 2
            "attack2",                                      // 3
            "attack3",                                      // 4
            "shoot1",                                      // 5
            "shoot2",                                      // 6
            "kick",                                           // 7
            "hurt1",                                          // 8
            "block",                                          // 9
            "dodge",                                          // 10
            "stand",                                         // 11
            "death",                                         // 12
            "run",                                            // 13
            "play",                                          // 14
            "trash",                                         // 15
            "show",                                          // 16
            "throw",                                        // 17
            "show",                                           // 18
            "hurt2",                                          // 19
            "hurt3",                                          // 20
            "run_start",                                   // 21
            "run_end",                                     // 22
            "win",                                            // 23
            "attack_head",                               // 24
            "cast",                                           // 25
            "add_turn",                                    // 26
            "fast_kick",                                   // 27
            "dragon_fly",                                 // 28
            "uppercut",                                   // 29
            "uppercut_hurt",                            // 30
            "disarm",                                      // 31
            "disarm_hurt",                                // 32
            "sabotage",                                    // 33
            "sabotage_hurt",                              // 34
            "heal",                                           // 35
            "reanimation",                                // 36
            "question",                                     // 37
            "starfall_hurt",                               // 38
            "hardrock_attack",                           // 39
            "hardrock_hurt",                               // 40
            "hell_rider_hurt",                            // 41
            "vamp_start",                                  // 42
            "vamp_run",                                     // 43
            "vamp_attack",                                // 44
            "vamp_hurt",                                   // 45
            "vamp_end",                                     // 46
            "boss_call_attack",                          // 47
            "airstrike_attack",                           // 48
            "desperado_attack",                         // 49
            "restyle_attack",                              // 50
            "pet_poison_attack",                       // 51
            "lightning_hurt",                              // 52
            "run2",                                            // 53
            "fright",                                          // 54
            "dirt_attack",                                 // 55
            "dirt_hurt",                                    // 56
            "huntsman_attack",                           // 57
            "restyle_end",                                 // 58
            "idle_stun",                                      // 59
            "curse_hurt",                                    // 60
            "football_attack",                             // 61
            "football_hurt",                                 // 62
            "diablo_start",                                   // 63
            "diablo_run",                                    // 64
            "diablo_attack",                                // 65
            "diablo_end",                                    // 66
            "spider_idle",                                   // 67
            "spider_start",                                   // 68
            "spider_end",                                     // 69
            "spider_hurt",                                   // 70
            "attack3",                                          // 71
            "hurt_electro",                                 // 72
            "pee",                                             // 73
            "shock",                                          // 74
            "shoot3",                                        // 75
            "talk_yes",                                       // 76
            "talk_no",                                        // 77
            "talk_end",                                       // 78
            "equip_hair",                                    // 79
            "equip_face",                                    // 80
            "equip_top",                                     // 81
            "equip_pants",                                 // 82
            "equip_misc",                                  // 83
            "equip_boots",                                  // 84
            "equip_skin",                                    // 85
            "minigun",                                        // 86
            "attack4",                                        // 87
            "shoot4",                                         // 88
            "dracula_idle",                                // 89
            "dracula_start",                                // 90
            "dracula_end",                                  // 91
            "dracula_hurt",                                // 92
            "idle2",                                            // 93
            "kick2",                                            // 94
            "cast2",                                            // 95
            "can",                                              // 96
            "zombie_hurt",                                  // 97
            "poison",                                         // 98
            "armor",                                           // 99

            "beton_idle",                                     // 100
            "beton_start",                                    // 101
            "beton_end",                                      // 102
            "beton_hurt",                                    // 103
            "attack_cloud",                                 // 104
            "grenade",                                        // 105
            "ghost",                                           // 106
            "nightmare",                                      // 107
            "hell_rider_helloween",                        // 108
            "soul_reaper",                                   // 109
            "death2",                                          // 110
            "explosion",                                     // 111
            "armorcar",                                       // 112
            "hurt_infection",                                // 113
            "facehugger",                                    // 114
            "mech_idle",                                      // 115
            "mech_start",                                    // 116
            "mech_finish",                                   // 117
            "start",                                           // 118
            "finish",                                          // 119
            "summon",                                        // 120
            "cast_mana",                                     // 121
        };

        /// <summary>
        /// Linear, case-sensitive scan in which the first index whose name equals anim wins. A name
        /// not in the table, including null, gives UNKNOWN (-1), and a match at or past MAX is
        /// logged but still cast and returned. Example: 'idle_stun' sits at index 59, so the result
        /// is STUN.
        /// </summary>
        public static eAnims eAnim_findAnim(string anim)
        {
            for (int i = 0; i < _eAnimsNames.Length; ++i)
                if (anim == _eAnimsNames[i])
                {
                    if (i >= (int)eAnims.MAX)
                    {
                        global::Log.e("Unknown animation enum: name= {0}, id= {1}", anim, i);
                    }
                    return (eAnims)i;
                }

            return eAnims.UNKNOWN;
        }

        public static string eAnims_Name(eAnims type)
        {
            // Aliases share an index, so FIST and ATTACK1 both give 'attack1'; UNKNOWN, MAX and
            // anything beyond give an empty string.
            return ((int)type >= 0 && (int)type < (int)eAnims.MAX) ? _eAnimsNames[(int)type] : string.Empty;
        }

        public static string eItems_Name(eItems type)
        {
            // Checks ITEM_MAX and the table length, so ITEM_CLUB through ITEM_CHARGE (8 to 12)
            // return an empty string even though they are valid items. Example: ITEM_PET (6) gives
            // 'LABEL_PET'.
            return ((int)type >= 0 && (int)type < (int)eItems.ITEM_MAX && (int)type < _eItemsNames.Length) ? _eItemsNames[(int)type] : string.Empty;
        }

        /// <summary>
        /// UNIT_TYPE_MAX is the count of unit types, not a unit.
        /// </summary>
        public enum eUnits
        {
            UNIT_TYPE_HERO = 0,
            UNIT_TYPE_PET = 1,
            UNIT_TYPE_MAX = 2,
        }

        #region eItems enum

        /// <summary>
        /// Values run 0 to 12 without gaps; ITEM_MAX equals the count and serves as the upper bound
        /// in eItems_Name.
        /// </summary>
        public enum eItems
        {
            ITEM_NONE = 0,
            ITEM_WEAPON = 1,
            ITEM_CARD = 2,
            ITEM_STUDIO = 3,
            ITEM_STIMULATOR = 4,
            ITEM_PRESENT = 5,
            ITEM_PET = 6,
            ITEM_AMULET = 7,
            ITEM_CLUB = 8,
            ITEM_QUEST = 9,
            ITEM_BAG = 10,
            ITEM_PANDORA_BOX = 11,
            ITEM_CHARGE = 12,
            ITEM_MAX = 13,
        }

        #endregion

        #region eUpgrades enum

        /// <summary>
        /// Several names share values: UPGRADE_BASE and UPGRADE_PET_WEAPON are both 1, and
        /// UPGRADE_PET_STAMINA equals UPGRADE_PET_VITALITY. UPGRADE_MAX is 7, the same as
        /// UPGRADE_PET_ABILITY3, so unlike ITEM_MAX it is the last valid value rather than a count.
        /// </summary>
        public enum eUpgrades
        {
            UPGRADE_NONE = 0,
            UPGRADE_BASE = 1,
            UPGRADE_PET_WEAPON = 1,
            UPGRADE_PET_STRENGTH = 2,
            UPGRADE_PET_DEXTERITY = 3,
            UPGRADE_PET_VITALITY = 4,
            UPGRADE_PET_STAMINA = UPGRADE_PET_VITALITY,
            UPGRADE_PET_ABILITY1 = 5,
            UPGRADE_PET_ABILITY2 = 6,
            UPGRADE_PET_ABILITY3 = 7,
            UPGRADE_MAX = 7,
        }

        #endregion

        #region eAnims enum

        /// <summary>
        /// Values are indexes into _eAnimsNames, and many enum names differ from their clip names,
        /// so the clip string is what must be matched, not the enum name.
        /// </summary>
        public enum eAnims
        {
            /// <summary>
            /// Returned by eAnim_findAnim when no clip name matches; it has no table entry.
            /// </summary>
            UNKNOWN = -1,
            BASE = 0,
            IDLE = 1,
            /// <summary>
            /// FIST, POKE and SLASH are aliases of ATTACK1, ATTACK2 and ATTACK3 and resolve to the
            /// clips 'attack1', 'attack2' and 'attack3'.
            /// </summary>
            FIST = 2,
            ATTACK1 = 2,
            POKE = 3,
            ATTACK2 = 3,
            SLASH = 4,
            ATTACK3 = 4,
            /// <summary>
            /// Its clip is 'shoot1'.
            /// </summary>
            SHOOT = 5,
            SHOOT2 = 6,
            KICK = 7,
            HURT = 8,
            BLOCK = 9,
            DODGE = 10,
            STAND = 11,
            DEATH = 12,
            RUN = 13,
            PLAY = 14,
            TRASH = 15,
            SHOW = 16,
            THROW = 17,
            SUMMON = 18,
            HURT2 = 19,
            HURT3 = 20,
            RUN_START = 21,
            RUN_END = 22,
            WIN = 23,
            /// <summary>
            /// Its clip is 'attack_head'.
            /// </summary>
            HEAD = 24,
            CAST = 25,
            ADD_TURN = 26,
            FAST_KICK = 27,
            DRAGON_FLY = 28,
            UPPERCUT = 29,
            UPPERCUT_HURT = 30,
            DISARM = 31,
            DISARM_HURT = 32,
            SABOTAGE = 33,
            SABOTAGE_HURT = 34,
            HEAL = 35,
            REANIMATION = 36,
            QUESTION = 37,
            STARFALL_HURT = 38,
            HARDROCK = 39,
            HARDROCK_HURT = 40,
            HELL_RIDER_HURT = 41,
            VAMP_START = 42,
            VAMP_RUN = 43,
            VAMP_ATTACK = 44,
            VAMP_HURT = 45,
            VAMP_END = 46,
            /// <summary>
            /// BOSS_CALL through PET_POISON (47 to 51) use clips ending in '_attack', such as
            /// 'boss_call_attack'.
            /// </summary>
            BOSS_CALL = 47,
            AIRSTRIKE = 48,
            DESPERADO = 49,
            RESTYLE = 50,
            PET_POISON = 51,
            LIGHTNING_HURT = 52,
            /// <summary>
            /// Its clip is 'run2'.
            /// </summary>
            RUN_BIG = 53,
            FRIGHT = 54,
            DIRT = 55,
            DIRT_HURT = 56,
            HUNTSMAN = 57,
            RESTYLE_END = 58,
            STUN = 59,
            CURSE_HURT = 60,
            FOOTBALL = 61,
            FOOTBALL_HURT = 62,
            /// <summary>
            /// The HELL_RAM values 63 to 66 play the 'diablo_start', 'diablo_run', 'diablo_attack'
            /// and 'diablo_end' clips.
            /// </summary>
            HELL_RAM_START = 63,
            HELL_RAM_MOVE = 64,
            HELL_RAM_ATTACK = 65,
            HELL_RAM_END = 66,
            /// <summary>
            /// COCOON, COCOON_START, COCOON_END and COCOON_HURT use the 'spider_idle',
            /// 'spider_start', 'spider_end' and 'spider_hurt' clips.
            /// </summary>
            COCOON = 67,
            COCOON_START = 68,
            COCOON_END = 69,
            COCOON_HURT = 70,
            COCOON_ATTACK = 71,
            HURT_ELECTRO = 72,
            PEE = 73,
            SHOCK = 74,
            /// <summary>
            /// Its clip is 'shoot3'.
            /// </summary>
            SHOOT_ROCKET = 75,
            TALK_YES = 76,
            TALK_NO = 77,
            TALK_END = 78,
            EQUIP_HAIR = 79,
            EQUIP_FACE = 80,
            EQUIP_TOP = 81,
            EQUIP_PANTS = 82,
            EQUIP_MISC = 83,
            EQUIP_BOOTS = 84,
            EQUIP_SKIN = 85,
            MINIGUN = 86,
            /// <summary>
            /// MOWING plays 'attack4' and GUN_SHOOT plays 'shoot4'.
            /// </summary>
            MOWING = 87,
            GUN_SHOOT = 88,
            /// <summary>
            /// GRAVE through GRAVE_HURT (89 to 92) use the 'dracula_idle', 'dracula_start',
            /// 'dracula_end' and 'dracula_hurt' clips.
            /// </summary>
            GRAVE = 89,
            GRAVE_START = 90,
            GRAVE_END = 91,
            GRAVE_HURT = 92,
            /// <summary>
            /// The MUSBOX_BONUS values 93 to 95 play 'idle2', 'kick2' and 'cast2'.
            /// </summary>
            MUSBOX_BONUS_ACTIVE = 93,
            MUSBOX_BONUS_KICK = 94,
            MUSBOX_BONUS_CAST = 95,
            /// <summary>
            /// ZOMBIE_BLAST plays 'can', WPN_POISON 'poison' and OIL_ARMOR 'armor'.
            /// </summary>
            ZOMBIE_BLAST = 96,
            ZOMBIE_HURT = 97,
            WPN_POISON = 98,
            OIL_ARMOR = 99,

            /// <summary>
            /// The BETON values 100 to 103 match 'beton_idle', 'beton_start', 'beton_end' and
            /// 'beton_hurt' one to one.
            /// </summary>
            BETON_IDLE = 100,
            BETON_START = 101,
            BETON_END = 102,
            BETON_HURT = 103,
            /// <summary>
            /// BANKER_CLOUD plays 'attack_cloud' and GRENADE_THROW plays 'grenade'.
            /// </summary>
            BANKER_CLOUD = 104,
            GRENADE_THROW = 105,
            GHOST = 106,
            NIGHTMARE = 107,
            HELL_RIDER_HELLOWEEN = 108,
            SOUL_REAPER = 109,
            DEATH2 = 110,
            EXPLOSION = 111,
            ARMORCAR = 112,
            HURT_INFECTION = 113,
            FACEHUGGER = 114,
            MECH_IDLE = 115,
            MECH_START = 116,
            MECH_FINISH = 117,
            /// <summary>
            /// START and FINISH play the plain 'start' and 'finish' clips, separate from the
            /// 'mech_start' and 'mech_finish' clips of the MECH values.
            /// </summary>
            START = 118,
            FINISH = 119,
            /// <summary>
            /// Its clip is 'summon'.
            /// </summary>
            SUMMON2 = 120,
            CAST_MANA = 121,
            /// <summary>
            /// MAX equals the table length of 122 and bounds eAnims_Name; the members after it are
            /// aliases.
            /// </summary>
            MAX = 122,
            /// <summary>
            /// DISARMED_HURT, BLOCK_SHIELD and IDLE_SHIELD resolve to 'disarm_hurt', 'block' and
            /// 'idle'.
            /// </summary>
            DISARMED_HURT = DISARM_HURT,
            BLOCK_SHIELD = BLOCK,
            IDLE_SHIELD = IDLE,
        }

        /// <summary>
        /// INVENTORY_TYPE_NONE is -1, outside the 0 to 4 range of real inventories; BACKPACK and
        /// WAITING are alternate spellings sharing the values of BACKBACK and WAIT.
        /// </summary>
        public enum eInventoryType
        {
            INVENTORY_TYPE_NONE = -1,
            INVENTORY_TYPE_BACKBACK = 0,
            INVENTORY_TYPE_BATTLE = 1,
            INVENTORY_TYPE_STUDIO = 2,
            INVENTORY_TYPE_BAG = 3,
            INVENTORY_TYPE_WAIT = 4,
            INVENTORY_TYPE_BACKPACK = INVENTORY_TYPE_BACKBACK,
            INVENTORY_TYPE_WAITING = INVENTORY_TYPE_WAIT,
        }

        #endregion

        #region eWeapons enum

        /// <summary>
        /// Numbering starts at 1, so WEAPON_NONE is 1 rather than 0; WEAPON_MAX (11) is one past
        /// the last weapon.
        /// </summary>
        public enum eWeapons
        {
            WEAPON_NONE = 1,
            WEAPON_BAT = 2,
            WEAPON_BOTLE = 3,
            WEAPON_KNIFE = 4,
            WEAPON_SPANNER = 5,
            WEAPON_CLUB = 6,
            WEAPON_KNUCKLE = 7,
            WEAPON_PISTOL = 8,
            WEAPON_UZI = 9,
            WEAPON_GUITAR = 10,
            WEAPON_MAX = 11,
        }

        #endregion
    }
}
