/*
 * Shows a hero or unit portrait with a level badge, health bar and death markers. A tap opens the
 * hero studio and a long hold shows a hint. A portrait comes either from setUnit, which tracks a
 * BattleUnit through HP and death events, or from setPortraitData, which renders UnitRenderData
 * into a snapshot sized by each subclass. The widget destroys snapshots it drew when they are
 * replaced or cleared, but only detaches those passed to setUnit. The subclasses differ only in
 * proto name and portrait size.
 */
using System;
using Logic;
using Battle;
using BattleSerializer;
using Units;
using Audio;

namespace Gui
{
	public class HeroPortraitWidgetBase : AnchorWidget
	{
		[BindWidget("portrait")]
		protected AnchorWidget _portrait;
		[BindWidget("portrait_bg")]
		protected ImageWidget _portraitBgWidget;
		[BindWidget("portrait_border")]
		protected ImageWidget _portraitBorderWidget;
		[BindWidget("portrait_place")]
		protected Widget _portraitPlaceWidget;
		[BindWidget("portrait_dead_bg")]
		protected ImageWidget _portraitDeadBgWidget;
		[BindWidget("levelFrame")]
		protected ImageWidget _levelFrameWidget;
		[BindWidget("level")]
		protected TextWidget levelWidget;
		[BindWidget("portrait_hp")]
		protected ProgressWidget _portraitHpWidget;
		[BindWidget("portrait_dead_icon")]
		protected ImageWidget _portraitDeadIconWidget;
		[BindWidget("tarea")]
		protected TouchAreaWidget _touchArea;

		[BindAttribute("flip")]
		private bool _flip = false;
		[BindAttribute("allow_tap")]
		protected bool _allowTap = true;
		/// <summary>
		/// Offset added to the level frame's position as captured after construction; Empty leaves
		/// the frame where the proto put it.
		/// </summary>
		[BindAttribute("level_offset")]
		protected Geom2d.Vector _levelFrameOffset = Geom2d.Vector.Empty;
		
		/// <summary>
		/// Unit whose events drive the HP bar and death markers; setUnit moves the listeners along
		/// with it.
		/// </summary>
		public BattleUnit battleUnit;

		protected UnitRenderData _heroData;
		protected GeometrySnapshot _portraitSnapshot;
		Geom2d.Vector _levelPosOrig = Geom2d.Vector.Empty;
		/// <summary>
		/// Chooses Destroy or Detach when the current snapshot is released.
		/// </summary>
		bool _needSnapshotDestroy = true;

		public event Action openStudio;

		public Geom2d.Vector LevelOffset
		{
			set { if (_levelFrameOffset != value) { _levelFrameOffset = value; InvalidateView(); } }
			get { return _levelFrameOffset; }
		}

		public bool Flip
		{
			set { if (_flip != value) { _flip = value; _Flip(); } }
			get { return _flip; }
		}

		private void _Flip()
		{
			// When flipped, the portrait anchors right and the level frame left, mirroring the
			// default layout.
			if (_portrait != null)
				_portrait.HorzAnchor = _flip ? WidgetHorzAnchor.Right : WidgetHorzAnchor.Left;

			if (_levelFrameWidget != null)
				_levelFrameWidget.HorzAnchor = _flip ? WidgetHorzAnchor.Left :  WidgetHorzAnchor.Right;
		}

		public void setHeroData(UnitRenderData heroData)
		{
			this._heroData = heroData;
		}
		
		public UnitRenderData getHeroData()
		{
			return _heroData;
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			
			if (_levelFrameWidget != null)
				_levelPosOrig = _levelFrameWidget.Position;

			if (_touchArea != null)
			{
				_touchArea.longHold += _OnLongHold;
				_touchArea.tapped += _OnTap;
			}
		}

		public void resetHint(Action<TouchAreaWidget> longHold)
		{
			if (_touchArea != null)
			{
				// Removes every long-hold handler, including the default one added in
				// _OnConstructed; passing null leaves none.
				_touchArea.ClearLongHoldEvent();

				if (longHold != null)
					_touchArea.longHold += longHold;
			}
		}

		public void resetTap(Action<TouchAreaWidget> tapped = null)
		{
			if (_touchArea != null)
			{
				// Removes every tap handler, including the default _OnTap; passing null leaves
				// taps doing nothing.
				_touchArea.ClearTappedEvent();
				
				if (tapped != null)
					_touchArea.tapped += tapped;
			}
		}

		public override void OnUpdateView()
		{
			base.OnUpdateView();

			// Position is rebuilt from the original each time, so offsets don't accumulate; for
			// example, original (10, 20) with offset (4, -2) gives (14, 18).
			if (_levelFrameOffset != Geom2d.Vector.Empty)
				_levelFrameWidget.Position = _levelPosOrig + _levelFrameOffset;
		}

		private void _OnTap(TouchAreaWidget w)
		{
			// Checks run in order: taps disabled, first view of the battle arena, bot data, and an
			// id resolving to 0 each end in nothing or a hint instead of the studio.
			if (!_allowTap)
				return;

			BattleArenaForm battleArenaForm = FindAncestorByType<BattleArenaForm>();
			if (battleArenaForm != null && battleArenaForm.IsFirstView())
			{
				HintHelper.ShowSimpleHintId(ScreenPos, "HERO_PORTRAIT_STUDIO_UNAVAILABLE_BATTLE");
				return;
			}

			if (_heroData != null && _heroData is NPCSearchData)
			{
				HintHelper.ShowSimpleHintId(ScreenPos, "HERO_PORTRAIT_STUDIO_UNAVAILABLE_BOT");
				return;
			}

			int heroId = 0;
			// Render data is used only when no battle unit is set; a battle hero's id comes from
			// its serializer only once the battle is finished or outside the arena's first view,
			// otherwise heroId stays 0.
			if (_heroData != null && battleUnit == null)
			{
				heroId = _heroData is HeroLook ? ((HeroLook)_heroData).id :
					_heroData is NPCSearchData ? ((NPCSearchData)_heroData).id :
					0;
			}
			else if (battleUnit != null && battleUnit.isHero())
			{
				if (battleUnit.isBattleFinished ||
					(battleArenaForm != null && !battleArenaForm.FirstView))
				{
					HeroSerializer heroSer = battleUnit.getSerializer() as HeroSerializer;
					if (heroSer != null)
						heroId = heroSer.Hid;
				}
			}

			if (heroId == 0)
			{
				HintHelper.ShowSimpleHintId(ScreenPos, "HERO_PORTRAIT_STUDIO_UNAVAILABLE_BOT");
				return;
			}

			HaltForm.Visualize(() =>
			{
				if (openStudio != null)
					openStudio();

				// Effects are turned off only while the studio spawns from inside a battle arena,
				// then the previous setting is restored.
				bool tmp = Form.enableFx;
				if (battleArenaForm != null)
					Form.enableFx = false;
				StudioForm.Spawn(heroId);
				Form.enableFx = tmp;
			});
		}

		private void _OnLongHold(TouchAreaWidget w)
		{
			// Bot data gets no hint; otherwise render data takes precedence over the battle unit,
			// and a unit that isn't a hero gets none.
			if (_heroData != null && _heroData is NPCSearchData)
				return; 

			if (_heroData != null)
			{
				HeroHintForm hint = Widget.Spawn<HeroHintForm>();
				hint.Init(_heroData);
				hint.SetHintedPos(w.LastTouchPos);
			}
			else if (battleUnit != null && battleUnit.isHero())
			{
				BattleStatsHintForm hint = Widget.Spawn<BattleStatsHintForm>();
				hint.Init(battleUnit);
				hint.SetHintedPos(w.LastTouchPos);
			}
		}
		
		public void clear()
		{
			// Releases the snapshot, detaches the unit's listeners and hides the level frame
			// through level -1.
			_clearSnapshot();
			
			if (battleUnit != null)
				removeUnitListeners();

			setLevel(-1);
			
			this.enabled = false;
		}

		void _clearSnapshot()
		{
			// Snapshots drawn by setPortraitData are destroyed; those handed in by setUnit are
			// only detached.
			if (_portraitSnapshot != null)
			{
				if (_needSnapshotDestroy)
					_portraitSnapshot.Destroy();
				else
					_portraitSnapshot.Detach();

				_portraitSnapshot = null;
			}
		}

		public static UnitData GetUnitData(BattleUnit unit)
		{
			// Both branches reset the shared GameRender.customizer, unpack into it and return its
			// unitData; failed unpacking, or a unit that is neither hero nor NPC, gives null.
			UnitSerializer unitSerializer = unit.getSerializer();
			if (unitSerializer.isHero())
			{
				HeroSerializer heroSerializer = unitSerializer as HeroSerializer;
				UnitCustomizer customizer = GameRender.customizer;
				customizer.reset();
				if (customizer.unpackUnit(heroSerializer))
					return customizer.unitData;
			}
			else if (unitSerializer.isNpc())
			{
				NPCSerializer npc = unitSerializer as NPCSerializer;
				NPCProto npcProto = GameData.getNpc(npc.ProtoId);
				UnitRenderData itemData = GameData.generateNpcEquip(npc.EquipId, npc.EquipSeed);
				// Sex defaults to 0 when the NPC proto is missing.
				int sex = npcProto != null ? npcProto.sex : 0;
				
				short[] equip = null;
				byte[] colors = null;

				// The serializer's equipment is used only when both Equip and Colors are present.
				// Otherwise generated item data is used, which also supplies the sex, and failing
				// that the proto's equipment if it has any. For example, Equip set with Colors
				// null falls through to item data or the proto.
				if (npc.Equip != null && npc.Colors != null)
				{
					equip = npc.Equip;
					colors = npc.Colors;
				}
				else if (npcProto != null)
				{
					if (npcProto.hasEquip() || itemData != null)
					{
						if (itemData != null)
							sex = itemData.sex;

						equip = itemData != null ? itemData.equip : npcProto.equip;
						colors = itemData != null ? itemData.colors : npcProto.equipColors;
					}
				}
				
				UnitCustomizer customizer = GameRender.customizer;
				customizer.reset();
				if (customizer.unpackUnitData(sex, equip, colors))
					return customizer.unitData;
			}
			
			return null;
		}

		public static UnitData GetUnitData(UnitRenderData hero)
		{
			// Null or uninitialised render data gives null.
			if (hero != null && hero.isInited())
			{
				UnitCustomizer customizer = GameRender.customizer;
				if (customizer.unpackUnit(hero))
					return customizer.unitData;
			}
			
			return null;
		}

		public void setUnit(BattleUnit unit, GeometrySnapshot snapshot)
		{
			// A null unit is ignored, and the previous unit stays attached.
			if (unit == null)
				return;
			
			// The previous unit's listeners are removed first, so its HP and death events stop
			// reaching this widget.
			if (battleUnit != null)
				removeUnitListeners();
			
			this.battleUnit = unit;
			
			addUnitListeners();
			
			this.enabled = true;
			
			initUnit();

			setLevel(unit.getSerializer().Lvl);

			// false leaves ownership with the caller: the snapshot is detached, not destroyed,
			// when replaced.
			setPortrait(snapshot, false);
		}

		public void setLevel(int level)
		{
			if (levelWidget != null)
			{
				// Levels of 0 or below hide the frame, and clear uses -1 for this; nothing changes
				// when the level text widget isn't bound.
				if (level <= 0)
				{
					_levelFrameWidget.Visible = false;
				}
				else
				{
					_levelFrameWidget.Visible = true;
					levelWidget.Text = level.ToString();
				}
			}
		}

		public void setPortrait(GeometrySnapshot snapshot, bool needDestroy = false)
		{
			// Passing the snapshot already shown does nothing, so it isn't released; null just
			// releases the current one.
			if (_portraitSnapshot != snapshot)
			{
				_clearSnapshot();

				if (snapshot != null)
				{
					_portraitSnapshot = snapshot;
					_portraitSnapshot.AttachTo(_portraitPlaceWidget);
					_needSnapshotDestroy = needDestroy;
				}
			}
		}

		public virtual void setPortraitData(UnitRenderData renderData, int level = -1, bool flip = false)
		{
		}

		public void setPortraitData(Geom2d.Size snapshotSize, UnitRenderData renderData, int level, bool flip)
		{
			UnitData unitData = GetUnitData(renderData);
			// The drawn snapshot is owned here (needDestroy true), so it is destroyed when
			// replaced or cleared.
			GeometrySnapshot portraitSnapshot = HeroPortraitHelper.DrawHeroPortrait(snapshotSize, unitData, flip);
			setPortrait(portraitSnapshot, true);
			setLevel(level);
		}

		public bool hasPortrait()
		{
			return _portraitSnapshot != null;
		}

		void initUnit()
		{
			if (battleUnit == null)
				return;
			
			if (_portraitHpWidget != null)
				_portraitHpWidget.Value = (float)battleUnit.hitPoints / (float)battleUnit.hitPointsMax;
		}
		
		public bool enabled
		{
			set
			{
				if (_portraitBgWidget != null)
					_portraitBgWidget.Visible = true;
				
				if (_portraitBorderWidget != null)
					_portraitBorderWidget.Visible = true;
				
				if (_portraitHpWidget != null)
					_portraitHpWidget.Visible = true;
				
				if (_portraitPlaceWidget != null)
					_portraitPlaceWidget.Visible = true;
			}
		}

		void addUnitListeners()
		{
			battleUnit.addEventListener(GameEvent.UnitHpChanged, onHPChanged);
			battleUnit.addEventListener(GameEvent.UnitDead, onDead);
		}
		
		void removeUnitListeners()
		{
			battleUnit.removeEventListener(GameEvent.UnitHpChanged, onHPChanged);
			
			battleUnit.removeEventListener(GameEvent.UnitDead, onDead);
		}

		bool onHPChanged(global::Logic.Event evnt)
		{
			// HP is clamped to 0..max before the ratio, so -5 of 100 shows 0.
			int hp = battleUnit.hitPoints;
			if (hp > battleUnit.hitPointsMax)
				hp = battleUnit.hitPointsMax;
			if (hp < 0)
				hp = 0;

			if (_portraitHpWidget != null)
				_portraitHpWidget.Value = (float)hp / (float)battleUnit.hitPointsMax;
			
			return false;
		}

		bool onDead(global::Logic.Event evnt)
		{
			if (_portraitDeadBgWidget != null)
				_portraitDeadBgWidget.Visible = true;
			
			if (_portraitDeadIconWidget != null)
				_portraitDeadIconWidget.Visible = true;
			
			return false;
		}

		internal void showPortrait(bool show)
		{
			// Only the snapshot holder is toggled; background, border and HP bar keep their
			// visibility.
			if(_portraitPlaceWidget!= null)
				_portraitPlaceWidget.Visible = show;
		}
	}

	[TypeName("hero_portrait")]
	public class HeroPortraitWidget : HeroPortraitWidgetBase
	{
		/// <summary>
		/// Each subclass applies its own proto and draws at its own size: 124 by 124 here and in
		/// the tote and battle variants, 90 for small, 164 for the big tote.
		/// </summary>
		public static Geom2d.Size portraitSize = new Geom2d.Size(124, 124);

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			
			ApplyProto("HeroPortraitWidget");
		}

		public override void setPortraitData(UnitRenderData renderData, int level = -1, bool flip = false)
		{
			setPortraitData(portraitSize, renderData, level, flip);
		}
	}

	[TypeName("hero_portrait_tote")]
	public class HeroPortraitToteWidget : HeroPortraitWidgetBase
	{
		public static Geom2d.Size portraitSize = new Geom2d.Size(124, 124);
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			
			ApplyProto("HeroPortraitToteWidget");
		}

		public override void setPortraitData(UnitRenderData renderData, int level = -1, bool flip = false)
		{
			setPortraitData(portraitSize, renderData, level, flip);
		}
	}

	[TypeName("hero_portrait_tote_big")]
	public class HeroPortraitToteBigWidget : HeroPortraitWidgetBase
	{
		public static Geom2d.Size portraitSize = new Geom2d.Size(164, 164);

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			
			ApplyProto("HeroPortraitToteBigWidget");
		}

		public override void setPortraitData(UnitRenderData renderData, int level = -1, bool flip = false)
		{
			setPortraitData(portraitSize, renderData, level, flip);
		}
	}
	
	[TypeName("hero_portrait_battle")]
	public class HeroPortraitBattleWidget : HeroPortraitWidgetBase
	{
		public static Geom2d.Size portraitSize = new Geom2d.Size(124, 124);

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			
			ApplyProto("HeroPortraitBattleWidget");
		}

		public override void setPortraitData(UnitRenderData renderData, int level = -1, bool flip = false)
		{
			setPortraitData(portraitSize, renderData, level, flip);
		}
	}

	[TypeName("hero_portrait_small")]
	public class HeroPortraitSmallWidget : HeroPortraitWidgetBase
	{
		public static Geom2d.Size portraitSize = new Geom2d.Size(90, 90);

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			
			ApplyProto("HeroPortraitSmallWidget");
		}

		public override void setPortraitData(UnitRenderData renderData, int level = -1, bool flip = false)
		{
			setPortraitData(portraitSize, renderData, level, flip);
		}
	}

	[TypeName("hero_portrait_big")]
	public class HeroPortraitBigWidget : HeroPortraitWidgetBase
	{
		/// <summary>
		/// Takes HeroPortraitWidget's size instead of a value of its own.
		/// </summary>
		public static Geom2d.Size portraitSize = HeroPortraitWidget.portraitSize;

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			
			ApplyProto("HeroPortraitBigWidget");
		}

		public override void setPortraitData(UnitRenderData renderData, int level = -1, bool flip = false)
		{
			setPortraitData(portraitSize, renderData, level, flip);
		}
	}
}
