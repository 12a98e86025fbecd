/*
 * Decodes a server change bitmask into one boolean per data area. Callers can then check whether
 * the header, hero, inventory, cars, concert list, map and other areas need refreshing, either by
 * reading a field or by name through hasHeroDataChanges.
 */
namespace Logic
{
    using System.Collections.Generic;

    using static GameCore;
    using Common;

    public class ChangedData
    {

        public const int HEADER_CHANGED = 1;
        public const int HERO_CHANGED = 2;
        public const int INVENTORY_CHANGED = 4;
        public const int ABILITIES_CHANGED = 8;
        public const int BUFFS_CHANGED = 16;
        public const int BODY_CHANGED = 32;
        public const int CONVERSION_CHANGED = 64;
        public const int TASK_QUEST_CHANGED = 128;
        public const int CARS_CHANGED = 256;
        public const int PETS_CHANGED = 512;
        public const int REWARD_ITEMS_CHANGED = 1024;
        /// <summary>
        /// These two flags sit at bits 16 and 17, leaving bits 11 to 15 without a field.
        /// </summary>
        public const int CONCERT_LIST_CHANGED = 1 << 16;
        public const int MAP_CHANGED = 1 << 17;

        public bool header;
        public bool body;
        public bool hero;
        public bool inv;
        public bool abil;
        public bool buff;
        public bool conv;
        public bool taskQuests;
        public bool cars;
        public bool pets;
        public bool reward;
        public bool concertList;
        public bool map;

        private static Dictionary <string, int> bef;

        /// <summary>
        /// Each flag is tested independently: flags=258 (2|256) sets hero and cars only. Bits with
        /// no matching constant are ignored.
        /// </summary>
        public ChangedData(int flags)
        {
            this.header = (flags & HEADER_CHANGED) != 0;
            this.body = (flags & BODY_CHANGED) != 0;
            this.hero = (flags & HERO_CHANGED) != 0;
            this.inv = (flags & INVENTORY_CHANGED) != 0;
            this.abil = (flags & ABILITIES_CHANGED) != 0;
            this.buff = (flags & BUFFS_CHANGED) != 0;
            this.conv = (flags & CONVERSION_CHANGED) != 0;
            this.taskQuests = (flags & TASK_QUEST_CHANGED) != 0;
            this.cars = (flags & CARS_CHANGED) != 0;
            this.pets = (flags & PETS_CHANGED) != 0;
            this.reward = (flags & REWARD_ITEMS_CHANGED) != 0;
            this.concertList = (flags & CONCERT_LIST_CHANGED) != 0;
            this.map = (flags & MAP_CHANGED) != 0;
        }

        internal bool hasHeroDataChanges(string type)
        {
            // Null or empty names return false without logging.
            if (string.IsNullOrEmpty(type))
                return false;

            switch (type)
            {
                case "header":
                    return this.header;
                case "body":
                    return this.body;
                case "hero":
                    return this.hero;
                case "inv":
                    return this.inv;
                case "abil":
                    return this.abil;
                case "buff":
                    return this.buff;
                case "taskQuests":
                    return this.taskQuests;
                case "cars":
                    return this.cars;
                case "pets":
                    return this.pets;
                case "reward":
                    return this.reward;
                // conv, concertList and map have no name here, so asking for them logs an error
                // and returns false like any other unknown name.
                default:
                    Log.e("Unknown hero data changes type: " + type);
                    break;
            }
            return false;
        }


    }
}
