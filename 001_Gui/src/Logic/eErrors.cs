namespace Logic {
/// <summary>
/// Result codes returned by the game server, grouped by feature in blocks of roughly one hundred. A
/// member without an explicit value is one more than the member above it, so inserting or
/// reordering a member shifts every following code and breaks matching against the server.
/// </summary>
public enum eErrors
{
    /// <summary>
    /// Not a server code. It sits outside every feature block and can mark a result that has not
    /// been set yet.
    /// </summary>
    UNDEFINED = -1,
    /// <summary>
    /// Zero is the only success value, so any nonzero code means the request failed.
    /// </summary>
    SUCCESS = 0,
    UNKNOWN = 1,
    INVALID_HERO,                       // 2
    INVALID_HERO_ID,                    // 3
    JSON_ERROR,                         // 4
    SESSION_BUSY,                       // 5
    NO_DATA,                            // 6
    INVALID_PARAMS,                     // 7
    INVALID_CALLER,                     // 8
    INVALID_PARENT,                     // 9
    INVALID_PROTOTYPE,                  // 10
    BUSY_AT_SOMEWHERE,                  // 11
    /// <summary>
    /// Codes 12 to 17 have no members, so a value in that range has no name when cast to this enum.
    /// </summary>
    SERVICE_TEMPORARY_UNAVAILABLE = 18, // 18
    SERVICE_INSTANCE_ERROR,             // 19

    /// <summary>
    /// The shared currency shortages start at 101. Several feature blocks below repeat the same
    /// shortage under their own code, for example BATTLE_NOT_ENOUGH_MONEY is 521 and
    /// SHOP_NOT_ENOUGHT_MONEY is 1102.
    /// </summary>
    NOT_ENOUGH_MONEY = 101,             // 101
    NOT_ENOUGH_STARS,                   // 102
    NOT_ENOUGH_REALS,                   // 103
    NOT_ENOUGH_ADSCORES1,               // 104
    NOT_ENOUGH_ADSCORES2,               // 105
    NOT_ENOUGH_ADSCORES3,               // 106
    NOT_ENOUGH_EVENT_COINS,             // 107
    // Create
    CREATE_PLAYER_ERROR = 201,          // 201 = 200 / 0: unknown error
    CREATE_PLAYER_NOT_EXIST,            // 202 = 200 / 1
    CREATE_HERO_ERROR,                  // 203 = 200 / 2
    CREATE_PLAYER_NOT_UNIQUE,           // 204 = 200 / 3
    CREATE_HERO_INVALID_USER_OR_PASS,   // 205 = 200 / 4
    // Create validation
    CREATE_VALIDATION_LOGIN_ERROR = 211,// 211 = 200 / 11
    CREATE_VALIDATION_PASSWORD_ERROR,   // 212 = 200 / 12
    CREATE_VALIDATION_NAME_ERROR,       // 213 = 200 / 13
    CREATE_VALIDATION_EQUIP_ERROR,      // 214 = 200 / 14
    CREATE_VALIDATION_EQUIP_COLOR_ERROR,// 215 = 200 / 15
    CREATE_VALIDATION_CLASS_ERROR,      // 216 = 200 / 16
    CREATE_VALIDATION_SEX_ERROR,        // 217 = 200 / 17
    CREATE_VALIDATION_EMAIL_ERROR,      // 218 = 200 / 18
    /// <summary>
    /// Follows 218 implicitly, so this is 219 and the next member is 220.
    /// </summary>
    CREATE_PLAYER_NOT_FOUND,            // = 200 / 19
    CREATE_QUOTED,                      // = 200 / 20
    /// <summary>
    /// The explicit value skips 221 to 229, and CREATE_HERO_EXIST is pinned to 231 so it keeps its
    /// code even if members are added above it.
    /// </summary>
    CREATE_SESSION_ERROR = 230,         // 230 = 200 / 30 open session fail
    CREATE_HERO_EXIST = 231,            // hero allready exists       

    // Login
    LOGIN_FAILED        = 301,          // 301 = 300 / 1
    LOGIN_USER_ALREADY_IN_GAME,         // 302 = 300 / 2
    LOGIN_ERROR,                        // 303 = 300 / 3
    LOGIN_USER_NOT_IN_INFO_ROOM,        // 304 = 300 / 4
    LOGIN_JOIN_GAME_ERROR,              // 305 = 300 / 5
    LOGIN_LOADING_HERO_ERROR,           // 306 = 300 / 6
    LOGIN_HISTORY_LOAD_ERROR,           // 307 = 300 / 7
    LOGIN_SERVER_IS_FULL,               // 308 = 300 / 8 login denied, server overloaded, normal situation
    LOGIN_PLAYER_NOT_FOUND,             // 309 = 300 / 9
    LOGIN_LOADING_PLAYER_ERROR,         // 310 = 300 / 10
    LOGIN_PLAYER_NOT_OF_HERO,           // 311 = 300 / 11
    LOGIN_INVALID_HERO_ID,              // 312 = 300 / 12
    /// <summary>
    /// Implicit value 313, one past LOGIN_INVALID_HERO_ID at 312.
    /// </summary>
    LOGIN_USER_ALREADY_IN_GAME_BUT_KICKED_OFF,//313 // User was kicked off placed cell, but userinfo has not been deleted yet
    LOGIN_HERO_NOT_EXISTS,              // 314 = 300 / 14 Login by name failed, hero has not been found
    LOGIN_USER_INVALID,                 // 315 = 300 / 15 invalid user
    LOGIN_HERO_INVALID,                 // 316 = 300 / 16 unable to create game user for hero
    ERR_NPC_CANT_LOGIN,                 // 317 = 300 / 17 we are cannot login with NPC heroes
    LOGIN_INVALID_LOGIN_OR_PASSWORD,    // 318 = 300 / 18 invalid login/password
    ERR_ANONYMOUS_TIMEOUT,              // 319 = 300 / 19 too many anonyms or DDoS attack by login service
    LOGIN_MAXIMUM_EXCEEDED,             // 320 = 300 / 20
    LOGIN_HERO_WAS_BANNED,              // 321 = 300 / 21 account banned for some time according to some rules

    // Classes
    INFO_CLASSES_ERROR = 401,
    // Battle
    BATTLE_ERROR = 501,                 // 501 = 500 / 1
    BATTLE_INVALID_HERO_ID,             // 502 = 500 / 2
    BATTLE_NO_ENGERGY,                  // 503 = 500 / 3 no energy
    BATTLE_COWARDED,                    // 504 = 500 / 4 cowarded
    BATTLE_DEFENDED_TIMEOUT,            // 505 = 500 / 5 timeout for bolman on defended
    BATTLE_ATTACKED_BY_YOU_TIMEOUT,     // 506 = 500 / 6 timeout for zerg on defended
    BATTLE_FIND_INVALID_LEVEL,          // 507 = 500 / 7 invalid level difference
    BATTLE_NO_NOTES,                    // 508 = 500 / 8 no notes in list of notes
    BATTLE_COMMENT_TOO_LONG,            // 509 = 500 / 9 too long comment
    BATTLE_NO_MAIL,                     // 510 = 500 / 10 no mail in the mailbox
    BATTLE_NO_REGION,                   // 511 = 500 / 11 no region (for attack)
    BATTLE_INVALID_REGION_ID,           // 512 = 500 / 12 invalid region
    BATTLE_CANT_ATTACK_REGION,          // 513 = 500 / 13 can't attack region
    BATTLE_INVALID_REGION_FOR_ATTACK,   // 514 = 500 / 14 
    BATTLE_CANT_FIGHT_YOUR_CLASS,       // 515 = 500 / 15
    BATTLE_FAILED_TO_APPLY,             // 516 = 500 / 16 battle calculates, but savebattle failed to apply, exception stacktrace will be dumped
    BATTLE_NOT_CALCULATED,              // 517 = 500 / 17 battle not calculated by some reason
    BATTLE_INVALID_PARAMETERS,          // 518 = 500 / 18 invalid parameters for battle request
    BATTLE_ATTACK_TIMEOUT,              // 519 = 500 / 19 attack is on timeout
    BATTLE_NO_FIGHTS,                   // 520 = 500 / 20 bolman has no alpha points
    BATTLE_NOT_ENOUGH_MONEY,            // 521 = 500 / 21 money for bonus==0
    BATTLE_WAR_ATTACK_TIMEOUT,          // 522 = 500 / 22 timeout on group war
    BATTLE_INVALID_REVENGE_HEROES,      // 523 = 500 / 23 hero != attacker or not defended
    BATTLE_CANNNOT_REVENGE,             // 524 = 500 / 24 defender does not have fatalities
    BATTLE_NOT_ENOUGH_STARS,            // 525 = 500 / 25 defender is NoDank
    BATTLE_REANIMATION_COOLDOWN,        // 526 = 500 / 26
    BATTLE_INVITE_REVENGE_TIMEOUT,      // 527 = 500 / 27
    BATTLE_REVENGE_ATTACK_LOCK,         // 528 = 500 / 28 revenge battle and attacker and target heroes lock failed
    BATTLE_REVENGE_CANT_GET_SHIELD_INFO,// 529 = 500 / 29 event of getting shield failed
    BATTLE_REVENGE_ATTACKER_SHIELD,     // 530 = 500 / 30 attacker on shield (by revenge)
    BATTLE_REVENGE_TARGET_SHIELD,       // 531 = 500 / 31 target on shield (by revenge)
    BATTLE_REVENGE_ATTACK_TIME_ELAPSED, // 532 = 500 / 32 revenge was outdated
    BATTLE_INSTANCE_UNKNOWN,            // 533 = 500 / 33 unknown battle instance to take result from
    BATTLE_INSTANCE_LOCKED,             // 534 = 500 / 34 battle instance have not been calculated yet or some other battle in progress
    // managed battles
    BATTLE_MANAGED_SPLIT = 535,         // 535 = 500 / 35 managed battle: battle was splitted by request from client-side (end of turn)
    BATTLE_MANAGED_NOT_CALCULATED,      // 536 = 500 / 36 managed battle: battle can't be calculated by some reason (locked, etc..)
    BATTLE_MANAGED_INFO_EMPTY,          // 537 = 500 / 37 managed battle: battle was calculated, but (in json if presented) info is empty
    BATTLE_MANAGED_CANT_CREATE_SPLIT,   // 538 = 500 / 38 managed battle: can't create split battle
    BATTLE_MANAGED_CHECKPOINTS_INCORRECT,// 539 = 500 / 39 managed battle: checkpoints is incorrect (checksums not equals of switched location, validator failsed maybe)
    BATTLE_MANAGED_CHECKPOINTS_NOT_APPLIED,// 540 = 500 / 40 managed battle: checkpoints was applied, but came no response info (splitbattles = null; finish == true)
    BATTLE_MANAGED_CHECKPOINT_NOT_FOUND,// 541 = 500 / 41 managed battle: target checkpoint to switch battle to has not been found
    BATTLE_MANAGED_ATTACKER_NOT_INITED, // 542 = 500 / 42 managed battle: on client, if info has been loaded, but cmdline for commands - not..
    // analize battle
    BATTLE_MANAGED_ANALIZED_BATTLES_IS_EMPTY,   // 543 = 500 / 43 not battles to analize
    BATTLE_MANAGED_ANALIZED_BATTLE_COMMANDS_TOO_SHORT, // 544 = 500 / 44 battle(s) to analize has too short commands
    BATTLE_MANAGED_ANALIZED_BATTLE_COMMANDS_NOT_EQUAL,  // 545 = 500 /45 exported commands not equal to who exported them
    // 546-549 managed battle
    BATTLE_MANAGED_RESPONSE_INFO_EMPTY,                 // 546 = 500 /46 response info is tottaly empty
    BATTLE_MANAGED_RESPONSE_EMPTY_OR_BROKEN_SPLIT_BATTLES,// 547 = 500 /47 split battles in response empty (not exists), or broken (items count == 0)
    BATTLE_MANAGED_RESPONSE_EMPTY_SPLIT_BATTLE_COMMANDS, // 548 = 500 /48 split battle in response has empty (not exists) or invalid (commands count == 0, or 1) commands
    BATTLE_MANAGED_RESPONSE_SPLIT_BATTLE_COMMANDS_TOO_SHORT, // 549 = 500 /49 split battle in response has too short commands

    /// <summary>
    /// Codes 550 to 559 are skipped.
    /// </summary>
    BATTLE_INSTANCE_NOT_FOUND = 560,                    // 560 = 500 /60 battle instance to take battle response has not been found
    BATTLE_INSTANCE_SESSION_LOCKED,                     // 561 = 500 /61 session is locked by some other battle
    BATTLE_INSTANCE_SESSION_NOT_LOCKED,                 // 562 = 500 /62 session is not locked by current battle
    BATTLE_INSTANCE_NOT_FINISH_BY_REQUEST,              // 563 = 500 /63 battle instance has not been finished by request to take result
    BATTLE_INSTANCE_ALREADY_PRESENT,                    // 564 = 500 /64 instance for battle already present
    BATTLE_INSTANCE_RESERVED_BATTLE_NOT_FOUND,          // 565 = 500 /65 battle instance to make reserved battle has not been found
    BATTLE_INSTANCE_FINISHED_OTHER_BATTLE,              // 566 = 500 /66 current remote battle has finished, but other battle(s) finished on the client
    BATTLE_INSTANCE_ERROR_FINISH_OTHER_BATTLE,          // 567 = 500 /67 error on client, can't finish other battle, remote battle not somplete..
    BATTLE_INSTANCE_UNKNOWN_BATTLE_TYPE,                // 568 = 500 /68 unknown batte type

    /// <summary>
    /// Codes 569 to 600 have no members.
    /// </summary>
    GET_ERROR = 601,                    // 601 = 600 / 1 false no data
    GET_JSON_ERROR,                     // 602 = 600 / 2
    GET_INVALID_HERO,                   // 603 = 600 / 3
    GET_DB_ERROR,                       // 604 = 600 / 4

    // inventory
    INVENTORY_ERROR = 701,              // 701 = 700 / 1
    INVENTORY_CANNOT_DRESS,             // 702 = 700 / 2 can't dress the item on
    INVENTORY_CANNOT_SWAP,              // 703 = 700 / 3 can't swap the items
    INVENTORY_UNSUPPORTED_OPERATION,    // 704 = 700 / 4
    INVENTORY_INVALID_ITEM,             // 705 = 700 / 5 invalid inventory item
    INVENTORY_INVALID_SLOT,             // 706 = 700 / 6 invalid slot to put the item
    INVENTORY_CANNOT_TAKEOFF,           // 707 = 700 / 7 can't take the item off
    INVENTORY_CANNOT_DROP,              // 708 = 700 / 8 can't drop/destroy the item
    INVENTORY_CANNOT_USE,               // 709 = 700 / 9 can't use the item
    INVENTORY_CANNOT_MOVE,              //  710 = 700 / 10 can't move item
    /// <summary>
    /// From here each code is one more than the line above, so 711 to 715 hold only while no member
    /// is inserted before them.
    /// </summary>
    INVENTORY_CANNOT_BUY_SLOT,          // 711
    INVENTORY_CANNOT_BUY_SLOT_BACKPACK_SLOT_COUNT_MAX,          // 712
    INVENTORY_CANNOT_BUY_SLOT_INVALID_COST,                     // 713
    INVENTORY_CANNOT_BUY_SLOT_NOT_ENOUGHT_RESOURCES,            // 714
    INVENTORY_CANNOT_BUY_SLOT_CANT_CHANGE_SLOT_COUNT,           // 715
    // with items
    INVENTORY_PRESENT_EXPIRED = 720,    // 22.02.2012
    INVENTORY_NO_PLACE_INV,             // 30.05.2012 // items on market are already have expired time, title is 720 off preasenbt expired wrong code, set new
    INVENTORY_USE_FAILED,               // 04.09.2013
    INVENTORY_INVALID_CLASS,            //        04.09.2013
    INVENTORY_INVALID_LEVEL,            //        04.09.2013
    INVENTORY_INTOXICATION,         // Hero intoxicated by start of battle. He lost envy, agression, attack time reserves, attack penalty reserves, control reserves,
    INVENTORY_HAS_BUFF,                // Item has buff, use to disable buff                
    INVENTORY_AUCTION,                 // Item is on auction, use to disable lot on auction                
    INVENTORY_NO_INTOXICATION,         // 04.03.2014 Auction hast can`t sell / sell and buy to himself bag
    INVENTORY_OPEN_TOO_EARLY,       // chest can`t be opened because open time haven`t come, time was increased by akademy
    INVENTORY_OPEN_CHANCE_FAILED,   // Wasn't lucky enough to open chest, need to relaunch (for training chests only)
    INVENTORY_HAS_NO_KEY,           // Chest defined to be opened by key (stone one for example), but hero haven`t got any key.

    /// <summary>
    /// The implicit count from 720 continues past the previous block, so this member is 734 and not
    /// a value of its own.
    /// </summary>
    INVENTORY_CANNOT_BUY_SLOT_BATTLE_SLOT_COUNT_MAX, // has 10 type battle slots
    INVENTORY_INVALID_TARGET,               // Has buff or lot, and target is invalid
    INVENTORY_HERO_IS_BUSY,                 // has buff or lot, but hero is blocked by db cell
    INVENTORY_CANT_EXTEND_BUFF,             // 10043, 10056 error - can`t extend buff id

    // update
    UPDATE_ERROR = 801,             // 801 = 800 / 1
    UPDATE_COMMIT_ERROR,            // 802 = 800 / 2
    UPDATE_LEVELUP_FAIL,            // 803 = 800 / 3
    UPDATE_INVALID_MASTER,          // 804 = 800 / 4
    UPDATE_NO_LEVELUPS,             // 805 = 800 / 5
    UPDATE_NOT_ENOUGH_STARS,        // 806 = 800 / 6
    UPDATE_CALC_MASTER_UPDATE_ERROR,// 807 = 800 / 7 error on calculation master update
    UPDATE_COMMIT_MASTER_UPDATE_ERROR,// 808 = 800 / 8 error on commit master update
    UPDATE_MASTER_NOT_SELECTED,     // 809 = 800 / 9 master update was not selected, but need to switch to master update mode for updating
    UPDATE_NO_UPDATE,               // 810 = 800 / 10 no update in registry
    UPDATE_ROLLBACK_ERROR,          // 811 = 800 / 11 there is no update, only hero rolledback to update but no updated yet
    UPDATE_TICKET_ERROR,            // 812 = 800 / 12 invalid / absence of ticket
    UPDATE_NOT_ENOUGH_MONEY,        // 813 = 800 / 13 
    UPDATE_NOT_ENOUGH_REALS,        // 814 = 800 / 14 

    // train
    TRAIN_ALREADY_LOOKED = 850,     // 850 plemzavod, user is busy and need to call look first to launch training queue which was hooked on other screens
    TRAIN_NEED_LOOK,                // user is busy and need call look, start disabled

    // group
    GROUP_ERROR = 901,              // 901 = 900 / 1
    GROUP_INVALID_HERO_ID,          // 902 = 900 / 2
    GROUP_INVALID_NAME,             // 903 = 900 / 3
    GROUP_INVALID_WEB,              // 904 = 900 / 4
    GROUP_INVALID_DESC,             // 905 = 900 / 5
    GROUP_INVALID_NON_UNIQUE,       // 906 = 900 / 6
    GROUP_INVALID_HAS_GROUP,        // 907 = 900 / 7
    GROUP_INVALID,                  // 908 = 900 / 8
    GROUP_NOT_CREATED,              // 909 = 900 / 9
    GROUP_INVALID_SYMBOL,           // 910 = 900 / 10 invalid symbol
    GROUP_NO_PERMISSION,            // 911 = 900 / 11 lo permission for group modifications
    GROUP_MOD_FAILED,               // 912 = 900 / 12 
    GROUP_NO_RATING,                // 913 = 900 / 13 no rating for group
    GROUP_NO_MEMBER,                // 914 = 900 / 14 
    GROUP_NOT_MEMBER,               // 915 = 900 / 15
    GROUP_ALREADY_SENT,             // 916 = 900 / 16
    GROUP_NO_REQUEST,               // 917 = 900 / 17
    GROUP_NO_MESSAGE,               // 918 = 900 / 18
    GROUP_NOT_FOUND,                // 919 = 900 / 19
    GROUP_IS_FULL,                  // 920 = 900 / 20
    GROUP_NO_LEADER,                // 921 = 900 / 21
    GROUP_INVALID_JOIN_NOT_UNIQUE,  // 922 = 900 / 22
    GROUP_MAX_RANKS,                // 923 = 900 / 23
    GROUP_MAX_JOINS,                // 924 = 900 / 24
    GROUP_INVALID_REQUEST_STATUS,   // 925 = 900 / 25
    GROUP_INVALID_ALREADY_MEMBER,   // 926 = 900 / 26
    GROUP_INVALID_CLASS,            // 927 = 900 / 27
    GROUP_MEMBER_IS_LEADER,         // 928 = 900 / 28
    GROUP_NOT_ENOUGH_STARS,         // 929 = 900 / 29
    GROUP_MAX_SIZE,                 // 930 = 900 / 30
    GROUP_NOT_ENOUGH_REALS,         // 931 = 900 / 31
    GROUP_HERO_NOT_REGISTERED,      // 932 = 900 / 32
    GROUP_COOLDOWN,                 // 933 = 900 / 33
    GROUP_INVALID_SLOGAN,           // 934 = 900 / 34
    GROUP_NOT_IN_GROUP,             // 935 = 900 / 35
    GROUP_IN_WAR,                   // 936 = 900 / 36

    // concert
    CONCERT_ERROR = 1001,           // 1001 = 1000 / 1
    CONCERT_INVALID,                // 1002 = 1000 / 2
    CONCERT_INVALID_HERO_ID,        // 1003 = 1000 / 3
    CONCERT_NO_CONCERT,             // 1004 = 1000 / 4
    CONCERT_HERO_ALREADY_IN_QUEUE,  // 1005 = 1000 / 5
    CONCERT_HERO_HAS_NO_TICKETS,    // 1006 = 1000 / 6
    CONCERT_REG_NOT_OPENED,         // 1007 = 1000 / 7 
    CONCERT_HERO_NOT_IN_QUEUE,      // 1008 = 1000 / 8
    CONCERT_QUEUE_FULL,             // 1009 = 1000 / 9
    CONCERT_REQ_LEVEL,              // 1010 = 1000 / 10
    CONCERT_REQ_CLASS,              // 1011 = 1000 / 11
    CONCERT_REQ_SCRIPT,             // 1012 = 1000 / 12
    CONCERT_GROUP_NEEDED,           // 1013 = 1000 / 13
    CONCERT_TEAM_IS_FULL,           // 1014 = 1000 / 14
    CONCERT_NOT_GROUP,              // 1015 = 1000 / 15
    CONCERT_NOT_YOUR_GROUP,         // 1016 = 1000 / 16
    CONCERT_NO_TEAM,                // 1017 = 1000 / 17
    CONCERT_NO_RESULT,              // 1018 = 1000 / 18
    CONCERT_NO_WINNER,              // 1019 = 1000 / 19
    CONCERT_INVALID_PROTOTYPE,      // 1020 = 1000 / 20
    CONCERT_TOO_MATCH_SUBGROUPS,    // 1021 = 1000 / 21
    CONCERT_ALLREADY_WIN,           // 1022 = 1000 / 22

    // shop "Trapezkaya"
    SHOP_ERROR = 1100,              // 1100
    SHOP_ITEM_HAS_NO_COST,          // 1101
    SHOP_NOT_ENOUGHT_MONEY,         // 1102
    SHOP_NOT_ENOUGHT_STARS,         // 1103
    SHOP_NOT_ENOUGHT_REALS,         // 1104
    SHOP_NO_PLACE_TO_STORE,         // 1105
    SHOP_INVALID_ITEM_TYPE,         // 1106
    SHOP_CANT_BE_BOUGHT,            // 1107
    SHOP_NO_ITEMS_IN_SHOP,          // 1108
    SHOP_CANT_BE_SOLD,              // 1109
    SHOP_CANT_RELEASE_INV,          // 1110
    /// <summary>
    /// This is a separate code from SHOP_NOT_ENOUGHT_REALS at 1104, even though the names differ
    /// only in spelling.
    /// </summary>
    SHOP_NOT_ENOUGH_REALS,          // 1111
    SHOP_NOT_ENOUGH_ADSCORES1,      // 1112
    SHOP_NOT_ENOUGH_ENERGY,         // 1113
    SHOP_GRAVEYARD_INVALID_TIME,    // 1114
    SHOP_NOT_ENOUGH_ADSCORES2,      // 1115
    SHOP_NOT_ENOUGH_ADSCORES3,      // 1116
    SHOP_HERO_IS_BUSY,                 // 1117 -//- in shop_action

    // notes
    NOTE_DUPLICATE = 1210,          // 10.02.2012
    NOTE_NOT_IN_LIST,               // 11.02.2012
    NOTE_MAXIMUM_REACHED,

    //  FAST QUESTS
    FAST_QUEST_ERROR = 1310,        // 1310 
    FAST_QUEST_CANT_START,          // 1311 
    FAST_QUEST_NO,                  // 1312 

    // BATTLE QUESTS
    BATTLE_QUEST_ERROR = 1410,     // 1410
    BATTLE_QUEST_CANT_START,            // 1411
    BATTLE_QUEST_NO,                    // 1412
    BATTLE_QUEST_NO_PROTOTYPE,          // 1413
    BATTLE_QUEST_NO_PRIZE,              // 1414
    BATTLE_QUEST_NOT_ACTUAL,            // 1415
    BATTLE_QUEST_UNSUITABLE,            // 1416
    BATTLE_QUEST_ANGER_OF,              // 1417
    BATTLE_QUEST_INSUFFICIENT_ENERGY,   // 1418
    BATTLE_QUEST_INVALID_QUEST_NO_ENEMIES, // 1419
    BATTLE_QUEST_INVALID_SPEAKER,       // 1420
    BATTLE_QUEST_ATTACK_TIMEOUT,        // 1421

    //  FAST WORK
    WORK_ERROR = 1500,              // 1500
    /// <summary>
    /// Implicit value 1501.
    /// </summary>
    WORK_BUSY,                          // 08.02.2012 the work has already been picked up

    // rating
    RATING_ERROR = 1600,            // 1600
    RATING_NO_YET_ERROR,            // 1601
    RATING_INVALID_PAGE,            // 1602
    /// <summary>
    /// Implicit value 1603, inside the rating block despite its name.
    /// </summary>
    NAME_TOO_SHORT,                 // 1603 - Слишком короткое имя

    // zveryushkin club
    CLUB_ERROR = 1800,              // 1800
    CLUB_INSUFFICIENT_STARS,        // 18.10.2011
    /// <summary>
    /// Implicit values continue, so this is 1802 and the club block ends with CLUB_LIMIT_DAILY_EXP
    /// at 1819.
    /// </summary>
    CLUB_LIMIT,
    CLUB_INVALID_ACCOUNT,
    CLUB_ITEM_NOT_AVAILABLE,
    CLUB_INVALID_CATEGORY,
    CLUB_LIMIT_ENERGY,              // 28.10.2011
    CLUB_LIMIT_FIGHTS,              // 29.10.2011
    CLUB_LIMIT_TOXIC,               // 29.10.2011
    CLUB_LIMIT_ENERGY_TODAY,        //        30.10.2011
    CLUB_INSUFFICIENT_REALS,        // 18.11.2011
    CLUB_INSUFFICIENT_MONEY,        // 24.11.2011
    CLUB_TOO_MANY_FIGHTS,           // 01.12.2011
    CLUB_TOO_MANY_TICKETS,          // 01.12.2011
    CLUB_CANNOT_USE,                // 07.12.2011
    CLUB_INSUFFICIENT_ADSCORES1,    //        23.01.2012
    CLUB_INSUFFICIENT_ENERGY,       //        11.02.2012
    CLUB_INSUFFICIENT_ADSCORES2,    //        22.03.2012
    CLUB_INSUFFICIENT_ADSCORES3,
    CLUB_INVALID_PRICE,             //        22.06.2012
    CLUB_LIMIT_DAILY_EXP,           //        15.01.14

    // upgrade item (t.e. disassembly)
    UPGRADE_ITEM_NOT_FOUND          = 1900, // 130
    UPGRADE_ITEM_IS_FULLY_UPGRADED  = 1901, // 131
    UPGRADE_ITEM_INFO_ERROR         = 1902, // 135
    UPGRADE_ITEM_NOT_ENOUGH_MONEY   = 1903, // 136
    UPGRADE_ITEM_NOT_ENOUGH_STARS   = 1904, // 137
    UPGRADE_ITEM_CALCULATE_PRICE_ERROR  = 1905, // 138
    UPGRADE_ITEM_NO_UPGRADE         = 1906,
    UPGRADE_ITEM_CAN_NOT_BE_UPGRADED= 1907,
    UPGRADE_ITEM_IS_BROKEN          = 1908,
    UPGRADE_ITEM_IS_NOT_BROKEN      = 1909,
    UPGRADE_ITEM_CAN_NOT_REPAIR     = 1910,

    // Text ("Red Button") Quests
    TEXT_QUEST_ERROR                  = 2010, // 1
    TEXT_QUEST_FAILED_BEFORE_START    = 2011, // 2
    TEXT_QUEST_NO                     = 2012, // 3
    TEXT_QUEST_NO_PROTOTYPE           = 2013, // 4
    TEXT_QUEST_NO_PRIZE               = 2014, // 5
    TEXT_QUEST_NOT_ACTUAL             = 2015,
    TEXT_QUEST_UNSUITABLE             = 2016, // 7
    /// <summary>
    /// Position 8, which would be 2017, is skipped.
    /// </summary>
    TEXT_QUEST_INSUFFICIENT_ENERGY    = 2018, // 9
    TEXT_QUEST_FINISHED_ALREADY       = 2019, // 10
    TEXT_QUEST_CANT_CANCEL            = 2020, // 11
    TEXT_QUEST_CANT_CANCEL_REBIND     = 2021,  // 12
    TEXT_QUEST_NOT_FINISHED           = 2022, // 13

    // hints
    HINT_ERROR                  = 2200,
    HINT_INVALID_PROTOTYPE      = 2201,
    HINT_CANNOT_CREATE_ITEM     = 2202,
    HINT_CANNOT_UPGRADE_ITEM    = 2203,
    HINT_CANNOT_GET_HINT        = 2204,
    HINT_INVALID_HERO_ID        = 2205,
    HINT_CANNOT_FIND_ITEM       = 2206,

    // market
    MARKET_ERROR                = 2300,
    /// <summary>
    /// Codes 2301 to 2311 have no members.
    /// </summary>
    MARKET_INVALID_SLOT         = 2312,
    MARKET_INVALID_ITEM         = 2313,
    MARKET_INVALID_ITEM_STATE   = 2314,
    MARKET_DEPENDENCY           = 2315,
    MARKET_EXPIRED              = 2316,
    MARKET_INVALID_ITEM_RESALE  = 2317,
    MARKET_NOT_ENOUGH_ACCOUNT   = 2318,         // 26.07.12 invalid account type or account number
    MARKET_NOT_ENOUGH_LEVEL     = 2319,         // 30.07.12
    MARKET_INVALID_ITEM_POLICY_RESTRICTION= 2320,   // 02.09.12 when policy restricts to lot the item
    MARKET_PRICE_CHANGED              = 2321,         // сменилась цена на предмет

    // char points
    CHAR_POINTS_ERROR                   = 2400, // 1
    CHAR_POINTS_NOT_ENOUGH_MONEY        = 2401, // 2
    CHAR_POINTS_NOT_ENOUGH_STARS        = 2402, // 3
    CHAR_POINTS_NOT_ENOUGH_REALS        = 2403, // 4
    CHAR_POINTS_NOT_ENOUGH_SPIRIT       = 2404, // 5 дейлик дух не хватило для лечения
    CHAR_POINTS_SPIRIT_IN_PROGRESS      = 2405, // 6 еще не вылечился от дня к дню, не освободился        
    CHAR_POINTS_COST_ERROR              = 2406, // 7 общая стоимость всех унижений слишком большая
    CHAR_POINTS_LEVEL_TOO_SMALL         = 2407, // 8 уровень героя слишком мал для возможности применить унижения\поднять характеристику
    CHAR_POINTS_CHARACTERISTIC_TOO_BIG  = 2408, // 9 ужижение характеристики слишком большое, нельзя "убить"
    CHAR_POINTS_NOT_ENOUGH_STEM_CELLS   = 2409, // заменили слово "пробниречки" словом "стовол" (по запросу капитана)
    CHAR_POINTS_SPIRIT_NOT_TAKEN        = 2410,

    // battle conditions
    BATTLE_CONDITION_ERROR = 2500,                                  // 1 unknown error while applying parameters
    BATTLE_CONDITION_NOT_ENOUGH_REALS = 2501,                       // 2 not enough reals
    BATTLE_CONDITION_ALREADY_HAS = 2502,                            // 3 battle condition with that type already present
    BATTLE_CONDITION_HAS_NO_CONDITION = 2503,                       // 4 battle condition with that type not exists
    BATTLE_CONDITION_POSITION_NOT_UNIQUE = 2504,                    // 5 in that position other battle condition present
    BATTLE_CONDITION_TOO_MANY_POSITIONS = 2505,                     // 6 too many positions to set
    BATTLE_CONDITION_INVALID_ACTION = 2506,                         // 7 action with conditions invalid
    BATTLE_CONDITION_TOO_MANY_CONDITIONS = 2507,                    // 8 too many conditions to save

    // match3
    MATCH3_NOT_ENOUGH_COINS = 2700,     // 1
    MATCH3_COOLDOWN_ERROR = 2701,       // 2
    MATCH3_VALIDATE_ERROR = 2702,       // 3
    MATCH3_NO_GAME_STARTED = 2703,      // 4
    MATCH3_CREATE_ITEM_ERROR = 2704,    // 5
    MATCH3_USE_ITEM_ERROR = 2705,       // 6
    MATCH3_GAME_IN_PROGRESS = 2706,     // 7
    MATCH3_LEVEL_REQUIRED = 2707,       // 8
    MATCH3_NOT_ENOUGH_REALS = 2708,     // 9
    MATCH3_GAME_BUY_LIMIT = 2709,       // 10

    // collections
    COLLECTIONS_NOT_ENOUGH_MONEY = 2800,        // 1
    COLLECTIONS_NOT_ENOUGH_STARS = 2801,        // 2
    COLLECTIONS_NOT_ENOUGH_REALS = 2802,        // 3
    COLLECTIONS_ALREADY_UNLOCKED = 2803,        // 4
    COLLECTIONS_CHECK_REQUIRED_FAIL = 2804,     // 5
    COLLECTIONS_HAS_NO_COLLECTION = 2805,       // 6
    COLLECTIONS_NOT_READY = 2806,               // 7
    COLLECTIONS_IS_FULL = 2807,                 // 8
    COLLECTIONS_CANNOT_COLLECT = 2808,          // 9
    COLLECTIONS_NOT_IN_COLLECTION = 2809,       // 10
    COLLECTIONS_CANNOT_BUY = 2810,              // 11
    COLLECTIONS_ALREADY_EXISTS = 2811,          // 12 match3 game already started for that item
    COLLECTIONS_GAME_STARTED = 2812,            // 13 collection game started, cannot restart it
    COLLECTIONS_GAME_NOT_STARTED = 2813,        // 14 collections game not started
    COLLECTIONS_TOO_MATCH_LOOKS = 2814,         // 15 применили больше линий на картинку, 3 игры -> 4 линии.

    // war
    WAR_ERROR = 2900,                   // 2900
    WAR_ATTACKER_COOLDOWN,              // associate
    WAR_DEFENDER_COOLDOWN,              // associate
    WAR_ATTACKER_IMMUNITY,              // associate
    WAR_DEFENDER_IMMUNITY,              // associate
    WAR_ALLREADY_IN_WAR,                // associate
    WAR_NO_RATING,                      // associate
    WAR_NOT_ENOUGH_ELO,                 // associate
    WAR_MIN_WAR_TIME,                   // associate
    WAR_INVALID_IMMUNITY,               // associate
    WAR_IMMUNITY_COOLDOWN,              // associate
    WAR_COOLDOWN_REALS_FULL,            // associate
    WAR_NOT_IN_COOLDOWN,                // associate
    WAR_GROUP_COWARDICE_COOLDOWN,
    WAR_ATTACKER_MEMBERS_LIMIT,
    WAR_DEFENDER_MEMBERS_LIMIT,
    WAR_GROUP_FREEZE_FOR_WAR,
    WAR_NOT_ENOUGH_COINS_FOR_SALE,
    WAR_COINS_FOR_SALE_TIMEOUT,
    WAR_NOT_ENOUGH_REALS,

    // group clubs
    GROUP_CLUB_ALLREADY_UNLOCKED = 3000,
    GROUP_CLUB_NOT_ENOUGH_WAR_COINS,
    GROUP_CLUB_NOT_ENOUGH_REALS,
    GROUP_CLUB_HERO_IN_CLUB,
    GROUP_CLUB_NEED_UNLOCK_PREVIOUS,
    GROUP_CLUB_NOT_UNLOCKED,
    GROUP_CLUB_NO_CLUB_STARTED,
    GROUP_CLUB_NOT_FINISHED,
    GROUP_CLUB_INVALID_REWARD,

    // cars
    CARS_NOT_ENOUGH_RESOURCES = 3100,
    CARS_NOT_ENOUGH_ATOMIC_COINS,
    CARS_FACTORY_FULLY_UPGRADED,
    CARS_HERO_LEVEL_REQUIRED,
    CARS_FACTORY_IS_UPGRADING,
    CARS_FACTORY_IS_BUSY,
    CARS_BUY_REQUIREMENTS_FAIL,
    CARS_NEED_UNLOCK_PREVIOUS,
    CARS_CAR_ALREADY_UNLOCKED,
    CARS_CAR_IS_UPGRADING,
    CARS_CAR_MAX_UPGRADED,
    CARS_CAR_FACTORY_LEVEL_REQUIRED,
    CARS_INVALID_PRICE,
    CARS_NOTHING_TO_ACCELERATE,
    CARS_CAR_NOT_UPGRADABLE,
    CARS_CAR_NEED_ALL_FACTORIES,

    // atomic
    ATOMIC_ATTACK_COOLDOWN = 3200,
    ATOMIC_ALREADY_STARTED,
    ATOMIC_NOT_STARTED,
    ATOMIC_RESTART_LIMIT,
    ATOMIC_NOT_NEED_TO_RESTART,
    ATOMIC_NOT_ENOUGH_ENGERGY,

    // dungeon
    DUNGEON_ATTACK_COOLDOWN = 3200,
    DUNGEON_ALREADY_STARTED,
    DUNGEON_NOT_STARTED,
    DUNGEON_RESTART_LIMIT,
    DUNGEON_HP_PROGRESS_STARTED,
    DUNGEON_NOT_ENOUGH_POINTS,
    DUNGEON_COOLDOWN,

    // special offers
    SPECIAL_OFFER_NOT_FOUND = 4001,
    SPECIAL_OFFER_CAN_NOT_USE,
    SPECIAL_OFFER_LOT_NOT_FOUND,
    SPECIAL_OFFER_SMALL_COUNT,
    SPECIAL_OFFER_BAD_HANDLER,
    SPECIAL_OFFER_ONLY_FOR_TESTER,
    SPECIAL_OFFER_ALLREADY_HAVE
}
}
