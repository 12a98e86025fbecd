/*
 * Keeps one shared set of hero portrait snapshots for a group, keyed by hero id. Init looks up
 * each member's hero, turns it into unit data and has HumanPhotographer draw every portrait in one
 * batch at a fixed 64x146 size. GetSnapshot returns null for ids it does not hold. Clear destroys
 * each stored snapshot before emptying the map. Init stores entries with Dictionary.Add, which
 * throws on a repeated hero id, so Clear must run before the same members are loaded again.
 */
using System;
using System.Collections.Generic;

using Animations;
using Geom2d;
using Logic;
using Logic.Group;

using Units;

namespace Gui
{
	public class GroupSnapshotsHolder
	{
		private GroupSnapshotsHolder() {}

		Size _snapshot_size = new Size(64, 146);
		Dictionary<int, GeometrySnapshot> _snapshots = new Dictionary<int, GeometrySnapshot>();
		static GroupSnapshotsHolder _instance = new GroupSnapshotsHolder();
		
		//singleton
		public static GroupSnapshotsHolder instance()
		{
			return _instance;
		}

		//public	
		public void Init(GroupData group)
		{
			int count = group.members.Count;
			List<UnitData> units = new List<UnitData>();
			List<Size> sizes = new List<Size>();
			for(int i = 0; i < count; i++)
			{
				int hero_id = group.members[i].id;
				HeroData hero = GameData.getHero(hero_id);
				UnitData unit = HeroPortraitWidgetBase.GetUnitData(hero);
				units.Add(unit);
				sizes.Add(_snapshot_size);
			}
			
			// The snapshot list is paired with members by index, so snapshot i is stored under the
			// id of member i.
			var snapshots = CreateSnapshots(units, sizes);
			
			for(int i = 0; i < count; i++)
			{
				_snapshots.Add(group.members[i].id, snapshots[i]);
			}
		}

		public void Clear()
		{
			foreach(var pair in _snapshots)
			{ 
				pair.Value.Destroy();
			}
			_snapshots.Clear();

		}
		
		public GeometrySnapshot GetSnapshot(int hero_id)
		{
			GeometrySnapshot result = null;
			if(_snapshots.ContainsKey(hero_id))
			{
				result = _snapshots[hero_id];
			}
			return result;
		}

		//privates
		private List<GeometrySnapshot> CreateSnapshots(List<UnitData> units, List<Size> sizes)
		{
			// Each portrait uses the bounding box of the human's "anims" child as its custom rect.
			Func<Human, Rect> GetCustomRect = delegate(Human human) {
				return human.GetChildBBox("anims");
			};
			
			var snapshots = HumanPhotographer.Instance.DrawPortraits("stand", GetCustomRect, sizes, units);
			
			return snapshots;
		}
	}
}
