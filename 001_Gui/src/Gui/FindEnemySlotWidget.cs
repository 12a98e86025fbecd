/*
 * Shows one entry in the enemy search list, either a player (SearchHero) or an NPC
 * (NPCSearchData). initHero and initNPC only store the data and reset the attack state; nothing is
 * drawn until updateInfo runs, either at once or after a tween delay and a fade animation.
 * _updateAndShow then picks updateHeroData or updateNPCData by the runtime type of the stored
 * data, and builds the portrait from a pooled HeroWidget. The state switch flips between "player"
 * and "empty", and AttackTime/AttackResult decide whether the win/lose icon or the fight button is
 * shown. Pressing fight runs a chain of checks (relax time, same group, cowardice) before
 * BattleHandler starts the battle.
 */
using System;
using Logic;
using Units;
using Common;
using Animations;
using Geom2d;
using Common.Logger;
using TweenEngine;
using FormattedText = Gui.FormattedText;

namespace Gui
{
	[TypeName("find_enemy_slot")]
	public sealed class FindEnemySlotWidget : AnchorWidget
	{
	    /// <summary>
	    /// Pool of portrait hero widgets, parented to _portrait in _OnConstructed; _updateAndShow
	    /// frees every used widget before taking a new one, and _OnDestroy empties it.
	    /// </summary>
	    private HeroWidgetPool _hwPool = new HeroWidgetPool();
	    /// <summary>
	    /// Filled from the portrait's layout size in _OnConstructed, before anything resizes the
	    /// portrait; until then both portrait size properties give an empty size.
	    /// </summary>
	    private Geom2d.Size _portraitSize = Geom2d.Size.Empty;

	    /// <summary>
	    /// checkPlayerDisabled treats AttackResult 0 or AttackTime &lt;= 0 as "not attacked yet";
	    /// result 1 shows the win icon and result 2 the lose icon.
	    /// </summary>
	    public long AttackTime { get; private set; }
	    public int AttackResult { get; private set; }
		/// <summary>
		/// Colour tags put in front of the group button text: the gray one for the label part, the
		/// black one for the group name.
		/// </summary>
		public const string GRAY_COLOR = "<color=505050>";
	    public const string BLACK_COLOR = "<color=000000>";

		public int heroId
		{
			// 0 for NPC slots and after ClearData, because _hero is only set for players.
			get { return _hero != null ? _hero.id : 0; }
		}

	    public Geom2d.Size FemalePortraitSize
	    {
	        get { return _portraitSize; }
	    }

	    public Geom2d.Size MalePortraitSize
	    {
	        // The male portrait is 30% wider at the same height, and the cast truncates: width 101
	        // gives 131.3, so 131.
	        get { return new Geom2d.Size((int) (_portraitSize.Width * 1.3f), _portraitSize.Height); }
	    }

	    public bool CanFight
	    {
	        // Mirrors the fight button's visibility, which checkPlayerDisabled hides once an
	        // attack result is recorded and checkNPCDisabled always hides.
	        get { return btnFight.Visible; }
	    }

	    public FindEnemySlotWidget ()
		{
	        _wantTouches = true;

			// Lets Tween.To(this, ...) in updateInfo target this type. The accessor moves no real
			// value, so the tween only acts as a delay timer.
			TweenEngine.Tween.RegisterAccessor(typeof(FindEnemySlotWidget),
				new FindEnemyFormAccessor());
	    }

	    /// <summary>
	    /// Set only for player slots; initNPC and ClearData set it to null, and the tap, name,
	    /// group and fight handlers check it before use.
	    /// </summary>
	    private Logic.SearchHero _hero;
		/// <summary>
		/// When true, the cowardice dialog is skipped before a player fight, the escape icon shows
		/// frame 3, and the escape hint uses the "can't escape" text.
		/// </summary>
		public bool blockCoward;
		/// <summary>
		/// A non-null value is what isAvailable checks, so a player with no class data is drawn as
		/// the "empty" state.
		/// </summary>
		private Logic.HeroClassData heroClass;
		private Logic.NPCSearchData npcData;

		/// <summary>
		/// The data last given to initHero or initNPC; _updateAndShow, updateEscapeIcon and onFight
		/// branch on its runtime type.
		/// </summary>
		private Logic.AbstractData storedData;
		[BindWidget("scrollbar")] private ScrollBarWidget _scrollBarWidget; // указатель слайдера боковой полоски
	    [BindWidget("scroll_area")] private ScrollAreaWidget _scrollAreaWidget; // скролящаяся панелька

	    [BindWidget("states_switch")] private SwitchWidget _switch;
	    [BindWidget("hero")] private Widget _portrait;
	    [BindWidget("hero_area")] private TouchAreaWidget _areaHero;

	    [BindWidget("hero_stats")] private HeroAttributesWidget charPanel;

		[BindWidget("button_fight")] private ButtonWidget btnFight;
		[BindWidget("username_btn")]  private ButtonWidget btnName;
		[BindWidget("groupname_bnt")] private ButtonWidget btnGroup;
		[BindWidget("label_level")] private TextWidget lblLevel;

		// # widget: card_btn
		[BindWidget("card_btn")] private ButtonWidget cardButton;
		[BindWidget("label_about_empty")] private TextWidget lblAboutEmpty;
		[BindWidget("label_about")] private TextWidget lblAbout;
		[BindWidget("image_icon_class")] private ImageWidget iconClass;
		[BindWidget("label_reward")] private HintedTextWidget lblReward;
        [BindWidget("textid_find_enemy_about")] private TextWidget lblAboutMe;

        [BindWidget("image_icon_escape")] private ImageWidget iconEscape;
	    [BindWidget("escape_touch_area")] private TouchAreaWidget _escapeHintTouch;
        [BindWidget("defender_touch_area")] private TouchAreaWidget iconDefenderTouch;
		[BindWidget("image_fight_result")] private ImageWidget iconFightResult;
		[BindWidget("image_header_states")] private ImageWidget _imageCitizenHeader;
		[BindWidget("slot_anim")] private Gui.Animation.AnimableWidget _animWidget; // анимация исчезновения чтоли..

		private ClanEmblemSnapshot _imgEmblem;
		[BindWidget("widget_group_emblem")] private Widget _emblemWidget; // это помоему холдер для эмблемы группы
	    [BindWidget("group_emblem_button")] private ButtonWidget _emblemBtn; // кнопка для перехода в группу

        [BindWidget("no_vip_widget")] private Widget _noVipWidget; // эта штуки уходжит если есть випчик.
        [BindWidget("vip_button")] private ButtonWidget _vipIconButton; // жемчужина или вип карта ведущая в магаз


		/// <summary>
		/// Widget taken from _hwPool for the current portrait; null when no unit data could be
		/// built.
		/// </summary>
		private HeroWidget _hw;
        /// <summary>
        /// Average stat value handed to the attribute panel for players only; NPCs use
        /// GameData.getAverageTotalPoints for their level.
        /// </summary>
        private int _average;

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("FindEnemySlotWidget");
        }

        protected override void _OnConstructed()
		{
			base._OnConstructed ();
		    _vipIconButton.pressed += (w) => Spawn<VIPForm>();

            _areaHero.tapped += _onHeroTap;
			btnName.pressed += onNameClick;
			btnGroup.pressed += onGroupClick;
            _emblemBtn.pressed += onGroupClick;            // обработчик клика на эмблему 

			_scrollAreaWidget.moved += _OnScrollAreaMoved;
			_scrollBarWidget.moved += _OnScrollBarMoved;

			cardButton.pressed += onCardClick;
			btnFight.pressed += onFight;
			// Read here, before any resize, so MalePortraitSize and FemalePortraitSize stay based
			// on the layout size rather than on a size set by a previous portrait.
			_portraitSize = _portrait.Size;

			_hwPool.SetParent(_portrait);

            iconDefenderTouch.tapped += w => Logic.HintHelper.ShowSimpleHintId(w.LastTouchPos, "SEARCH_HINT_REGION_OWNER");
            // The hint text depends on blockCoward, and the hero's cowardice value is passed along
            // with it; nothing is shown while no player is set.
            _escapeHintTouch.tapped += w =>
                                                              {
                                                                  if (_hero != null)
                                                                      Logic.HintHelper.ShowSimpleHintId(w.LastTouchPos, blockCoward ? "SEARCH_HINT_CANT_ESCAPE" : "SEARCH_HINT_CAN_ESCAPE", _hero.cvrd);
                                                              };
            
		}

	    protected override void _OnDestroy()
	    {
	        // Used pooled widgets are released before the pool is cleared, and both happen before
	        // the base teardown.
	        _hwPool.FreeAllUsed();
	        _hwPool.Clear();
	        base._OnDestroy();
	    }

	    /// <summary>
	    /// Scrollbar drag: _OnScroll moves the area to match and shifts the text label.
	    /// </summary>
	    private void _OnScrollBarMoved(ScrollBarWidget widget)
		{
			_OnScroll(widget.ScrollPos);
		}

		private void _OnScrollAreaMoved(ScrollAreaWidget widget)
		{
			// Pushes the area position to the scrollbar only when they differ, which keeps the two
			// widgets from repeatedly resetting each other.
			if ((widget != null) && (_scrollBarWidget.ScrollPos != widget.ScrollPos))
				_scrollBarWidget.SetPos(widget.ScrollPos);
		}

		private void _OnScroll(float scPos)
		{
			if (_scrollAreaWidget.ScrollPos != scPos)
				_scrollAreaWidget.SetPos(scPos);

			_ShiftItems(_scrollAreaWidget.ScrollPos);
		}

		private void _ShiftItems(float scPos)
		{
			// When the text is no taller than the scroll area there is nothing to shift, and the
			// label stays where _initScrollArea put it.
			if ((lblAbout.Size.Height - _scrollAreaWidget.Size.Height) < 0)
				return;
			// Maps the scroll position linearly onto the text overflow: with label height 300,
			// area height 100 and range 0..300, position 150 gives 200 / 300 * 150 = 100, so the
			// label moves to y = -100; at the maximum position the label's bottom lines up with
			// the area's bottom.
			var scrollShift = (lblAbout.Size.Height - _scrollAreaWidget.Size.Height) / (_scrollAreaWidget.MaxScrollPos - _scrollAreaWidget.MinScrollPos) * scPos;
			lblAbout.Position = new Vector(lblAbout.Position.x, -scrollShift);
		}
		
		private void _initScrollArea()
		{
			// The label is grown to its real text height and put back at the top, the area and the
			// scrollbar both get the range 0..text height, and the scrollbar is only visible when
			// the text overflows. _OnScroll then applies position 0 so the label is unshifted.
			var textSize = lblAbout.GetActualSize();
			lblAbout.Height = textSize.Height;
			lblAbout.Y = 0;

			_scrollAreaWidget.ScrollLength = textSize.Height;
			_scrollAreaWidget.SetRange(0f, _scrollAreaWidget.ScrollLength);
			_scrollAreaWidget.SetPos(0);

			_scrollBarWidget.SetRange(0f, _scrollAreaWidget.ScrollLength);
			_scrollBarWidget.Visible = lblAbout.Height > _scrollAreaWidget.Height;

			_OnScroll(_scrollBarWidget.ScrollPos);
		}
		
		public void ClearData()
		{
			// Leaves AttackTime, blockCoward and all widget contents as they are; only the data
			// references and the result are dropped.
			_hero = null;
			AttackResult = 0;
			heroClass = null;
			npcData = null;
			storedData = null;
		}

		public void initHero(Logic.SearchHero hero)
		{
			// Only stores the data; the slot is not redrawn until updateInfo is called.
			_hero = hero;
			AttackTime = 0;
			AttackResult = 0;
			setData(hero);
			
			// With no class id, heroClass stays null, isAvailable returns false, and
			// updateHeroData shows the "empty" state.
			if (hero.classID > 0)
				heroClass = GameData.getClass(hero.classID);
			else
				heroClass = null;
			
			// Copies the attack time and result from the search data without refreshing the
			// visuals, since showChange is false.
			initAttackTimer(hero.atm.atm, hero.atm.res, false);
		}

		private void updateHeroData(Logic.SearchHero hero, bool forceAttrUpdate)
		{
	        if (isAvailable())
	        {
	            // Besides the fight button and result icon, this also switches the slot to the
	            // "player" state.
	            checkPlayerDisabled();

	            if (btnName != null)
	            {
	                btnName.Text = hero.name;
	                btnName.SetState(ButtonWidget.State.Normal);
	            }
	                
	            if (btnGroup != null)
	            {
	                if (hero.grId > 0)
	                {
	                    // Gray "group" label followed by the group name in black, truncated to fit
	                    // the button's width.
	                    TextHelper.truncateTextToWidth(GRAY_COLOR + TextManager.Singleton.GetText("SEARCH_GROUP") + " " + BLACK_COLOR + hero.gn,
	                                                   (int) btnGroup.Width, btnGroup);
	                    btnGroup.SetState(ButtonWidget.State.Normal);
	                }
	                else
	                {
	                    btnGroup.Text = GRAY_COLOR + TextManager.Singleton.GetText("SEARCH_NO_GROUP");
	                    btnGroup.SetState(ButtonWidget.State.Disabled);
	                }
	            }

				_imageCitizenHeader.ImageFrame = 0;

	            if (btnFight != null)
	            {
	                // Energy cost text: " 1" when hero.rt is true, otherwise " 2".
	                btnFight.Text = TextManager.Singleton.GetText("FIND_SLOT_ATTACK") + "    " // label  'Атаковать' + icon 'жучок  319'
	                                + (hero.rt ? " 1" : " 2") + GameRender.GetCurrencyIcon(GameRender.CurrencyType.ENERGY, GameRender.IconSize.BIG);
	            }

	            if (lblLevel != null)
	                lblLevel.Text = hero.lvl.ToString();

	            if (charPanel != null)
	                charPanel.SetValues(hero, _average, false, false, forceAttrUpdate);

                if (cardButton != null)
                    cardButton.Visible = hero.acc; // показываем значок, если есть аккаунт.

                SetClassIcon((HeroStyle) hero.classID);

	            // An empty description shows the "empty" label and hides the scrollbar and the
	            // about header instead of the scrolling text.
	            bool _showAboutLabel = !string.IsNullOrEmpty(hero.desc);

	            if (lblAboutEmpty != null)
	            {
	                lblAboutEmpty.Visible = !_showAboutLabel;
	                _scrollBarWidget.Visible = _showAboutLabel;
	                lblAboutMe.Visible = _showAboutLabel;
	            }

                if (lblAbout != null)
                {
                    lblAbout.Visible = _showAboutLabel;
                    if (_showAboutLabel)
                    {
                        string strText = hero.desc;
                        // Player descriptions are shown with IgnoreFormat set, while NPC
                        // descriptions, which come from text ids, are shown with it cleared.
                        lblAbout.IgnoreFormat = true;
                        lblAbout.Text = strText;

                        _initScrollArea();
                    }
                }

                if (iconDefenderTouch != null)
                    iconDefenderTouch.Visible = hero.own;

                _updateReward(hero);

	            updateEmblem(hero.grId, hero.emblem);
	            // Refreshes the result icon and fight button again, then the escape icon.
	            updateAttackTime();
	        }
	        else
	        {
	            setStateByLabel("empty");
	        }
		}

        private void _updateReward(AbstractData data)
        {
            if (lblReward != null)
            {
                // The reward label is shown only with a VIP account, and _noVipWidget only without
                // one.
                lblReward.Visible = GameData.hero.hasVipAccount();

                _noVipWidget.Visible = !lblReward.Visible;  // есил вип, то скрываем нипип

                if (data is SearchHero) // если игрок, то это трансфер
                {
                    SearchHero heroData = data as SearchHero;
                    // For players the reward is built only for VIP owners; everyone else sees the
                    // no-VIP text.
                    lblReward.Text = GameData.hero.hasVipAccount() ? heroData.buildReward(GameRender.IconSize.BIG, " ") : TextManager.Singleton.GetText("SEARCH_ANALIZER_NO_VIP");
                }
                else if (data is NPCSearchData) // есил немпик, то это посеребренный ярлычок
                {
                    NPCSearchData npcData = data as NPCSearchData;
                    // A citizen NPC seen without VIP gets the no-VIP text; any other NPC starts
                    // empty and then gets the reward text and its hint items, if a reward exists.
                    lblReward.Text = (npcData.isCitizen() && !GameData.hero.hasVipAccount()
                                    ? TextManager.Singleton.GetText("SEARCH_ANALIZER_NO_VIP")
                                    : "");
                    if (npcData.reward != null)
                    {
                        if (!npcData.isCitizen() || GameData.hero.hasVipAccount())
                        {
                            lblReward.Text = npcData.reward.buildText(GameRender.IconSize.BIG, false, false, " ", false);
                            lblReward.setItems(npcData.reward.getItems());
                        }
                    }
                }
            }
        }

		
		public void setStateByLabel(string label)
		{
			_switch.Switch(label);
		}

		private string getCurStateLabel()
		{
			return _switch.ActiveTag;
		}
		
		/// <summary>
		/// With showChange false only the values are stored; the icons update on the next
		/// updateAttackTime.
		/// </summary>
		public void initAttackTimer(long atm, int res, bool showChange)
		{
			AttackTime = atm;
			AttackResult = res;
			
			if (showChange)
				updateAttackTime();
		}

		private void updateAttackTime()
		{
			checkPlayerDisabled();
			updateEscapeIcon();
		}

		private void checkPlayerDisabled()
		{
			if (AttackResult == 0 || AttackTime <= 0)
			{
				iconFightResult.Visible = false;
				btnFight.Visible = true;
			}
			else
			{
				// A result other than 1 or 2 keeps the icon hidden while the fight button is still
				// hidden.
				if (iconFightResult != null)
				{
					iconFightResult.Visible = false;
					if (AttackResult == 1)
					{
						iconFightResult.ImageId = "textures/common/icon_win";
						iconFightResult.Visible = true;
					}
					if (AttackResult == 2)
					{
						iconFightResult.ImageId = "textures/common/icon_lose";
						iconFightResult.Visible = true;
					}
				}
				btnFight.Visible = false;
			}

			// Also reached for NPCs through updateNPCData, so it always leaves the slot in the
			// "player" state.
			if (getCurStateLabel() != "player")
				setStateByLabel("player");
		}

		/// <summary>
		/// Always shows either the win or the lose icon and hides the fight button; it needs
		/// npcData to be set, and updateNpc checks that before calling it.
		/// </summary>
		private void checkNPCDisabled()
		{
            if (iconFightResult != null)
            {
                iconFightResult.Visible = false;
                if (npcData.battleRes)
                {
                    iconFightResult.ImageId = "textures/common/icon_win";
                    iconFightResult.Visible = true;
                }
                else
                {
                    iconFightResult.ImageId = "textures/common/icon_lose";
                    iconFightResult.Visible = true;
                }
            }
			btnFight.Visible = false;
		}

		private void updateEscapeIcon()
		{
            if (btnFight != null && _escapeHintTouch !=null && iconEscape != null)
            {
                AbstractData data = getData();
                if (data is Logic.SearchHero)
                {
                    // The escape hint is touchable only when the hero has a positive cowardice
                    // value and the fight button is not disabled.
                    _escapeHintTouch.Visible = (_hero.cvrd > 0) && btnFight.GetState() != ButtonWidget.State.Disabled;

                    // Frame choice: blockCoward gives 3; cvrd 0..32 gives 0, 33..65 gives 1, 66
                    // and up gives 2. A negative cvrd fails the first check and falls to frame 1.
                    if (blockCoward)
                    {
                        iconEscape.ImageFrame = 3;    
                    }
                    else if (_hero.cvrd >= 0 && _hero.cvrd < 33)
                        iconEscape.ImageFrame = 0;
                    else if (_hero.cvrd < 66)
                        iconEscape.ImageFrame = 1;
                    else
                        iconEscape.ImageFrame = 2;
                }
                if (data is NPCSearchData)
                    _escapeHintTouch.Visible = false;
            }
		}

		public void initNPC(Logic.NPCSearchData data)
		{
			// Data that is null or has a non-positive id is ignored, so the slot keeps whatever it
			// had before.
			if (data != null && data.id > 0)
			{
				AttackTime = 0;
				AttackResult = 0;
				npcData = data;
                _hero = null;
				// With heroClass null, isAvailable is false, so updateEnergy leaves the NPC's
				// fight button text alone.
				heroClass = null;
				setData(npcData);
			}
		}

		private void updateNPCData(Logic.NPCSearchData data, bool forceAttrUpdate)
		{
			NPCProto proto = data.proto();
			// Without a proto, nothing is updated and the slot keeps its previous visuals.
			if (proto != null)
			{
				setStateByLabel("player");
				// AttackResult was reset to 0 by initNPC, so this shows the fight button and hides
				// the result icon.
				checkPlayerDisabled();

				if (btnName != null)
				{
					btnName.Text = data.name;
					// Name and group buttons are disabled for NPCs; their click handlers also do
					// nothing without a player.
					btnName.SetState(ButtonWidget.State.Disabled);
				}

				if (btnGroup != null)
				{
					btnGroup.TextId = proto.shortDesc;
					btnGroup.SetState(ButtonWidget.State.Disabled);
				}

				bool isPromoNpc = data.isPromoNpc;
				// Header frame 1 for ordinary NPCs and 2 for promo NPCs; players use frame 0.
				_imageCitizenHeader.ImageFrame = (uint) (isPromoNpc ? 2 : 1);

				if (btnFight != null)
				{
				    // NPCs always cost 2 energy, unlike players, whose cost depends on hero.rt.
				    btnFight.Text = TextManager.Singleton.GetText("FIND_SLOT_ATTACK") + "     2" 
							  + GameRender.GetCurrencyIcon(GameRender.CurrencyType.ENERGY, GameRender.IconSize.BIG);
				}

				if (lblLevel != null)
					lblLevel.Text = data.lvl.ToString();

				if (charPanel != null)
					charPanel.SetValues(data, GameData.getAverageTotalPoints(data.lvl), false, false, forceAttrUpdate);

                if (cardButton != null)
                    cardButton.Visible = false;

			    if (isPromoNpc)
			        SetClassIcon(HeroStyle.None);
			    else
                    SetClassIcon((HeroStyle)data.classID);

                // The description counts as present only if its text id resolves to a text.
                bool notEmptyDesc = TextManager.Singleton.IsText(proto.description);

				if (lblAboutEmpty != null)
				{
					lblAboutEmpty.Visible = !notEmptyDesc;
					_scrollBarWidget.Visible = notEmptyDesc;
                     
                    lblAboutMe.Visible = notEmptyDesc;
				}

				if (lblAbout != null)
				{
					lblAbout.Visible = notEmptyDesc;
					if (notEmptyDesc)
					{
						lblAbout.IgnoreFormat = false;
						lblAbout.TextId = data.proto().description;
						_initScrollArea();
					}
				}

                if (iconDefenderTouch != null)
                    iconDefenderTouch.Visible = false;
                
                _updateReward(data);    // обновляем награду для НПС перса..

				// Removes any emblem left over from a player previously shown in this slot.
				clearGroupIcon();

				// Re-enables the fight button in case LockFight disabled it earlier.
				btnFight.SetState(ButtonWidget.State.Normal);

				updateEscapeIcon();
			}
		}

		private void SetClassIcon(HeroStyle Style)
		{
			if (iconClass != null)
			{
				// None hides the icon; Rock, Urban and Club map to frames 1, 2 and 3, and any
				// other style to frame 0.
				bool IsClassExist = Style != HeroStyle.None;
				iconClass.Visible = IsClassExist;
				if (IsClassExist)
				{
					uint ImageFrame;
					if (Style == HeroStyle.Rock)
						ImageFrame = 1;
					else if (Style == HeroStyle.Urban)
						ImageFrame = 2;
					else if (Style == HeroStyle.Club)
						ImageFrame = 3;
					else
						ImageFrame = 0;

					iconClass.ImageFrame = ImageFrame;
				}
			}
		}

		public void setAverageProperty(int average)
		{
		    _average = average;
		}

		private void setData(AbstractData data)
		{
			storedData = data;
		}

		public AbstractData getData()
		{
			return storedData;
		}

		public void updateEnergy()
		{
			// Only player slots qualify, because isAvailable needs heroClass, which initNPC
			// clears.
			if (isAvailable() && btnFight != null)
			{
				btnFight.Text = TextManager.Singleton.GetText("FIND_SLOT_ATTACK") + "    " // label  'Атаковать' + icon 'жучок  319'
								+ (_hero.rt ? " 1" : " 2") + GameRender.GetCurrencyIcon(GameRender.CurrencyType.ENERGY, GameRender.IconSize.BIG);
			}
		}

		public bool isAvailable()
		{
			return heroClass != null;
		}

		public void updateNpc()
		{
			// Shows the NPC battle result only once it is known.
			if (npcData != null && npcData.isBattleResultKnown)
				checkNPCDisabled();
		}

		private void updateEmblem(int groupId, Logic.Group.GroupEmblemData emblemData)
		{
			if (_emblemWidget != null)
			{
				// The old emblem is always destroyed first, so a player without a group shows
				// none.
				clearGroupIcon();
			    _emblemBtn.Visible = groupId > 0;
				if (groupId > 0)
				{
					renderEmblem(groupId, emblemData);					
				}
			}
		}

	    private void renderEmblem(int groupId, Logic.Group.GroupEmblemData emblem)
		{
			if (_emblemWidget != null)
			{

			    // Draws a snapshot sized to the emblem holder from the emblem's style, frame,
			    // background and colours; it is kept in _imgEmblem so clearGroupIcon can destroy
			    // it later.
			    _imgEmblem = ClanEmblemPhotographer.Instance.DrawImage(_emblemWidget.Size,
			                                                           HeroClassData.getHeroStyleFromLabel(emblem.cl),
			                                                           emblem.fr, emblem.bg, emblem.frc, emblem.bgc);
				
				if (_imgEmblem != null)
				{
					_imgEmblem.AttachTo(_emblemWidget);
				}
			}
		}
		
		private void clearGroupIcon()
		{
			if (_imgEmblem != null)
			{
				_imgEmblem.Destroy();
				_imgEmblem = null;
			}
		}

		private void _onHeroTap(TouchAreaWidget area)
		{
			// Players with a valid id open their studio; NPC slots show a hint instead.
			if (_hero != null && _hero.id > 0)
			{
			    HaltForm.Visualize(() => StudioForm.Spawn(_hero.id));
			}
			else
			{
                HintHelper.ShowSimpleHintId(area.LastTouchPos, "HERO_PORTRAIT_STUDIO_UNAVAILABLE_BOT");
			}
		}

		private void onNameClick(ButtonWidget btn)
		{
			if (_hero != null && _hero.id > 0)
			{
                HaltForm.Visualize(() => StudioForm.Spawn(_hero.id));
			}
		}
		
		private void onGroupClick(ButtonWidget btn)
		{
			if (_hero != null && _hero.grId > 0)
			{
                GroupForm.Spawn(_hero.grId);
			}
		}

        private void onCardClick(ButtonWidget btn)
        {
            Spawn<VIPForm>();
        }

		private void onFight(ButtonWidget btn)
		{
		    // A positive relax time shows the relax window and stops here, before any other check.
		    if (GameData.hero != null)
		    {
                int relaxTimeSec = GameData.hero.getRelaxTimeSec(GameCore.LogicSession.serverTime);

                if (relaxTimeSec > 0)
                {
                    BattleHandler.showRelaxWnd();
                    return;
                }
		    }

            AbstractData data = getData();

            // Player path: _checkSameGroup, then _checkCovardice, then startFightHero, each step
            // passing on a bool saying whether to go on.
            if (data is SearchHero)
            {
                _checkSameGroup();
            }
            else if (data is NPCSearchData)
            {
                // Search is locked before the NPC fight request is sent.
                FindEnemyForm.LockSearch(true);
                Logic.BattleHandler.fightNPC(npcData, true);
            }
        }

	    private void _checkSameGroup()
	    {
			// Attacking a member of one's own group (non-zero id) first needs confirmation; the
			// dialog's answer is passed to _checkCovardice.
			if (_hero.grId != 0 && _hero.grId == GameData.hero.grId)
			{
				MessageForm.WarningOk(_checkCovardice, "STUDIO_HINT_ATTACK_HERO",
                                      "STUDIO_LABEL_SAME_GROUP_ATTACK_WARNING", FormattedText.getBold(_hero.name));
			}
			else
			    _checkCovardice(true);
	    }

	    private void _checkCovardice(bool isOk)
	    {
            if (isOk)
            {
                // A cowardly target opens ScaredEnemyDialog, whose Closed event decides through
                // startFightHero whether the fight starts.
                if (_hero.cvrd > 0 && !blockCoward)
                {
                    ScaredEnemyDialog scaredDialog = Spawn<ScaredEnemyDialog>();

                    scaredDialog.Hero = _hero;
                    scaredDialog.Closed += startFightHero;

                }
                else
                    startFightHero(true);
            }
        }

	    private void startFightHero(bool isOk)
	    {
			if (isOk)
            {
                FindEnemyForm.LockSearch(true);
                Logic.BattleHandler.fight(_hero.id, true);
            }
	    }

        private UnitData _getUnitDataForHeroPortrait(SearchHero searchHero)
        {
            // The shared customizer is reset, filled from a HeroData parsed from the search entry,
            // and its unitData is returned only when unpacking succeeds.
            GameRender.customizer.reset();

            HeroData data = new HeroData();

            data.parse(searchHero, false);

            if (GameRender.customizer.unpackUnit(data))
            {
                return GameRender.customizer.unitData;
            }

            return null;
        }

        private UnitData _getUnitDataForNPCPortrait(NPCSearchData data)
        {
            UnitCustomizer customizer = GameRender.customizer;
            NPCProto proto = data.proto();
            if (customizer != null && proto != null)
            {
                // The reset and the equipment unpack happen only with a proto, and the unpack only
                // when the NPC has equipment.
                customizer.reset();

                if (data.hasEquip())
                    customizer.unpackUnitData(data.sex, data.equip, data.colors);
            }
            UnitData unitData = customizer.unitData;
            // The customizer's reference is cleared after being taken, so the returned UnitData is
            // not kept on the shared customizer.
            customizer.unitData = null;
            return unitData;
        }

        public void SetPortrait(GeometrySnapshot geometrySnapshot, bool isMale)
        {
            if (_portrait != null)
            {
                // The portrait is resized by sex, its old children are removed, and the touch area
                // is made to match the new size.
                if (isMale)
                {
                    _portrait.Size = MalePortraitSize;
                }

                else
                {
                    _portrait.Size = FemalePortraitSize;
                }


                _portrait.DestroyChilds();
                if (geometrySnapshot != null)
                    geometrySnapshot.AttachTo(_portrait);

                _areaHero.Size = _portrait.Size;
            }
        }
		
	    public void updateInfo(float delay, bool showChanges, bool forceAttrUpdate)
	    {
            // With showChanges, a tween of length delay that animates nothing fires on COMPLETE
            // and starts the fade-away; otherwise the slot refreshes at once.
            if (showChanges)
            {
                Tween.To(this, 0, delay).SetCallbackTriggers(TweenCallback.COMPLETE)
					 .SetCallback((a, b) => _showChanges_Int()).Start(TweenManagerAccessor.Manager());
            }
            else
            {
                _updateAndShow(forceAttrUpdate);
            }
	    }

		private void _showChanges_Int()
		{
		    // The fade-away plays first; _OnFadeAway then refreshes the content and plays the main
		    // animation.
		    _animWidget.StopAnimation();
            _animWidget.SetAnimation("FindEnemySlot_FadeAway");
		    _animWidget.animationCompleted += _OnFadeAway; // добавили оснастку на случай, когда нкя не очистит анимацию
			if (!_animWidget.IsStarted())
				_animWidget.StartAnimation();
		}

		private void _OnFadeAway(Gui.Animation.AnimableWidget w)
		{
		    _animWidget.SetAnimation("FindEnemySlot_Anim");
		    // Unsubscribes so the next animation completion does not refresh the slot again.
		    _animWidget.animationCompleted -= _OnFadeAway;

		    _updateAndShow(false);

            if (!_animWidget.IsStarted())
                _animWidget.StartAnimation();
		}

        private void _updateAndShow(bool forceAttrUpdate)
        {
            AbstractData data = getData();

            UnitData unitData = null;

            // Unit data is built before the panel update, but is used only if the slot did not end
            // up in the "empty" state.
            if (data is SearchHero)
            {
                unitData = _getUnitDataForHeroPortrait(data as SearchHero);
                updateHeroData(data as SearchHero, forceAttrUpdate);
            }
            else if (data is NPCSearchData)
            {
                unitData = _getUnitDataForNPCPortrait(data as NPCSearchData);
                updateNPCData(data as NPCSearchData, forceAttrUpdate);
            }
            else
            {
                setStateByLabel("empty");
            }

            if (getCurStateLabel() != "empty" && _portrait != null)
            {
                // The previous portrait widget goes back to the pool on every refresh, even when
                // no new one is made.
                _hwPool.FreeAllUsed();
                _hw = null;
                if (unitData != null)
                {
                    // Sex 0 gets the wider male size; the pool is also asked for a widget by sex.
                    if (unitData.sex == 0)
                    {
                        _portrait.Size = MalePortraitSize;
                    }
                    else
                    {
                        _portrait.Size = FemalePortraitSize;
                    }
                    _hw = _hwPool.GetWidget(unitData.sex);

                    // The hero widget is sized after the portrait has been resized.
                    _hw.Size = _portrait.Size;

                    _portrait.UpdateView(true);

                    _hw.unitData = unitData;
                    _hw.updateUnitData(false);

                    _hw.Action = "stand";

                    _hw.ViewRect = _hw.HeroObject.GetChildBBox("anims"); // по зацепке вычислили вьюпорт, чтобы не плющило....
                    _hw.HeroObject.playEyesAnim();
                    _hw.DrawAnimation();
                }

            }
        }

	    public void LockFight()
	    {
	        // Only a visible fight button is disabled; UnlockFight enables it either way.
	        if (btnFight != null && btnFight.Visible)
			    btnFight.SetState(ButtonWidget.State.Disabled);
	    }

	    public void UnlockFight()
	    {
	        if (btnFight != null)
			    btnFight.SetState(ButtonWidget.State.Normal);
	    }

		internal void setBlockCoward(bool block)
		{
			blockCoward = block;
		}

		
		/// <summary>
		/// Reports one value, always 0, and ignores writes, so Tween.To here only measures time.
		/// </summary>
		public class FindEnemyFormAccessor : TweenEngine.TweenAccessor<FindEnemySlotWidget>
		{
			public override int GetValues(FindEnemySlotWidget target, int tweenType, float[] returnValues)
			{
				returnValues[0] = 0;
				return 1;
			}

			public override void SetValues(FindEnemySlotWidget target, int tweenType, float[] newValues)
			{
			}
		}
	}
}
