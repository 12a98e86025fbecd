/*
 * Holds display-name templates for virtual goods and a thin facade for firing analytics events.
 * VirtualGoods keeps format strings whose {n} placeholders callers fill with string.Format. It
 * also keeps public static counters and an EquipData list that any code can read or overwrite.
 * getShopItemName builds a shop label from an Item. GlobalLogEvent passes each fireEvent overload
 * straight to the matching FlurryStatistics.logEvent, with no extra processing.
 */
using Logic;
using System.Collections.Generic;

namespace Statistics
{
    public static class VirtualGoods
    {
        /// <summary>
        /// Plain static fields shared by all callers; nothing in this class sets or resets them.
        /// </summary>
        public static int StarsToBuy;
        public static int CellsToBuy;
        public static int TrainRollbackToBuy;

        public static readonly string CharacterPointsApply = "{0} +1";
        public static readonly string InventorySlot = "Inventory slot";
        public static readonly string BattleSlot = "Battle slot";
        public static readonly string ShopItem = "{0} [{1}]";
        public static readonly string UpgradeItem = "Upgrade {0}";
        public static readonly string RepairItem = "Repair {0}";
        public static readonly string FightLicense = "Fight license [{0}]";
        public static readonly string RefreshFightLicenses = "Refres fight licenses";

        public static readonly string Stars = "Stars {0}";
        public static readonly string Equipment = "Equipment {0} (type={1}, color={2}) [{3}]";
        public static readonly string Cells = "Stem cells {0}";

        public static readonly string GroupCreate = "Create group";
        public static readonly string GroupExtend = "Extend group ({0} members)";
        public static readonly string GroupModify = "Modify group";
        public static readonly string TrainLook = "Train look (master={0})";
        public static readonly string TrainChange = "Train change (master={0})";
        public static readonly string TrainRefresh = "Train change program";
        public static readonly string TrainRollback = "Train rollback ({0} levels)";

        /// <summary>
        /// One list created at type initialization and shared process-wide; callers add to it and
        /// clear it.
        /// </summary>
        public static List<EquipData> EquipToBuy = new List<EquipData>();

        /// <summary>
        /// Returns null for a null item. Otherwise it uses proto.shortName, falling back to the
        /// runtime type name when proto is null or the short name is empty. A short name of "Sword"
        /// with protoId 42 gives "Sword [42]".
        /// </summary>
        public static string getShopItemName(Item item)
        {
            if (item != null)
            {
                string itemName = null;
                var idItem = item.protoId;
                if (item.proto != null)
                {
                    itemName = item.proto.shortName;
                }

                if (string.IsNullOrEmpty(itemName))
                {
                    itemName = item.GetType().Name;
                }

                return string.Format(ShopItem, itemName, idItem);
            }
            return null;
        }
    }

    public static class GlobalLogEvent
    {
        /// <summary>
        /// Same template text as VirtualGoods.ShopItem.
        /// </summary>
        public static readonly string ShopItem = "{0} [{1}]";

        /// <summary>
        /// prm is passed through unchecked; a null list reaches FlurryStatistics.logEvent as it is.
        /// </summary>
        public static void fireEvent(string evt, Statistics.FlurryStatistics.KeyValueTypedList prm)
        {
            Statistics.FlurryStatistics.logEvent(evt, prm);
        }

        public static void fireEvent(string evt, string prm)
        {
            Statistics.FlurryStatistics.logEvent(evt, prm);
        }

        public static void fireEvent(string evt)
        {
            Statistics.FlurryStatistics.logEvent(evt);
        }
        
    }
}
