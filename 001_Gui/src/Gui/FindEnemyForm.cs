/*
 * Lets the hero search for opponents in the current fight region and shows up to two of them in
 * slot widgets. When the form is built it binds its widgets and fills the filter combo box. It
 * then either sends an automatic "battle.find" query or restores the last results cached in
 * FindEnemyFormData. Server replies come back through static entry points (initHeroes,
 * parseAttackTime, LockSearch, UnlockSearch), which find the open form with getScreen and update
 * its slots. Results go into slots through a shuffled index array that is cached with the data, so
 * a restored form shows the same layout. The search type and text are saved when the form is
 * destroyed and put back when it is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static GameCore;
using Logic;
using static Logic.Tutorial;
using UIControls = Gui;
using UnityEngine;
using Logic.ProtocolModels;
using Audio;
using GameUtils;

namespace Gui
{
	public sealed class FindEnemyForm : MainForm
	{
		/// <summary>
		/// These values are sent to the server as the sbyte search type and also serve as the
		/// combo-box item data. No member has the value 4.
		/// </summary>
		public enum SearchType
		{
			SEARCH_EQUAL = 0,
			SEARCH_WEAK = 1,
			SEARCH_STRONG = 2,
			SEARCH_NAME = 3,
			SEARCH_LEVEL = 5,
			SEARCH_MAX = 6
		};

		private List<FindEnemySlotWidget> slots = new List<FindEnemySlotWidget>();
		/// <summary>
		/// Static, so it is read once when the class is first used. _setComboStatus sets it to true
		/// the first time it sees a VIP account, which also drops the cached search result.
		/// </summary>
		private static bool hasVip = Logic.GameData.hero.hasVipAccount();
		/// <summary>
		/// Region of the cached fight list. Being static, it outlives form instances, so a new form
		/// can tell whether the player changed region since the last search.
		/// </summary>
		private static int fightRegionId = 0;
		/// <summary>
		/// Multiplied by a slot's index to stagger slot updates: slot 0 waits 0s and slot 1 waits
		/// 0.3s.
		/// </summary>
		private const float SLOTS_DELAY = 0.3f;
		public const string SEARCH_REQ = "search";
		private const int MAX_LENGHT_SEARCH_STR = 16;
		private const int ENERGY_COST = 2;
		/// <summary>
		/// Number of slots looked up in _InitComponents. Several loops index slots[0..SEARCH_COUNT)
		/// directly and rely on the list having this many entries.
		/// </summary>
		private const int SEARCH_COUNT = 2;
		private SearchType curSearchType;
		/// <summary>
		/// Look last drawn into the portrait, kept so the portrait is redrawn only when the hero's
		/// appearance changes.
		/// </summary>
		private Logic.HeroLook _currLook = new HeroLook();
		private const string WARFLAG = "warflag";

		void _HandleHeroTouchAreaTap(TouchAreaWidget touchAreaWidget)
		{
			HaltForm.Visualize(() => StudioForm.Spawn());
		}

		[UIControls.BindWidget("widget_combobox_fight_find")]
		private ComboBoxWidget _comboBox;

		[UIControls.BindWidget("button_find")]
		private ButtonWidget _buttonFind;

		[UIControls.BindWidget("hero_portrait")]
		private Widget _portrait;

		[UIControls.BindWidget("hero_touch")]
		private TouchAreaWidget _heroTouchArea;

		[UIControls.BindWidget("hero_stats_wdg")]
		private HeroAttributesWidget _heroStats;

		[UIControls.BindWidget("label_regionname")]
		private TextWidget _lblRegion;

		[UIControls.BindWidget("widget_editbox")]
		private EditBoxWidget editSearch;

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			this.ApplyProto("FindEnemyForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();

			this._buttonFind.pressed += this._onSearchClick;

			if (this._heroTouchArea != null)
			{
				this._heroTouchArea.tapped += this._HandleHeroTouchAreaTap;
			}

			this.editSearch.EditWidget.done += this.onEditKey;
			this.editSearch.EditWidget.LengthLimit = MAX_LENGHT_SEARCH_STR;


			this._InitComponents();
			this._comboBox.changed += this._OnFilterClick;

			SoundManager.PlayAmbientSound(SoundManager.AmbientType.Map);

			// A different fight region makes the cached opponents meaningless, so they are cleared
			// before anything is restored.
			if (fightRegionId != Logic.GameData.curFightRegion.RegionId)
			{
				fightRegionId = Logic.GameData.curFightRegion.RegionId;
				Logic.GameData.ClearFightList();
			}

			this.UpdateRegionLabel();

			_setComboStatus();

			// With no cached server result, an automatic search is sent; it is free, and an empty
			// name does not raise an error.
			if (Logic.GameData.searchResult == null)
			{
				sendSearch(false, true);
			}
			else
			{
				// The forced attribute animation is used once on restore and then switched off, so
				// later updates don't replay it.
				this._updateHero(this._forceAttrProgress);
				this._RestoreSearchData(this._forceAttrProgress);
				this._forceAttrProgress = false;
				this._RestoreSearchParams();
				this._RestoreAttackTimerParams();
				this.requestAttackTime();
				this.updateNpc();

				// If no restored slot can currently be fought, a fresh automatic search replaces
				// them.
				bool search = true;
				for (var i = this.slots.GetEnumerator(); i.MoveNext(); )
				{
					if (i.Current.CanFight)
					{
						search = false;
						break;
					}
				}

				if (search)
				{
					sendSearch(false, true);
				}
			}

			this._updateEditSearchState();
		}

		protected override void _OnDestroy()
		{
			// Saved before the base teardown, so the next instance can restore the filter and text
			// in _RestoreSearchParams.
			this._SaveSearchParams(this.curSearchType, this.editSearch.EditWidget.Text);
			base._OnDestroy();
		}

		private void _RestoreAttackTimerParams()
		{
			// Slot entries may be null because _InitComponents adds whatever the name lookup
			// returns.
			for (int i = 0; i < SEARCH_COUNT; i++)
			{
				FindEnemySlotWidget slot = slots[i];
				if (slot != null)
				{
					List<AbstractData> data = FindEnemyFormData.Data;
					if (data != null)
					{
						// Matches the cached SearchHero by id; its atm values are the ones
						// parseAttackTime keeps up to date.
						SearchHero hero = data.Find(itm => itm is SearchHero && (itm as SearchHero).id == slot.heroId) as SearchHero;
						if (hero != null)
						{
							slot.initAttackTimer(hero.atm.atm, hero.atm.res, true);
						}
					}
				}
			}
		}

		private void _RestoreSearchParams()
		{
			// Selects the combo item whose data equals the saved SearchType value.
			this._comboBox.SelectByData((int) FindEnemyFormData.SearchType);
			if (!string.IsNullOrEmpty(FindEnemyFormData.SearchString))
			{
				this.editSearch.EditWidget.Text = FindEnemyFormData.SearchString;
			}
		}

		private void _RestoreSearchData(bool forceAttrUpdate)
		{
			FindEnemyForm screen = getScreen();
			// Both the result list and its slot permutation are needed; showChanges is false so
			// restored slots don't animate as new.
			if (screen != null && FindEnemyFormData.Data != null && FindEnemyFormData.Random != null)
			{
				_ShowSearchResults(screen, FindEnemyFormData.Data, FindEnemyFormData.Random, false, forceAttrUpdate, FindEnemyFormData.blockCoward);
			}
		}

		public override void ResetOwnData()
		{
			base.ResetOwnData();

			this._currLook.clearLook();
		}

		protected override History.RestoreAction Store()
		{
			// Going back through history rebuilds the form with the forced attribute animation.
			return new History.RestoreAction(() =>
			{
				FindEnemyForm.SpawnWithForceAttrProgress();
				return true;
			});
		}

		private List<ComboBoxItemData> _fillFilters()
		{
			// Item order (weak, equal, strong, name, level) differs from enum order; each item's
			// data value is the matching SearchType number. The level item carries a smaller-font
			// VIP lock tooltip.
			return new List<ComboBoxItemData>
			{
			    new ComboBoxItemData(Common.TextManager.Singleton.ParseAndFormat("FIND_FILTER_WEAK"), 1, true),
				new ComboBoxItemData(Common.TextManager.Singleton.ParseAndFormat("FIND_FILTER_EQUAL"), 0, true),
				new ComboBoxItemData(Common.TextManager.Singleton.ParseAndFormat("FIND_FILTER_STRONG"), 2, true),
				new ComboBoxItemData(Common.TextManager.Singleton.ParseAndFormat("FIND_FILTER_NAME"), 3, true),
				new ComboBoxItemData(Common.TextManager.Singleton.ParseAndFormat("FIND_FILTER_LEVEL"), 5, true, FormattedText.changeFontSize(Common.TextManager.Singleton.ParseAndFormat("FIND_FILTER_LOCK_BY_VIP"), -2))
			};
		}

		private void _OnFilterClick(ComboBoxWidget w)
		{
			// The combo value is cast straight to SearchType, then the edit box is shown or
			// hidden.
			this.curSearchType = (SearchType)w.Value;
			this._updateEditSearchState();
		}

		private void _SaveSearchParams(SearchType searchType, string searchText)
		{
			FindEnemyFormData.SearchType = searchType;
			FindEnemyFormData.SearchString = searchText;
		}

		private void _updateEditSearchState()
		{
			// Only name and level searches read the edit text, so the box is hidden for the other
			// types.
			this.editSearch.Visible = (this.curSearchType == SearchType.SEARCH_NAME || this.curSearchType == SearchType.SEARCH_LEVEL);
		}

		private void _InitComponents()
		{
			for (int i = 0; i < SEARCH_COUNT; i++)
			{
				// Slots are found as "findslot_1" and "findslot_2". A missing or wrongly typed
				// widget is still added as null so indexes stay aligned.
				FindEnemySlotWidget slot = this.FindDescendantByName("findslot_" + (i + 1)) as FindEnemySlotWidget;
				this.slots.Add(slot);
			}

			this._comboBox.SetItems(this._fillFilters());
			// Starts on data 0, the equal-strength search.
			this._comboBox.SelectByData(0);
		}

		public override void OnUpdateData()
		{
			base.OnUpdateData();

			this._updateHero(false);
		}

		private void _updateHero(bool forceAttrUpdate)
		{
			if (this._heroData == null)
			{
				return;
			}

			if (this._heroStats != null)
			{
				// The average total points for the hero's level is passed to the stats widget
				// along with whether this is the player's own hero.
				int averagePoints = GameData.getAverageTotalPoints(this._heroData.lvl);

				this._heroStats.SetValues(this._heroData, averagePoints, this._heroData == GameData.hero, false, forceAttrUpdate);
			}

			// The portrait is redrawn only when the stored look differs and the customizer unpacks
			// the unit. The look is recorded first so repeat calls skip the costly drawing.
			if (!this._currLook.isSameLook(this._heroData) && Logic.GameRender.customizer.unpackUnit(Logic.GameData.hero))
			{
				this._currLook.setLook(this._heroData);

				Units.UnitData unit = Logic.GameRender.customizer.unitData;
				Func<Animations.Human, Geom2d.Rect> f = (Animations.Human human) => human.GetChildBBox("anims");
				GeometrySnapshot snapshot = Animations.HumanPhotographer.Instance.DrawPortrait("stand", f, this._portrait.Size, unit);
				this._portrait.DestroyChilds();
				snapshot.AttachTo(this._portrait);
			}

			if (this._buttonFind != null && this._heroData != null && this._heroData.isInited())
			{
				// Button text is the label, a line break, then the hero's level followed by the
				// money icon.
				this._buttonFind.Text =
					Common.TextManager.Singleton.GetText("FIND_BUTTON_TEXT") +
					"<br>" + this._heroData.lvl + Logic.GameRender.GetCurrencyIcon(Logic.GameRender.CurrencyType.MONEY, Logic.GameRender.IconSize.MEDIUM);
			}

			// Combo availability is rechecked on every data update, since level or VIP status may
			// have changed.
			_setComboStatus();

			initSelfData();
		}

		private void _onSearchClick(ButtonWidget btn)
		{
			sendSearch(true, false);
		}

		public static FindEnemyForm getScreen()
		{
			// Returns null when the form is not open; every static caller checks for that.
			return Form.Query(form => form is FindEnemyForm) as FindEnemyForm;
		}

		public static void Spawn(int regionNum, Action action)
		{
			// The war-flag prompt appears only when the group's flag is current at server time,
			// the chosen region is not the group's map, and the hero has not ticked the opt-out
			// stored under "warflag" plus hero id.
			if (Logic.GameData.heroGroup != null && Logic.GameData.heroGroup.isFlagActual(GameCore.LogicSession.serverTimeL) && regionNum != Logic.GameData.heroGroup.mapid && !PlayerPrefs.HasKey(WARFLAG + Logic.GameData.hero.id))
			{
				TutorialSimpleForm.Spawn("WithCheckBox", "WAR_FLAG", false, 0, 0,
				    (form) =>
					{
						form.Destroy();
						action();
					},
				    (form) =>
					{
						// If the checkbox is ticked, the opt-out is written to PlayerPrefs so the
						// prompt is skipped for this hero from then on.
						if (((TutorialSimpleForm)form).getCheckBoxStatus() == CheckBoxWidget.Status.Checked)
						{
							PlayerPrefs.SetInt(WARFLAG + Logic.GameData.hero.id, 1);
							PlayerPrefs.Save();
						}
						HaltForm.Visualize(() => Spawn());
						form.Destroy();
						action();
					});
			}
			else
			{
				HaltForm.Visualize(() => Spawn());
				action();
			}
		}

		public static FindEnemyForm Spawn()
		{
			return Spawn<FindEnemyForm>();
		}

		public static FindEnemyForm SpawnWithForceAttrProgress()
		{
			// The flag is set through the init delegate and read once in _OnConstructed.
			return Spawn<FindEnemyForm>(delegate(FindEnemyForm form)
			{
				form._forceAttrProgress = true;
			});
		}

		private bool _forceAttrProgress = false;

		private void _setComboStatus()
		{
			// Newbies get combo items 0, 2 and 3 disabled, with a tooltip naming the newbie level.
			if (this._heroData.isNewbie())
			{
				string lockToolTip = FormattedText.changeFontSize(Common.TextManager.Singleton.ParseAndFormat("FIND_FILTER_LOCK_BY_LEVEL", new object[1]
				{
					Logic.HeroData.getNewbieLvl()
				}), -2);
				this._comboBox.EnableItem(0, false, lockToolTip);

				this._comboBox.EnableItem(2, false, lockToolTip);

				this._comboBox.EnableItem(3, false, lockToolTip);
			}
			else
			{
				this._comboBox.EnableItem(0, true, string.Empty);
				this._comboBox.EnableItem(2, true, string.Empty);
				this._comboBox.EnableItem(3, true, string.Empty);
			}

			if (this._heroData.hasVipAccount())
			{
				// The first time VIP is seen after the static was set, the cached result is nulled
				// so the next construction searches again with VIP filters.
				this._comboBox.EnableItem(4, true);
				if (!hasVip)
				{
					hasVip = true;
					Logic.GameData.searchResult = null;
				}
			}
			else
			{
				this._comboBox.EnableItem(4, false);
			}

			// If the combo box reports itself disabled, selection falls back to data 0, the equal
			// search.
			if (!this._comboBox.isEnabled())
			{
				this._comboBox.SelectByData(0);
			}
		}

		public void UpdateRegionLabel()
		{
			// Uses the static region id, which _OnConstructed syncs with the current fight region.
			RegionData region = GameData.getRegion(fightRegionId);
			if (region != null && this._lblRegion != null)
			{
				this._lblRegion.Text = Common.TextManager.Singleton.GetText("TEXTID_BATTLE_3") + " " + Common.TextManager.Singleton.ParseAndFormat(region.name);
			}
		}

		private void initSelfData()
		{
			HeroData data = GameData.hero;
			if (data.isInited())
			{
				int averagePoints = GameData.getAverageTotalPoints(data.lvl);
				for (var i = this.slots.GetEnumerator(); i.MoveNext(); )
				{
					i.Current.setAverageProperty(averagePoints);
				}
			}
		}

		/// <summary>
		/// Null lists count as empty. NPCs are added before heroes. r starts as the identity over
		/// the slot count and is shuffled only when there are two or more results, so a single
		/// result always lands in slot 0. With no open form, nothing is cached or shown.
		/// </summary>
		public static void initHeroes(List<BattleFindHeroProtocolModel> heroes, List<BattleFindNPCProtocolModel> npcs, bool blockCoward)
		{
			if (heroes == null)
			{
				heroes = new List<BattleFindHeroProtocolModel>();
			}

			if (npcs == null)
			{
				npcs = new List<BattleFindNPCProtocolModel>();
			}

			List<AbstractData> resultArray = new List<AbstractData>();

			for (var i = npcs.GetEnumerator(); i.MoveNext(); )
			{
				NPCSearchData npcSearch = new NPCSearchData();
				npcSearch.parse(i.Current, false);
				resultArray.Add(npcSearch);
			}

			for (var i = heroes.GetEnumerator(); i.MoveNext(); )
			{
				SearchHero hero = new SearchHero();
				hero.parse(i.Current, false);
				resultArray.Add(hero);
			}

			FindEnemyForm screen = getScreen();
			if (screen != null)
			{
				int[] r = new int[screen.slots.Count];
				for (int i = 0; i < screen.slots.Count; ++i)
				{
					r[i] = i;
				}

				if (resultArray.Count > 1)
				{
					Utils.shuffle(r);
				}

				// Old cache is cleared before the new results and permutation are saved, then they
				// are shown with change animations and the search is unlocked.
				_ClearAllSavedData();
				_SaveSearchResults(resultArray, r, blockCoward);
				_ShowSearchResults(screen, resultArray, r, true, false, blockCoward);
				screen._unlockSearch();
			}
		}

		public static void UnlockSearch()
		{
			FindEnemyForm screen = getScreen();
			if (screen != null)
			{
				screen._unlockSearch();
			}
		}

		private void _unlockSearch()
		{
			if (this._buttonFind != null)
			{
				this._buttonFind.SetState(ButtonWidget.State.Normal);
			}

			if (this.slots != null && this.slots.Count > 0)
			{
				for (var i = this.slots.GetEnumerator(); i.MoveNext(); )
				{
					FindEnemySlotWidget slot = i.Current;
					slot.UnlockFight();
				}
			}
		}

		public static void LockSearch(bool lockFightButtons)
		{
			FindEnemyForm screen = getScreen();
			if (screen != null)
			{
				screen._lockSearch(lockFightButtons);
			}
		}

		private void _lockSearch(bool lockFightButtons)
		{
			if (this._buttonFind != null)
			{
				this._buttonFind.SetState(ButtonWidget.State.Disabled);
			}

			// Fight buttons are locked only on request; sendSearch passes false so current
			// opponents stay attackable during a search.
			if (lockFightButtons && this.slots != null && this.slots.Count > 0)
			{
				for (var i = this.slots.GetEnumerator(); i.MoveNext(); )
				{
					FindEnemySlotWidget slot = i.Current;
					slot.LockFight();
				}
			}
		}

		private static void _ClearAllSavedData()
		{
			FindEnemyFormData.Clear();
		}

		/// <summary>
		/// Result i goes to slot randomIndexes[i], and slots beyond the results are cleared. The
		/// delay uses the slot index, not i. Example: randomIndexes {1,0} with one result puts it
		/// in slot 1 with a 0.3s delay and clears slot 0 with no delay. randomIndexes must cover
		/// every slot.
		/// </summary>
		private static void _ShowSearchResults(FindEnemyForm screen, List<AbstractData> resultArray, int[] randomIndexes, bool showChanges, bool forceAttrUpdate, bool blockCoward)
		{
			for (int i = 0; i < screen.slots.Count; ++i)
			{
				FindEnemySlotWidget slot = screen.slots[randomIndexes[i]];

				if (i < resultArray.Count)
				{
					AbstractData data = resultArray[i];
					if (data is SearchHero)
					{
						slot.initHero(data as SearchHero);
					}
					else if (data is NPCSearchData)
					{
						slot.initNPC(data as NPCSearchData);
					}

					slot.updateInfo(randomIndexes[i] * SLOTS_DELAY, showChanges, forceAttrUpdate);
				}
				else
				{
					slot.ClearData();
					slot.updateInfo(randomIndexes[i] * SLOTS_DELAY, showChanges, forceAttrUpdate);
				}
				slot.setBlockCoward(blockCoward);
			}
		}

		private static void _SaveSearchResults(List<AbstractData> resultArray, int[] random, bool blockCoward)
		{
			FindEnemyFormData.Data = resultArray;
			FindEnemyFormData.Random = random;
			FindEnemyFormData.blockCoward = blockCoward;
		}

		public void sendSearch(bool needMoney, bool automatic)
		{
			// needMoney is true for the button and Enter key. automatic is true for searches the
			// form starts on its own.
			string text = this.editSearch.EditWidget.Text;

			BattleFindRequestProtocolModel search = new BattleFindRequestProtocolModel();

			search.regionId = fightRegionId;

			search.money = needMoney;

			if (curSearchType == SearchType.SEARCH_NAME)
			{
				// An empty name is an error for a manual search, but an automatic one falls back
				// to type 0, the equal search.
				if (text == string.Empty)
				{
					if (!automatic)
					{
						MessageForm.Error("ERR_BATTLE_SEARCH_NOT_ENOUGH_DATA");
						return;
					}
					search.type = 0;
				}
				else
				{
					if (!Common.TextHelper.IsValidName(text, Common.TextHelper.ValidName.INSIDE))
					{
						MessageForm.Error("SEARCH_NO_MATHES", "ERROR_INVALID_HERO_NAME_TITLE");
						return;
					}
					search.type = (sbyte)curSearchType;
					search.name = text;
				}
			}
			else if (curSearchType == SearchType.SEARCH_LEVEL)
			{
				// "12" gives from=12 with no range, and "10-20" gives from=10, to=20. "-5" has its
				// separator at index 0, so it is not a range; it parses as -5 and fails the from <
				// 1 check.
				bool isRange = false;
				int from = -1;
				bool isValidFrom = int.TryParse(text, out from);

				int to = -1;
				bool isValidTo = false;

				int rangeSeparator = text.IndexOf('-');
				if (rangeSeparator > 0)
				{
					isRange = true;
					isValidFrom = int.TryParse(text.Substring(0, rangeSeparator), out from);
					isValidTo = int.TryParse(text.Substring(rangeSeparator + 1), out to);
				}

				// A bad lower bound becomes an equal search when no money is involved; a paid
				// search shows an error and sends nothing.
				if (!isValidFrom || from < 1)
				{
					if (!needMoney)
					{
						search.type = 0;
					}
					else
					{
						MessageForm.Error("SEARCH_INVALID_LEVEL_ERROR");
						return;
					}
				}
				else
				{
					if (isRange)
					{
						// A range needs a valid upper bound of at least 1 and from ≤ to, so
						// "20-10" is rejected.
						if (!isValidTo || to < 1 || from > to)
						{
							MessageForm.Error("SEARCH_INVALID_LEVEL_ERROR");
							return;
						}
					}

					search.type = (sbyte)curSearchType;
                    search.from = (Int16)from;
                    if (isRange)
                    {
                        search.to = (Int16)to;
                    }
				}
			}
			else
			{
				search.type = (sbyte)curSearchType;
			}

			// After the query is sent, the find button stays disabled until initHeroes or
			// UnlockSearch re-enables it.
			NetworkClient.SendQuery("battle.find", search, true, 15d);

			_lockSearch(false);
		}

		/// <summary>
		/// Returns the slot with the lowest positive hero or NPC level. Empty slots and levels ≤ 0
		/// are skipped, ties keep the earlier slot, and the result is null if nothing qualifies.
		/// </summary>
		public FindEnemySlotWidget findWeakEnemySlot()
		{
			int level = int.MaxValue;
			FindEnemySlotWidget find = null;

			for (var i = this.slots.GetEnumerator(); i.MoveNext(); )
			{
				FindEnemySlotWidget slot = i.Current;
				int lvl = -1;

				SearchHero hero = slot?.getData() as SearchHero;
				if (hero != null)
				{
					lvl = hero.lvl;
				}
				else
				{
					NPCSearchData npc = slot?.getData() as NPCSearchData;

					if (npc != null)
					{
						lvl = npc.lvl;
					}
				}

				if (lvl > 0)
				{
					if (find == null || level > lvl)
					{
						find = slot;
						level = lvl;
					}
				}
			}

			return find;
		}

		/// <summary>
		/// Updates the first slot holding this hero id, notifies listeners, and refreshes the
		/// slot's energy display.
		/// </summary>
		public void updateCowardice(int heroId, int val, bool retry)
		{
			for (var itr = this.slots.GetEnumerator(); itr.MoveNext(); )
			{
				FindEnemySlotWidget slot = itr.Current;

				SearchHero hero = slot.getData() as SearchHero;
				if (hero != null && hero.id == heroId)
				{
					hero.cvrd = val;
					hero.rt = retry;
					hero.notify();
					slot.updateEnergy();
					break;
				}
			}
		}

		/// <summary>
		/// Asks for attack times of every hero in the server result; nothing is sent for an empty
		/// list. The "search" tag marks the request as coming from this form.
		/// </summary>
		public void requestAttackTime()
		{
			List<BattleFindHeroProtocolModel> heroes = GameData.searchResult;
			if (heroes != null)
			{
				GetTimeForAttackRequestProtocolModel model = new GetTimeForAttackRequestProtocolModel();

				model.heroes = new List<int>();
				for (int i = 0; i < heroes.Count; i++)
				{
					model.heroes.Add(heroes[i].id);
				}

				if (model.heroes.Count > 0)
				{
					model.request = FindEnemyForm.SEARCH_REQ;
					NetworkClient.SendQuery("get.atm", model);
				}
			}
		}

		private void updateNpc()
		{
			for (int i = 0; i < SEARCH_COUNT; i++)
			{
				FindEnemySlotWidget slot = slots[i];
				if (slot != null && slot.getData() is NPCSearchData)
				{
					slot.updateNpc();
				}
			}
		}

		/// <summary>
		/// Enter in the edit box starts a paid search, but only for name and level types. The text
		/// is saved first so it survives the form.
		/// </summary>
		private void onEditKey(EditWidget edit)
		{
			if (curSearchType == SearchType.SEARCH_NAME || curSearchType == SearchType.SEARCH_LEVEL)
			{
				_SaveSearchParams(curSearchType, editSearch.EditWidget.Text);
				sendSearch(true, false);
			}
		}

		public static void parseAttackTime(List<AttackInfoProtocolModel> attackTimes)
		{
			// Dictionary.Add throws if the reply holds the same id twice.
			Dictionary<int, AttackTimeStatus> map = new Dictionary<int, AttackTimeStatus>();
			foreach (AbstractData data in attackTimes)
			{
				AttackTimeStatus status = new AttackTimeStatus();
				status.parse(data, false);
				map.Add(status.id, status);
			}

			// Timers are written into the live slots, the protocol models and the cached
			// SearchHero entries, so a form restored later shows current values.
			List<BattleFindHeroProtocolModel> searchResult = GameData.searchResult;
			List<AbstractData> _FindEnemyFormData = FindEnemyFormData.Data;

			if (searchResult != null)
			{
				FindEnemyForm screen = getScreen();
				if (screen != null)
				{
					screen._updateHeroTimeStatus(map);
				}

				foreach (BattleFindHeroProtocolModel val in searchResult)
				{
					AttackTimeStatus status = null;
					if (map.TryGetValue(val.id, out status) && status != null)
					{
						val.attackInfo.timeForAttack = status.atm;
						val.attackInfo.attackResult = (sbyte)status.res;
					}

					if (_FindEnemyFormData != null)
					{
						SearchHero hero = _FindEnemyFormData.Find(itm => itm is SearchHero && (itm as SearchHero).id == val.id) as SearchHero;
						if (hero != null && status != null)
						{
							hero.atm.atm = status.atm;
							hero.atm.res = status.res;
						}
					}
				}
			}
		}

		/// <summary>
		/// Slots holding a hero get their attack timer when the reply includes that id. Any other
		/// slot, NPC or empty, is refreshed with updateNpc.
		/// </summary>
		private void _updateHeroTimeStatus(Dictionary<int, AttackTimeStatus> map)
		{
			for (int i = 0; i < SEARCH_COUNT; i++)
			{
				FindEnemySlotWidget slot = slots[i];
				SearchHero hero = slot?.getData() as SearchHero;
				if (slot != null && hero != null)
				{
					AttackTimeStatus status = null;
					if (map.TryGetValue(hero.id, out status) && status != null)
					{
						slot.initAttackTimer(status.atm, status.res, true);
					}
				}
				else
				{
					slot?.updateNpc();
				}
			}
		}
	}
}
