/*
 * Builds and caches one portrait snapshot per battle quest speaker, keyed by quest id. GenHeroes
 * empties the cache, unpacks each initialised speaker through the shared customizer, draws a
 * face-cropped portrait for each and stores it. GetHero hands out clones, so the cached originals
 * stay owned here until ClearHeroes destroys them.
 */
using System.Collections.Generic;
using Logic;
using Geom2d;

namespace Gui.Map {

    public static class BattleQuestHelper {

		private static readonly Vector HERO_SIZE = new Vector(148, 222);

		private static Dictionary<int, GeometrySnapshot> heroes = new Dictionary<int, GeometrySnapshot>();
		
		public static void GenHeroes() {
			ClearHeroes();

			int numBuilded = 0;
			List<BattleQuestData> builded = new List<BattleQuestData>();
			List<GeometrySnapshot> snapshots = null;
			
			List<Units.UnitData> heroesData = new List<Units.UnitData>();
			
			for (int i = 0; i < Logic.GameData.questList.value.Count; ++i) {
				var battleQuest = Logic.GameData.questList.value[i] as Logic.BattleQuestData;
				if (battleQuest != null && battleQuest.speaker != null && battleQuest.speaker.isInited()) {
					if (Logic.GameRender.customizer.unpackUnit(battleQuest.speaker)) {
						builded.Add(battleQuest);
						// unitData is read straight after a successful unpack because the
						// customizer holds only the latest unpacked unit; builded and heroesData
						// stay index-aligned for the loops below.
						heroesData.Add(Logic.GameRender.customizer.unitData);
						++numBuilded;
					}
				}
			}
			
			// calc hero portrait region
			System.Func<Animations.Human, Rect> getRegion = (Animations.Human human) => {
				var r = human.GetChildBBox("anims.head.face");
				// Indents are fractions of the face box's own width and height, so the crop scales
				// with the head size.
				r.Deflate(new RectIndent(-r.Width * 0.2f, -r.Width * 0.2f, r.Height * 0.6f, -r.Height * 0.1f));
				if (!human.IsMale) {
					r.Inflate(r.Width * 0.05f, r.Width * 0.05f, r.Height * 0.1f, -r.Height * 0.1f);
				}
				return r;
			};
			
			snapshots = new List<GeometrySnapshot>();
			for (int i = 0; i < heroesData.Count; ++i) {
				snapshots.Add(Animations.HumanPhotographer.Instance.DrawPortraitInDrop("stand", getRegion, HERO_SIZE, heroesData[i]));
			}			
			
			for (int i = 0; i < numBuilded; ++i) {
				heroes.Add(builded[i].qid, snapshots[i]);
			}
			
		}
		
		public static GeometrySnapshot GetHero(int questId) {
			GeometrySnapshot result = null;
			if (!heroes.TryGetValue(questId, out result)) {
				return null;		
			}
			return result.Clone();
		}
		
		public static void ClearHeroes() {
			foreach (var h in heroes) {
				h.Value.Destroy();
			}
			heroes.Clear();	
		}
    }
}
