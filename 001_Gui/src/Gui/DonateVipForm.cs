/*
 * Runs the VIP-donation dialog in two modes. In ask mode (the default), the player may pay reals
 * to give another hero a VIP club item. In notify mode, set by setData, the dialog tells the
 * player that someone donated VIP to them and can send a thank-you present back. _update sets
 * which buttons show, and both modes share the _onContext resolver that fills the message
 * placeholders. Server requests go out through SendQuery. Their callbacks show a result message,
 * and they can still run after the form has called Destroy.
 */
using Common;
using Logic;
using Logic.ProtocolModels;
using System;
namespace Gui
{
	public sealed class DonateVipForm : DialogForm
	{
		[BindWidget("close_btn")]
		private ButtonWidget _close_btn;
		[BindWidget("donate")]
		private ButtonWidget _donate;
		[BindWidget("send_gift")]
		private ItemImageButton _send_gift;
		[BindWidget("label_mesage")]
		private TextWidget _label_mesage;
		[BindWidget("image_count")]
		private ImageWidget _image_count;
		[BindWidget("label_count")]
		private TextWidget _label_count;
		/// <summary>
		/// Used for the {name} placeholder; _update falls back to the shown hero's name when this
		/// is empty.
		/// </summary>
		private string _donatorName = string.Empty;
		/// <summary>
		/// Expiry date of the donated account already formatted as day.month.year, filled from
		/// setData or from the donation response.
		/// </summary>
		private string _untilTime = string.Empty;
		private ClubItemProto _vipProto;
		private PresentProto _presentProto;
		private int _donatorId;
		/// <summary>
		/// Server-issued token for a pending gift-for-VIP entry; it is sent back with club.gfv and
		/// used to drop the local entry.
		/// </summary>
		private int _token;
		/// <summary>
		/// False means ask mode, true means notify mode. Only setData sets it, and never back to
		/// false.
		/// </summary>
		private bool isNotify;
		public DonateVipForm()
		{
		}
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			this.ApplyProto("DonateVipForm");
		}
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			this._donate.pressed += delegate(ButtonWidget b)
			{
				this.onDonate();
			};
			this._send_gift.pressed += delegate(ButtonWidget b)
			{
				this.onSendGift();
			};
			this._close_btn.pressed += delegate(ButtonWidget b)
			{
				this.Destroy();
			};
			// The VIP item prototype supplies both the price ({real}) and the duration ({days});
			// if it is missing or not an account item, _update does nothing.
			this._vipProto = (GameData.getItemProtoByName("vip_donate") as ClubItemProto);
			string giftForVIPShortName = GameData.getGiftForVIPShortName();
			// No thank-you present is configured when the short name is empty, so notify mode then
			// shows a close button instead of the gift button.
			if (!string.IsNullOrEmpty(giftForVIPShortName))
			{
				this._presentProto = (GameData.getItemProtoByName(giftForVIPShortName) as PresentProto);
			}
		}
		public override void OnUpdateView()
		{
			base.OnUpdateView();
			this._update();
		}
		/// <summary>
		/// Switches the form to notify mode and stores who donated and until when. The date is
		/// converted from Unix time before display.
		/// </summary>
		public void setData(PartialDonateVipProtocolModel protocol)
		{
			this.isNotify = true;
			this._donatorId = protocol.donatorId;
			this._donatorName = protocol.donatorName;
			this._token = protocol.token;
			this._untilTime = TextHelper.formatDate(LogicSession.UnixTimeToDateTime((double)protocol.accountUntil), "dd.MM.yyyy");
			this.UpdateView();
		}
		/// <summary>
		/// Visibility by mode: in ask mode the donate button and the balance icon are visible. In
		/// notify mode both are hidden, and either the gift button (present configured) or the
		/// close button is shown.
		/// </summary>
		private void _update()
		{
			if (this._vipProto == null || !this._vipProto.isAccount())
			{
				return;
			}
			// Once filled from _heroData this name stays, so later views keep the first hero's
			// name.
			if (string.IsNullOrEmpty(this._donatorName))
			{
				this._donatorName = this._heroData.name;
			}
			this._donate.Visible = !this.isNotify;
			this._send_gift.Visible = (this.isNotify && this._presentProto != null);
			this._close_btn.Visible = (this.isNotify && this._presentProto == null);
			this._image_count.Visible = !this.isNotify;
			// The balance label always shows the local player's own reals, not the shown hero's.
			this._label_count.Format(new object[]
			{
				GameRender.getCost(GameData.hero.reals, GameRender.CurrencyType.RUBY, GameRender.IconSize.BIG, false, true)
			});
			this._label_mesage.Text = TextManager.Singleton.ParseAndFormat(this.isNotify ? "CLUB_VIP_DONATE_EVENT" : "CLUB_VIP_DONATE_EVENT_ASK", new ContextKeyResolver(this._onContext));
			if (this.isNotify && this._presentProto != null)
			{
				this._send_gift.setItem(this._presentProto);
			}
		}
		/// <summary>
		/// Placeholder resolver for the message texts. It sets result to true only for "real",
		/// "name", "days" and "until"; any other key is left unresolved with result false.
		/// </summary>
		private void _onContext(string key, ref string value, ref bool result)
		{
			result = false;
			if (key == "real")
			{
				value = FormattedText.getBold(GameRender.getCost(this._vipProto.reals, GameRender.CurrencyType.RUBY, GameRender.IconSize.BIG));
				result = true;
				return;
			}
			if (key == "name")
			{
				value = FormattedText.getBold(this._donatorName);
				result = true;
				return;
			}
			if (key == "days")
			{
				value = FormattedText.getBold(this._vipProto.value.ToString());
				result = true;
				return;
			}
			if (key == "until")
			{
				value = FormattedText.getBold(this._untilTime);
				result = true;
			}
		}
		/// <summary>
		/// Outside notify mode or with no present configured, the button only closes the dialog.
		/// </summary>
		private void onSendGift()
		{
			if (!this.isNotify || this._presentProto == null)
			{
				this.Destroy();
				return;
			}
			DonateVipForm.TrySendGiftForVIP(this._donatorId, this._token);
			this.Destroy();
		}
		/// <summary>
		/// Static so the gift can be sent without an open form. The local gift entry is removed
		/// right after sending, whether the request succeeds or not, and also when SendQuery
		/// returns null.
		/// </summary>
		public static void TrySendGiftForVIP(int donatorId, int token)
		{
			ClientMsg query = global::GameCore.NetworkClient.SendQuery("club.gfv", new ClubSendGiftForVipRequestProtocolModel
			{
				heroId = donatorId,
				token = token
			}, true);
			if (query != null)
			{
				query.addEventListener(new EventDispatcher.dispatchHandlerDelegate(DonateVipForm._handleSendCallbackPresent));
			}
			GameData.removeGiftsForVIP(token);
		}
		private void onDonate()
		{
			// Donating is only possible in ask mode with a known VIP item; otherwise the dialog
			// just closes.
			if (this.isNotify || this._vipProto == null)
			{
				this.Destroy();
				return;
			}
			// With too few reals the player is sent to the buy-reals prompt instead. Example:
			// price 50, balance 30 opens the prompt, and the dialog stays open unless the prompt
			// reports a press.
			if (GameData.hero.reals < this._vipProto.reals)
			{
				MessageForm.BuyReals(Strings.GetErrorTag(eErrors.UPDATE_NOT_ENOUGH_REALS), new Action<bool>(this._onBuyReals));
				return;
			}
			ClientMsg query = global::GameCore.NetworkClient.SendQuery("club.vip", new ClubDonateVipRequestProtocolModel
			{
				heroId = this._heroData.id
			}, true);
			if (query != null)
			{
				query.addEventListener(new EventDispatcher.dispatchHandlerDelegate(this.onClubVipRequest));
			}
			// The form closes right after sending; onClubVipRequest still runs on this instance
			// when the answer arrives.
			this.Destroy();
		}
		private void _onBuyReals(bool isPressed)
		{
			if (isPressed)
			{
				this.Destroy();
			}
		}
		private bool onClubVipRequest(Logic.Event evt)
		{
			NetworkQueryEvent networkQueryEvent = evt as NetworkQueryEvent;
			ClientMsg clientMsg = networkQueryEvent.owner as ClientMsg;
			if (networkQueryEvent.isSuccess)
			{
				ClubDonateVipResponseProtocolModel model = clientMsg.GetModel<ClubDonateVipResponseProtocolModel>(false);
				if (model == null)
				{
					return true;
				}
				// The new expiry date must be stored before the DONATER text is built, because the
				// {until} placeholder reads _untilTime.
				this._untilTime = TextHelper.formatDate(LogicSession.UnixTimeToDateTime((double)model.accountUntil), "dd.MM.yyyy");
				string message = TextManager.Singleton.ParseAndFormat("CLUB_VIP_DONATE_EVENT_DONATER", new ContextKeyResolver(this._onContext));
				MessageForm.Warning(null, "CLUB_VIP_DONATE_EVENT_TITLE").setMessagePlainText(message);
				this.InvalidateView();
			}
			return true;
		}
		private static bool _handleSendCallbackPresent(Logic.Event evt)
		{
			NetworkQueryEvent networkQueryEvent = evt as NetworkQueryEvent;
			if (networkQueryEvent != null)
			{
				ClientMsg clientMsg = evt.owner as ClientMsg;
				if (networkQueryEvent.isSuccess)
				{
					ClubSendGiftForVipResponseProtocolModel data = clientMsg.GetModel<ClubSendGiftForVipResponseProtocolModel>(false);
					if (data == null)
					{
						return true;
					}
					// The item icon stays empty when no present prototype is found, so {item} then
					// resolves to an empty string.
					string itemStr = string.Empty;
					string giftForVIPShortName = GameData.getGiftForVIPShortName();
					PresentProto presentProto = null;
					if (!string.IsNullOrEmpty(giftForVIPShortName))
					{
						presentProto = (GameData.getItemProtoByName(giftForVIPShortName) as PresentProto);
					}
					if (presentProto != null)
					{
						itemStr = GameRender.GetItemIcon(presentProto, GameRender.IconSize.MEDIUM);
					}
					// The resolver is local because this handler is static and has no _onContext;
					// the recipient's name comes from the response.
					string message = TextManager.Singleton.ParseAndFormat("MAIL_GIFT_FOR_VIP_DELIVERED_EVENT_SENDER", delegate(string key, ref string value, ref bool result)
					{
						result = false;
						if (key == "name")
						{
							value = FormattedText.getBold(data.heroName);
							result = true;
							return;
						}
						if (key == "item")
						{
							value = itemStr;
							result = true;
						}
					});
					MessageForm.Warning(null, "STUDIO_OPEN_PRESENT_TITLE").setMessagePlainText(message);
				}
			}
			return true;
		}
	}
}
