/*
 * Wraps a HeroAttributesWidget child for spending stem cells on hero stats. Setting either
 * PointsData or HeroData recomputes the button states, but only once both are set. Each tagged
 * plus button sends a points.apply request for the stat named by its tag, after a local check that
 * the hero's stem cells cover the cost.
 */
using Logic;
using Logic.ProtocolModels;
using Common;
using UnityEngine;
using System;


namespace Gui
{
	[TypeName("hero_attribute_cells")]
	internal class HeroAttributesCellsWidget : Widget
	{
		private HeroAttributesWidget _heroStats;
		private PointsData _pointsData = null;
		private HeroData _heroData = null;
		
		public PointsData PointsData
		{ 
			set
			{
				_pointsData = value;
				_updatePointsData();
			}
			get { return _pointsData; }
		}

		public HeroData HeroData
		{ 
			set
			{
				_heroData = value;
				_updatePointsData();
			}
			get { return _heroData; }
		}

		public HeroAttributesCellsWidget() : base()
		{
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			_heroStats = SpawnChild<HeroAttributesWidget>("UpgradeBig");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			_SubscribeOnButtonsEvents();
		}

		private void _SubscribeOnButtonsEvents()
		{
			// Without a plus-button container nothing is subscribed. Buttons without a tag are
			// skipped, since the tag names the stat to raise.
			if(_heroStats.PlusButtons == null) return;

			var buttons = _heroStats.PlusButtons.SelectDescendantsByType<ButtonWidget>();
			foreach (ButtonWidget button in buttons)
			{
				if(!string.IsNullOrEmpty(button.Tag))
					button.pressed += _OnPlusButtonPress;
			}
		}

		private void _OnPlusButtonPress(ButtonWidget button)
		{
			if (HeroData != null && PointsData != null)
			{
				if (HeroData.stcl < PointsData.cost)
				{
					MessageForm.ErrorByCode(eErrors.CHAR_POINTS_NOT_ENOUGH_STEM_CELLS);
					return;
				}

				// The tag is parsed case-insensitively, so "strength" maps to Strength. A tag that
				// names no member makes Enum.Parse throw.
				PointsData.PointStatsType statsType = (PointsData.PointStatsType)Enum.Parse(typeof(PointsData.PointStatsType), button.Tag, true);

				// Send request
				CharPointApplyRequestProtocolModel req = new CharPointApplyRequestProtocolModel
				{
					charType = (int)statsType,
					type = (int)eCharPointsPackType.STEM_CELLS,
				};
				
				GameCore.NetworkClient.SendQuery(
					"points.apply",
					req,
					true,
					10f
				);

                // The "cell" notification is cleared as soon as the request is sent, without
                // waiting for the reply.
                GameData.notificationData.clearNotification("cell");
            }
		}

		private void _updatePointsData()
		{
			if (HeroData != null && PointsData != null)
			{
				int cost = PointsData.cost;
				if (cost == 0)
					cost = 10;

				AveragePointData averagePointData = GameData.getAveragePoints(HeroData.lvl);

				if (averagePointData != null)
				{
					// Runs over each stat type from Strength through Luck in enum order. Each gets
					// a plus button first, then is locked at PointsData.max or disabled when cells
					// are below the cost. For example, with max 50 a stat at 50 is locked, and a
					// stat at 30 with 5 cells and cost 10 is disabled.
					for (PointsData.PointStatsType statsType = PointsData.PointStatsType.Strength; statsType <= PointsData.PointStatsType.Luck; statsType++)
					{
						int val = PointsData.getPointsStat(statsType);

						_heroStats.SetBtnPlus(statsType);

						if (val >= PointsData.max)
						{
							_heroStats.SetBtnLock(statsType);
						}
						else if (val < PointsData.max && HeroData.cells < PointsData.cost)
						{
							_heroStats.SetDisableBtn(statsType);
						}
					}
				}

				if(_heroStats != null && averagePointData != null)
				{
					// The third argument is whether this hero is GameData.hero, compared with ==.
					_heroStats.SetValues(HeroData, averagePointData.total, HeroData == GameData.hero, true);
				}
			}
		}
	}
}
