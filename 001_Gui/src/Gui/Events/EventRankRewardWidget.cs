/*
 * Shows one row of a rating event's rank reward table: the rank range, the reward with item hints,
 * and a background frame that switches when the row is active, for example for the player's own
 * range. Rows get their data through setRangeReward or clear. The frame attributes come from the
 * proto, and each setter marks the view dirty only when its value changes.
 */
using Common;
using Logic;
namespace Gui.Events
{
	[TypeName("event_rank_reward")]
	public class EventRankRewardWidget : AnchorWidget
	{
		[BindWidget("image_bg")]
		private ImageWidget _imageBg;
		[BindWidget("label_place")]
		private TextWidget _labelPlace;
		[BindWidget("label_reward")]
		private HintedTextWidget _labelReward;
		private PromoEventRatingRankRewardData _rankReward;
		private uint _baseFrame;
		private uint _activeFrame;
		private bool _isActive;
		[BindAttribute("base_frame")]
		public uint BaseFrame
		{
			get
			{
				return this._baseFrame;
			}
			set
			{
				if (this._baseFrame != value)
				{
					this._baseFrame = value;
					this.InvalidateView();
				}
			}
		}
		[BindAttribute("active_frame")]
		public uint ActiveFrame
		{
			get
			{
				return this._activeFrame;
			}
			set
			{
				if (this._activeFrame != value)
				{
					this._activeFrame = value;
					this.InvalidateView();
				}
			}
		}
		[BindAttribute("is_active")]
		public bool IsActive
		{
			get
			{
				return this._isActive;
			}
			set
			{
				if (this._isActive != value)
				{
					this._isActive = value;
					this.InvalidateView();
				}
			}
		}
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			this.ApplyProto("Events/EventRankRewardWidget");
		}
		public override void OnUpdateView()
		{
			base.OnUpdateView();
			// The frame is refreshed on every view update, while the text labels are updated only
			// when a reward is set.
			this._imageBg.ImageFrame = (this._isActive ? this._activeFrame : this._baseFrame);
			if (this._rankReward != null)
			{
				string format = "{0}-{1}";
				// A range prints as "4-10", while a single rank such as 1 to 1 prints as "1".
				if (this._rankReward.rankmin == this._rankReward.rankmax)
				{
					format = "{0}";
				}
				this._labelPlace.Text = string.Format(format, this._rankReward.rankmin, this._rankReward.rankmax);
				if (this._rankReward.reward != null)
				{
					this._labelReward.Text = this._rankReward.reward.buildText(GameRender.IconSize.BIG);
					this._labelReward.setItems(this._rankReward.reward.getItems());
				}
			}
		}
		public void clear()
		{
			this._rankReward = null;
			this.InvalidateView();
		}
		public void setRangeReward(PromoEventRatingRankRewardData rankReward)
		{
			this._rankReward = rankReward;
			this.InvalidateView();
		}
	}
}
