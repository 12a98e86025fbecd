/*
 * Base form for rating-event screens. It listens to the shared rating progress data and redraws
 * title, rank, score, progress and next reward when that data notifies. It also asks the server
 * for the player's rank and, when none are cached yet, the rank reward table. A handler on the
 * static server-time event updates the countdown every tick and returns to the previous main form
 * once the event has ended or is gone. Subclasses override the virtual hooks, such as the reward
 * and go buttons.
 */
using Common;
using Logic;
using Logic.ProtocolModels;
using System;
using UnityEngine;
namespace Gui.Events
{
	public class EventForm : MainForm
	{
		[BindWidget("title")]
		protected InfoTitleWidget _title;
		[BindWidget("label_rating_place")]
		protected TextWidget _ratingPlace;
		[BindWidget("label_rating_points")]
		protected TextWidget _ratingPoints;
		[BindWidget("progress_prize")]
		protected ProgressWidget _progressPrize;
		[BindWidget("label_left_prize")]
		protected TextWidget _leftPrize;
		[BindWidget("touch_progress_hint")]
		protected TouchAreaWidget _touchProgressHint;
		[BindWidget("label_event_timer")]
		protected TextWidget _labelTimer;
		[BindWidget("label_rating_reward")]
		protected HintedTextWidget _ratingReward;
		[BindWidget("button_reward")]
		protected ButtonWidget _btnReward;
		[BindWidget("button_go")]
		protected ButtonWidget _btnGo;
		protected PromoEventData _promoEvent;
		public EventForm()
		{
		}
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			if (this._btnReward != null)
			{
				this._btnReward.pressed += new Action<ButtonWidget>(this._onBtnReward);
			}
			if (this._btnGo != null)
			{
				this._btnGo.pressed += new Action<ButtonWidget>(this._onBtnGo);
			}
			if (this._touchProgressHint != null)
			{
				this._touchProgressHint.tapped += new Action<TouchAreaWidget>(this._onProgressHintTapped);
			}
			// A static event; _OnDestroyed removes the handler, otherwise the form would keep
			// receiving ticks after it is destroyed.
			LogicSession.serverTimeEvent += new Action<DateTime>(this.onServerTime);
			this.AddDataToListen(GameData.ratingEventProgress, new EventDispatcher.dispatchHandlerDelegate(this.HandleProgressDataChange), true);
			// onShow only sends requests if _promoEvent was already set by
			// HandleProgressDataChange before this point.
			this.onShow();
		}
		/// <summary>
		/// True only while the event's end time is after server time; for example etm 1000 with
		/// server time 900 leaves 100 and counts as active.
		/// </summary>
		public static bool hasActivePromoEvent()
		{
			PromoEventData promoEvent = GameData.ratingEventProgress.PromoEvent;
			if (promoEvent == null)
			{
				return false;
			}
			long num = promoEvent.etm - global::GameCore.LogicSession.serverTimeL;
			return num > 0L;
		}
		protected override void _OnDestroyed()
		{
			LogicSession.serverTimeEvent -= new Action<DateTime>(this.onServerTime);
			base._OnDestroyed();
		}
		protected virtual void onShow()
		{
			if (this._promoEvent != null)
			{
				// The flag tells the server whether to include the reward table, so the table is
				// requested only while no rank rewards are stored locally.
				bool flag = GameData.ratingEventProgress.isRankRewardsEmpty();
				PromoEventRatingRankRequestProtocolModel promoEventRatingRankRequestProtocolModel = new PromoEventRatingRankRequestProtocolModel();
				promoEventRatingRankRequestProtocolModel.eventName = this._promoEvent.label;
				promoEventRatingRankRequestProtocolModel.level = this._heroData.lvl;
				promoEventRatingRankRequestProtocolModel.rewards = new bool?(flag);
				// The response is handled by onPromoEventRank.
				global::GameCore.NetworkClient.SendQuery("promo.rtrank", promoEventRatingRankRequestProtocolModel).addEventListener(new EventDispatcher.dispatchHandlerDelegate(this.onPromoEventRank));
				if (flag)
				{
					global::GameCore.NetworkClient.SendQuery("promo.drwd", null);
				}
			}
		}
		protected virtual bool onPromoEventRank(Logic.Event E)
		{
			NetworkQueryEvent networkQueryEvent = E as NetworkQueryEvent;
			if (networkQueryEvent == null || !networkQueryEvent.isSuccess)
			{
				return false;
			}
			ClientMsg clientMsg = networkQueryEvent.owner as ClientMsg;
			PromoEventRatingRankResponseProtocolModel model = clientMsg.GetModel<PromoEventRatingRankResponseProtocolModel>(false);
			// Storing the rank and rewards and then calling notify makes every listener, this form
			// included, redraw through HandleProgressDataChange.
			if (model != null)
			{
				GameData.ratingEventProgress.rank = (int)model.rank;
				GameData.ratingEventProgress.parseRankRewards(model.rangeRewards);
				GameData.ratingEventProgress.notify();
			}
			return false;
		}
		/// <summary>
		/// Called on each progress data notification. It picks up the current promo event, which
		/// may be null, then redraws the values and runs the timer check, so a notification with no
		/// event also leaves the form.
		/// </summary>
		protected virtual bool HandleProgressDataChange(Logic.Event E)
		{
			RatingEventProgressData ratingEventProgressData = (RatingEventProgressData)E.owner;
			PromoEventData promoEvent = ratingEventProgressData.PromoEvent;
			this._promoEvent = promoEvent;
			if (this._promoEvent != null && this._title != null)
			{
				this._title.SetInfo(this._promoEvent.name, this._promoEvent.desc);
			}
			this.UpdatePosition(ratingEventProgressData);
			this.onServerTime(global::GameCore.LogicSession.serverTime);
			return false;
		}
		private void _onProgressHintTapped(TouchAreaWidget w)
		{
			if (GameData.ratingEventProgress != null)
			{
				HintHelper.ShowSimpleHint(w.LastTouchPos, GameData.ratingEventProgress.prg.ToString() + "/" + GameData.ratingEventProgress.prgmax.ToString());
			}
		}
		protected virtual void UpdatePosition(RatingEventProgressData ratingEventProgressData)
		{
			if (this._ratingPlace != null)
			{
				this._ratingPlace.Text = ratingEventProgressData.rank.ToString();
			}
			if (this._ratingPoints != null)
			{
				this._ratingPoints.Text = ratingEventProgressData.score.ToString();
			}
			if (this._ratingReward != null)
			{
				// With no next personal reward, the label keeps whatever text it had.
				RewardData nextPersonalReward = ratingEventProgressData.nextPersonalReward;
				if (nextPersonalReward != null)
				{
					this._ratingReward.Text = nextPersonalReward.buildText(GameRender.IconSize.HUGE, true, false);
				}
			}
			if (this._progressPrize != null)
			{
				// Progress is a fraction of the goal; for example 30 of 120 gives 0.25, and the
				// left-to-goal label shows 90.
				float value = (float)ratingEventProgressData.prg / (float)ratingEventProgressData.prgmax;
				this._progressPrize.Value = value;
			}
			if (this._leftPrize != null)
			{
				this._leftPrize.Text = (ratingEventProgressData.prgmax - ratingEventProgressData.prg).ToString();
			}
		}
		/// <summary>
		/// Every tick shows the time left until etm; when none remains, or there is no event, the
		/// previous main form is restored.
		/// </summary>
		protected virtual void onServerTime(DateTime time)
		{
			if (this._promoEvent != null)
			{
				long num = this._promoEvent.etm - global::GameCore.LogicSession.serverTimeL;
				if (this._labelTimer != null)
				{
					string text = TextHelper.MakeTimeDiff(GameUtils.Utils.truncateTime(num));
					this._labelTimer.Text = text;
				}
				if (num <= 0L)
				{
					MainForm.RestoreLast();
					return;
				}
			}
			else
			{
				MainForm.RestoreLast();
			}
		}
		/// <summary>
		/// Empty hooks for subclasses to react to the reward and go buttons.
		/// </summary>
		protected virtual void _onBtnReward(ButtonWidget btm)
		{
		}
		protected virtual void _onBtnGo(ButtonWidget btm)
		{
		}
	}
}
