/*
 * Pools BattleEffect objects so they can be reused. RetainInactiveEffect hands out a pooled or new
 * effect, and ReleaseActiveEffect starts running it. Each frame Quant updates every active effect
 * and Draw renders them, then moves finished ones back to the pool. Release deconstructs
 * everything.
 */
using System.Collections.Generic;
using Animations;
namespace Gui {
	public class BattleEffectsSet : RegisteredObject {
		private List<BattleEffect> activeEffects = new List<BattleEffect>();
		private List<BattleEffect> inactiveEffects = new List<BattleEffect>();

		public BattleEffectsSet() : base() {
		}

		/// <summary>
		/// The returned effect sits in neither list until ReleaseActiveEffect is called. Until then
		/// it is not updated, drawn or deconstructed by Release.
		/// </summary>
		public BattleEffect RetainInactiveEffect() {
			if (inactiveEffects.Count > 0) {
				BattleEffect res = inactiveEffects[inactiveEffects.Count - 1];
				inactiveEffects.RemoveAt(inactiveEffects.Count - 1);
				return res;
			} else {
				return new BattleEffect();
			}
		}

		public void ReleaseActiveEffect(BattleEffect effect) {
			activeEffects.Add(effect);
		}

		public void Quant(Matrix2D transform) {
			foreach (BattleEffect effect in activeEffects) {
				effect.PrepareGeometry(transform);
				effect.Update();
			}
		}

		public void Draw() {
			foreach (BattleEffect effect in activeEffects) {
				effect.Draw(null);
			}
			// Walks backwards so RemoveAt never shifts an entry that has not been checked yet.
			for (int i = activeEffects.Count - 1; i >= 0; i--) {
				if (!activeEffects[i].IsActive) {
					inactiveEffects.Add(activeEffects[i]);
					activeEffects.RemoveAt(i);
				}
			}
		}

		public void Release() {
			foreach (BattleEffect effect in activeEffects) {
				effect.Deconstruct();
			}
			foreach (BattleEffect effect in inactiveEffects) {
				effect.Deconstruct();
			}
			activeEffects.Clear();
			inactiveEffects.Clear();
		}
	}
}
