/*
 * Shows the player's important letters one at a time in a dialog. From it the player can step back
 * and forward, share a letter to social networks for a reward, renew a subscription, reply to a
 * hero message or send a VIP gift. show() closes any open instance, spawns a new one and sends the
 * "mail.iml" query; init(), called separately, takes the letter list from GameData and calls
 * _initLetter, which every prev/next press calls again. _initLetter picks one of four layouts
 * through the switch widget and points the shared _stack/_area/_scrollbar fields at that layout's
 * widgets, so the scroll handlers always act on the layout being shown. Share state is kept per
 * letter for the life of the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using static GameCore;
using Geom2d;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
	public class ImportantMailForm : DialogForm
	{
		/// <summary>
		/// Base anchor height. _initLetter adds to it the difference between the active layout's
		/// height and the "common" layout's height.
		/// </summary>
		private const int MIN_HEIGHT = 640;

		[BindWidget("button_close")]
		private ButtonWidget _btnClose;

		[BindWidget("button_prev")]
		private ButtonWidget _btnPrev;

		[BindWidget("button_next")]
		private ButtonWidget _btnNext;

		[BindWidget("switch_type")]
		private SwitchWidget _switchType;

		[BindWidget("anchor")]
		private AnchorWidget _anchor;

		[BindWidget("c_stack")]
		private Widget _commonStack;

		[BindWidget("c_area")]
		private ScrollAreaWidget _commonArea;

		[BindWidget("c_scrollbar")]
		private ScrollBarWidget _commonScrollbar;

		[BindWidget("ti_stack")]
		private Widget _textImageStack;

		[BindWidget("ti_area")]
		private ScrollAreaWidget _textImageArea;

		[BindWidget("ti_scrollbar")]
		private ScrollBarWidget _textImageScrollbar;

		[BindWidget("button_results")]
		private ButtonWidget _resultsButton;

		[BindWidget("button_renew")]
		private ButtonWidget _renewButton;

		[BindWidget("s_stack")]
		private Widget _shareStack;

		[BindWidget("s_area")]
		private ScrollAreaWidget _shareArea;

		[BindWidget("s_scrollbar")]
		private ScrollBarWidget _shareScrollbar;

		[BindWidget("label_share_reward")]
		private TextWidget _lblShareReward;

		[BindWidget("button_share")]
		private ButtonWidget _btnShare;

		[BindWidget("button_reply")]
		private ButtonWidget _btnReply;

		[BindWidget("m_stack")]
		private Widget _messageStack;

		[BindWidget("m_area")]
		private ScrollAreaWidget _messageArea;

		[BindWidget("m_scrollbar")]
		private ScrollBarWidget _messageScrollbar;

		[BindWidget("button_gift_for_vip")]
		private ItemImageButton _btnGiftForVIP;

		/// <summary>
		/// Together with _area and _scrollbar, points at the widgets of the layout currently shown;
		/// _initLetter sets all three before any scrolling math uses them.
		/// </summary>
		private Widget _stack;

		private ScrollAreaWidget _area;

		private ScrollBarWidget _scrollbar;

		/// <summary>
		/// Cleared while _areaMoved moves the scrollbar, so that if SetPos raises the scrollbar's
		/// moved event, _scrollbarMoved does not push the position back to the area.
		/// </summary>
		private bool _allowScrollbar = true;

		/// <summary>
		/// Last scroll position already applied to _stack; _areaMoved shifts the stack only by the
		/// change since this value.
		/// </summary>
		private float _scrollPos;

		/// <summary>
		/// Index into _letters, starting at 0; getLetter returns null for any value outside the
		/// list.
		/// </summary>
		private int _letterIndex;

		/// <summary>
		/// Height of the "common" layout, measured once at construction; it stays 0 if that child
		/// is not found.
		/// </summary>
		private float _baseContentHeight;

		private HeroMessage _message;

		private List<MailData> _letters;

		private HintedTextWidget _lblMessage;

		/// <summary>
		/// Letters whose share reward has been shown map to true; letters absent from the map count
		/// as not shared.
		/// </summary>
		private Dictionary<MailData, bool> _sharedLetters = new Dictionary<MailData, bool>();

		private SpecialOfferBuyInApp _buyInApp = new SpecialOfferBuyInApp();

		/// <summary>
		/// Called by _linkResolver with the link hint cast to OpenFormLink; _initLetter sets it to
		/// Common.Strings.LinkOpen and _OnDestroy clears it.
		/// </summary>
		private event Func<Common.Strings.OpenFormLink, bool> _linkResolverHandler;

		/// <summary>
		/// Returns the open instance found by Form.Query, or null if none is open.
		/// </summary>
		public static ImportantMailForm Instance()
		{
			return Form.Query((Form form) => form is ImportantMailForm) as ImportantMailForm;
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Notepad/ImportantMailForm");
		}

		/// <summary>
		/// The results and renew buttons stay hidden until a letter needs them, and prev/next start
		/// disabled. All four scroll areas and scrollbars share one pair of handlers, which act on
		/// whichever layout _initLetter made active.
		/// </summary>
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			this._resultsButton.Visible = false;
			this._resultsButton.pressed += new Action<ButtonWidget>(this._OnResultsPressed);
			this._renewButton.Visible = false;
			this._renewButton.pressed += new Action<ButtonWidget>(this._OnRenewPressed);
			this._btnClose.pressed += new Action<ButtonWidget>(this._buttonHandler);
			this._btnPrev.pressed += new Action<ButtonWidget>(this._buttonHandler);
			this._btnNext.pressed += new Action<ButtonWidget>(this._buttonHandler);
			this._btnPrev.SetState(ButtonWidget.State.Disabled);
			this._btnNext.SetState(ButtonWidget.State.Disabled);
			this._btnShare.pressed += new Action<ButtonWidget>(this._buttonHandler);
			this._btnReply.pressed += new Action<ButtonWidget>(this._buttonHandler);
			this._btnGiftForVIP.pressed += new Action<ButtonWidget>(this._buttonHandler);
			this._commonArea.moved += new Action<ScrollAreaWidget>(this._areaMoved);
			this._commonScrollbar.moved += new Action<ScrollBarWidget>(this._scrollbarMoved);
			this._textImageArea.moved += new Action<ScrollAreaWidget>(this._areaMoved);
			this._textImageScrollbar.moved += new Action<ScrollBarWidget>(this._scrollbarMoved);
			this._shareArea.moved += new Action<ScrollAreaWidget>(this._areaMoved);
			this._shareScrollbar.moved += new Action<ScrollBarWidget>(this._scrollbarMoved);
			this._messageArea.moved += new Action<ScrollAreaWidget>(this._areaMoved);
			this._messageScrollbar.moved += new Action<ScrollBarWidget>(this._scrollbarMoved);
			Widget child = this._switchType.FindDescendantByName("common");

			if (child != null)
			{
				this._baseContentHeight = (float)child.Size.height;
			}
		}

		protected override void _OnDestroyed()
		{
			// Clears the "mail" notification whenever the form closes.
			GameData.notificationData.clearNotification("mail");
			base._OnDestroyed();
		}

		public void SetLinkResolverHandler(Func<Common.Strings.OpenFormLink, bool> handler)
		{
			this._linkResolverHandler = handler;
		}

		private void _OnResultsPressed(ButtonWidget w)
		{
			// Only a letter whose mail is a Concert opens ResultsForm with its id, and then this
			// form closes.
			MailData data = this.getLetter();

			if (data != null && data.data.mail is Logic.Mail.Concert)
			{
				// Concert
				ResultsForm.show((data.data.mail as Logic.Mail.Concert).id, false);
				this.Destroy();
			}
		}

		/// <summary>
		/// Reads the in-app short name and id from an expiring or expired subscription mail and
		/// starts a purchase; nothing is bought when the short name is null or empty.
		/// </summary>
		private void _OnRenewPressed(ButtonWidget w)
		{
			string shortName = null;
			int id = 0;
			MailData data = this.getLetter();

			if (data.data.mail is SubscriptionExpiringMail)
			{
				SubscriptionExpiringMail m = data != null ? data.data.mail as SubscriptionExpiringMail : null;
				if (m != null)
				{
					shortName = m.ian;
					id = m.iid;
				}
			}
			else if (data.data.mail is SubscriptionExpiredMail)
			{
				SubscriptionExpiredMail m = data != null ? data.data.mail as SubscriptionExpiredMail : null;
				if (m != null)
				{
					shortName = m.ian;
					id = m.iid;
				}
			}

			if (!string.IsNullOrEmpty(shortName))
			{
				this._buyInApp.buyInApp(shortName, id);
			}
		}

		/// <summary>
		/// Keeps at most one form open by closing an existing one first. Letters are not loaded
		/// here; init() must run afterwards.
		/// </summary>
		public static void show()
		{
			ImportantMailForm form = ImportantMailForm.Instance();
			if (form != null)
			{
				form.Destroy();
			}

			form = Widget.Spawn<ImportantMailForm>();

			form._sendRequest();
		}

		private void _sendRequest()
		{
			NetworkClient.SendQuery("mail.iml", null);
		}

		public void init()
		{
			this._letters = Logic.GameData.getImportantLetters();
			this._initLetter();
		}

		/// <summary>
		/// Returns the current letter, or null when the list is missing, the index is out of range
		/// or the letter's data is not MailOtherData.
		/// </summary>
		private MailData getLetter()
		{
			if (this._letters == null || this._letterIndex < 0 || this._letterIndex >= this._letters.Count)
			{
				return null;
			}

			MailData data = this._letters[this._letterIndex];

			if (data == null || data.data == null || data.data as Logic.MailOtherData == null)
			{
				return null;
			}

			return data;
		}

		/// <summary>
		/// Shows the current letter: picks the layout and image, builds the text, resizes the
		/// anchor, resets scrolling, marks the letter read and refreshes the buttons. With no valid
		/// letter it only refreshes the buttons.
		/// </summary>
		private void _initLetter()
		{
			MailData data = this.getLetter();

			if (data == null)
			{
				this._updateButtons();
				return;
			}

			int type = (data.data as MailOtherData).t;
			string subType = "common";
			string image_id = null;
			this._stack = this._commonStack;
			this._area = this._commonArea;
			this._scrollbar = this._commonScrollbar;
			this._btnGiftForVIP.Visible = false;
			// Resets to the base height and hides the gift button first, so nothing from the
			// previous letter carries over; the height is replaced again after the switch.
			this._resize(MIN_HEIGHT);
			// Only letters of type 3 get a special layout; every other letter keeps the common
			// layout with no image.
			if (data.type == 3)
			{
				if (type == 14)
				{
					Logic.Mail.Concert concertData = data.data.mail as Logic.Mail.Concert;
					subType = "text_and_image_share";
					this._stack = this._shareStack;
					this._area = this._shareArea;
					this._scrollbar = this._shareScrollbar;
					this._resultsButton.Visible = true;
					this._lblShareReward.Text = SharingRewardForm.BuildShareReward(concertData.wm, concertData.ws);
					// Places 1 to 3 get their own dirigible image; any other place gets the
					// lowrates image.
					image_id = this.GetConcertImageId(concertData.pl);
				}
				else if (type == 23)
				{
					subType = "text_and_image";
					this._stack = this._textImageStack;
					this._area = this._textImageArea;
					this._scrollbar = this._textImageScrollbar;
					image_id = "textures/iconssharing/lvlup";
				} else if (type == 25 || type == 26) {
                    subType = "text_and_image";
                    this._stack = this._textImageStack;
                    this._area = this._textImageArea;
                    this._scrollbar = this._textImageScrollbar;
                    image_id = "textures/iconssharing/war_image";
                }
				else if (type == 13)
				{
					subType = "message";
					this._stack = this._messageStack;
					this._area = this._messageArea;
					this._scrollbar = this._messageScrollbar;
					_message = data.data.mail as HeroMessage;
				}
                else if (type == 27)
				{
					subType = "text_and_image";
					this._stack = this._textImageStack;
					this._area = this._textImageArea;
					this._scrollbar = this._textImageScrollbar;
					image_id = "textures/iconssharing/vip_gift";
					VipDonatedMail donatedMail = data.data.mail as VipDonatedMail;
					// The gift button appears only while the mail can still send a gift and the
					// configured gift short name resolves to a PresentProto.
					if(donatedMail != null && donatedMail.canSendGift())
					{
						PresentProto veiwPresent = null;
						string giftForVIP = Logic.GameData.getGiftForVIPShortName();
						
						if(!string.IsNullOrEmpty(giftForVIP))
						{
							veiwPresent = Logic.GameData.getItemProtoByName(giftForVIP) as PresentProto;
						}
						
						if(veiwPresent != null)
						{
							this._btnGiftForVIP.setItem(veiwPresent);
							this._btnGiftForVIP.Visible = true;
						}
					}
                }
				else if (type == 39 ||
                         type == 40)
				{
					// Subscription letters keep the common layout and only reveal the renew
					// button.
					this._renewButton.Visible = true;
				}
				else if (type == 41 || type == 42 ||
                         type == 44 || type == 45)
				{
					subType = "text_and_image";
					this._stack = this._textImageStack;
					this._area = this._textImageArea;
					this._scrollbar = this._textImageScrollbar;
					image_id = "textures/iconssharing/paper";
				}
            }

			// Example: if the common layout is 500 high and the active one is 600, the anchor
			// becomes 640 + (600 - 500) = 740.
			this._switchType.Switch(subType);
			Widget per = this._switchType.FirstActiveChild;
			if (per != null)
			{
				float pH = per.Size.height;
				this._resize(MIN_HEIGHT + (pH - this._baseContentHeight));
			}

			// The label is found under the child named subType, so each layout name used above
			// must match a child of the switch.
			this._lblMessage = this._switchType.FindDescendantByName(subType).FindDescendantByName("label_message") as HintedTextWidget;

			// Hint actions that open another screen also close this form.
			_lblMessage.SetRaizeHandler((hintedAction) =>
			{
				if (hintedAction == HintedTextWidget.HintedAction.OpenStudio ||
					hintedAction == HintedTextWidget.HintedAction.OpenGroup ||
					hintedAction == HintedTextWidget.HintedAction.OpenLab ||
					hintedAction == HintedTextWidget.HintedAction.OpenShop ||
					hintedAction == HintedTextWidget.HintedAction.OpenToteResult)
				{
					Destroy();
				}
			});
			_lblMessage.SetCustomRaizeHandler(_linkResolver);

			// Set again for every letter, which replaces any handler given earlier through
			// SetLinkResolverHandler.
			SetLinkResolverHandler(Common.Strings.LinkOpen);

			if (image_id != null)
			{
				this.ApplyImage(subType, image_id);
			}

			// Дата в заголовке
			DateTime dt = Logic.LogicSession.UnixTimeToDateTime(System.Convert.ToDouble(data.tm * 1000L));
			dt = TimeZone.CurrentTimeZone.ToLocalTime(dt);
			// The message text starts with the local time on its own line, followed by the letter
			// body.
			_lblMessage.Text = dt.ToString("HH:mm:ss") + "\n";
			_lblMessage.Text += data.data.buildMsg();
			_lblMessage.setItems(data.data.getItems());
			UpdateView(true);
			// The label height grows to the measured content height plus 20 when the content is
			// taller; it never shrinks here.
			float height = _lblMessage.Height;

			float actualHeight = (this._lblMessage.GetActualSize().Height + 20);

			if (actualHeight > height)
			{
				height = actualHeight;
				_lblMessage.Height = height;
			}

			this._scrollPos = 0f;
			this._stack.Y = 0f;
			// Example: a 900-high label in a 400-high area gives a scroll length of 500; the
			// scrollbar is shown only when the label is taller than the area.
			this._area.ScrollLength = height - this._area.Height;
			this._area.SetRange(0f, this._area.ScrollLength);
			this._area.SetPos(0f);
			this._scrollbar.SetRange(0f, this._area.ScrollLength);
			this._scrollbar.SetPos(0f);
			this._scrollbar.Visible = height > this._area.Height;

			// The first view of a new letter sends "mail.imp" and clears isNew locally, so
			// revisiting the letter does not send it again.
			if (data.isNew)
			{
				NetworkClient.SendQuery("mail.imp", null);
				data.isNew = false;
			}

			this._updateButtons();
		}

		protected override void _OnDestroy()
		{
			this._linkResolverHandler = null;

			base._OnDestroy();
		}

		/// <summary>
		/// Maps the "link" hint under pos to an action: 2 becomes OpenLab, 4 becomes OpenShop and
		/// anything else becomes None. It returns true only when the hint is positive and the
		/// handler accepts the hint cast to OpenFormLink.
		/// </summary>
		private bool _linkResolver(Vector pos, out HintedTextWidget.HintedAction hintedAction)
		{
			int hintInt = _lblMessage.GetHint(pos, "link");

			if (hintInt == 2)
			{
				hintedAction = HintedTextWidget.HintedAction.OpenLab;
			}
			else if (hintInt == 4)
			{
				hintedAction = HintedTextWidget.HintedAction.OpenShop;
			}
			else
			{
				hintedAction = HintedTextWidget.HintedAction.None;
			}

			return
				hintInt > 0 &&
				this._linkResolverHandler != null &&
				this._linkResolverHandler((Common.Strings.OpenFormLink) hintInt);
		}

		private void _resize(float height)
		{
			this._anchor.Height = height;
		}

		/// <summary>
		/// Prev is enabled when the index is above 0, and Next when the index is before the last
		/// letter. Share is disabled once the current letter is recorded as shared. _letters must
		/// be non-null here.
		/// </summary>
		private void _updateButtons()
		{
			if (this._letterIndex > 0)
			{
				this._btnPrev.SetState(ButtonWidget.State.Normal);
			}
			else
			{
				this._btnPrev.SetState(ButtonWidget.State.Disabled);
			}

			if (this._letterIndex < this._letters.Count - 1)
			{
				this._btnNext.SetState(ButtonWidget.State.Normal);
			}
			else
			{
				this._btnNext.SetState(ButtonWidget.State.Disabled);
			}

			this._btnShare.SetState(this._isLetterShared() ? ButtonWidget.State.Disabled : ButtonWidget.State.Normal);
		}
		
		private bool _isLetterShared()
		{
			MailData letter = this.getLetter();
			if (letter == null) return false;

			bool result = false;
			if (!this._sharedLetters.TryGetValue(letter, out result)) return false;

			return result;
		}

		private void setLetterSharedState(bool state)
		{
			MailData letter = this.getLetter();
			if (letter == null) return;

			if (this._sharedLetters.ContainsKey(letter))
			{
				this._sharedLetters[letter] = state;
			}
			else
			{
				this._sharedLetters.Add(letter, state);
			}
		}

		private void _buttonHandler(ButtonWidget button)
		{
			if (button == this._btnClose)
			{
				this.Destroy();
			}
			else if (button == this._btnPrev)
			{
				// The index is not bounds-checked here; at the ends the disabled prev/next states
				// keep it in range.
				this._letterIndex--;
				this._initLetter();
			}
			else if (button == this._btnNext)
			{
				this._letterIndex++;
				this._initLetter();
			}
			else if (button == this._btnShare)
			{
				// Requests a produce token for the concert's token and disables the button right
				// away; _updateButtons later sets its state again from the shared map.
				GetProduceTokenRequestProtocolModel request = new GetProduceTokenRequestProtocolModel();
				Logic.Mail.Concert data = this.getLetter().data.mail as Logic.Mail.Concert;
				request.tokenId = data.token;

				ClientMsg msg = NetworkClient.SendQuery("get.produce_token", request, true);
				if (msg != null)
				{
					msg.addEventListener(this.onSharingToken);
				}

				button.SetState(ButtonWidget.State.Disabled);
			}
			else if (button == this._btnReply)
			{
				MailData mail = this.getLetter();
				HeroMessage heroMessageData = mail.data.mail as HeroMessage;
				// The subject comes from _message, which _initLetter sets for message letters; the
				// name and hero id come from the current letter.
				NewMailForm.show(this._message.hdr, heroMessageData.n, heroMessageData.hid, 1);
			}
			else if (button == this._btnGiftForVIP)
			{
				MailData mail = this.getLetter();
				VipDonatedMail donatedMail = mail.data.mail as VipDonatedMail;
				this._trySendGiftForVIP(donatedMail);
			}
		}

		/// <summary>
		/// On a successful token reply, publishes the concert result to all social networks. Each
		/// network that reports success requests the reward with the token. The second delegate
		/// shows model.reward and marks the letter shared. The handler returns true in every case.
		/// </summary>
		private bool onSharingToken(Logic.Event evt)
		{
			NetworkQueryEvent e = evt as NetworkQueryEvent;
			if (e != null)
			{
				ClientMsg msg = e.owner as ClientMsg;
				if (e.isSuccess)
				{
					PartialSessionTokenProtocolModel model = msg.GetModel<PartialSessionTokenProtocolModel>();
					if (model != null)
					{
						Logic.Mail.Concert concertData = this.getLetter().data.mail as Logic.Mail.Concert;
						// Example: place 5 shares as PARTICIPATED_IN_THE_TOURNAMENT, while place 2
						// shares as WON_IN_THE_TOURNAMENT.
						bool isSchool = (concertData.pl > 3);
						SocialPublishData shareData = new SocialPublishData(isSchool ? SocialPublishData.ShareType.PARTICIPATED_IN_THE_TOURNAMENT : SocialPublishData.ShareType.WON_IN_THE_TOURNAMENT, new string[] { concertData.pl.ToString() }, model.tokenId);
						SocialApi.PublishToAll(shareData, delegate(SocialApi.SocialID id, bool result)
						{
							if (result)
							{
								Social.PublishUtil.RequestReward(model.tokenId, "1", SocialApi.InstanceOf(id).GetOwnerUserData());
							}
						}, delegate()
						{
							this._showReward(model.reward);
						});
					}
				}
			}

			return true;
		}
		
		/// <summary>
		/// The button is hidden after either outcome; _initLetter may show it again when the letter
		/// is shown again.
		/// </summary>
		private void _trySendGiftForVIP(VipDonatedMail mail)
		{
			if(mail == null ||  !mail.canSendGift())
			{
				this._btnGiftForVIP.Visible = false;
				return;
			}
			
			DonateVipForm.TrySendGiftForVIP(mail.id, mail.token);
			this._btnGiftForVIP.Visible = false;
		}
		
		private void _showReward(SharedMessageRewardProtocolModel socialReward)
		{
			this.setLetterSharedState(true);

			RewardEffectsForm reward = RewardEffectsForm.ShowRewardEffects();
			reward.SetReward(Logic.RewardData.CombineReward(null, socialReward));
		}

		private void _areaMoved(ScrollAreaWidget area)
		{
			// Example: moving from scroll position 0 to 120 lowers the stack's Y by 120.
			this._stack.Y += this._scrollPos - area.ScrollPos;
			this._scrollPos = area.ScrollPos;
			this._allowScrollbar = false;
			this._scrollbar.SetPos(this._area.ScrollPos);
			this._allowScrollbar = true;
		}

		/// <summary>
		/// Forwards the scrollbar position to the area, whose moved event then shifts the stack
		/// through _areaMoved.
		/// </summary>
		private void _scrollbarMoved(ScrollBarWidget widget)
		{
			if (this._allowScrollbar)
			{
				this._area.SetPos(this._scrollbar.ScrollPos);
			}
		}

		private string GetConcertImageId(int place)
		{
			string id = string.Empty;
			switch (place)
			{
				case 1:
					id = "textures/iconssharing/dirigible_1";
					break;
				case 2:
					id = "textures/iconssharing/dirigible_2";
					break;
				case 3:
					id = "textures/iconssharing/dirigible_3";
					break;
				default:
					id = "textures/IconsSharing/lowrates";
					break;
			}

			return id;
		}

		/// <summary>
		/// Looks up "image_picture" under the layout named type and sets its image id.
		/// </summary>
		private void ApplyImage(string type, string image_id)
		{
			ImageWidget img = this._switchType.FindDescendantByName(type).FindDescendantByName("image_picture") as ImageWidget;
			img.ImageId = image_id;
		}
	}
}
