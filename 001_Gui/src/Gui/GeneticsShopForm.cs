/*
 * A modal dialog listing the stem cell shop items. On construction it registers _OnListUpdate for
 * club.list replies before sending a club.list request with type 4, and each reply refills the
 * list from GameData.stemCellsShopData sorted by id. Destroying the form unregisters its network
 * handlers and logs the close.
 */
using System;

using Common;
using static GameCore;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
    public class GeneticsShopForm : DialogForm
    {
        #region build-widgets
        [BindWidgetAttribute("item_list")]
        private CellsShopList _itemList;

        public GeneticsShopForm()
            : base()
        {
            FormType = Type.Modal;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Genetics/GeneticsShopForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            NetworkEventDispatcher.instance.registerCommandUpdateHandler("club.list", this, _OnListUpdate);
            NetworkClient.SendQuery("club.list", new ClubListRequestProtocolModel
            {
                type = 4
            });
            Statistics.GlobalLogEvent.fireEvent("openForm", Statistics.FlurryStatistics.makeParamList("formName", GetType().ToString()));
        }

        protected override void _OnDestroy()
        {
            NetworkEventDispatcher.instance.unregisterSubcommandUpdates(this);
            Statistics.GlobalLogEvent.fireEvent("closeForm", Statistics.FlurryStatistics.makeParamList("formName", GetType().ToString()));
            base._OnDestroy();
        }

        private void _OnListUpdate()
        {
            if (_itemList != null)
            {
                // Skipped when the item_list widget was not bound.
                _itemList.ParseItems(GameData.stemCellsShopData, ShopList.SortTypes.SortOnId);
            }
        }
        #endregion
    }
}
