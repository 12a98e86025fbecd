/*
 * Shows the selected player's entry in the single-player rating with name, place and hero
 * portrait, and adds a level filter combo box to the base filters. Picking a level stores it in
 * _curLevel and restarts the rating request from the first page. Tapping the portrait opens the
 * studio form for _curHeroId. The look for a new hero is fetched with GameData.getLook and applied
 * in _OnLook through the shared GameRender customizer.
 */
using System.Collections.Generic;
using Logic;
using Logic.ProtocolModels;
using Units;

namespace Gui
{
	[TypeName("rating_tab_single")]
	public class RatingTabSingle : RatingContainer
	{
		private int _curHeroId = 0;

		[BindWidget("combo")]			private ComboBoxWidget _comboBox;
		[BindWidget("hero_place")]		private HeroWidget _portrait;
		[BindWidget("label_username")]	private TextWidget _labelUsername;
		[BindWidget("label_place")]		private TextWidget _labelPlace;
		[BindWidget("hero_touch")]		private TouchAreaWidget _heroTouch;

		public RatingTabSingle() : base()
		{
			_wantTouches = true;
		}

		override protected void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("RatingTabSingle");
		}

		override protected void _OnConstructed()
		{
			base._OnConstructed();
			
			_comboBox.changed += _OnComboBoxChanged;
			_comboBox.SetItems(_getLevelTexts());

			// Frames the portrait to the bounds of the hero object's "anims" child.
			Geom2d.Rect viewRect = _portrait.HeroObject.GetChildBBox("anims");
			_portrait.ViewRect = viewRect;

			_heroTouch.tapped += delegate
			{
                if (_curHeroId > 0)
			    {
			        HaltForm.Visualize(() =>
			        {
			            StudioForm.Spawn(_curHeroId);
			        });
			    }
			};
		}

		private void _OnComboBoxChanged(ComboBoxWidget w)
		{
			int level = w.Value;
			// MINE is a marker value of 255, not a level; it is replaced by the hero's current
			// level, so picking it at level 7 filters the same as picking the level 7 entry.
			if (level == (int)CB_Levels.MINE)
			{
				level = GameData.hero.lvl;
			}

			// An unchanged resolved level sends nothing; otherwise the selection is cleared and
			// page 0 is requested as a first request.
			if (_curLevel != level)
			{
				_curLevel = level;
				_filterChangedInvoke();

				SelectedDataId = -1;
				_sendRequest(true, 0);
			}
		}

		override protected bool IsMySlot(RatingItemData data)
		{
			return (data != null && data.Username == GameData.hero.name);
		}

		override protected void ShowInfo(RatingItemData data)
		{
			base.ShowInfo(data);

			_labelUsername.Visible	= (data != null);
			_labelPlace.Visible		= (data != null);
			_portrait.Visible		= (data != null);

			if (data == null)
			{
				return;
			}

			_labelUsername.Text		= data.Username;
			_labelPlace.Text		= Common.TextManager.Singleton.ParseAndFormat("RATING_GROUP_PLACE_TEXT", data.Rate);

			// The look is fetched only for a new, positive id, but _curHeroId is updated even for
			// id 0, so a tap then does nothing.
			if (_curHeroId != data.Id && data.Id > 0)
			{
				GameData.getLook(data.Id, _OnLook);
			}

			_curHeroId = data.Id;
		}

		override public void UpdateFilters(RatingContainer.FilterData data)
		{
			_curLevel = data.level;
			_curStyle = data.style;
			_curTime = data.time;

			// Selects the combo entry whose data equals the stored level; a level that came from
			// MINE is the hero's real level number.
			_comboBox.SelectByData(_curLevel);
			_styleBtns.PressedButtonTag = _curStyle.ToString();
			_dateBtns.PressedButtonTag = _curTime;
			
			base.UpdateFilters(data);
		}

		private const int RATING_TOP_LEVEL = 25;

		private enum CB_Levels
		{
			ALL = 0,
			MINE = 255
		}

		private List<ComboBoxItemData> _getLevelTexts()
		{
			List<ComboBoxItemData> list = new List<ComboBoxItemData>();
			list.Add(new ComboBoxItemData(Common.TextManager.Singleton.ParseAndFormat(@"RATING_LEVEL_ALL"), (int)CB_Levels.ALL, true));
			list.Add(new ComboBoxItemData(Common.TextManager.Singleton.ParseAndFormat(@"RATING_LEVEL_MY"), (int)CB_Levels.MINE, true));

			// Adds one entry per level from 4 to 25 (lvl runs 3..24 and lvl + 1 is shown), giving
			// 22 entries after ALL and MINE.
			for (int lvl = 3; lvl < RATING_TOP_LEVEL; ++lvl)
			{
				list.Add(new ComboBoxItemData(Common.TextManager.Singleton.ParseAndFormat(@"RATING_LEVEL_LINE", lvl + 1), lvl + 1, true));
			}
			return list;
		}

		private bool _OnLook(Event evt)
		{
			HeroLook lookModel = evt.owner as HeroLook;
			if (lookModel != null && lookModel.id > 0)
			{
				UnitCustomizer customizer = GameRender.customizer;
				// The customizer is shared, so its unitData is handed to the portrait before reset
				// is called on it.
				customizer.unpackUnit(lookModel);
				_portrait.Visible = true;
				_portrait.unitData = customizer.unitData;
				customizer.reset();
				_portrait.updateUnitData(true);
				_portrait.HeroObject.playEyesAnim();
			}
			return true;
		}

		public void ShowHero()
		{
			if (_curHeroId > 0)
			{
				GameData.getLook(_curHeroId, _OnLook);
			}
			else
			{
				_portrait.Visible = false;
			}
		}

		protected override void _requestRating(bool resetFilters, RatingFormSavedState state)
		{
			// A reset returns the combo to its first item (ALL), level 0 and the default type;
			// otherwise a saved state restores level and type. The combo is null-checked in both
			// branches.
			if (resetFilters)
			{
				if (_comboBox != null)
				{
					_comboBox.SelectIdx = 0;
				}
				_curLevel = 0;
				_ratingType = _defaultRatingType;
				_typeBtns.PressedButtonTag = _ratingType;
			}
			else if (state != null)
			{
				if (_comboBox != null)
				{
					_comboBox.SelectByData(state.Level);
				}
				_curLevel = state.Level;
				_ratingType = state.Type;
				_typeBtns.PressedButtonTag = _ratingType;
			}

			base._requestRating(resetFilters, state);
		}

	}
}
