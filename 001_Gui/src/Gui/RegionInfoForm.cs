/*
 * Dialog describing one map region: title, owning group and emblem, next group reward and star
 * total, top player and group lists, time left in the battle, class score split and class attack
 * bonus. Init fills all of it from a RegionData and keeps the region id in _regionNum, which the
 * flag, find, bonus hint and link handlers read later. A change of the hero group re-runs Init for
 * the same region. The switch shows either the page with only a find button or the page with find
 * and flag buttons, depending on whether the hero group may place a flag now. Setting a flag asks
 * for confirmation, then sends a group.attackMap query.
 */
using static Gui.TrainingForm;
using Logic;
using Logic.ProtocolModels;
using Common;
using System;

namespace Gui
{ 
	public sealed class RegionInfoForm : DialogForm
	{    	
		[BindWidget("bonuses_tltp")]			private TouchAreaWidget _bonusesTouch;
		[BindWidget("button_info")]				private ButtonWidget _infoButton;
		[BindWidget("button_close")]			private ButtonWidget _buttonClose;
		[BindWidget("switch_buttons")]			private SwitchWidget _buttonSwitch;
		[BindWidget("label_title")]				private TextWidget _labelTitle;
        [BindWidget("label_reward_stars")]      private TextWidget _labelRewardStars;
		[BindWidget("player_1")]				private RegionInfoItemWidget _player_1;
        [BindWidget("player_2")]				private RegionInfoItemWidget _player_2;
        [BindWidget("player_3")]				private RegionInfoItemWidget _player_3;
        [BindWidget("player_4")]				private RegionInfoItemWidget _player_4;
        [BindWidget("player_5")]				private RegionInfoItemWidget _player_5;
        [BindWidget("player_6")]				private RegionInfoItemWidget _player_6;
        [BindWidget("player_7")]				private RegionInfoItemWidget _player_7;
        [BindWidget("group_1")]					private RegionInfoGroupItemWidget _group_1;
        [BindWidget("group_2")]					private RegionInfoGroupItemWidget _group_2;
        [BindWidget("group_3")]					private RegionInfoGroupItemWidget _group_3;
        [BindWidget("group_4")]					private RegionInfoGroupItemWidget _group_4;
        [BindWidget("group_5")]					private RegionInfoGroupItemWidget _group_5;
        [BindWidget("group_6")]					private RegionInfoGroupItemWidget _group_6;
        [BindWidget("group_7")]					private RegionInfoGroupItemWidget _group_7;
        [BindWidget("split_rating_container")]  private Widget _splitRatingContainer;
        /// <summary>
        /// Height given to the split rating container when a player or group row is appended below
        /// the top; the layout attribute overrides the 440 default.
        /// </summary>
        [BindAttribute("split_rating_max_height")] private float _splitRatingMaxHeight = 440;
        [BindWidget("group_emblem_place")]      private Widget _groupEmblemPlace;
        [BindWidget("owner_group_name")]        private HintedTextWidget _lblOwnerGroup;
        [BindWidget("image_group_reward")]      private ImageWidget _imgGroupReward;
        [BindWidget("label_group_reward")]      private TextWidget _lblGroupReward;
        [BindWidget("label_end_battle")]        private TextWidget _labelEndBattle;
        [BindWidget("label_bonus")]             private TextWidget _labelBonus;
        [BindWidget("progress_rock")]           private RegionProgressWidget _progressRock;
        [BindWidget("progress_club")]           private RegionProgressWidget _progressClub;
        [BindWidget("proress_urban")]           private RegionProgressWidget _progressUrban;
        [BindWidget("progress_meloman")]        private RegionProgressWidget _progressMeloman;

        /// <summary>
        /// Row widgets in display order, built in _OnConstructed; the list code indexes them by
        /// position, seven of each.
        /// </summary>
        private RegionInfoItemWidget[] _players;
        private RegionInfoGroupItemWidget[] _groups;

		private int _regionNum;

	    public RegionInfoForm():base()
		{
			this.Layer = Layer.Dialog;
	     
		}

		override protected void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("RegionInfoForm");
		}

		override protected void _OnConstructed()
		{
			base._OnConstructed();
		    _players = new[] {_player_1, _player_2, _player_3, _player_4, _player_5, _player_6, _player_7};
		    _groups = new[] {_group_1, _group_2, _group_3, _group_4, _group_5, _group_6, _group_7};
         
			_buttonClose.pressed += _buttonClose_pressed;
		    
			Widget button;
			// The find button exists on both switch pages and each copy gets the same handler; the
			// flag button is only looked up on page two. The subscribe helpers skip any button
			// that is not found.
			Widget buttonFind = WidgetFindHelper.findTagNameChild("one", "button_find", _buttonSwitch);
			_buttonFindSubscride(buttonFind as ButtonWidget);

		    button = WidgetFindHelper.findTagNameChild("two", "button_find", _buttonSwitch);
            _buttonFindSubscride(button as ButtonWidget);

			Widget buttonFLag = WidgetFindHelper.findTagNameChild("two", "button_flag", _buttonSwitch );
			_buttonFlagSubscride(buttonFLag as ButtonWidget);

            _bonusesTouch.tapped += (w) =>
		    {
                RegionData region = GameData.getRegion(_regionNum);
                // The hint is spawned only when the region has bonuses, and it is placed at the
                // last touch point.
                if (region != null && region.bonuses != null && region.bonuses.Count > 0)
                {
                    GroupMapBonusHint bonusHint = Widget.Spawn<GroupMapBonusHint>();
                    bonusHint.SetHintedPos(w.LastTouchPos);
                    bonusHint.Init(region.bonuses);
                }
		    };

		    _infoButton.pressed += (w) => Widget.Spawn<RulesFormBase>(RulesFormBase.RulesFormType.Map.ToString());

			// Re-runs Init on hero group changes, because owner highlighting, the group list and
			// flag rights read the hero group.
			_dataNotifier.addDataToListen(GameData.heroGroup, _OnGroupChanged, false );
		}

	    private void _buttonFlagSubscride(ButtonWidget button)
	    {
            if (button != null)
                button.pressed += _buttonFlag_pressed;
	    }

        private void _buttonFindSubscride(ButtonWidget button)
	    {
            if (button != null)
                button.pressed += _buttonFind_pressed;
	    }

        private bool _OnGroupChanged(Event evt)
        {
			RegionData region = GameData.getRegion(_regionNum);

			Init (region);

			return false;
		}
              
		override protected void _OnDestroy()
		{
        
			_players = null;
			_groups = null;

			base._OnDestroy ();
		}
        
		override protected void _OnDestroyed()
        {
            GameData.notificationData.clearNotification("group_flag");
            base._OnDestroyed();
        }

		private void _buttonClose_pressed(ButtonWidget widget)
		{
			Destroy();
		}

        private void _buttonFlag_pressed(ButtonWidget widget)
        {
            MessageForm.Warning("MAP_SET_FLAG_QUESTION", "MAP_SET_FLAG_TITLE", _setFlagAction, "MAP_SET_FLAG_ACTION_LABEL");
        }

        private void _setFlagAction(bool res)
        {
			// Nothing is sent if the player declines the warning.
			if (res)
            {
				var req = new GroupAttackRegionRequestProtocolModel();
				req.regionId = _regionNum;
				GameCore.NetworkClient.SendQuery("group.attackMap", req, true);
            }
        }
        
        private void _buttonFind_pressed(ButtonWidget widget)
        {
            // Hands this dialog's Destroy to the find form as a callback.
            FindEnemyForm.Spawn(_regionNum, Destroy);
        }

		private bool GrupEmblemHandler(Event evt)
		{
			Logic.Group.GroupEmblemData model = evt.owner as Logic.Group.GroupEmblemData;
			Animations.ClanEmblemPhotographer.Instance.DrawImage( _groupEmblemPlace.Size, HeroClassData.getHeroStyleFromLabel(model.cl),
			                                                     model.fr, model.bg, model.frc, model.bgc ).AttachTo(_groupEmblemPlace);

			return true;
		}

		public void Init(RegionData regionData)
		{
			if (regionData != null)
            {
                _regionNum = regionData.getId();

                HeroData heroData = Logic.GameData.hero;

                GameData.getEmblem(regionData.group, GrupEmblemHandler);

                _labelTitle.Text = Common.TextManager.Singleton.GetText(regionData.name);

                string textOwnerGroup = TextManager.Singleton.GetText("MAP_HINT_NONE_TEXT");
				// The owner text stays the MAP_HINT_NONE_TEXT string unless the region has a
				// positive group id and a non-empty name. In that case it becomes a line break,
				// the band label and a group link.
				if (regionData.group > 0 && !String.IsNullOrEmpty(regionData.groupName))
                {
					textOwnerGroup = "<br>" + TextManager.Singleton.GetText("LABEL_BAND") + " " + Strings.BuildGroupLink(regionData.groupName, regionData.group);
                }
                _lblOwnerGroup.Format(textOwnerGroup);
                // Links in the owner text go through _onOpenLink, which closes the dialog for
                // studio and group links.
                _lblOwnerGroup.SetRaizeHandler(_onOpenLink);

                MapBonusData mapBonus = GameData.getMapBonus(regionData.nextBonus);
                _lblGroupReward.Text = TextManager.Singleton.ParseAndFormat("MAP_HINT_NEXT_BONUS_TEXT", mapBonus.getText(), mapBonus.getBonusTimeText());
                _imgGroupReward.ImageId = "textures/RegionInfo/" + mapBonus.bonusGroupsType;

                string starsIcon = GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.MEDIUM);
                // The star reward is the bonus's total computed from the region's top list,
                // followed by the stars currency icon.
                string starsReward = string.Concat(mapBonus.calcTotalStars(regionData.top).ToString()," ", starsIcon);
                _labelRewardStars.Format(starsReward);

				makeTopList(regionData,heroData);
                MakeGroupTopList(regionData,heroData);
                // A changeTime of 0 leaves the end battle label unchanged. changeTime is
                // multiplied by 1000 before serverTimeL is subtracted, so it is in seconds and the
                // session time in milliseconds.
                if (regionData.changeTime != 0)
                {
                    long endTime = GameUtils.Utils.truncateTime(regionData.changeTime*1000L - GameCore.LogicSession.serverTimeL);
                    string text = FormattedText.getBold(FormattedText.changeFontSize(FormattedText.getColored(Common.TextHelper.MakeTimeDiff(endTime), 0x800000u), 2));

                    _labelEndBattle.Text = TextManager.Singleton.ParseAndFormat("MAP_HINT_END_BATTLE_TIME","<br>" + text);
                }

				// Class scores are stored at class id minus one, so ids must run from 1 to 4. Each
				// share is rounded down and the loss goes to the largest share so the bars add to
				// 100: scores 1,1,1,0 give 33,33,33,0 (sum 99), and the first 33 becomes 34
				// because ties keep the earliest index. With no scores every bar stays at 0.
				int[] percents = new int[4];
				int total = 0;
				if (regionData.classesTop != null)
				{
			        foreach(var ratingData in regionData.classesTop)
					{
						percents[ratingData.id - 1] = ratingData.score;
						total += ratingData.score;
					}
				}
				if (total > 0)
				{
					int sum = 0;
					int maxIdx = 0;
					for (int i = 0; i < 4; i++)
					{
						percents[i] = percents[i] * 100 / total;
						sum += percents[i];
						if (percents[i] > percents[maxIdx])
						{
							maxIdx = i;
						}
					}
					if (sum != 100)
					{
						percents[maxIdx] += 100 - sum;
					}
				}
				_progressRock.SetValue(percents[0]); //0 - ROCK
				_progressClub.SetValue(percents[3]); //3 - CLUB
				_progressUrban.SetValue(percents[2]); //2 - URBAN
				_progressMeloman.SetValue(percents[1]); //1 - META

				_labelBonus.Text = _makeClassBonusText(regionData, heroData);

                _checkFlag();
			}
		}

		private void _checkFlag()
		{
			Logic.Group.GroupData group = Logic.GameData.heroGroup;
			// A group id of 0 or less means the hero has no group, so only the find page is shown.
			bool canFlag = group.id > 0 && group.canPutFlag(GameCore.LogicSession.serverTimeL);
			_buttonSwitch.Switch(canFlag ? "two" : "one");
		}

		private void makeTopList(RegionData reg,HeroData hero)
		{
		    int index = 0;
			// heroScore starts as the hero's region score and is zeroed when the hero appears in
			// the top. So an extra hero row is added only for a hero outside the list who has a
			// positive score.
			int heroScore = reg.score;
			if(reg.top != null && reg.top.Count > 0)
			{
				foreach(var regRationFata in reg.top)
				{
					if(regRationFata != null)
					{
						// index counts only non-null entries, so null entries leave no gap and row
						// positions follow index.
						++index;
						string textIdentifyer = " ";
						string pos = (index).ToString();

						int id = regRationFata.id;
						string name = Logic.GameRender.GetStyleIcon((GameRender.StyleType)regRationFata.classId, GameRender.IconSize.SMALL) + textIdentifyer + Strings.BuildHeroLink(regRationFata.name, regRationFata.id, regRationFata.classId);
						string score = regRationFata.score.ToString();

						if (id == hero.id)
						{
							name = FormattedText.getColored(name, 0x006600);
							score = FormattedText.getColored(score, 0x006600);
							heroScore = 0;
						}

						_players[index - 1].Init(pos, name, score, _onOpenLink);
			    	}
				}
				// The extra rows need two slots, a "..." separator at index and the hero at index
				// + 1, so with seven rows index must be at most 5. The container height is then
				// set to _splitRatingMaxHeight.
				if (heroScore > 0 && index+1 < _players.Length)
				{
					if (_splitRatingContainer != null)
					{
						_splitRatingContainer.Height = _splitRatingMaxHeight;
						InvalidateView();
					}
					_players[index].Init(string.Empty, "...", string.Empty, null);

					string name = Logic.GameRender.GetStyleIcon((GameRender.StyleType)hero.classID, GameRender.IconSize.SMALL) + " " +
						FormattedText.getColored(Strings.BuildHeroLink(hero.name, hero.id, hero.classID), 0x006600);
					string score = FormattedText.getColored(heroScore.ToString(), 0x006600);
					_players[index + 1].Init(string.Empty, name, score, _onOpenLink);
				}
			}

			// Rows from index up to the fifth get a numbered empty placeholder; the loop never
			// touches rows six and seven.
			for (int i = index; i < 5; ++i)
			{
				_players[i].Init((i+1).ToString(), TextManager.Singleton.GetText("MAP_HINT_RATING_LIST_EMPTY"), string.Empty, null);
			}
			
		}
        
		private void MakeGroupTopList(RegionData regionData, HeroData heroData)
		{
			int index = 0;
			int groupScore = regionData.groupScore;
			if (regionData.groupTop != null && regionData.groupTop.Count > 0)
			{
			    foreach (var regRationFata in regionData.groupTop)
			    {
			        if (regRationFata != null)
			        {
			            ++index;

			            int id = regRationFata.id;
			            string name = Strings.BuildGroupLink(regRationFata.name, regRationFata.id);
			            string score = regRationFata.score.ToString();

			            // The hero's group is matched by heroData.grId, while the appended row
			            // reads its name and id from GameData.heroGroup.
			            if (id == heroData.grId)
			            {
			                name = FormattedText.getColored(name, 0x006600);
			                score = FormattedText.getColored(score, 0x006600);
			                groupScore = 0;
			            }

			            // Group rows also carry the group id; separator and placeholder rows pass
			            // -1.
			            _groups[index - 1].Init(index.ToString(), name, score, id, _onOpenLink);
			        }
			    }
			    if (groupScore > 0 && index + 1 < _groups.Length)
				{
					if (_splitRatingContainer != null)
					{
						_splitRatingContainer.Height = _splitRatingMaxHeight;
						InvalidateView();
					}
					_groups[index].Init(string.Empty, "...", string.Empty, -1, null);

                    string itemName = Strings.BuildGroupLink(Logic.GameData.heroGroup.name, Logic.GameData.heroGroup.id);
					string score = FormattedText.getColored(groupScore.ToString(), 0x006600);

                    _groups[index + 1].Init(string.Empty, itemName, score, -1, _onOpenLink);
				}
			}
			for (int i = index; i < 5; ++i)
			{
                _groups[i].Init((i + 1).ToString(), TextManager.Singleton.GetText("MAP_HINT_RATING_LIST_EMPTY"), string.Empty, -1, null);
			}
		}

		public void _onOpenLink(HintedTextWidget.HintedAction hintedAction)
		{
			// Only studio and group links close the dialog, after the region id has been passed to
			// Hud.HudForm.setLastShowRegionInfo.
			if(hintedAction == HintedTextWidget.HintedAction.OpenStudio
				|| hintedAction == HintedTextWidget.HintedAction.OpenGroup)
			{
				Hud.HudForm.setLastShowRegionInfo(_regionNum);
				Destroy();
			}
		}

		private string _makeClassBonusText(RegionData reg, HeroData hero)
		{
            string text = string.Empty;
            string styles = string.Empty;
            int classesNum = 0;

            // Class icons are collected only when both a class mask and an attack bonus are set.
            // Bit n of the mask stands for class id n, so a mask of 10 (binary 1010) selects
            // classes 1 and 3.
            if (reg.bonusClassMask != 0 && reg.attackBonus != 0)
            {
                foreach (var theClass in GameData.getClasses().Values)
                {
                    if ((reg.bonusClassMask & (1 << theClass.id)) != 0)
                    {
                        styles += Logic.GameRender.GetStyleIcon((GameRender.StyleType)theClass.id, GameRender.IconSize.SMALL);
                        classesNum++;
                    }
                }            
            }

            string key;
            // The template key follows the number of bonus classes: none, one, or several.
            if (classesNum == 0)
                key = "MAP_HINT_CLASS_BONUS_TEXT_ZERO_CLASS";
            else if (classesNum == 1)
                key = "MAP_HINT_CLASS_BONUS_TEXT_ONE_CLASS";
            else
                key = "MAP_HINT_CLASS_BONUS_TEXT_FEW_CLASS";
            // The callback resolves only placeholders still unresolved (theResult false), through
            // _OnContextParam.
            text = TextManager.Singleton.ParseAndFormat(key, (string theName, ref string theValue, ref bool theResult) =>
            {
                if (!theResult)
                {
                    _OnContextParam(theName, ref theValue, ref theResult, styles, reg.attackBonus, Logic.GameRender.GetCurrencyIcon(Logic.GameRender.CurrencyType.INFLUENCE, GameRender.IconSize.SMALL));
                }
            });

            return text;
		}

        private void _OnContextParam(string theName, ref string theValue, ref bool theResult, string styles,int bonus, string icon)
        {
            // Names other than style, bonus and icon leave theValue and theResult unchanged.
            switch (theName)
            {
				case "style":
                    theValue = styles;
                    theResult = true;
                    break;
				case "bonus":
					theValue = bonus.ToString();
					theResult = true;
					break;
				case "icon":
					theValue = icon;
					theResult = true;
					break;
            }
        }
	}
}
