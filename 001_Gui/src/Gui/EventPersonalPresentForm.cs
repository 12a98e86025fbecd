/*
 * Shows a personal reward from a promo event: a title, an explanatory text and the reward itself
 * with item hints. It builds on PresentForm, which supplies the text widgets and _rewardData.
 * InitPresentReward must be called after construction to fill them, and the OK button is wired to
 * a handler of the base form.
 */
using Common;
using Logic;
using System;
using System.Collections.Generic;
namespace Gui
{
	public class EventPersonalPresentForm : PresentForm
	{
		[BindWidget("button_ok")]
		protected ButtonWidget _okButton;
		protected string _eventName;
		public EventPersonalPresentForm()
		{
		}
		protected override void _ApplyCustomProto()
		{
			this.ApplyProto("EventPersonalPresentForm");
		}
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			if (this._okButton != null)
			{
				this._okButton.pressed += new Action<ButtonWidget>(this._buttonOk_pressed);
			}
		}
		public void InitPresentReward(RewardData rewardData, string eventName, Dictionary<string, string> rewardParams)
		{
			this._rewardData = rewardData;
			this._eventName = eventName;
			PromoEventData promoEvent = GameData.ratingEventProgress.PromoEvent;
			// The event's own name becomes the title only when the reward is for the currently
			// running promo event.
			if (this._textTitle != null && promoEvent != null && promoEvent.label == this._eventName)
			{
				this._textTitle.TextId = promoEvent.name;
			}
			if (this._textText != null)
			{
				// The text id comes from the event name, for example "summer" gives
				// EVENT_PRSL_RWD_TXT_SUMMER; when no such text exists, a generic bold enlarged
				// title is shown instead.
				string text = "EVENT_PRSL_RWD_TXT_" + eventName.ToUpper();
				if (TextManager.Singleton.IsText(text))
				{
					this._textText.TextId = text;
					if (rewardParams == null)
					{
						rewardParams = new Dictionary<string, string>();
					}
					// {name} resolves to the local player's hero name. The other placeholders are
					// looked up in rewardParams; unknown keys give result false.
					rewardParams.Add("name", GameData.hero.name);
					this._textText.Context += delegate(string key, ref string value, ref bool result)
					{
						result = rewardParams.TryGetValue(key, out value);
					};
				}
				else
				{
					this._textText.Text = FormattedText.changeFontSize(FormattedText.getBold(TextManager.Singleton.GetText("TEXTID_PRESENT_DUNGEON1_PRIZE_TITLE")), 2);
				}
			}
			// Both the reward text and the hint items come from the same reward data.
			if (this._textReward != null && this._rewardData != null)
			{
				this._textReward.Text = this._rewardData.buildText(GameRender.IconSize.BIG);
				this._textReward.setItems(this._rewardData.getItems());
			}
		}
	}
}
