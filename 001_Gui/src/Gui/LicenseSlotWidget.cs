/*
 * A shop slot for licenses that shades entries whose id is missing from the current license list
 * and shows a countdown to the license data's time. Shading toggles the overlay image and timer
 * text together, sets the buy button's Normal state flag and refreshes the timer.
 */
using System;
using Common;
using static GameCore;
using Logic;


namespace Gui
{
	[TypeName("license_slot")]
	public sealed class LicenseSlotWidget : ShopSlotWidget, IShadableSlot
	{
		[BindWidget(name = "shading_image")]
		private ImageWidget _shadingImage = null;

		[BindWidget(name ="shading_text")]
		private TextWidget _textBox = null;


		#region IShadableSlot implementation
		void IShadableSlot.SetShading(bool bShade)
		{
			_textBox.Visible = bShade;
			_shadingImage.Visible = bShade;

			_buyButton.SetState(ButtonWidget.State.Normal, bShade);
			UpdateTimerText();
		}

		/// <summary>
		/// Slots that carry use-item data are never shaded. With no license data or fights list
		/// every id counts as contained, so nothing is shaded.
		/// </summary>
		bool IShadableSlot.NeedShading(global::Gui.ShopItemData data)
		{
			if (data.useItemData != null)
			{
				return false;
			}		
			ShopData shopData = data.ShopData as ShopData;

			return !_ContainsId(shopData.id);
		}

		#endregion
		

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();

			ApplyProto("LicenseSlotWidget");
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();

			_infoButton.BringToTop();
		}

		public void UpdateTimerText()
		{
			if (GameData.licenseShopData == null)
			{
				return;
			}

			// The stored time is scaled by 1000 before conversion, and the difference to server
			// time is formatted as text.
			double unixTime = GameData.licenseShopData.time * 1000.0;
			TimeSpan diff = Logic.LogicSession.UnixTimeToDateTime(unixTime) - GameCore.LogicSession.serverTime;
			_textBox.Text = TextHelper.MakeTimeDiff(diff, true, true);
		}


		private bool _ContainsId(int protoId)
		{
			if (GameData.licenseShopData == null || GameData.licenseShopData.fights == null)
			{
				return true;
			}
			foreach (int id in GameData.licenseShopData.fights)
			{
				if (id == protoId)
				{
					return true;
				}
			}

			return false;
		}
	}
}
