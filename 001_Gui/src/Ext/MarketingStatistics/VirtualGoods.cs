/*
 * Static naming data shared by every caller for virtual purchases: string.Format patterns that
 * label each kind of purchase, plus mutable counters and a list. getShopItemName fills the
 * shop-item pattern from an item's short name and proto id.
 */
using System;
using System.Collections.Generic;
using Logic;
using LitJson;
using Common.Logger;
using Object = UnityEngine.Object;

namespace Ext.MarketingStatistics
{
    public static class VirtualGoods
    {
        public static int StarsToBuy = 0;
        public static int CellsToBuy = 0;
        public static int TrainRollbackToBuy = 0;

        /// <summary>
        /// Placeholders are filled with string.Format. Equipment takes four arguments and
        /// TrainRollback takes one; passing fewer arguments than a pattern names makes
        /// string.Format throw.
        /// </summary>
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
        /// A single static list shared by every caller; nothing here clears it.
        /// </summary>
        public static List<EquipData> EquipToBuy = new List<EquipData>();

        /// <summary>
        /// Uses the proto's shortName, or else the item's runtime type name, and fills ShopItem
        /// with it: shortName "Sword" with protoId 42 gives "Sword [42]". A null item gives null.
        /// </summary>
        public static string getShopItemName(Item item)
        {
            if (item != null)
            {
                string reward_name = null;
                int protoId = item.protoId;
                if (item.proto != null)
                {
                    reward_name = item.proto.shortName;
                }

                if (string.IsNullOrEmpty(reward_name))
                {
                    reward_name = item.GetType().Name;
                }

                return string.Format(ShopItem, reward_name, protoId);
            }
            return null;
        }
    }
}
