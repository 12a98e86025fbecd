using Common;
using Logic;
using Logic.ProtocolModels;
using static GameCore;

namespace Gui
{
	/// <summary>
	/// The club's shop of energy and health items (club list 1), asked for when the form opens.
	/// </summary>
	public sealed class StaminaShopForm : DialogForm
	{
		public static readonly string SCREEN_ENERGY_SHOP_WND = "EnergyShopWnd";

		[BindWidget("item_list")]
		private ShopList _itemList;

		[BindWidget("button_close")]
		private ButtonWidget _closeButton;

		public StaminaShopForm()
		{
			FormType = Type.Modal;
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("StaminaShopForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			if (_closeButton != null)
				_closeButton.pressed += b => Destroy();
			// The handler is registered before the query, so the reply cannot arrive unhandled.
			NetworkEventDispatcher.instance.registerCommandUpdateHandler("club.list", this, _OnListUpdate);
			NetworkClient.SendQuery("club.list", new ClubListRequestProtocolModel { type = 1 });
		}

		protected override void _OnDestroy()
		{
			NetworkEventDispatcher.instance.unregisterSubcommandUpdates(this);
			base._OnDestroy();
		}

		private void _OnListUpdate()
		{
			if (_itemList != null)
				_itemList.ParseItems(GameData.staminaShopData, ShopList.SortTypes.SortOnPrice);
		}
	}
}
