/*
 * Builds one combined portrait of up to 15 heroes and attaches it to the widget given at
 * construction. Callers pass hero looks, group member data or hero ids. Member data is reduced to
 * ids, and ids are resolved through GameData.getLook, whose callback redraws when a look arrives
 * or changes. _GroupImage_updateLooks turns each look into unit data, gets each slot's offset and
 * height from _GetPositionAndHeight, and picks a colour tint. It then replaces the snapshot, which
 * Dispose or the finalizer destroys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Animations;
using Units;
using static Logic.EventDispatcher;
using Logic.Group;
using Logger = Common.Logger.Logger;
namespace Logic {
	public partial class GroupOfHeroesHelper : IDisposable {
		#region MEMBERS

		/// <summary>
		/// Rendered group image; Clear destroys the previous one before each redraw.
		/// </summary>
		Gui.GeometrySnapshot _groupImage_snapshot;
		Gui.Widget _place;

		#endregion // MEMBERS

		#region API_FUNCTIONS

		public GroupOfHeroesHelper(Gui.Widget place) {
			_place = place;
		}

		/// <summary>
		/// Fallback cleanup when Dispose was never called; Dispose suppresses this finalizer.
		/// </summary>
		~GroupOfHeroesHelper() {
			Clear();
		}

		void Clear() {
			if (_groupImage_snapshot != null) {
				_groupImage_snapshot.Destroy();
				_groupImage_snapshot = null;
			}
		}

		public void SetMembers(List<HeroLook> heroes) {
			SetMembers(_place.Size, heroes);
		}

		const float deafultBaseH = 0.5f;
		float _baseHeight = deafultBaseH;
		bool _enableWhiteShift = true;
		/// <summary>
		/// Base height and tint flag are stored even when the list is empty. Each look is copied
		/// and only the first 15 are kept, so later edits to the caller's objects do not reach the
		/// image.
		/// </summary>
		public void SetMembers(Geom2d.Size size, List<HeroLook> heroes, float baseH = deafultBaseH, bool whiteShift = true) {
			_enableWhiteShift = whiteShift;
			_baseHeight = baseH;

			if (heroes != null && heroes.Count > 0) {
				List<HeroLook> heroesTmp = new List<HeroLook>();
				foreach (HeroLook hl in heroes) {
					if (heroesTmp.Count < 15) {
						heroesTmp.Add(new HeroLook(hl));
					}
				}

				_GroupImage_updateLooks(heroesTmp, size);
			}
		}
		public void SetMembers(Geom2d.Size size, List<GroupMemberData> members) {
			SetMembers(size, members, deafultBaseH, true);
		}
		/// <summary>
		/// A null or empty member list gives null ids, which the id overload ignores without
		/// drawing.
		/// </summary>
		public void SetMembers(Geom2d.Size size, List<GroupMemberData> members, float baseH = deafultBaseH, bool whiteShift = true) {
			List<int> heroesIds = null;
			if (members != null && members.Count > 0) {
				heroesIds = new List<int>();
				foreach (GroupMemberData gmd in members) {
					heroesIds.Add(gmd.id);
				}
			}

			SetMembers(size, heroesIds, baseH, whiteShift);
		}

		public void SetMembers(List<Int32> heroesIds) {
			SetMembers(_place.Size, heroesIds);
		}
		public void SetMembers(Geom2d.Size size, List<Int32> heroesIds, float baseH = deafultBaseH, bool whiteShift = true) {
			_enableWhiteShift = whiteShift;
			_baseHeight = baseH;

			if (heroesIds != null && heroesIds.Count > 0) {
				List<int> groupImage_membersIDS = new List<Int32>();
				List<HeroLook> groupImage_membersLooks = new List<HeroLook>();
				foreach (int id in heroesIds) {
					// Ids of zero or below are skipped, and the 15 cap counts only accepted ids.
					// Each id gets a null placeholder so ids and looks share indexes.
					if (groupImage_membersIDS.Count < 15 && id > 0) {
						groupImage_membersIDS.Add(id);
						groupImage_membersLooks.Add(null);
					}
				}

				for (int i = 0; i < groupImage_membersIDS.Count; ++i) {
					int id = groupImage_membersIDS[i];
					int index = i;
					// The callback uses its captured index. It checks both lists are long enough
					// and the id still matches before copying a changed look into that slot and
					// redrawing.
					HeroLook hl = GameData.getLook(id, (e) => {
						HeroLook look = e.owner as HeroLook;
						if (groupImage_membersIDS == null || groupImage_membersIDS.Count <= index || groupImage_membersLooks == null || groupImage_membersLooks.Count <= index) return true;
						if (groupImage_membersIDS[index] == look.id) {
							HeroLook hlook = groupImage_membersLooks[index];
							if (hlook.id == look.id && !hlook.isSameLook(look)) {
								hlook.initHeroLook(look);

								_GroupImage_updateLooks(groupImage_membersLooks, size);
							}
						}

						return true;
					}, true, true);
					// Fills the placeholder with a copy of the look returned now.
					groupImage_membersLooks[index] = new HeroLook(hl);
				}

				_GroupImage_updateLooks(groupImage_membersLooks, size);
			}
		}

		void _GroupImage_updateLooks(List<HeroLook> groupImage_membersLooks, Geom2d.Size size) {
			// Nothing is drawn while any slot is still null.
			if (!groupImage_membersLooks.Contains(null)) {
				List<UnitData> unitDatas = new List<UnitData>();
				List<Geom2d.Vector> offsets = new List<Geom2d.Vector>();
				List<float> heights = new List<float>();
				List<ColorTransform> colorTransforms = new List<ColorTransform>();

				UnitCustomizer unitCustomizer = GameRender.customizer;
				// Walks from the last member to the first, so the last member's data comes first
				// in every list.
				for (int z_order = groupImage_membersLooks.Count - 1; z_order >= 0; --z_order) {
					UnitData ud = null;
					HeroLook hl = groupImage_membersLooks[z_order];
					if (hl != null && hl.isInited()) {
						unitCustomizer.unpackUnit(hl);
						ud = unitCustomizer.unitData;
						unitCustomizer.reset();
					}
					unitDatas.Add(ud);

					Geom2d.Vector offset; float height;
					_GetPositionAndHeight(z_order, out offset, out height);
					offsets.Add(offset);
					heights.Add(height);

					// Example: base 0.5 and height 0.4 give shift 0.1, so RGB is multiplied by 0.9
					// with 0.2 added while alpha stays unchanged. A height above the base gives a
					// negative shift, which darkens.
					float colorShiftOneChanel = _enableWhiteShift ? (_baseHeight - height) : 0f;
					colorTransforms.Add(new ColorTransform(new Color(1f-colorShiftOneChanel, 1f-colorShiftOneChanel, 1f-colorShiftOneChanel, 1f), new Color((colorShiftOneChanel*2f), (colorShiftOneChanel*2f), (colorShiftOneChanel*2f), 0f)));
				}

				Clear();

				// Each figure's bounds come from its "anims" child.
				_groupImage_snapshot = HumanPhotographer.Instance.DrawMultiPortrait(size, "stand", null, unitDatas, null, (Human human, int id) => {
					return human.GetChildBBox("anims");
				}, offsets, heights, colorTransforms, false);

				_groupImage_snapshot.AttachTo(_place);
			}
		}

		public void Dispose() {
			Clear();

			GC.SuppressFinalize(this);
		}

		#endregion // API_FUNCTIONS
	}
}
