namespace Logic
{
	/// <summary>
	/// Buys an in-app product named in a mail (a subscription to renew) through the platform's
	/// store, as the bank does.
	/// </summary>
	public class SpecialOfferBuyInApp
	{
		public void buyInApp(string shortName, int id)
		{
			InAppItemProto item = GameData.getInAppItem(shortName);
			if (item == null)
			{
				Log.e("In-app item {0} not found", shortName);
				return;
			}

			Statistics.GlobalLogEvent.fireEvent("purchaseRealStart", Statistics.FlurryStatistics.makeParamList("itemId", shortName));

			if (Config.Platform.iOS)
				Tablets.Billing.Apple.StoreManager.BuyProduct(item.storeId);
			else if (Config.Platform.Android)
				Tablets.Billing.GooglePlay.GoogleIABManager.launchPurchaseFlow(item.storeId, string.Format("{{\"account_id\":{0},\"item_id\":{1}}}", GameData.hero.id, id));
		}
	}
}
