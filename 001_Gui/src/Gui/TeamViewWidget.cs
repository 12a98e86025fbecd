/*
 * Shows one side of a battle. SetTeamType picks the solo, group-concert or group prototype, and a
 * right side mirrors anchors and portraits. setHeroes stores the units and snapshot lists, which
 * match by index, fills the portraits and subscribes to parameter changes so stats refresh. clear
 * undoes this by unsubscribing and destroying the snapshots. In group modes setActiveUnit and
 * setWin rebuild the portrait stack around the active unit.
 */
using System.Collections.Generic;
using UnityEngine;
using Logic;
using Battle;
using Common;
using Graphics;

namespace Gui {
	public class TeamViewWidget : AnchorWidget {
		public enum TeamType {
			TYPE_SINGLE = 0,
			TYPE_GROUP_CONCERT,
			TYPE_GROUP
		}

		[BindWidget("hero_port")] public HeroPortraitBattleWidget hero_port;
		[BindWidget("icon_lose")] public ImageWidget icon_lose;
		[BindWidget("icon_win")] public ImageWidget icon_win;
		[BindWidget("hero_port4")] public HeroPortraitSmallWidget hero_port4;
		[BindWidget("hero_port3")] public HeroPortraitSmallWidget hero_port3;
		[BindWidget("hero_port2")] public HeroPortraitSmallWidget hero_port2;
		[BindWidget("hero_port1")] public HeroPortraitSmallWidget hero_port1;
		[BindWidget("hero_port0")] public HeroPortraitBigWidget hero_port0;
		[BindWidget("username")] public TextWidget username;
		[BindWidget("groupname")] public TextWidget groupname;
		[BindWidget("hero_attr")] public BattleAttributesWidget hero_attr;
		[BindWidget("win_lose_anchor")] public AnchorWidget _win_lose_anchor;
		[BindWidget("name_anchor")] public AnchorWidget _name_anchor;
		[BindWidget("portraits")] public StackWidget _portStack;

		private HeroPortraitSmallWidget[] _portraits;
		private TeamType _teamType = TeamType.TYPE_SINGLE;
		private bool _isRight;

		private List<BattleUnit> _heroes;
		private List<GeometrySnapshot> _heroesSnapshotBig;
		private List<GeometrySnapshot> _heroesSnapshotSmall;
		private List<GeometrySnapshot> _heroesSnapshotSmallGray;
		private BattleUnit activeUnit;

		/// <summary>
		/// Takes effect only if called before _ConstructHierarchy runs, since that picks the
		/// prototype from these values.
		/// </summary>
		public void SetTeamType(TeamType teamType, bool isRight) {
			_teamType = teamType;
			_isRight = isRight;
		}

		protected override void _ConstructHierarchy() {
			base._ConstructHierarchy();
			switch (_teamType) {
				case TeamType.TYPE_SINGLE:
					ApplyProto("TeamViewSoloWidget");
					break;
				case TeamType.TYPE_GROUP_CONCERT:
					ApplyProto("TeamViewGroupConcertWidget");
					break;
				case TeamType.TYPE_GROUP:
					ApplyProto("TeamViewGroupWidget");
					break;
			}
		}

		protected override void _OnConstructed() {
			base._OnConstructed();
			// setHeroes indexes this array by hero position, so a group team fills at most four
			// small slots.
			_portraits = new[] {
				hero_port1,
				hero_port2,
				hero_port3,
				hero_port4
			};

			if(_portStack != null)
				_portStack.HorzAnchor = _isRight ? Gui.WidgetHorzAnchor.Right : WidgetHorzAnchor.Left;

			if(groupname != null)
				groupname.TextHorzAlign = _isRight ? HorzAlign.Right : HorzAlign.Left;

			if(_portStack != null)
				_portStack.HorzAnchor = _isRight ? Gui.WidgetHorzAnchor.Right : WidgetHorzAnchor.Left;

			if(hero_port != null){
				hero_port.Flip = _isRight;
				hero_port.HorzAnchor = _isRight ? Gui.WidgetHorzAnchor.Right : WidgetHorzAnchor.Left;
			}

			if(hero_port0 != null){
				hero_port0.Flip = _isRight;
				hero_port0.HorzAnchor = _isRight ? Gui.WidgetHorzAnchor.Right : WidgetHorzAnchor.Left;
			}

			// These anchors are set to the side opposite the portraits and hero portrait.
			if(_win_lose_anchor != null)
				_win_lose_anchor.HorzAnchor = _isRight ? Gui.WidgetHorzAnchor.Left : WidgetHorzAnchor.Right;
			if(_name_anchor != null)
				_name_anchor.HorzAnchor = _isRight ? Gui.WidgetHorzAnchor.Left : WidgetHorzAnchor.Right;
			if(hero_attr != null)
				hero_attr.Flip = _isRight;
		}

		/// <summary>
		/// Expects setHeroes to have run, since it iterates the stored unit and snapshot lists
		/// before setting them to null.
		/// </summary>
		public void clear() {
			if (icon_win != null)
				icon_win.Visible = false;
			if (icon_lose != null)
				icon_lose.Visible = false;
			if (username != null)
				username.Visible = true;
			if (hero_port != null)
				hero_port.clear();
			if (hero_port0 != null)
				hero_port0.clear();
			foreach (HeroPortraitSmallWidget w in _portraits) {
				if (w != null)
					w.clear();
			}
			foreach (BattleUnit bu in _heroes)
				bu.removeEventListener(GameEvent.PARAMS_CHANGE, onCharsChanged);
			_heroes = null;
			
			foreach(GeometrySnapshot snapshot in _heroesSnapshotBig)
				snapshot.Destroy();
			
			_heroesSnapshotBig = null;
			foreach(GeometrySnapshot snapshot in _heroesSnapshotSmall)
				snapshot.Destroy();
			_heroesSnapshotSmall = null;
			foreach(GeometrySnapshot snapshotg in _heroesSnapshotSmallGray)
				snapshotg.Destroy();
			_heroesSnapshotSmallGray = null;
		}

		/// <summary>
		/// The snapshot lists are read by each hero's index. In solo mode only the first unit is
		/// subscribed and shown, with the big snapshot and its stats, because the loop breaks after
		/// it. In group modes unit i goes to small portrait slot i.
		/// </summary>
		public void setHeroes(List<BattleUnit> heroes, List<GeometrySnapshot> heroesSnapshotBig,
		                      List<GeometrySnapshot> heroesSnapshotSmall,
		                      List<GeometrySnapshot> heroesSnapshotSmallGray, int average) {
			_heroes = heroes;
			_heroesSnapshotBig = heroesSnapshotBig;
			_heroesSnapshotSmall = heroesSnapshotSmall;
			_heroesSnapshotSmallGray = heroesSnapshotSmallGray;
			setAverage(average);
			for (int i = 0; i < heroes.Count; i++) {
				BattleUnit unit = heroes[i];
				unit.addEventListener(GameEvent.PARAMS_CHANGE, onCharsChanged);
				if (_teamType == TeamType.TYPE_SINGLE) {
					hero_port.setUnit(unit, heroesSnapshotBig[i]);
					updateStats(unit);
					break;
				} else {
					_portraits[i].setUnit(unit, heroesSnapshotSmall[i]);
				}
			}
		}

		private bool onCharsChanged(Logic.Event evnt) {
			BattleUnitEvent be = evnt as BattleUnitEvent;
			BattleUnit unit = be.owner as BattleUnit;
			// Only units that are fighters refresh the shown stats; other units are ignored.
			if (unit != null && unit.isFighter()) {
				updateStats(unit);
			}
			return false;
		}

		private void updateStats(BattleUnit fighter) {
			HeroBase baseH = fighter.baseHero;
			HeroBase actualHero = fighter.actualHero;
			// Truncates the name to the label width. The last argument is true only when the
			// unit's hero serializer carries the player's own hero id.
			TextHelper.truncateTextToWidth(fighter.name, (int)username.Width, username);
			BattleSerializer.HeroSerializer serializer = fighter.getSerializer() as BattleSerializer.HeroSerializer;
			hero_attr.SetValues(baseH.str, actualHero.str, baseH.dex, actualHero.dex, baseH.talent, actualHero.talent, baseH.vit, actualHero.vit, serializer != null && serializer.Hid == GameData.hero.id);
		}

		private void setAverage(int average) {
			hero_attr.SetAverage(average);
		}

		public void setActiveUnit(BattleUnit unit) {
			// Ignored in solo mode.
			if (_teamType == TeamType.TYPE_GROUP || _teamType == TeamType.TYPE_GROUP_CONCERT) {
				activeUnit = unit;
				animatePortraits();
				updateStats(activeUnit);
			}
		}

		private void animatePortraits() {
			// Detaches every child and reattaches them in order. On the left the big portrait
			// comes first and on the right it comes last.
			_portStack.DetachChilds();
			if (!_isRight) {
				hero_port0.Visible = activeUnit != null;
				hero_port0.AttachTo(_portStack);
				if (hero_port0.Visible) {                                               
					hero_port0.setUnit(activeUnit, _heroesSnapshotBig[_heroes.IndexOf(activeUnit)]);
				}
			}
			for (int i = 0; i < _portraits.Length; i++) {
				HeroPortraitSmallWidget port = _portraits[i];
				// A small portrait shows only if it holds a unit other than the active one. Dead
				// units get the gray snapshot, found through the unit's index in the hero list.
				port.Visible = port.battleUnit != null && (activeUnit == null || port.battleUnit != activeUnit);
				port.AttachTo(_portStack);
				if (port.Visible) {
					port.setPortrait(port.battleUnit.IsDead ? _heroesSnapshotSmallGray[_heroes.IndexOf(port.battleUnit)] : _heroesSnapshotSmall[_heroes.IndexOf(port.battleUnit)], false);
				}
			}
			if (_isRight) {
				hero_port0.Visible = activeUnit != null;
				hero_port0.AttachTo(_portStack);
				if (hero_port0.Visible) {
					hero_port0.setUnit(activeUnit, _heroesSnapshotBig[_heroes.IndexOf(activeUnit)]);
				}
			}
			UpdateView(true);
		}

		public void setWin(bool win) {
			icon_win.Visible = win;
			icon_lose.Visible = !win;
			username.Visible = false;
			// In group modes the active unit is cleared, so the big portrait hides and every bound
			// small portrait shows.
			if (_teamType == TeamType.TYPE_GROUP || _teamType == TeamType.TYPE_GROUP_CONCERT) {
				activeUnit = null;
				hero_port0.Visible = false;
				animatePortraits();
			}
		}

		internal void setGroupName(string name, int sub) {
			if(groupname != null)
				TextHelper.truncateTextToWidth(name, (int)groupname.Width, groupname);
		}
	}
}
