using Common;
using Logic;
using static GameCore;

namespace Gui
{
	/// <summary>
	/// Fight licenses: the server's list of offers with the licenses still on sale; the offers
	/// can be renewed for a price before their time is up.
	/// </summary>
	public sealed class LicenseShopForm : DialogForm
	{
		[BindWidget("item_list")]
		private LicenseShopList _itemList;

		[BindWidget("button_close")]
		private ButtonWidget _closeButton;

		[BindWidget("button_refresh")]
		private ButtonWidget _refreshButton;

		public LicenseShopForm()
		{
			FormType = Type.Modal;
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("LicenseShopForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			if (_closeButton != null)
				_closeButton.pressed += b => Destroy();
			if (_refreshButton != null)
				_refreshButton.pressed += _OnRefresh;

			// Buying and renewing answer with the list too, so every reply refreshes the form.
			NetworkEventDispatcher.instance.registerCommandUpdateHandler("update.flist", this, _OnListUpdate);
			NetworkEventDispatcher.instance.registerCommandUpdateHandler("update.fbuy", this, _OnListUpdate);
			NetworkEventDispatcher.instance.registerCommandUpdateHandler("update.frf", this, _OnListUpdate);
			NetworkClient.SendQuery("update.flist", null);
		}

		protected override void _OnDestroy()
		{
			NetworkEventDispatcher.instance.unregisterSubcommandUpdates(this);
			base._OnDestroy();
		}

		private void _OnListUpdate()
		{
			var data = GameData.licenseShopData;
			if (data == null)
				return;
			if (_itemList != null)
				_itemList.ParseItems(data, false);
			if (_refreshButton != null)
			{
				_refreshButton.Visible = data.refresh;
				_refreshButton.Text = data.refreshPrice + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY, GameRender.IconSize.MEDIUM);
			}
		}

		private void _OnRefresh(ButtonWidget button)
		{
			var data = GameData.licenseShopData;
			if (data == null)
				return;
			if (data.refreshPrice > GameData.hero.reals)
			{
				MessageForm.BuyReals(Strings.GetErrorTag(eErrors.NOT_ENOUGH_REALS));
				return;
			}
			NetworkClient.SendQuery("update.frf", null);
		}
	}
}
